<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%-- The example of the two GridView helpers on a small table: GridDecorator.MergeRows merges the equal cells of the
     first grid; GridViewTemplate gives the second grid's columns their header label, item text box and footer check box. --%>
<script runat="server">
    static DataTable Table()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Specification");
        table.Columns.Add("ParaName");
        table.Columns.Add("MinVal");
        table.Rows.Add("IS 2062", "Tensile", "410");
        table.Rows.Add("IS 2062", "Yield", "250");
        table.Rows.Add("IS 1786", "Tensile", DBNull.Value);
        return table;
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        foreach (string column in new[] { "ParaName", "MinVal" })
            Templated.Columns.Add(new TemplateField
            {
                HeaderTemplate = new GridViewTemplate(ListItemType.Header, column),
                ItemTemplate = new GridViewTemplate(ListItemType.Item, column),
                FooterTemplate = new GridViewTemplate(ListItemType.Footer, column),
            });
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Merged.DataSource = Table();
        Merged.DataBind();
        GridDecorator.MergeRows(Merged);
        Templated.DataSource = Table();
        Templated.DataBind();
    }
</script>
<html>
<head><title>GridView helpers</title></head>
<body>
    <form runat="server">
        <h3>GridDecorator.MergeRows</h3>
        <asp:GridView ID="Merged" runat="server" />
        <h3>GridViewTemplate</h3>
        <asp:GridView ID="Templated" runat="server" AutoGenerateColumns="false" ShowFooter="true">
            <Columns><asp:BoundField DataField="Specification" HeaderText="Specification" /></Columns>
        </asp:GridView>
    </form>
</body>
</html>
