/*
 * Holds audit category, comment and result codes, and writes one audit row per call through a data
 * manager built with the object. Insert_AuditData opens the connection, runs one INSERT built from
 * its arguments and closes the connection in finally, so the close happens even if the insert
 * throws. Text arguments pass through SqlText before being quoted; numeric ones are concatenated
 * directly.
 */
using System;
using DataAccessLayer;
using System.Web;
using System.Web.UI.WebControls;

public class clsFunction
{
    /// <summary>
    /// Created per clsFunction instance, so each instance reads the connection string and holds its
    /// own data manager.
    /// </summary>
    AccessDB dbobj = new AccessDB();

    /// <summary>
    /// Members number from 0 in declaration order, so Record_Already_Exist is 0 and New_Role_Added
    /// is 1.
    /// </summary>
    public enum eActionCategory
    {
        Record_Already_Exist, New_Role_Added,
        Role_Updated, Role_Deleted, New_Department_Added,
        Department_Updated, Department_Deleted, New_user_Added,
        User_Updated, User_Deleted, New_Customer_Added, Customer_Updated,
        Customer_Deleted, New_TestType_Added, TestType_Updated, TestType_Deleted,
        New_Challan_Added, Challan_updated, Challan_Deleted, New_Witness_Added,
        Witness_Updated, Witness_Deleted, New_ChallanItem_Added, ChallanItem_Updated, ChallanItem_Deleted,
        New_Spec_Added, Spec_Updated, Spec_Deleted, New_Para_Added, Para_Updated, Para_Deleted,
        New_Specification_Added, Specification_Updated, Specification_Deleted,
        New_Grade_Added, Grade_Updated, Grade_Deleted,
        New_TestCategory_Added, TestCategory_Updated, TestCategory_Deleted,
        New_TestMethod_Added, TestMethod_Updated, TestMethod_Deleted,
        New_Specimen_Added, Specimen_Updated, Specimen_Deleted,
        Received, Assigned, Tested, Released,ReAssigned,
        Released_Printing, New_DataType_Added, DataType_Updated, DataType_Deleted,ReleasedAndPrinted

    }

    /// <summary>
    /// Values run on from 0 in order: Role_Deleted is 8, New_Department_Added 9 and Department_Updated 10.
    /// They are not eActionCategory's numbers, so map members by name, not by number.
    /// </summary>
    public enum eActionComment
    {
        ERROR_MESSAGE, Record_Already_Exist, Database_Connection_Lost, Server_Connection_Lost,
        Connection_Timeout, Server_not_Available,
        New_Role_Added, Role_Updated,
        Role_Deleted, New_Department_Added = 9,
        Department_Updated = 10, Department_Deleted, New_user_Added,
        User_Updated, User_Deleted, New_Customer_Added, Customer_Updated,
        Customer_Deleted, New_TestType_Added, TestType_Updated, TestType_Deleted,
        New_Challan_Added, Challan_updated, Challan_Deleted, New_Witness_Added,
        Witness_Updated, Witness_Deleted, New_ChallanItem_Added, ChallanItem_Updated, ChallanItem_Deleted,
        New_Spec_Added, Spec_Updated, Spec_Deleted, New_Para_Added, Para_Updated, Para_Deleted,
        New_Specification_Added, Specification_Updated, Specification_Deleted,
        New_Grade_Added, Grade_Updated, Grade_Deleted,
        New_TestCategory_Added, TestCategory_Updated, TestCategory_Deleted,
        New_TestMethod_Added, TestMethod_Updated, TestMethod_Deleted,
        New_Specimen_Added, Specimen_Updated, Specimen_Deleted,
        Received, Assigned, Tested, Released,ReAssigned,
        Released_Printing, New_DataType_Added, DataType_Updated, DataType_Deleted,ReleasedAndPrinted

    }

    /// <summary>
    /// Success is 1 and Warning is 2; later members continue from 3, so Incorrect_username is 3 and
    /// No_Space_on_Disk is 10.
    /// </summary>
    public enum eResults
    {
        Success = 1, Warning = 2,
        Incorrect_username, Incorrect_Password,
        Database_Connection_Lost,
        Server_Connection_Lost,
        Connection_Timeout,
        Server_not_Available,
        Incorrect_Value_in_any_field,
        No_Space_on_Disk,
    }

    /// <summary>
    /// Numeric arguments enter the statement as decimal text; the three string arguments are
    /// single-quoted after SqlText.
    /// </summary>
    public void Insert_AuditData(int UserID,string LogDateTime,int LogCatID,int EntityID,string EntityName,int Comments,string Status)
    {

        // Open comes before try, so if opening throws, the Close in finally is not reached.
        dbobj.dbManager.Open();
        try
        {
            dbobj.dbManager.ExecuteNonQuery(System.Data.CommandType.Text, "insert into tbAuditLog(UserID,LogDateTime,LogCatID,EntityID,EntityName,Comments,Status) values("
                                        + UserID + ",'" + SqlText(LogDateTime) + "'," + LogCatID + "," + EntityID + ",'" + SqlText(EntityName) + "'," + Comments + ",'" + SqlText(Status) + "')");
        }
        finally
        {
            dbobj.dbManager.Close();
        }
    
    
    }

    private static string SqlText(string value)
    {
        // Doubling each quote keeps it literal inside a quoted SQL string, so it's becomes it''s;
        // null returns null, which concatenation turns into empty text between the quotes.
        return value == null ? null : value.Replace("'", "''");
    }
}
