/*
 * Round-trips JSON through DBF files in a temporary directory, then checks the readers that turn a
 * DBF back into JSON or a DataTable and the writers that turn JSON into tab, CSV or
 * custom-delimited text. Most tests start from the Dbf helper's two-row table, and FieldList
 * builds the field-list argument those readers accept. Each test gets its own temporary directory,
 * which Dispose deletes recursively. The JSON column names and values are kept as they stand,
 * because the assertions compare them exactly.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using VfpSharp.VfpData;
using Xunit;

namespace VfpSharp.Tests;

public class VfpDataHelperTests : IDisposable
{
    private const string Json = "[{\"id\":1,\"naziv\":\"Šećer\",\"cena\":120.50,\"aktivan\":true,\"napomena\":null}," +
                                "{\"id\":2,\"naziv\":\"Čaj\",\"cena\":89.99,\"aktivan\":false,\"napomena\":\"x\"}]";
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own directory.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(dir, true);

    private string Dbf()
    {
        string path = Path.Combine(dir, "artikli.dbf");
        // The array sits under "data", and the root path "/data/" with a trailing slash still
        // finds it.
        VfpDataHelper.JsonToDbf("{\"data\":" + Json + "}", path, "/data/");
        return path;
    }

    /// <summary>AFIELDS gives 18 entries a field; only the name, type, width and decimals vary here.</summary>
    private static string FieldList(params string[] fields) =>
        "[" + string.Join(",", fields.Select(f => f + ",false,false,\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",0,0")) + "]";

    [Fact]
    public void JsonToDbfAndBack()
    {
        // The null "napomena" comes back as an empty string, while the numbers keep their given
        // decimals, for example 120.50.
        Assert.Equal("[{\"id\":1,\"naziv\":\"Šećer\",\"cena\":120.50,\"aktivan\":true,\"napomena\":\"\"}," +
                     "{\"id\":2,\"naziv\":\"Čaj\",\"cena\":89.99,\"aktivan\":false,\"napomena\":\"x\"}]",
            VfpDataHelper.DbfToJson(Dbf(), null));

        string path = Path.Combine(dir, "vrednosti.dbf"), s100 = new string('a', 100), s300 = new string('b', 300);
        // Each pair is the JSON given and the JSON read back after writing the same file path
        // again, so every case overwrites the previous table.
        foreach (var (given, back) in new[]
        {
            ("[{\"n\":12.5},{\"n\":7.25}]", "[{\"n\":12.5},{\"n\":7.25}]"),
            ("[{\"n\":1.25},{\"n\":100}]", "[{\"n\":1.25},{\"n\":100}]"),
            ("[{\"d\":\"2024-02-10T14:07:09\"}]", "[{\"d\":\"2024-02-10T14:07:09\"}]"),
            ("[{\"d\":\"2024-02-10T14:07:09.1234567+01:00\"}]", "[{\"d\":\"2024-02-10T14:07:09.1234567+01:00\"}]"),
            ("[{\"a\":1,\"dugackonaziv\":\"x\"},{\"dugackonaziv\":\"y\"}]", "[{\"a\":1,\"field002\":\"x\"},{\"a\":null,\"field002\":\"y\"}]"),
            ($"[{{\"s\":\"{s100}\"}},{{\"s\":\"{s300}\"}}]", $"[{{\"s\":\"{s100}\"}},{{\"s\":\"{s300}\"}}]"),
            ("[{\"a\":\"x\",\"o\":{\"e\":1}},{\"a\":\"y\",\"o\":[1,2]}]", "[{\"a\":\"x\",\"o\":\"{\\\"e\\\":1}\"},{\"a\":\"y\",\"o\":\"[1,2]\"}]"),
            ("[{\"id\":1,\"ok\":true,\"s\":\"a\"},{\"id\":null,\"ok\":null,\"s\":null}]", "[{\"id\":1,\"ok\":true,\"s\":\"a\"},{\"id\":null,\"ok\":null,\"s\":\"\"}]"),
            ("[{\"ok\":null},{\"ok\":false}]", "[{\"ok\":null},{\"ok\":false}]"),
            ("[{\"x\":12345},{\"x\":\"ab\"}]", "[{\"x\":\"12345\"},{\"x\":\"ab\"}]")
        })
        {
            // Several cases show the write rules: a key missing from a row reads back as null, the
            // long name "dugackonaziv" in the second column comes back as "field002", nested
            // objects and arrays are stored as their JSON text, and a column with both 12345 and
            // "ab" becomes text.
            VfpDataHelper.JsonToDbf(given, path);
            // Null numbers and logicals stay null, but a null string becomes "", as in the first
            // assertion.
            Assert.Equal(back, VfpDataHelper.DbfToJson(path, null));
        }
    }

    [Fact]
    public void FieldListTakesLeadingColumnsByPositionAndNameMapRenames()
    {
        string dbf = Dbf();
        // The names are upper case, yet the JSON keeps the file's lower-case names, and "Šećer"
        // comes back whole at width 5.
        string fields = FieldList("\"ID\",\"N\",1,0", "\"NAZIV\",\"C\",5,0");
        Assert.Equal("[{\"id\":1,\"naziv\":\"Šećer\"},{\"id\":2,\"naziv\":\"Čaj\"}]", VfpDataHelper.DbfToJson(dbf, fields));
        // An empty field list keeps all columns, and the map entry "bad", which has no '=',
        // changes nothing while "id" becomes "Sifra".
        Assert.StartsWith("[{\"Sifra\":1,\"naziv\":\"Šećer\",\"cena\"", VfpDataHelper.DbfToJson(dbf, "", false, "id=Sifra,bad"));
        // The name map also applies to a field list, renaming the selected "id" column.
        Assert.Equal("[{\"InvoiceId\":1,\"naziv\":\"Šećer\"},{\"InvoiceId\":2,\"naziv\":\"Čaj\"}]", VfpDataHelper.DbfToJson(dbf, fields, false, "id=InvoiceId"));

        string outFile = Path.Combine(dir, "out.json");
        VfpDataHelper.DbfToJsonFile(dbf, outFile, fields, true);
        byte[] bytes = File.ReadAllBytes(outFile);
        // The first byte is '[', so the file has no byte-order mark in front of the JSON.
        Assert.Equal((byte)'[', bytes[0]);
        Assert.Contains("\n", File.ReadAllText(outFile));
    }

    [Fact]
    public void DbfToDataTableTypesOrdersAndRenamesColumns()
    {
        string dbf = Dbf();
        DataTable all = VfpDataHelper.DbfToDataTable(dbf, "", "naziv=Artikal");
        // The table takes its name from the file name without ".dbf".
        Assert.Equal("artikli", all.TableName);
        Assert.Equal(new[] { "id", "Artikal", "cena", "aktivan", "napomena" }, all.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Numeric columns come back as decimal and the logical column as bool.
        Assert.Equal(new[] { typeof(decimal), typeof(string), typeof(decimal), typeof(bool), typeof(string) }, all.Columns.Cast<DataColumn>().Select(c => c.DataType));
        Assert.Equal(89.99m, all.Rows[1]["cena"]);

        // The selection follows the list's order rather than the file's, and "NEMA", which the
        // file lacks, is dropped without an error.
        DataTable some = VfpDataHelper.DbfToDataTable(dbf, FieldList("\"AKTIVAN\",\"L\",1,0", "\"NEMA\",\"C\",1,0", "\"NAZIV\",\"C\",5,0"), "naziv=Artikal");
        Assert.Equal(new[] { "aktivan", "Artikal" }, some.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(new object[] { false, "Čaj" }, some.Rows[1].ItemArray);
    }

    [Fact]
    public void JsonToDelimitedFilesFollowRootAndFillGaps()
    {
        // Row 1 has a tab and quotes inside "b"; row 2 adds keys "c" and "d", so the header is the
        // union of keys in first-seen order.
        string json = "{\"data\":{\"items\":[{\"a\":1,\"b\":\"x\\ty, \\\"z\\\"\"},{\"a\":2.5,\"c\":true,\"d\":{\"e\":null}}]}}";
        string jsonFile = Path.Combine(dir, "in.json");
        File.WriteAllText(jsonFile, json);
        string tab = Path.Combine(dir, "out.txt"), csv = Path.Combine(dir, "out.csv");
        string nl = Environment.NewLine;

        VfpDataHelper.JsonToTabDelimitedFile(json, tab, "NULL", "/data/items");
        // The tab inside the value becomes a space, gaps get the "NULL" text, true becomes ".T."
        // and the nested object stays as JSON.
        string expected = "a\tb\tc\td" + nl + "1\tx y, \"z\"\tNULL\tNULL" + nl + "2.5\tNULL\t.T.\t{\"e\":null}" + nl;
        Assert.Equal(expected, File.ReadAllText(tab));
        // The root without a leading slash selects the same array.
        VfpDataHelper.JsonFileToTabDelimitedFile(jsonFile, tab, "NULL", "data/items");
        Assert.Equal(expected, File.ReadAllText(tab));

        VfpDataHelper.JsonToCSVFile(json, csv, "", "data/items");
        // With an empty null text, gaps are empty fields, and a value with a comma or quote is
        // quoted with its inner quotes doubled.
        expected = "a,b,c,d" + nl + "1,\"x y, \"\"z\"\"\",," + nl + "2.5,,.T.,{\"e\":null}" + nl;
        Assert.Equal(expected, File.ReadAllText(csv));
        VfpDataHelper.JsonFileToCSVFile(jsonFile, csv, "", "data/items");
        Assert.Equal(expected, File.ReadAllText(csv));
        // The fourth argument replaces the comma as delimiter.
        VfpDataHelper.JsonFileToDelimitedFile(jsonFile, csv, "", "|", "data/items");
        Assert.StartsWith("a|b|c|d" + nl, File.ReadAllText(csv));
    }

    [Fact]
    public void ErrorPaths()
    {
        string missing = Path.Combine(dir, "missing");
        string outFile = Path.Combine(dir, "out");
        Assert.Throws<FileNotFoundException>(() => VfpDataHelper.DbfToJson(missing, null));
        Assert.Throws<FileNotFoundException>(() => VfpDataHelper.DbfToDataTable(missing));
        Assert.Throws<FileNotFoundException>(() => VfpDataHelper.JsonFileToTabDelimitedFile(missing, outFile));
        Assert.Throws<FileNotFoundException>(() => VfpDataHelper.JsonFileToCSVFile(missing, outFile));
        Assert.Throws<FileNotFoundException>(() => VfpDataHelper.JsonFileToDelimitedFile(missing, outFile));
        // A root path that doesn't exist throws, and the message names that path.
        Assert.Contains("/nema", Assert.Throws<InvalidOperationException>(() => VfpDataHelper.JsonToDbf("{\"a\":[]}", outFile, "/nema")).Message);
        Assert.Contains("/nema", Assert.Throws<InvalidOperationException>(() => VfpDataHelper.JsonToCSVFile("{\"a\":[]}", outFile, "", "/nema")).Message);
        // Root "a" exists but its array is empty, and that also throws.
        Assert.Throws<InvalidOperationException>(() => VfpDataHelper.JsonToDbf("{\"a\":[]}", outFile, "a"));
        Assert.Throws<InvalidOperationException>(() => VfpDataHelper.JsonToTabDelimitedFile("[]", outFile));
        // Without a root, an object with no array in it is rejected.
        Assert.Throws<InvalidOperationException>(() => VfpDataHelper.JsonToDbf("{\"a\":1}", outFile));
        Assert.Throws<InvalidOperationException>(() => VfpDataHelper.JsonToTabDelimitedFile("{\"a\":1}", outFile));
    }
}
