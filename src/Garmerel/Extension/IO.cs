/*
 * Turns an object graph into bytes with BinaryFormatter and back through a MemoryStream.
 * FromByteArray rewinds the stream to position 0 after writing, or Deserialize would start reading
 * at the end.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Garmerel.Extension
{
    public static class IO
    {
        public static byte[] ToByteArray(object obj)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }

        public static T FromByteArray<T>(byte[] byteArray)
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            ms.Write(byteArray, 0, byteArray.Length);
            ms.Position = 0;
            return (T)bf.Deserialize(ms);
        }
    }
}
