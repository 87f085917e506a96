/*
 * Tests GridDecorator.MergeRows and GridViewTemplate on GridViews that are bound in memory to a
 * DataTable, with no database. Bind puts each value into the tested column and the row's index
 * into an "Other" column, so cells in the second column always differ.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Xunit;

public class GridTests
{
    static GridView Bind(GridView grid, string column, params object[] values)
    {
        DataTable table = new DataTable();
        table.Columns.Add(column);
        table.Columns.Add("Other");
        for (int i = 0; i < values.Length; i++)
            table.Rows.Add(values[i], i);
        grid.DataSource = table;
        grid.DataBind();
        return grid;
    }

    [Fact]
    public void MergeRowsMergesEqualCellsOfAColumn()
    {
        GridView grid = Bind(new GridView(), "Spec", "IS 2062", "IS 2062");
        GridDecorator.MergeRows(grid);
        // Two equal cells: the top one spans both rows and the lower one is hidden, while the
        // differing Other cell beside it stays visible.
        Assert.Equal(2, grid.Rows[0].Cells[0].RowSpan);
        Assert.False(grid.Rows[1].Cells[0].Visible);
        Assert.True(grid.Rows[1].Cells[1].Visible);
    }

    [Fact]
    public void MergeRowsSpansThreeEqualCellsFromTheTopRow()
    {
        GridView grid = Bind(new GridView(), "Spec", "A", "A", "A");
        GridDecorator.MergeRows(grid);
        Assert.Equal(3, grid.Rows[0].Cells[0].RowSpan);
        Assert.False(grid.Rows[1].Cells[0].Visible);
        Assert.False(grid.Rows[2].Cells[0].Visible);
    }

    [Fact]
    public void MergeRowsLeavesASingleRowUnchanged()
    {
        GridView grid = Bind(new GridView(), "Spec", "A");
        GridDecorator.MergeRows(grid);
        // 0 is a cell's RowSpan when nothing has set it, so a lone row is left untouched.
        Assert.Equal(0, grid.Rows[0].Cells[0].RowSpan);
        Assert.True(grid.Rows[0].Cells[0].Visible);
    }

    static GridView TemplateGrid(params object[] values)
    {
        // With AutoGenerateColumns off, the template column is the only one, at cell 0; ShowFooter
        // makes FooterRow exist for the check box.
        GridView grid = new GridView { AutoGenerateColumns = false, ShowFooter = true };
        grid.Columns.Add(new TemplateField
        {
            HeaderTemplate = new GridViewTemplate(ListItemType.Header, "ParaName"),
            ItemTemplate = new GridViewTemplate(ListItemType.Item, "ParaName"),
            FooterTemplate = new GridViewTemplate(ListItemType.Footer, "ParaName"),
        });
        return Bind(grid, "ParaName", values);
    }

    [Fact]
    public void GridViewTemplateGivesLabelTextBoxAndCheckBox()
    {
        GridView grid = TemplateGrid("Tensile");
        Assert.Equal("ParaName", grid.HeaderRow.Cells[0].Controls.OfType<Label>().Single().Text);
        TextBox box = grid.Rows[0].Cells[0].Controls.OfType<TextBox>().Single();
        Assert.Equal("Tensile", box.Text);
        Assert.Equal("txtParaName1", box.ID);
        Assert.Equal("ChkParaName", grid.FooterRow.Cells[0].Controls.OfType<CheckBox>().Single().ID);
    }

    [Fact]
    public void GridViewTemplateLeavesTheTextBoxEmptyForDBNull()
    {
        GridView grid = TemplateGrid(DBNull.Value);
        // A DBNull value must give empty text rather than an exception or the text of DBNull.
        Assert.Equal("", grid.Rows[0].Cells[0].Controls.OfType<TextBox>().Single().Text);
    }
}
