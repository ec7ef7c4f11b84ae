/*
 * Makes a deep copy by serializing the value with BinaryFormatter into memory and reading it back.
 * The type and everything it references must be serializable, or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PartsDesignControl.DrawingItems
{
    public static class DrawingItemsExtensionMethods
    {
        public static T Copy<T>(this T a)
        {
            using (var memoryStream = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(memoryStream, a);
                // Rewinds the stream so deserialization reads from the start.
                memoryStream.Position = 0;
                var datacopy = (T)bf.Deserialize(memoryStream);
                return datacopy;
            }
        }
    }
}
