// Stand-in for the dBASE.NET package, which no registry here serves: only what VfpSharp calls.
using System.Collections.Generic;

namespace dBASE.NET
{
    /// <summary>
    /// One value a field, in the order of Dbf.Fields; null stands for a blank value.
    /// </summary>
    public class DbfRecord
    {
        public List<object> Data { get; } = new List<object>();
    }
}
