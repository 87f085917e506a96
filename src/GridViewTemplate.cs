using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
public class GridViewTemplate : ITemplate
{
    //A variable to hold the type of ListItemType.
    ListItemType _templateType;
    /// <summary>
    /// cnt is never changed here, so every textbox ID ends in 1. Within a row, the IDs differ only
    /// by column name.
    /// </summary>
    int cnt;
    //A variable to hold the column name.
    string _columnName;

    //Constructor where we define the template type and column name.
    public GridViewTemplate(ListItemType type, string colname)
    {
        //Stores the template type.
        _templateType = type;

        //Stores the column name.
        _columnName = colname;

    }

    /// <summary>
    /// The grid calls this once per header, item or footer cell of the column. The switch picks the
    /// control that fits that cell kind.
    /// </summary>
    void ITemplate.InstantiateIn(System.Web.UI.Control container)
    {
        switch (_templateType)
        {
            case ListItemType.Header:
                //Creates a new label control and add it to the container.
                Label lbl = new Label(); //Allocates the new label object.
                lbl.Style.Add("text-align", "Center");
                lbl.Text = _columnName; //Assigns the name of the column in the lable.
                container.Controls.Add(lbl); //Adds the newly created label control to the container.
                break;
            case ListItemType.Item:
                //Creates a new text box control and add it to the container.

                TextBox tb1 = new TextBox(); //Allocates the new text box object.
                tb1.ID = "txt" + _columnName + (cnt + 1).ToString();
                // These five columns are drawn borderless and transparent so they read like plain
                // text. The narrower 50px width applies only to the numeric and serial columns.
                if (_columnName == "SrNo" || _columnName == "ParaName" || _columnName == "MinVal" || _columnName == "MaxVal" || _columnName == "Remark")
                {
                    tb1.BorderStyle = BorderStyle.None;
                    tb1.BackColor = System.Drawing.Color.Transparent;
                    tb1.Width = 100;
                    if (_columnName == "SrNo" || _columnName == "MinVal" || _columnName == "MaxVal")
                    {
                        tb1.Width = 50;
                        tb1.Style.Add("text-align", "Center");
                    }
                }
                tb1.DataBinding += new EventHandler(tb1_DataBinding); //Attaches the data binding event.
                // Columns is set after the width rules and applies to every item textbox.
                tb1.Columns = 4;
                container.Controls.Add(tb1); //Adds the newly created text box control to the container.
                break;

            case ListItemType.Footer:
                // The footer checkbox ID holds only the column name, so it is unique per column as
                // long as column names are unique.
                CheckBox chk = new CheckBox();
                chk.ID = "Chk" + _columnName;
                container.Controls.Add(chk);
                break;

        }
    }

    //The data binding event where we extract the data for the current row from the data source
    //and assign it to the newly created template column textboxes.
    private void tb1_DataBinding(object sender, EventArgs e)
    {
        //Retrieves the text box control that raised the databinding event.
        TextBox target = (TextBox)sender;

        //Retrieves the row object that owns the current textbox control.
        GridViewRow row = (GridViewRow)target.NamingContainer;

        //Retrieve's the Item property of the current row and the value of the column referenced for text box and assign them to
        //the Text Property of the newly created text box control.
        object value = DataBinder.Eval(row.DataItem, _columnName);

        //Assigns the value from the data source to the text box in the column.
        if (value != DBNull.Value)
        {
            // A null value (as opposed to DBNull) would throw at this call. DBNull leaves the
            // textbox empty.
            target.Text = value.ToString();
        }

    }


}
