/*
 * Deep-copies an object by serializing its whole graph to a memory stream with BinaryFormatter and
 * reading it back; a null source gives default(T).
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BoardUtilities
{
    /// <summary>
    /// Deep copies of serializable objects.
    /// </summary>
    public static class Cloner
    {
        public static T Clone<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                // Rewind first, or Deserialize would start reading at the end of the data just
                // written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
