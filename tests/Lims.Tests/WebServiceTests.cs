/*
 * Calls each WebService method on the rows of testdata.sql and checks its output. DataSet results
 * are XML strings that the tests search by substring, and autocomplete results are JSON pairs
 * holding text and value. The last test calls several methods over 101 fresh services each, to
 * show that every call releases its connection, including one that throws.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Jobs 1 to 9 through WebService, on the rows of testdata.sql, reached through the SQL Server stand-in.
public class WebServiceTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own service.
    /// </summary>
    private readonly WebService service = new WebService();

    [Fact]
    public void HelloWorld()
    {
        Assert.Equal("Hello World", service.HelloWorld());
    }

    [Fact]
    public void FetchOneCustomerGivesThatCustomer()
    {
        string xml = service.FetchOneCustomer("1");
        Assert.Contains("<CustID>1</CustID>", xml);
        Assert.Contains("<CustNm>Acme Metals</CustNm>", xml);
    }

    [Fact]
    public void FetchChallanGivesThatChallan()
    {
        string xml = service.FetchChallan("1");
        Assert.Contains("<Cust_Challanno>C-77</Cust_Challanno>", xml);
        // Only the date and time are matched, because DataSet XML can follow them with the local
        // time-zone offset.
        Assert.Contains("<ChallanDate>2026-12-01T10:30:00", xml);
    }

    [Fact]
    public void FetchChallanItemGivesThatItem()
    {
        Assert.Contains("<ItemNm>Round bar</ItemNm>", service.FetchChallanItem("1"));
    }

    [Fact]
    public void FetchSpecificationGivesEachSpecificationStartingWithThePrefix()
    {
        string[] items = service.FetchSpecification("IS");
        Assert.Equal(2, items.Length);
        // First holds the specification name, and Second holds its ID as text.
        Assert.Contains("{\"First\":\"IS 2062\",\"Second\":\"1\"}", items);
        Assert.Contains("{\"First\":\"IS 1786\",\"Second\":\"2\"}", items);
    }

    [Fact]
    public void GetCompletionListGivesAtMostCountItems()
    {
        // With count 1 only the IS 1786 pair is expected, although FetchSpecification("IS") gives
        // IS 2062 as well.
        Assert.Equal(new[] { "{\"First\":\"IS 1786\",\"Second\":\"2\"}" }, service.GetCompletionList("IS", 1));
    }

    [Fact]
    public void GetParaListGivesTheGradesParameters()
    {
        string xml = service.GetParaList("1", "E250");
        Assert.Contains("<ParaID>1</ParaID>", xml);
        Assert.Contains("<ParaID>2</ParaID>", xml);
    }

    [Theory]
    [InlineData("0", "E250")]
    [InlineData("1", "")]
    public void GetParaListWithoutSpecOrGradeGivesAnEmptyDataSet(string specId, string gradeCode)
    {
        // A spec ID of "0" or an empty grade code must give a DataSet with no tables, which
        // serializes to the bare element.
        Assert.Equal("<NewDataSet />", service.GetParaList(specId, gradeCode));
    }

    [Fact]
    public void CheckDefaultParaGivesTheNamedParameter()
    {
        string xml = service.CheckDefaultPara("IS 2062", "E250", "Yield");
        Assert.Contains("<ParaName>Yield</ParaName>", xml);
        Assert.DoesNotContain("Tensile", xml);
    }

    [Fact]
    public void CheckDefaultParaWithoutSpecificationGivesAnEmptyDataSet()
    {
        Assert.Equal("<NewDataSet />", service.CheckDefaultPara("", "E250", "Yield"));
    }

    [Fact]
    public void CheckResultEnteredParaTellsWhetherAResultIsEntered()
    {
        Assert.True(service.CheckResultEnteredPara("1", "1", "Tensile"));
        Assert.False(service.CheckResultEnteredPara("1", "1", "Yield"));
    }

    [Fact]
    public void EachCallGivesItsConnectionBack()
    {
        // The services stay alive, so a connection that one leaves open is never reclaimed; the pool holds 100.
        List<WebService> services = new List<WebService>();
        // Assert.Throws returns the exception, so the last entry also fits Func<WebService,
        // object>. "C-77" is a challan number, not an ID, and is expected to throw
        // FormatException.
        Func<WebService, object>[] calls =
        {
            s => s.FetchOneCustomer("1"), s => s.FetchChallan("1"), s => s.FetchChallanItem("1"),
            s => s.GetCompletionList("IS", 1), s => s.GetParaList("1", "E250"),
            s => Assert.Throws<FormatException>(() => s.FetchChallan("C-77"))
        };
        foreach (Func<WebService, object> call in calls)
            for (int i = 0; i <= 100; i++)
            {
                services.Add(new WebService());
                call(services[services.Count - 1]);
            }
    }
}
