/*
 * Exposes script-callable ASMX methods that read customers, challans, challan items,
 * specifications, grade parameters and entered test results. Most methods follow one sequence on
 * dbobj.dbManager: Open, CreateParameters with the full count a stored procedure expects,
 * AddParameters for every slot by index, one Execute call, then Close and Dispose in a finally.
 * Each call sets @flag to a procedure-specific number, and slots that call does not need are
 * filled with placeholders such as empty strings, zero or DateTime.Now. Results go back as DataSet
 * XML, AjaxControlToolkit autocomplete arrays or a bool.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using System.Web.Services;
using AjaxControlToolkit;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[System.Web.Script.Services.ScriptService]  
public class WebService : System.Web.Services.WebService
{
   
    /// <summary>
    /// Created per service instance and used by every database method except FetchSpecification.
    /// </summary>
    private AccessDB dbobj = new AccessDB();
    
    public WebService()
    {
       
       
    }

    /// <summary>
    /// Returns a fixed string and touches no database.
    /// </summary>
    [WebMethod]
    public string HelloWorld()
    {
        return "Hello World";
    }
    [WebMethod]
    public string FetchOneCustomer(string customerid)
    {
        DataSet myds = new DataSet();
        // Open sits before the try, so if it throws, the Close and Dispose in the finally do not
        // run; every later statement is covered by the finally.
        dbobj.dbManager.Open();
        try
        {
            // CreateParameters(10) sizes the list, and each AddParameters call fills one slot from
            // 0 to 9 with name, value, direction and a size argument.
            dbobj.dbManager.CreateParameters(10);
            dbobj.dbManager.AddParameters(0, "@flag", 3, "Input", 0);
            dbobj.dbManager.AddParameters(1, "@CustID", customerid, "Input", 0);
            dbobj.dbManager.AddParameters(2, "@CustNm", "", "Input", 0);
            dbobj.dbManager.AddParameters(3, "@CustAddress", "", "Input", 0);
            dbobj.dbManager.AddParameters(4, "@CustPhone", "", "Input", 0);
            dbobj.dbManager.AddParameters(5, "@CustEmail", "", "Input", 0);
            dbobj.dbManager.AddParameters(6, "@CustContactPerson", "", "Input", 0);
            dbobj.dbManager.AddParameters(7, "@ResultId", 0, "Output", 0);
            // String outputs carry the placeholder value inoutparam and size 150, while the
            // integer @ResultId output uses size 0.
            dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", "Output", 150);
            myds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbCustMaster");
        }
        finally
        {
            // Close then Dispose run whether or not the procedure threw.
            dbobj.dbManager.Close();
            dbobj.dbManager.Dispose();
        }

        // GetXml serializes every table in the DataSet, so the caller receives all result sets the
        // procedure returned.
        return myds.GetXml();
    }
    [WebMethod]
    public string FetchChallan(string challanid)
    {
        DataSet myds = new DataSet();
        dbobj.dbManager.Open();
        try
        {
            dbobj.dbManager.CreateParameters(14);
            dbobj.dbManager.AddParameters(0, "@flag", 3, "Input", 0);
            // Convert.ToInt32 turns null into 0 and throws FormatException on non-numeric text;
            // because it runs inside the try, the finally still closes the connection.
            dbobj.dbManager.AddParameters(1, "@ChallanID", Convert.ToInt32(challanid), "Input", 0);
            // The date slots are filled with DateTime.Now, as this call supplies no real dates.
            dbobj.dbManager.AddParameters(2, "@ChallanDate",DateTime.Now, "Input", 0);
            dbobj.dbManager.AddParameters(3, "@CustID", "", "Input", 0);
            dbobj.dbManager.AddParameters(4, "@Cust_Challanno", "", "Input", 0);
            dbobj.dbManager.AddParameters(5, "@Cust_ChallanDate", DateTime.Now, "Input", 0);
            dbobj.dbManager.AddParameters(6, "@Challan_Description", "", "Input", 0);
            dbobj.dbManager.AddParameters(7, "@ReportDeliveryDate", DateTime.Now, "Input", 0);
            dbobj.dbManager.AddParameters(8, "@ReceivedBy", 0, "Input", 0);
            dbobj.dbManager.AddParameters(9, "@ReviewedBy", 0, "Input", 0);
            dbobj.dbManager.AddParameters(10, "@Priority", "", "Input", 0);
            dbobj.dbManager.AddParameters(11, "@ResultId", 0, "Output", 0);
            dbobj.dbManager.AddParameters(12, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(13, "@OutParaTable", "inoutparam", "Output", 150);
            myds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbChallanMaster");
        }
        finally
        {
            dbobj.dbManager.Close();
            dbobj.dbManager.Dispose();
        }
        return myds.GetXml();
    }
    [WebMethod]
    public string FetchChallanItem(string itemid)
    {
        DataSet myds = new DataSet();
        dbobj.dbManager.Open();
        try
        {
            dbobj.dbManager.CreateParameters(13);
            dbobj.dbManager.AddParameters(0, "@flag", 5, "Input", 0);
            dbobj.dbManager.AddParameters(1, "@ItemID", Convert.ToInt32(itemid), "Input", 0);
            dbobj.dbManager.AddParameters(2, "@ChallanID", 0, "Input", 0);
            dbobj.dbManager.AddParameters(3, "@ItemNm", "", "Input", 0);
            dbobj.dbManager.AddParameters(4, "@ItemDescription", "", "Input", 0);
            dbobj.dbManager.AddParameters(5, "@Qty", "0", "Input", 0);
            dbobj.dbManager.AddParameters(6, "@Returnable","0", "Input", 0);
            dbobj.dbManager.AddParameters(7, "@Specification", "", "Input", 0);
            dbobj.dbManager.AddParameters(8, "@Grade", "", "Input", 0);
            dbobj.dbManager.AddParameters(9, "@Status", "", "Input", 0);
            dbobj.dbManager.AddParameters(10, "@ResultId", 0, "Output", 0);
            dbobj.dbManager.AddParameters(11, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(12, "@OutParaTable", "inoutparam", "Output", 150);
            myds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbChallanItem");
        }
        finally
        {
            dbobj.dbManager.Close();
            dbobj.dbManager.Dispose();
        }
        return myds.GetXml();
    }
    /// <summary>
    /// Builds its own SqlDataAdapter from the dbLIMSConnString connection string instead of using
    /// dbManager; Fill opens and closes the connection itself.
    /// </summary>
    [WebMethod]
    public string[] FetchSpecification(string prefixText)
    {
        string sconnection = Convert.ToString(ConfigurationManager.ConnectionStrings["dbLIMSConnString"]);
        string sqlstr = "Select SpecID,SpecNm from tbSpecification Where SpecNm like @prefixText";
        SqlDataAdapter adap = new SqlDataAdapter(sqlstr, sconnection);
        // The prefix is bound as a VarChar(50) parameter with % appended, so the prefix Ste
        // matches any SpecNm starting with Ste; a prefix of 50 or more characters loses the % when
        // the value is truncated to 50.
        adap.SelectCommand.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = prefixText + "%";
        DataTable dtb = new DataTable();
        adap.Fill(dtb);
        List<string> autoComplete = new List<string>();
        foreach (DataRow dr in dtb.Rows)
        {
            // CreateAutoCompleteItem packs the display text SpecNm and the value SpecID into one
            // string that AutoCompleteExtender splits back apart.
            string key = AutoCompleteExtender.CreateAutoCompleteItem(dr["SpecNm"].ToString(), dr["SpecID"].ToString());
            autoComplete.Add(key);
        }
        // Every matching row is returned; no count limit applies here.
        return autoComplete.ToArray();
    }
    [WebMethod]
    public string[] GetCompletionList(string prefixText,int count)
    {
        List<string> SpecName = new List<String>();
        dbobj.dbManager.Open();
        try
        {
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 2, "Input", 0);
            dbobj.dbManager.AddParameters(1, "@SpecID", count, "Input", 0);
            dbobj.dbManager.AddParameters(2, "@SpecNm", prefixText, "Input", 0);
            dbobj.dbManager.AddParameters(3, "@SpecDescription","temp" , "Input", 0);
            // Here @ResultId is declared with the string placeholder and size 150, unlike the
            // integer form used in other methods.
            dbobj.dbManager.AddParameters(4, "@ResultId", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
            DataSet myds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbSpecification");
            // Tables[0] requires at least one result set; with none, indexing throws, and the
            // finally still closes the connection.
            for (int i = 0; i < myds.Tables[0].Rows.Count; i++)
            {
                string key = AutoCompleteExtender.CreateAutoCompleteItem(myds.Tables[0].Rows[i]["SpecNm"].ToString(), myds.Tables[0].Rows[i]["SpecID"].ToString());
                SpecName.Add(key);
            }
        }
        finally
        {
            dbobj.dbManager.Close();
            dbobj.dbManager.Dispose();
        }
        return SpecName.ToArray();

        }
    [WebMethod]
    public string GetParaList(string strspecid,string gradecode)
    {
        // Parsed before any database work, so non-numeric text throws FormatException with no
        // connection opened.
        int specID = Convert.ToInt32(strspecid);
        ArrayList strpara = new ArrayList();
        DataSet myds = new DataSet();
        // With specID 0 or an empty gradecode, nothing is queried and the XML of an empty DataSet
        // is returned; a null gradecode passes this test, since only the empty string is compared.
        if (specID != 0 && gradecode != "")
        {
            dbobj.dbManager.Open();
            try
            {
                dbobj.dbManager.CreateParameters(9);
                dbobj.dbManager.AddParameters(0, "@flag", 12, "Input", 0);
                // @GradeID is fixed at 1; the caller's inputs reach the procedure only as @SpecID
                // and @GradeCode.
                dbobj.dbManager.AddParameters(1, "@GradeID", "1", "Input", 0);
                dbobj.dbManager.AddParameters(2, "@SpecID", specID, "Input", 0);
            
                dbobj.dbManager.AddParameters(3, "@TestTypeID", "0", "Input", 0);
                dbobj.dbManager.AddParameters(4, "@GradeCode",gradecode, "Input", 0);
          
          
                dbobj.dbManager.AddParameters(5, "@GradeDescription", "", "Input", 0);
                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", "Output", 150);
                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", "Output", 150);
                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", "Output", 150);
                myds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
                // Collects each distinct ParaID as a string; ArrayList.Contains compares by value,
                // so rows with ParaID 4, 4, 7 give 4 and 7.
                for (int i = 0; i < myds.Tables[0].Rows.Count; i++)
                {
                    if (!strpara.Contains(Convert.ToString(myds.Tables[0].Rows[i]["ParaID"])))
                    {
                        strpara.Add(Convert.ToString(myds.Tables[0].Rows[i]["ParaID"]));
                    }
                }
            }
            finally
            {
                dbobj.dbManager.Close();
                dbobj.dbManager.Dispose();
            }
            }
        // The returned XML is built from myds, so it holds every row, repeated ParaIDs included.
        return myds.GetXml();
        }

    /// <summary>
    /// Resolves the specification name to its SpecID, then fetches grade rows for that id, grade
    /// code and parameter name; if the name is empty or resolves to 0, the XML of an empty DataSet
    /// comes back.
    /// </summary>
    [WebMethod]
    public string CheckDefaultPara(string strspeciification,string gradecode,string paranm)
    {
       DataSet myds = new DataSet();  
int specID = 0;
// Only the empty string skips the lookup; null goes through to the procedure as @SpecNm.
if (strspeciification != ""){
         dbobj.dbManager.Open();
         try
         {
                dbobj.dbManager.CreateParameters(7);
                dbobj.dbManager.AddParameters(0, "@flag", 8, "Input", 0);
                dbobj.dbManager.AddParameters(1, "@SpecID", 0, "Input", 0);
                dbobj.dbManager.AddParameters(2, "@SpecNm", strspeciification, "Input", 0);
                dbobj.dbManager.AddParameters(3, "@SpecDescription", "", "Input", 0);
                dbobj.dbManager.AddParameters(4, "@ResultId", 0, "Output", 0);
                dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
                dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
                // @flag 8 with the name in @SpecNm is run as a scalar query; Convert.ToInt32 maps
                // a null scalar to 0, which causes the second query below to be skipped.
                specID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));
         }
         finally
         {
             dbobj.dbManager.Close();
             dbobj.dbManager.Dispose();
         }
    }
            // Runs only for a nonzero SpecID, opening dbManager again for a second procedure call.
            if (specID != 0)
            {
                //************To get the default set of PARAMETERS for that enquiry
                dbobj.dbManager.Open();
                try
                {
                    dbobj.dbManager.CreateParameters(9);
                    dbobj.dbManager.AddParameters(0, "@flag", 19, "Input", 0);
                    dbobj.dbManager.AddParameters(1, "@GradeID", 0, "Input", 0);
                    dbobj.dbManager.AddParameters(2, "@SpecID", specID, "Input", 0);
                    dbobj.dbManager.AddParameters(3, "@TestTypeID", 0, "Input", 0);
                    dbobj.dbManager.AddParameters(4, "@GradeCode", gradecode, "Input", 0);
                    // paranm is passed in the @GradeDescription slot under @flag 19.
                    dbobj.dbManager.AddParameters(5, "@GradeDescription", paranm, "Input", 0);
                    dbobj.dbManager.AddParameters(6, "@ResultId", 0, "Output", 0);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", "Output", 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", "Output", 150);
                    myds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
                }
                finally
                {
                    dbobj.dbManager.Close();
                    dbobj.dbManager.Dispose();
                }
            }return myds.GetXml();
    }
    [WebMethod]
    public bool CheckResultEnteredPara(string itemid, string testid, string paranm)
    {
        int paraid = 0;
        bool success = false;
        dbobj.dbManager.Open();
        try
        {
            dbobj.dbManager.CreateParameters(11);
            dbobj.dbManager.AddParameters(0, "@flag", 20, "Input", 0);
            // Both ids are parsed inside the try; null becomes 0, and non-numeric text throws
            // FormatException before the procedure runs.
            dbobj.dbManager.AddParameters(1, "@TestID", Convert.ToInt32(testid), "Input", 0);
            dbobj.dbManager.AddParameters(2, "@ItemID", Convert.ToInt32(itemid), "Input", 0);
            dbobj.dbManager.AddParameters(3, "@ParaID", 0, "Input", 0);
            dbobj.dbManager.AddParameters(4, "@TestTypeID", "0", "Input", 0);
            dbobj.dbManager.AddParameters(5, "@SampleIterationNo", "0", "Input", 0);
            dbobj.dbManager.AddParameters(6, "@Result", "", "Input", 0);
            dbobj.dbManager.AddParameters(7, "@Remark", paranm, "Input", 0);
            dbobj.dbManager.AddParameters(8, "@ResultId", 0, "Output", 0);
            dbobj.dbManager.AddParameters(9, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(10, "@OutParaTable", "inoutparam", "Output", 150);
            // A null scalar converts to 0.
            paraid = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSampleTestDetails"));
        }
        finally
        {
            dbobj.dbManager.Close();
            dbobj.dbManager.Dispose();
        }
        // Any nonzero value, negative included, gives true; a scalar of 5 returns true, while no
        // row returns false.
        if (paraid == 0)
        {
            success = false;
        }
        else
        {
            success = true;
        }
        return success;
    }
}
