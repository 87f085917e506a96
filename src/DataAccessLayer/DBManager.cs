/*
 * Wraps one SqlConnection and a parameter array that every command shares. A caller opens, fills
 * the array through CreateParameters and then AddParameters by index, and calls ExecuteDataSet,
 * ExecuteScalar or ExecuteNonQuery. All three hand a delegate to Execute, which builds a
 * SqlCommand on the current connection, attaches the filled slots, runs the delegate and detaches
 * them again. ExecuteScalar and ExecuteNonQuery need the connection open first, and Dispose drops
 * both the connection and the parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccessLayer
{
    /// <summary>
    /// Runs commands on one connection. Parameters added since the last CreateParameters go with
    /// every command until the next CreateParameters or Dispose. Open after Dispose opens a new connection.
    /// </summary>
    public sealed class DBManager : IDBManager
    {
        private readonly string connectionString;
        private SqlConnection connection;
        private SqlParameter[] parameters = new SqlParameter[0];

        // SqlClient is the only provider.
        public DBManager(DataProvider providerType, string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Open()
        {
            // A connection object is made only on the first Open or on the first Open after
            // Dispose; Close keeps the object, so a later Open reopens the same one.
            if (connection == null)
                connection = new SqlConnection(connectionString);
            // The state check lets Open be called twice, since SqlConnection.Open throws on a
            // connection that is already open.
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }

        public void Close()
        {
            if (connection != null)
                connection.Close();
        }

        public void Dispose()
        {
            if (connection != null)
                connection.Dispose();
            connection = null;
            parameters = new SqlParameter[0];
        }

        public void CreateParameters(int paramsCount)
        {
            // Replaces the whole array, so earlier parameters are gone. Slots that are never
            // filled stay null and Execute skips them: CreateParameters(3) with AddParameters at 0
            // and 2 sends two parameters.
            parameters = new SqlParameter[paramsCount];
        }

        public void AddParameters(int index, string paramName, object objValue, string direction, int size)
        {
            // index must be below the count given to CreateParameters, or the array throws
            // IndexOutOfRangeException. Only the exact text "Output" gives an output parameter;
            // "output", "InputOutput" or null give Input.
            parameters[index] = new SqlParameter(paramName, objValue)
            {
                Direction = direction == "Output" ? ParameterDirection.Output : ParameterDirection.Input,
                Size = size
            };
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            return Execute(commandType, commandText, command =>
            {
                DataSet dataSet = new DataSet();
                // Fill opens a connection that exists but is closed, and closes it again
                // afterwards.
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    adapter.Fill(dataSet);
                return dataSet;
            });
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return Execute(commandType, commandText, command => command.ExecuteScalar());
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return Execute(commandType, commandText, command => command.ExecuteNonQuery());
        }

        // The parameters leave the command afterwards, so that the next command can take them again.
        private T Execute<T>(CommandType commandType, string commandText, Func<SqlCommand, T> run)
        {
            using (SqlCommand command = new SqlCommand(commandText, connection) { CommandType = commandType })
            {
                foreach (SqlParameter parameter in parameters)
                {
                    if (parameter != null)
                        command.Parameters.Add(parameter);
                }
                try
                {
                    return run(command);
                }
                finally
                {
                    command.Parameters.Clear();
                }
            }
        }
    }
}
