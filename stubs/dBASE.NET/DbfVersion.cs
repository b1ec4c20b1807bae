// Stand-in for the dBASE.NET package, which no registry here serves: only what VfpSharp calls.
namespace dBASE.NET
{
    /// <summary>
    /// Unknown lets Dbf.Write choose; it writes a Visual FoxPro table.
    /// </summary>
    public enum DbfVersion
    {
        Unknown = 0
    }
}
