/*
 * Converts a typed collection into a DataTable, and a DataTable into a tab-delimited text block
 * with a header row. ToDataTable reads T's property descriptors once: each property becomes a
 * column and each item becomes a row. GetTabDelimitedString walks the columns for the header,
 * passing each name through GetValidFieldName. It then walks every row, escaping line breaks and
 * tabs in each cell so a record stays on one line. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using VfpLibrary.Extensions.Strings;

namespace VfpSharp.Ekstenzije
{
    public static class TableExt
    {
        public static DataTable ToDataTable<T>(this IEnumerable<T> data, string name)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable(name);
            foreach (PropertyDescriptor prop in props)
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            foreach (T item in data)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in props)
                    row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
        public static StringBuilder GetTabDelimitedString(this DataTable dtData, bool VFPDate = false)
        {
            StringBuilder sbData = new StringBuilder();
            string sDelimiter = "\t";
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                string s = dtData.Columns[i].ColumnName;
                s = GetValidFieldName(sDelimiter, s);
                // No delimiter after the last column, so a row of n columns has n-1 tabs.
                if (i == dtData.Columns.Count - 1)
                    sbData.Append(s);
                else
                    sbData.Append(s + sDelimiter);
            }
            sbData.Append(Environment.NewLine);
            for (int row = 0; row < dtData.Rows.Count; row++)
            {
                for (int i = 0; i < dtData.Columns.Count; i++)
                {

                    // A DBNull cell turns into an empty string here.
                    string s = dtData.Rows[row][i].ToString();
                    Type t = dtData.Columns[i].DataType;

                    if (VFPDate)
                    {
                        // The value is checked as well as the column type, so a DBNull in a
                        // DateTime column stays empty. Example: 5 March 2021 14:07:09 becomes
                        // "^2021-03-05T14:07:09".
                        if ((t.ToString().ToLower() == "system.datetime" || t.ToString().ToLower() == "datetime") && dtData.Rows[row][i] is DateTime)
                        {
                            s = ((DateTime)dtData.Rows[row][i]).ToString("^yyyy-MM-ddTHH:mm:ss");
                        }
                    }
                    // "\r\n" must be escaped first; otherwise it would be escaped as two separate
                    // breaks.
                    s = s.Replace("\r\n", "\\r\\n");
                    s = s.Replace("\n", "\\n");
                    s = s.Replace("\r", "\\r");
                    s = s.Replace("\t", "\\t");
                    if (i == dtData.Columns.Count - 1)
                        sbData.Append(s.Replace(sDelimiter, ";"));
                    else
                        sbData.Append(s.Replace(sDelimiter, ";") + sDelimiter);
                }

                // The header line always gets a newline, even with zero rows, but the last data
                // row does not.
                if (row != dtData.Rows.Count - 1)
                    sbData.Append(Environment.NewLine);
            }

            return sbData;
        }
        // gpStr_VFPFieldBuffer
        public static string GetValidFieldName(string dlm, string fldname)
        {
            fldname = fldname.Trim();
            if (!string.IsNullOrEmpty(dlm))
            {
                fldname = fldname.Replace(dlm, ";");
            }
            fldname = fldname.Replace("\r\n", "_");
            fldname = fldname.Replace("\n", "_");
            // A lone carriage return becomes a space here, which the blank replacement below then
            // turns into an underscore.
            fldname = fldname.Replace("\r", " ");
            fldname = fldname.Replace("\t", "_");
            fldname = fldname.Replace('\r', '_');
            // replace blankovi
            fldname = fldname.Replace(' ', '_');
            // zamijeni srpske dijakritičke znakove
            fldname = StringUtil.ChrTran(fldname, "-ŠĐČĆŽšđčćž", "_SDCCZsdccz");
            //Replace nedopustene znake:!@#$%^&*()+-={}:|<>?;',./
            fldname = StringUtil.ChrTran(fldname, "!@#$%^&*()+-={}:|<>?;',./", "_________________________");
            fldname = fldname.Replace('"', '_');
            fldname = fldname.Replace("\\", "_");
            return fldname;
        }

    }

}
