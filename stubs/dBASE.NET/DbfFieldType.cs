// Stand-in for the dBASE.NET package, which no registry here serves: only what VfpSharp calls.
namespace dBASE.NET
{
    /// <summary>
    /// Each value is the type letter stored in the field descriptor; a letter not named here
    /// still reads as that letter cast to this type.
    /// </summary>
    public enum DbfFieldType
    {
        Character = 'C',
        Numeric = 'N',
        Integer = 'I',
        Float = 'F',
        Date = 'D',
        Logical = 'L',
        Memo = 'M',
        DateTime = 'T'
    }
}
