using System.IO;
using VfpSharp.Global;
using Xunit;

namespace VfpSharp.Tests;

public class FileUtilsTests
{
    [Fact]
    public void WritesAppendsAndReadsBack()
    {
        string file = Path.GetTempFileName();
        FileUtils.StrToFile("something longer", file);
        FileUtils.StrToFile("Šifra", file);
        FileUtils.AppendToFile("red", file);
        Assert.Equal("Šifrared" + System.Environment.NewLine, FileUtils.FileToStr(file));
        File.Delete(file);
    }
}
