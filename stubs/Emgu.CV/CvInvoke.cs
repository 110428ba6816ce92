// Stand-in for Emgu CV's CvInvoke, which no registry serves here: the functions this project calls,
// done in managed code; files are read and written through System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        public static MCvScalar cvGet2D(CvArray arr, int row, int col) => arr.Get(row, col);

        public static void cvSet2D(CvArray arr, int row, int col, MCvScalar value) => arr.Set(row, col, value);

        /// <summary>Draws the outline of the rectangle, lines of the given thickness centred on its edges.</summary>
        public static void Rectangle(CvArray img, Rectangle rect, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected)
        {
            // The line type is ignored, and a negative thickness draws a thin outline here, unlike
            // OpenCV, which fills the rectangle.
            int half = thickness / 2;
            int left = rect.Left, top = rect.Top, right = rect.Right - 1, bottom = rect.Bottom - 1;
            for (int y = Math.Max(0, top - half); y <= Math.Min(img.Rows - 1, bottom + half); y++)
                for (int x = Math.Max(0, left - half); x <= Math.Min(img.Cols - 1, right + half); x++)
                {
                    bool nearVertical = Math.Abs(x - left) <= half || Math.Abs(x - right) <= half;
                    bool nearHorizontal = Math.Abs(y - top) <= half || Math.Abs(y - bottom) <= half;
                    if (nearVertical || nearHorizontal)
                        img.Set(y, x, color);
                }
        }

        /// <summary>Bilinear resize; dst may be src itself.</summary>
        public static void Resize(CvArray src, CvArray dst, Size dsize, double fx = 0, double fy = 0, Inter interpolation = Inter.Linear)
        {
            // fx, fy and the interpolation are ignored here, whereas OpenCV takes the size from fx
            // and fy when dsize is empty.
            int w = dsize.Width, h = dsize.Height, ch = src.Channels;
            var data = new byte[w * h * ch];
            double sx = (double)src.Cols / w, sy = (double)src.Rows / h;
            for (int y = 0; y < h; y++)
            {
                double fyPos = Math.Max(0, Math.Min(src.Rows - 1, (y + 0.5) * sy - 0.5));
                int y0 = (int)fyPos, y1 = Math.Min(y0 + 1, src.Rows - 1);
                double ty = fyPos - y0;
                for (int x = 0; x < w; x++)
                {
                    double fxPos = Math.Max(0, Math.Min(src.Cols - 1, (x + 0.5) * sx - 0.5));
                    int x0 = (int)fxPos, x1 = Math.Min(x0 + 1, src.Cols - 1);
                    double tx = fxPos - x0;
                    for (int c = 0; c < ch; c++)
                    {
                        double top = src.Data[src.Offset(y0, x0) + c] * (1 - tx) + src.Data[src.Offset(y0, x1) + c] * tx;
                        double bottom = src.Data[src.Offset(y1, x0) + c] * (1 - tx) + src.Data[src.Offset(y1, x1) + c] * tx;
                        data[(y * w + x) * ch + c] = CvArray.Saturate(top * (1 - ty) + bottom * ty);
                    }
                }
            }
            dst.Cols = w; dst.Rows = h; dst.Channels = ch; dst.Data = data;
        }

        public static Mat Imread(string filename, ImreadModes loadType = ImreadModes.Color)
        {
            Mat colour;
            // An unreadable file throws here, unlike OpenCV, which returns an empty Mat.
            using (var bitmap = new Bitmap(filename))
                colour = CvArray.FromBitmap(bitmap);
            if (loadType == ImreadModes.Color)
                return colour;
            var gray = new Mat();
            gray.CopyFrom(colour, 1);
            return gray;
        }

        /// <summary>Writes the image in the format that the file name's extension names.</summary>
        public static bool Imwrite(string filename, CvArray image)
        {
            ImageFormat format;
            switch (Path.GetExtension(filename).ToLowerInvariant())
            {
                case ".bmp": format = ImageFormat.Bmp; break;
                case ".jpg": case ".jpeg": format = ImageFormat.Jpeg; break;
                case ".tif": case ".tiff": format = ImageFormat.Tiff; break;
                case ".gif": format = ImageFormat.Gif; break;
                // An unknown extension writes PNG here, unlike OpenCV, which has no writer for it.
                default: format = ImageFormat.Png; break;
            }
            using (var bitmap = image.ToBitmap())
                bitmap.Save(filename, format);
            return true;
        }
    }
}
