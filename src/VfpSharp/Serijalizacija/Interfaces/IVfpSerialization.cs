/*
 * Contract for turning a value of T into a string and back, directly or through a file.
 */
namespace VfpSharp.Serijalizacija.Interfaces
{
    public interface IVfpSerialization<T>
    {
        string Serialize(T data);
        string SerializeToFile(T data, string filename);
        T Deserialize(string str);
        T DeserializeFromFile(string filename);
    }
}
