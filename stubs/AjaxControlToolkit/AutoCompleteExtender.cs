// Stand-in for the AjaxControlToolkit package, which NuGet does not serve here: only the member that
// WebService calls. It builds the item string that the toolkit's autocomplete script reads.
using System.Web.Script.Serialization;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class AutoCompleteExtender
    {
        // The pair as JSON: the text under "First", the value under "Second".
        public static string CreateAutoCompleteItem(string text, string value)
        {
            return new JavaScriptSerializer().Serialize(new Pair(text, value));
        }
    }
}
