/*
 * Tests TableExt: objects to a DataTable, the table as tab-delimited text with escapes and caret
 * date literals, and names cleaned into field names.
 */
using System;
using System.Data;
using VfpSharp.Ekstenzije;
using Xunit;

namespace VfpSharp.Tests;

public class TableExtTests
{
    private class Row
    {
        public string Name { get; set; }
        public DateTime? When { get; set; }
        public int Qty { get; set; }
    }

    [Fact]
    public void ObjectListBecomesTabDelimitedTextWithVfpDates()
    {
        var rows = new[]
        {
            new Row { Name = "a\tb", When = new DateTime(2021, 3, 5, 14, 7, 9), Qty = 2 },
            new Row { Name = "x", When = null, Qty = 3 }
        };
        DataTable table = rows.ToDataTable("rows");
        Assert.Equal(typeof(DateTime), table.Columns["When"].DataType);
        // A nullable DateTime becomes a DateTime column, and null becomes DBNull.
        Assert.Equal(DBNull.Value, table.Rows[1]["When"]);

        string nl = Environment.NewLine;
        // A tab in a cell is written as \t and a null date as an empty cell. The last row has no
        // newline.
        Assert.Equal("Name\tWhen\tQty" + nl + "a\\tb\t^2021-03-05T14:07:09\t2" + nl + "x\t\t3",
            table.GetTabDelimitedString(true).ToString());
        Assert.DoesNotContain("^", table.GetTabDelimitedString().ToString());
    }

    [Fact]
    public void CrLfIsEscapedAsOneUnitInCellsAndNames()
    {
        var table = new DataTable();
        table.Columns.Add("a\r\nb");
        table.Rows.Add("red1\r\nred2\nred3\rred4");
        // CR LF is one unit: one underscore in a name, \r\n in a cell. A lone LF or CR is escaped
        // on its own.
        Assert.Equal("a_b" + Environment.NewLine + "red1\\r\\nred2\\nred3\\rred4", table.GetTabDelimitedString().ToString());
    }

    [Theory]
    [InlineData("Šifra artikla", "Sifra_artikla")]
    [InlineData(" Cena (din.)/kom ", "Cena__din___kom")]
    [InlineData("a\tb\"c\\d", "a_b_c_d")]
    [InlineData("đak-čćž", "dak_ccz")]
    public void FieldNamesAreCleaned(string name, string expected)
    {
        // The name is trimmed, diacritics are dropped, and other non-letters become underscores.
        Assert.Equal(expected, TableExt.GetValidFieldName("\t", name));
    }
}
