/*
 * Turns a value of T into indented JSON text with Newtonsoft.Json and back. The file methods only
 * move that text through FileUtils, so the file and string forms stay the same JSON.
 */
using Newtonsoft.Json;
using VfpSharp.Global;
using VfpSharp.Serijalizacija.Interfaces;

namespace VfpSharp.Serijalizacija
{
    /// <summary>
    /// JSON through Newtonsoft.Json, whose attributes the invoice model carries.
    /// </summary>
    public class InvoicesJsonSerializerProvider<T> : IVfpSerialization<T>
    {
        public string Serialize(T data)
        {
            return JsonConvert.SerializeObject(data, Formatting.Indented);
        }

        /// <summary>
        /// Returns the JSON it writes, so a caller gets the text without reading the file back.
        /// </summary>
        public string SerializeToFile(T data, string filename)
        {
            string json = Serialize(data);
            FileUtils.StrToFile(json, filename);
            return json;
        }

        public T Deserialize(string str)
        {
            return JsonConvert.DeserializeObject<T>(str);
        }

        public T DeserializeFromFile(string filename)
        {
            return Deserialize(FileUtils.FileToStr(filename));
        }
    }
}
