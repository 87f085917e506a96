/*
 * Declares a script-callable ASMX service with its own AccessDB field; its one method marked
 * WebMethod runs an empty try and disposes that object's dbManager in the finally.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
[System.Web.Script.Services.ScriptService]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class DB : System.Web.Services.WebService
{
      private AccessDB dbobj = new AccessDB();
	public DB()
	{
	}
    [WebMethod]
    private void AddCategory(string categoryName, string description)
    {
        try
        {
        }
        finally
        {
            // Runs even if the try block throws.
            dbobj.dbManager.Dispose();
        }
    }
}
