using System;

namespace Emgu.CV.UI
{
    /// <summary>
    /// The value of one pixel
    /// </summary>
    [Serializable]
    public struct PixelValue
    {
        public Rgb32Value Color;

        public PixelValue(Rgb32Value color)
        {
            Color = color;
        }
    }

    /// <summary>
    /// The values of a row of pixels, such as those along a line
    /// </summary>
    [Serializable]
    public class PixelValue1D
    {
        public Rgb32Value[] Rgb32;

        public PixelValue1D(Rgb32Value[] rgb32)
        {
            Rgb32 = rgb32;
        }

        /// <summary>
        /// The mean colour of the pixels; black when there are none
        /// </summary>
        public Rgb32Value Average
        {
            get
            {
                if (Rgb32.Length == 0)
                    return Rgb32Value.BlackColor;
                double r = 0, g = 0, b = 0, a = 0;
                foreach (var v in Rgb32)
                {
                    r += v.Red;
                    g += v.Green;
                    b += v.Blue;
                    a += v.Alpha;
                }
                int n = Rgb32.Length;
                return new Rgb32Value((byte)Math.Round(r / n), (byte)Math.Round(g / n), (byte)Math.Round(b / n), (byte)Math.Round(a / n));
            }
        }
    }

    /// <summary>
    /// The values of a block of pixels, [row, column]
    /// </summary>
    [Serializable]
    public class PixelValue2D
    {
        public Rgb32Value[,] Rgb32;

        public PixelValue2D(Rgb32Value[,] rgb32)
        {
            Rgb32 = rgb32;
        }
    }
}
