// Stand-in for Emgu CV's images (Image<TColor, TDepth>, Mat, InputArray), which no registry serves here:
// 8-bit pixels held in a managed array, with only the members this project calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>Pixels of 8 bits a channel, row after row, channels interleaved (B, G, R for colour).</summary>
    [Serializable]
    public abstract class CvArray : IDisposable
    {
        internal int Cols, Rows, Channels;
        internal byte[] Data;

        /// <summary>
        /// Dispose does nothing here, since the pixels sit in a managed array; in Emgu CV it
        /// releases the image's unmanaged memory.
        /// </summary>
        public void Dispose() { }

        internal void Allocate(int cols, int rows, int channels)
        {
            Cols = cols; Rows = rows; Channels = channels;
            Data = new byte[cols * rows * channels];
        }

        internal int Offset(int row, int col) => (row * Cols + col) * Channels;

        internal MCvScalar Get(int row, int col) => MCvScalar.FromChannels(Data, Offset(row, col), Channels);

        internal void Set(int row, int col, MCvScalar value)
        {
            int o = Offset(row, col);
            for (int c = 0; c < Channels; c++)
                Data[o + c] = Saturate(value[c]);
        }

        internal static byte Saturate(double v) => (byte)Math.Max(0, Math.Min(255, Math.Round(v)));

        /// <summary>Copies the pixels of another array, converting grey to colour (replicated) or colour to grey (luminance).</summary>
        internal void CopyFrom(CvArray src, int channels)
        {
            Allocate(src.Cols, src.Rows, channels);
            for (int i = 0; i < src.Cols * src.Rows; i++)
            {
                int s = i * src.Channels, d = i * channels;
                if (src.Channels == channels)
                    Array.Copy(src.Data, s, Data, d, channels);
                else if (channels == 1)
                    Data[d] = Saturate(0.114 * src.Data[s] + 0.587 * src.Data[s + 1] + 0.299 * src.Data[s + 2]);
                else
                    for (int c = 0; c < channels; c++) Data[d + c] = src.Data[s];
            }
        }

        /// <summary>The pixels as a 24-bit bitmap, for painting and writing.</summary>
        public Bitmap ToBitmap()
        {
            var bitmap = new Bitmap(Cols, Rows, PixelFormat.Format24bppRgb);
            var bits = bitmap.LockBits(new Rectangle(0, 0, Cols, Rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[bits.Stride];
            for (int y = 0; y < Rows; y++)
            {
                for (int x = 0; x < Cols; x++)
                    for (int c = 0; c < 3; c++)
                        row[x * 3 + c] = Data[Offset(y, x) + (Channels == 1 ? 0 : c)];
                System.Runtime.InteropServices.Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, bits.Stride);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        internal static Mat FromBitmap(Bitmap bitmap)
        {
            var mat = new Mat();
            mat.Allocate(bitmap.Width, bitmap.Height, 3);
            using (var copy = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(copy)) g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                var bits = copy.LockBits(new Rectangle(0, 0, copy.Width, copy.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var row = new byte[bits.Stride];
                for (int y = 0; y < mat.Rows; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, bits.Stride);
                    Array.Copy(row, 0, mat.Data, y * mat.Cols * 3, mat.Cols * 3);
                }
                copy.UnlockBits(bits);
            }
            return mat;
        }
    }

    /// <summary>An image of any channel count, as Imread gives it.</summary>
    public class Mat : CvArray
    {
        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct, IColor where TDepth : new()
        {
            var image = new Image<TColor, TDepth>(0, 0);
            image.CopyFrom(this, image.Channels);
            return image;
        }
    }

    /// <summary>What Emgu hands to functions that read an image.</summary>
    public class InputArray
    {
        internal readonly CvArray Array;
        internal InputArray(CvArray array) { Array = array; }
    }

    [Serializable]
    public class Image<TColor, TDepth> : CvArray where TColor : struct, IColor where TDepth : new()
    {
        /// <summary>
        /// This stub stores one byte per channel whatever TDepth is, unlike Emgu CV, where TDepth
        /// sets the element type, so a float depth holds floats.
        /// </summary>
        public Image(int width, int height)
        {
            Allocate(width, height, new TColor().Dimension);
        }

        public int Width => Cols;

        public int Height => Rows;

        /// <summary>What CvInvoke's element functions address the image by.</summary>
        public CvArray Ptr => this;

        public TColor this[int row, int col]
        {
            get { return new TColor { MCvScalar = Get(row, col) }; }
        }

        public void SetValue(MCvScalar value)
        {
            for (int y = 0; y < Rows; y++)
                for (int x = 0; x < Cols; x++)
                    Set(y, x, value);
        }

        /// <summary>Sets the pixels where the mask, of the same size, is not zero in any channel.</summary>
        public void SetValue<TMaskColor>(MCvScalar value, Image<TMaskColor, byte> mask) where TMaskColor : struct, IColor
        {
            for (int y = 0; y < Rows; y++)
                for (int x = 0; x < Cols; x++)
                {
                    int o = mask.Offset(y, x);
                    for (int c = 0; c < mask.Channels; c++)
                        if (mask.Data[o + c] != 0)
                        {
                            Set(y, x, value);
                            break;
                        }
                }
        }

        public Image<TColor, TDepth> Clone() => Convert<TColor, TDepth>();

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>() where TOtherColor : struct, IColor where TOtherDepth : new()
        {
            var image = new Image<TOtherColor, TOtherDepth>(0, 0);
            image.CopyFrom(this, image.Channels);
            return image;
        }

        public InputArray GetInputArray() => new InputArray(this);
    }

    public static class BitmapExtension
    {
        public static Image<TColor, TDepth> ToImage<TColor, TDepth>(this Bitmap bitmap) where TColor : struct, IColor where TDepth : new()
        {
            return CvArray.FromBitmap(bitmap).ToImage<TColor, TDepth>();
        }
    }
}
