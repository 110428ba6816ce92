using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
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
                // ToArray returns only the bytes written, with no unused tail from the stream's
                // buffer.
                return stream.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            // Only reading goes through the binder, and Serialize writes any serializable type, so
            // a Version is written but refused here. Empty data throws, and so does a result of
            // another type than T, at the cast.
            using (var stream = new MemoryStream(data))
                return (T)new BinaryFormatter { Binder = new KnownTypes() }.Deserialize(stream);
        }

        /// <summary>
        /// Lets through only the types that cross: this library's and Emgu CV's, primitives, strings, the rectangles
        /// and bitmaps of image overlays, and arrays and lists of them; any other type named in the bytes is refused
        /// </summary>
        private sealed class KnownTypes : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Throwing on a name that does not resolve keeps a null type from reaching the
                // check.
                var type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!Known(type)) throw new SerializationException("Type not allowed: " + type);
                return type;
            }

            private static bool Known(Type type)
            {
                if (type.IsArray) return Known(type.GetElementType());
                // List<int> passes but List<Version> does not: every type argument must pass as
                // well as the definition.
                if (type.IsGenericType && !type.GetGenericArguments().All(Known)) return false;
                var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
                return definition.IsPrimitive || definition == typeof(string) || definition == typeof(List<>)
                    || definition == typeof(System.Drawing.RectangleF) || definition == typeof(System.Drawing.Bitmap)
                    || definition.Assembly == typeof(BinarySerializer).Assembly || definition.Assembly == typeof(Emgu.CV.Mat).Assembly;
            }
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
