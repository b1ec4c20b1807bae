using System.Text;

namespace VfpLibrary.Extensions.Strings
{
    public static class StringUtil
    {
        /// <summary>
        /// Visual FoxPro's CHRTRAN: each character of expression that occurs in search is replaced
        /// by the character at the same position in replacement, or removed when replacement is
        /// shorter. Example: ChrTran("a-b.c", "-.", "_") gives "a_bc".
        /// </summary>
        public static string ChrTran(string expression, string search, string replacement)
        {
            var sb = new StringBuilder(expression.Length);
            foreach (char c in expression)
            {
                int i = search.IndexOf(c);
                if (i < 0)
                    sb.Append(c);
                else if (i < replacement.Length)
                    sb.Append(replacement[i]);
            }
            return sb.ToString();
        }
    }
}
