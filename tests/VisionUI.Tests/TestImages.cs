using System;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Emgu.CV.UI.Overlay;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisionUI.Tests
{
    /// <summary>
    /// All tests in the assembly run one at a time, set by the CollectionBehavior attribute.
    /// </summary>
    internal static class TestImages
    {
        /// <summary>
        /// An image whose pixel (x, y) is red x, green y, blue 7, so that a read pixel tells where it was read
        /// </summary>
        public static VisionImage Positions(int width = 100, int height = 100)
        {
            var image = new VisionImage { Image = new Image<Bgr, byte>(width, height) };
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    image.SetPixel(new PointContour(x, y), new PixelValue(new Rgb32Value((byte)x, (byte)y, 7)));
            return image;
        }

        public static VisionImage Filled(int width, int height, Rgb32Value color)
        {
            var image = new VisionImage { Image = new Image<Bgr, byte>(width, height) };
            image.FillImage(new PixelValue(color));
            return image;
        }
    }
}
