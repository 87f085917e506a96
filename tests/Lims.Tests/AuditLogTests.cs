/*
 * Checks clsFunction.Insert_AuditData against the database: that a row is stored with the values
 * passed, that two action codes stay distinct, and that a failing insert gives its connection
 * back. Rows reads the results through AccessDB's dbManager.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Xunit;

public class AuditLogTests
{
    [Fact]
    public void InsertAuditDataStoresTheRowWithAQuoteAsTyped()
    {
        new clsFunction().Insert_AuditData(7, "2026-12-18 09:15:00", 3, 42, "O'Neil", 5, "Done");

        // The quote is doubled inside the SQL literal to match O'Neil. Earlier runs can leave rows
        // with the same keys, so the test checks the last row read.
        DataTable rows = Rows("select UserID, LogDateTime, LogCatID, Comments, Status from tbAuditLog where EntityID = 42 and EntityName = 'O''Neil'");
        DataRow row = rows.Rows[rows.Rows.Count - 1];
        Assert.Equal(7, row["UserID"]);
        Assert.Equal("2026-12-18 09:15:00", ((System.DateTime)row["LogDateTime"]).ToString("yyyy-MM-dd HH:mm:ss"));
        Assert.Equal(3, row["LogCatID"]);
        // Comments holds the action code passed as the sixth argument, 5 here, as a number.
        Assert.Equal(5, row["Comments"]);
        Assert.Equal("Done", row["Status"]);
    }

    [Fact]
    public void AuditRowsOfRoleDeletedAndNewDepartmentAddedCanBeToldApart()
    {
        new clsFunction().Insert_AuditData(7, "2026-12-18 09:15:00", 3, 43, "Role", (int)clsFunction.eActionComment.Role_Deleted, "Done");
        new clsFunction().Insert_AuditData(7, "2026-12-18 09:15:00", 3, 43, "Department", (int)clsFunction.eActionComment.New_Department_Added, "Done");

        DataTable rows = Rows("select Comments from tbAuditLog where EntityID = 43 order by LogID desc");
        Assert.NotEqual(rows.Rows[0]["Comments"], rows.Rows[1]["Comments"]);
    }

    [Fact]
    public void InsertAuditDataGivesItsConnectionBackWhenTheInsertFails()
    {
        // The objects stay alive, so a connection that one leaves open is never reclaimed; the pool holds 100.
        List<clsFunction> functions = new List<clsFunction>();
        // Counting from 0 to 100 gives 101 calls, one past the pool's 100. If each failed call
        // leaked its connection, the 101st would time out waiting for the pool with
        // InvalidOperationException, not SqlException.
        for (int i = 0; i <= 100; i++)
        {
            functions.Add(new clsFunction());
            // The date text "18 December" is expected to make the insert throw SqlException.
            Assert.Throws<SqlException>(() => functions[i].Insert_AuditData(7, "18 December", 3, 44, "Role", 5, "Done"));
        }
    }

    private static DataTable Rows(string sql)
    {
        AccessDB db = new AccessDB();
        db.dbManager.Open();
        DataSet rows = db.dbManager.ExecuteDataSet(CommandType.Text, sql);
        // Dispose closes the connection, so the helper holds no pool slot after it returns.
        db.dbManager.Dispose();
        return rows.Tables[0];
    }
}
