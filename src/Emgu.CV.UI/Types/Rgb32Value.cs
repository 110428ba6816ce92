using System;
using Emgu.CV.Structure;

namespace Emgu.CV.UI
{
    /// <summary>
    /// A colour: blue, green, red and alpha, 8 bits each
    /// </summary>
    [Serializable]
    public struct Rgb32Value
    {
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;

        public Rgb32Value(byte red, byte green, byte blue, byte alpha = 255)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        /// <summary>
        /// From a pixel of a Bgr image: channel 0 is blue
        /// </summary>
        public Rgb32Value(MCvScalar scalar) : this((byte)scalar.V2, (byte)scalar.V1, (byte)scalar.V0) { }

        public Rgb32Value(PixelValue pixel) : this(pixel.Color.Red, pixel.Color.Green, pixel.Color.Blue, pixel.Color.Alpha) { }

        public static Rgb32Value BlackColor => new Rgb32Value(0, 0, 0);
        public static Rgb32Value WhiteColor => new Rgb32Value(255, 255, 255);
        public static Rgb32Value RedColor => new Rgb32Value(255, 0, 0);
        public static Rgb32Value GreenColor => new Rgb32Value(0, 255, 0);
        public static Rgb32Value TransparentColor => new Rgb32Value(0, 0, 0, 0);

        public System.Drawing.Color Color => System.Drawing.Color.FromArgb(Alpha, Red, Green, Blue);

        /// <summary>
        /// For cvSet2D and SetValue on a Bgr image: channel 0 is blue
        /// </summary>
        public MCvScalar Scalar => new MCvScalar(Blue, Green, Red);

        /// <summary>
        /// The inverse colour, drawn over a pixel so that it stays visible
        /// </summary>
        public Rgb32Value ReversibleColor => new Rgb32Value((byte)(255 - Red), (byte)(255 - Green), (byte)(255 - Blue));

        /// <summary>
        /// Black on a light colour, white on a dark one
        /// </summary>
        public Rgb32Value ContrastingColor => 0.299 * Red + 0.587 * Green + 0.114 * Blue >= 128 ? BlackColor : WhiteColor;

        public static bool operator ==(Rgb32Value a, Rgb32Value b) => a.Equals(b);

        public static bool operator !=(Rgb32Value a, Rgb32Value b) => !a.Equals(b);

        public override bool Equals(object obj) => obj is Rgb32Value v && v.Red == Red && v.Green == Green && v.Blue == Blue && v.Alpha == Alpha;

        public override int GetHashCode() => Blue | Green << 8 | Red << 16 | Alpha << 24;
    }
}
