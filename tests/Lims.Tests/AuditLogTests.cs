using System.Data;
using Xunit;

public class AuditLogTests
{
    [Fact]
    public void InsertAuditDataStoresTheRowWithAQuoteAsTyped()
    {
        new clsFunction().Insert_AuditData(7, "2026-12-18 09:15:00", 3, 42, "O'Neil", 5, "Done");

        AccessDB db = new AccessDB();
        db.dbManager.Open();
        DataSet rows = db.dbManager.ExecuteDataSet(CommandType.Text,
            "select UserID, LogDateTime, LogCatID, Comments, Status from tbAuditLog where EntityID = 42 and EntityName = 'O''Neil'");
        db.dbManager.Dispose();
        DataRow row = rows.Tables[0].Rows[rows.Tables[0].Rows.Count - 1];
        Assert.Equal(7, row["UserID"]);
        Assert.Equal("2026-12-18 09:15:00", ((System.DateTime)row["LogDateTime"]).ToString("yyyy-MM-dd HH:mm:ss"));
        Assert.Equal(3, row["LogCatID"]);
        Assert.Equal(5, row["Comments"]);
        Assert.Equal("Done", row["Status"]);
    }
}
