/*
 * Checks that StrToFile overwrites, that AppendToFile adds text plus a newline, and that
 * FileToStrAnsi reads bytes without a byte order mark as Windows-1250 but honours a UTF-8 mark.
 */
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
        // The longer first text must not survive the second write.
        FileUtils.StrToFile("something longer", file);
        FileUtils.StrToFile("Šifra", file);
        FileUtils.AppendToFile("red", file);
        Assert.Equal("Šifrared" + System.Environment.NewLine, FileUtils.FileToStr(file));
        File.Delete(file);
    }

    [Fact]
    public void AnsiFileReadsAsWindows1250UnlessItHasAByteOrderMark()
    {
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, new byte[] { 0x8A, (byte)'i', 0xE8 });
        Assert.Equal("Šič", FileUtils.FileToStrAnsi(file));
        File.WriteAllText(file, "Šič", new System.Text.UTF8Encoding(true));
        Assert.Equal("Šič", FileUtils.FileToStrAnsi(file));
        File.Delete(file);
    }
}
