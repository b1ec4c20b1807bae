/*
 * Reads whole text files into strings and writes strings to files. FileToStrAnsi decodes with
 * Windows-1250 unless a byte order mark says otherwise, while FileToStr uses File.OpenText's
 * UTF-8. StrToFile always replaces the file's contents, and AppendToFile adds a line at its end.
 */
using System.IO;
using System.Text;

namespace VfpSharp.Global
{
    public static class FileUtils
    {
        #region Upiši string u File ili Ucitaj iz File string
        public static string FileToStrAnsi(string fileName)
        {
            string str = "";
            // Windows-1250 is the fallback only; a byte order mark, when present, overrides it.
            using (var sr = new StreamReader(fileName, CodePagesEncodingProvider.Instance.GetEncoding(1250),true))
            {
                str = sr.ReadToEnd();
            }
            return str;
        }
        public static string FileToStr(string fileName)
        {
            string str = "";
            using (var sr = File.OpenText(fileName))
            {
                str = sr.ReadToEnd();
            }
            return str;
        }
        public static void StrToFile(string cExpression, string cFileName)
        {
            // FileMode.CreateNew throws if the file exists, so any old file must be deleted first.
            if (File.Exists(cFileName))
            {
                File.Delete(cFileName);

            }
            FileStream fos = new FileStream(cFileName, FileMode.CreateNew, FileAccess.ReadWrite);
            StreamWriter wtr = new StreamWriter(fos);
            wtr.Write(cExpression);
            wtr.Flush();
            wtr.Close();
            fos.Close();
        }
        public static void AppendToFile(string cExpression, string cFileName)
        {

            using (StreamWriter w = new StreamWriter(cFileName, true))
            {
                // Each call adds a line break after the text and creates the file if it is
                // missing.
                w.WriteLine(cExpression);
            }

        }
        #endregion
    }
}
