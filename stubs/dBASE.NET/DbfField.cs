// Stand-in for the dBASE.NET package, which no registry here serves: only what VfpSharp calls.
namespace dBASE.NET
{
    public class DbfField
    {
        public DbfField(string name, DbfFieldType type, byte length, byte precision)
        {
            Name = name;
            Type = type;
            Length = length;
            Precision = precision;
        }

        public string Name { get; }
        public DbfFieldType Type { get; }
        internal byte Length { get; set; }
        internal byte Precision { get; }
        /// <summary>Where the field starts in a record; byte 0 is the deletion flag.</summary>
        internal int Offset { get; set; }
    }
}
