using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalbetoAvision
{
    /// <summary>
    /// Turns the objects that cross between the camera controller and its clients into bytes and back
    /// </summary>
    public static class BinarySerializer
    {
        public static byte[] Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
                return (T)new BinaryFormatter().Deserialize(stream);
        }
    }

    /// <summary>
    /// A result of one triggered inspection
    /// </summary>
    [Serializable]
    public class VisionResult
    {
    }
}
