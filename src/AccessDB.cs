/*
 * Builds a SQL Server data manager from the dbLIMSConnString connection string for callers.
 */
using System.Configuration;
using DataAccessLayer;

public class AccessDB
{
    public IDBManager dbManager;
	public AccessDB()
	{
        dbManager = new DBManager((DataProvider)enDataProviders.SqlClient, ConfigurationManager.ConnectionStrings["dbLIMSConnString"].ToString());
	}
}
