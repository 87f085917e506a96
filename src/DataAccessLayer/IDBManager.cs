/*
 * Declares the provider enumerations and the contract that DBManager implements: open and close,
 * build a parameter set by index, and run a command as a DataSet, a scalar or an affected-row
 * count. IDisposable lets callers release it with using.
 */
using System;
using System.Data;

namespace DataAccessLayer
{
    public enum DataProvider
    {
        SqlClient
    }

    public enum enDataProviders
    {
        SqlClient
    }

    public interface IDBManager : IDisposable
    {
        void Open();
        void Close();
        void CreateParameters(int paramsCount);
        void AddParameters(int index, string paramName, object objValue, string direction, int size);
        DataSet ExecuteDataSet(CommandType commandType, string commandText);
        object ExecuteScalar(CommandType commandType, string commandText);
        int ExecuteNonQuery(CommandType commandType, string commandText);
    }
}
