/*
 * Wraps a single Bgr byte image together with its overlay collection, and raises ImageChanged
 * after every change to the pixels. Pixels are changed through fills, point, line and rectangle
 * writes, array writes, resizing and file reads. Reads either sample one point, walk a line or
 * contour outline point by point, or copy a rectangle into a 2D array. Every write path that
 * replaces the image swaps the backing field first, raises the event, and only then disposes the
 * previous image. Most methods do nothing, or return null or an empty result, when no image is
 * loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.UI.ROI;

namespace Emgu.CV.UI
{
    /// <summary>
    /// Holds the current image, an Overlays collection that points back to this instance, and the
    /// ImageChanged event. Image replacement and pixel edits all end in OnImageChange, so
    /// subscribers see every change made through this class.
    /// </summary>
    [Serializable]
    public class VisionImage : IDisposable
    {
        /// <summary>
        /// Offset point that Clone copies by calling Clone on it; it is null unless a caller sets
        /// it.
        /// </summary>
        public Emgu.CV.UI.Overlay.PointContour MaskOffset { get; set; }
        public CameraBaseInfo myCamera { get; set; }

        /// <summary>
        /// Backing store for Image. The instance owns it: the Image setter, UpdateImage(Bitmap) and
        /// Dispose all dispose the image they drop.
        /// </summary>
        private Image<Bgr, byte> _Image;
        /// <summary>
        /// Exposed through LineWidthInBytes and copied as is by Clone.
        /// </summary>
        private ulong LineWidthInBytesT;
        public event ImageChangedEventHandler ImageChanged;

        /// <summary>
        /// Clears the default overlay and then each overlay in Overlays, and disposes the owned
        /// image. ImageChanged is not raised here.
        /// </summary>
        public void Dispose()
        {
            Overlays.Default.Clear();

            foreach (Emgu.CV.UI.Overlay.Overlay i in Overlays)
                i.Clear();

            _Image?.Dispose();
        }

        /// <summary>
        /// Assigning a new image transfers ownership to this instance and disposes the image it
        /// replaces.
        /// </summary>
        public Image<Bgr, byte> Image
        {
            get => _Image;
            set
            {
                // The old image is held in a local so it can be disposed only after the field
                // points at the new one and the handlers have run. Handlers that read Image
                // therefore always get the new image, never a disposed one.
                var holder = _Image;
                _Image = value;
                OnImageChange();
                holder?.Dispose();
            }
        }

        /// <summary>
        /// Converts the Mat into a new Bgr byte image and assigns it through the Image setter, so
        /// the event fires and the old image is disposed. The Mat itself stays the caller's to
        /// dispose.
        /// </summary>
        public void ChageImage(Mat Im)
        {
            Image = Im.ToImage<Bgr, byte>();
        }


        /// <summary>
        /// Creates the overlay collection and gives it a back-reference to this image. Image stays
        /// null until one is assigned.
        /// </summary>
        public VisionImage()
        {
            Overlays = new Emgu.CV.UI.Overlay.Overlays();
            Overlays.Image = this;
        }

        /// <summary>
        /// Same set-up as the parameterless constructor, and also registers this instance as the
        /// ImageBox's VisionImage so the view is bound to it.
        /// </summary>
        public VisionImage(ImageBox view)
        {
            Overlays = new Emgu.CV.UI.Overlay.Overlays();
            Overlays.Image = this;
            view.VisionImage = this;
        }

        /// <summary>
        /// Returns the stored LineWidthInBytesT value unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ulong LineWidthInBytes => LineWidthInBytesT;

        /// <summary>
        /// Width and Height return 0 when no image is loaded, so loops bounded by them run no
        /// iterations.
        /// </summary>
        public int Width => Image != null ? Image.Width : 0;

        public int Height => Image != null ? Image.Height : 0;

        /// <summary>
        /// Decides color versus gray by sampling only a cross: the middle row and then the middle
        /// column. It returns true at the first pixel whose blue, green and red differ. An image
        /// that is color elsewhere but gray along both centre lines reports false. For example, an
        /// image read with the Grayscale default of ReadFile has three equal channels and reports
        /// false.
        /// </summary>
        public bool IsImageColor
        {
            get
            {
                if (Image == null)
                    return false;

                // Middle row, row index Height / 2, scanned across every column.
                for (var i = 0; i < Width; i++)
                {
                    Bgr A = Image[Height / 2, i];
                    if ((A.Blue != A.Green) || (A.Green != A.Red))
                        return true;
                }

                // Middle column, column index Width / 2, scanned down every row.
                for (var i = 0; i < Height; i++)
                {
                    Bgr A = Image[i, Width / 2];
                    if ((A.Blue != A.Green) || (A.Green != A.Red))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the input array of the backing field directly, so an image must be loaded before
        /// this is read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public InputArray StartPtr => _Image.GetInputArray();

        /// <summary>
        /// Get-only: created in each constructor with Image set to this instance, and filled into
        /// clones by Overlays.CopyTo.
        /// </summary>
        public Emgu.CV.UI.Overlay.Overlays Overlays { get; }

        /// <summary>
        /// Shared by every mutating method. The null-conditional call makes it a no-op when nothing
        /// is subscribed.
        /// </summary>
        internal void OnImageChange()
        {
            ImageChanged?.Invoke(this);
        }

        #region 像素处理类
        /// <summary>
        /// Sets every pixel to the value's color scalar. With no image, nothing is changed and no
        /// event is raised.
        /// </summary>
        public void FillImage(PixelValue value)
        {
            if (Image != null)
            {
                Image.SetValue(value.Color.Scalar);
                OnImageChange();
            }
        }

        /// <summary>
        /// Sets only the pixels selected by the other image used as the mask. Both images must be
        /// loaded, otherwise the call does nothing and raises no event.
        /// </summary>
        public void FillImage(PixelValue value, VisionImage mask)
        {
            if (Image != null && mask.Image != null)
            {
                Image.SetValue(value.Color.Scalar, mask.Image);
                OnImageChange();
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of roi.obj. A point writes one pixel, a line writes along
        /// the line, and a rectangle writes its outline. Any other contour type is ignored without
        /// an event.
        /// </summary>
        public void SetPixel(Roi roi, PixelValue value)
        {
            if (roi.obj is Emgu.CV.UI.Overlay.PointContour)
                SetPixel(roi.obj as Emgu.CV.UI.Overlay.PointContour, value);
            else if (roi.obj is Emgu.CV.UI.Overlay.LineContour)
                SetLinePixels(roi.obj as Emgu.CV.UI.Overlay.LineContour, value);
            else if (roi.obj is Emgu.CV.UI.Overlay.RectangleContour)
                SetRectanglePixels(roi.obj as Emgu.CV.UI.Overlay.RectangleContour, value);
        }
        /// <summary>
        /// The bounds test rounds with Convert.ToInt32, but the write truncates with (int). A point
        /// with X = 9.6 in a 10-pixel-wide image rounds to 10 and is rejected. A point with X =
        /// -0.4 rounds to 0 and is written at column 0. cvSet2D takes row (Y) before column (X).
        /// </summary>
        public void SetPixel(Emgu.CV.UI.Overlay.PointContour point, PixelValue value)
        {
            if (Image != null && Convert.ToInt32(point.X) >= 0 && Convert.ToInt32(point.X) < Image.Width && Convert.ToInt32(point.Y) >= 0 && Convert.ToInt32(point.Y) < Image.Height)
            {
                CvInvoke.cvSet2D(Image.Ptr, (int)point.Y, (int)point.X, value.Color.Scalar);
                OnImageChange();
            }
        }
        /// <summary>
        /// Builds a zero-filled single-channel mask the size of the image and draws the rectangle
        /// outline on it in 255, 2 pixels thick, 8-connected. SetValue then changes only those
        /// outline pixels; the interior is left alone. The mask is disposed before the event fires.
        /// </summary>
        public void SetRectanglePixels(Emgu.CV.UI.Overlay.RectangleContour Rectangle, PixelValue value)
        {
            if (Image != null)
            {
                var mask = new Image<Gray, byte>(Image.Width, Image.Height);
                CvInvoke.Rectangle(mask, Rectangle.ToRectangle, new Gray(255).MCvScalar, 2, LineType.EightConnected);
                Image.SetValue(value.Color.Scalar, mask);
                mask.Dispose();
                OnImageChange();
            }
        }

        /// <summary>
        /// Passes int.MaxValue as the count, so only the line length limits how many pixels are
        /// written, each with the same color.
        /// </summary>
        public void SetLinePixels(Emgu.CV.UI.Overlay.LineContour line, PixelValue value)
        {
            if (Image != null)
            {
                SetLinePixels(line, int.MaxValue, i => value.Color);
                OnImageChange();
            }
        }
        /// <summary>
        /// The number of values written is the smaller of the array length and the line's step
        /// count. A short array colors only the first part of the line, starting from line.Start.
        /// </summary>
        public void SetLinePixels(Emgu.CV.UI.Overlay.LineContour line, PixelValue1D pixels)
        {
            if (Image != null)
            {
                SetLinePixels(line, pixels.Rgb32.Length, i => pixels.Rgb32[i]);
                OnImageChange();
            }
        }
        // 沿直线按 GetLinePixels 读取的顺序写像素
        private void SetLinePixels(Emgu.CV.UI.Overlay.LineContour line, int count, Func<int, Rgb32Value> value)
        {
            int L = (int)Main.GetDistance(line.Start, line.End);
            float dX = (line.End.X - line.Start.X) / L;
            float dY = (line.End.Y - line.Start.Y) / L;
            for (var i = 0; i < L && i < count; i++)
            {
                float x = line.Start.X + dX * i, y = line.Start.Y + dY * i;
                if (Convert.ToInt32(x) >= 0 && Convert.ToInt32(x) < Image.Width && Convert.ToInt32(y) >= 0 && Convert.ToInt32(y) < Image.Height)
                    CvInvoke.cvSet2D(Image.Ptr, (int)y, (int)x, value(i).Scalar);
            }
        }
        /// <summary>
        /// Writes only when the ROI holds a LineContour; any other shape is ignored.
        /// </summary>
        public void SetLinePixels(Emgu.CV.UI.ROI.Roi line, PixelValue1D pixels)
        {
            if (line.obj is Emgu.CV.UI.Overlay.LineContour)
                SetLinePixels((Emgu.CV.UI.Overlay.LineContour)line.obj, pixels);
        }
        /// <summary>
        /// Copies the array into the image from the top-left corner, with array rows mapped to
        /// image rows. Copying stops at whichever is smaller in each dimension. A larger array is
        /// clipped, and a smaller one leaves the rest of the image unchanged. One event is raised
        /// after the whole copy.
        /// </summary>
        public void ArrayToImage(PixelValue2D array)
        {
            if (Image != null)
            {
                for (var i = 0; i < array.Rgb32.GetLength(0) && i < Image.Height; i++)
                    for (var j = 0; j < array.Rgb32.GetLength(1) && j < Image.Width; j++)
                        CvInvoke.cvSet2D(Image.Ptr, i, j, array.Rgb32[i, j].Scalar);
                OnImageChange();
            }
        }
        /// <summary>
        /// Resizes the image with linear interpolation, using the same image as source and
        /// destination. The scale factors are 0 because the target size is given explicitly.
        /// </summary>
        public void SetSize(int width, int height)
        {
            if (Image != null)
            {
                CvInvoke.Resize(Image, Image, new Size(width, height), 0d, 0d, Inter.Linear);
                OnImageChange();
            }
        }

        /// <summary>
        /// Reads the whole frame by building a rectangle from (0,0) with the image's width and
        /// height. Returns null when no image is loaded.
        /// </summary>
        public PixelValue2D ImageToArray()
        {
            if (Image != null)
            {
                var rectangleget = new Emgu.CV.UI.Overlay.RectangleContour(0, 0, Image.Width, Image.Height);
                return ImageToArray(rectangleget);
            }
            else
                return null;
        }

        /// <summary>
        /// Only a RectangleContour ROI is supported; any other shape returns null.
        /// </summary>
        public PixelValue2D ImageToArray(Roi rectangle)
        {
            Emgu.CV.UI.Overlay.RectangleContour rect = rectangle.obj as Emgu.CV.UI.Overlay.RectangleContour;
            if (rect != null)
                return ImageToArray(rect);
            return null;
        }

        /// <summary>
        /// Allocates [Height, Width] using truncated rectangle sizes and reads cell [i, j] from
        /// image position (Left + j, Top + i). Cells that fall outside the image come back as
        /// BlackColor through GetPixel. For example, a rectangle at Left = -2 gets black in its
        /// first two columns.
        /// </summary>
        public PixelValue2D ImageToArray(Emgu.CV.UI.Overlay.RectangleContour rectangle)
        {
            if (Image != null)
            {
                var pixels = new Rgb32Value[(int)rectangle.Height, (int)rectangle.Width];
                for (var i = 0; i < (int)rectangle.Height; i++)
                {
                    for (var j = 0; j < (int)rectangle.Width; j++)
                    {
                        var v_pixels = GetPixel((int)rectangle.Left + j, (int)rectangle.Top + i);
                        pixels[i, j] = v_pixels.Color;
                    }
                }
                return new PixelValue2D(pixels);
            }
            else
                return null;
        }

        /// <summary>
        /// 获取图像上直线的像素值
        /// </summary>
        public PixelValue1D GetLinePixels(Emgu.CV.UI.Overlay.LineContour line)
        {
            if (Image != null)
            {
                // Uses the same stepping as the private SetLinePixels, so index i here addresses
                // the same pixel that SetLinePixels writes for index i. The array has exactly L
                // entries.
                int L = (int)Main.GetDistance(line.Start, line.End);
                float dX = (line.End.X - line.Start.X) / L;
                float dY = (line.End.Y - line.Start.Y) / L;
                var pixels = new Rgb32Value[L];
                for (var i = 0; i <= pixels.Length - 1; i++)
                {
                    PixelValue pix;
                    // Samples off the image are filled with WhiteColor here, while GetPixel would
                    // return BlackColor for the same point.
                    if (Convert.ToInt32(line.Start.X + dX * i) >= 0 && Convert.ToInt32(line.Start.X + dX * i) < Image.Width && Convert.ToInt32(line.Start.Y + dY * i) >= 0 && Convert.ToInt32(line.Start.Y + dY * i) < Image.Height)
                    {
                        pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(line.Start.X + dX * i, line.Start.Y + dY * i, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                    }
                    else
                        pix = new PixelValue(Rgb32Value.WhiteColor);
                    pixels[i] = pix.Color;
                }
                return new PixelValue1D(pixels);
            }
            else
                return null;
        }

        /// <summary>
        /// 获取ROI上的像素值
        /// </summary>
        public PixelValue1D GetPixels(Roi roi)
        {
            // Collects the samples in a list, since the count depends on the shape. Each shape
            // branch returns its own result. The final return yields an empty PixelValue1D (not
            // null) when no image is loaded or the shape type is not handled.
            var pixels = new System.Collections.Generic.List<Rgb32Value>();

            if (Image != null)
            {
                if (roi.obj is Emgu.CV.UI.Overlay.PointContour)
                {
                    pixels.Add(new Rgb32Value(GetPixel((Emgu.CV.UI.Overlay.PointContour)roi.obj)));
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.LineContour)
                {
                    // Samples a line the same way as GetLinePixels, but out-of-image points go
                    // through GetPixel and so come back black.
                    var L = (int)Math.Truncate(Main.GetDistance(((Emgu.CV.UI.Overlay.LineContour)roi.obj).Start, ((Emgu.CV.UI.Overlay.LineContour)roi.obj).End));
                    float dX = (((Emgu.CV.UI.Overlay.LineContour)roi.obj).End.X - ((Emgu.CV.UI.Overlay.LineContour)roi.obj).Start.X) / L;
                    float dY = (((Emgu.CV.UI.Overlay.LineContour)roi.obj).End.Y - ((Emgu.CV.UI.Overlay.LineContour)roi.obj).Start.Y) / L;
                    for (var i = 0; i <= L - 1; i++)
                    {
                        PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.LineContour)roi.obj).Start.X + dX * i, ((Emgu.CV.UI.Overlay.LineContour)roi.obj).Start.Y + dY * i, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                        pixels.Add(pix.Color);
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.PolylineContour)
                {
                    // With one point the single vertex is sampled. With more points, each segment
                    // is sampled from its starting vertex for its truncated length, so the last
                    // vertex itself is not added. An empty point list gives an empty result.
                    var count = ((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points.Count;
                    if (count != 0)
                    {
                        if (count == 1)
                            pixels.Add(GetPixel(((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[0]).Color);
                        else
                        {
                            for (var i = 1; i <= ((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points.Count - 1; i++)
                            {
                                float dL = (int)Math.Truncate(Main.GetDistance(((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i - 1], ((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i]));
                                float dx = (((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i].X - ((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i - 1].X) / System.Convert.ToInt32(dL);
                                float dy = (((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i].Y - ((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i - 1].Y) / System.Convert.ToInt32(dL);
                                for (var ii = 0; ii <= dL - 1; ii++)
                                {
                                    PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i - 1].X + dx * ii, ((Emgu.CV.UI.Overlay.PolylineContour)roi.obj).Points[i - 1].Y + dy * ii, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                                    pixels.Add(pix.Color);
                                }
                            }
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.PolygonContour)
                {
                    // Walks consecutive vertices exactly like the polyline branch. Only segments
                    // between neighbouring listed points are sampled.
                    var count = ((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points.Count;
                    if (count != 0)
                    {
                        if (count == 1)
                            pixels.Add(GetPixel(((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[0]).Color);
                        else
                        {
                            for (var i = 1; i <= ((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points.Count - 1; i++)
                            {
                                float dL = (int)Math.Truncate(Main.GetDistance(((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i - 1], ((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i]));
                                float dx = (((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i].X - ((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i - 1].X) / System.Convert.ToInt32(dL);
                                float dy = (((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i].Y - ((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i - 1].Y) / System.Convert.ToInt32(dL);
                                for (var ii = 0; ii <= dL - 1; ii++)
                                {
                                    PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i - 1].X + dx * ii, ((Emgu.CV.UI.Overlay.PolygonContour)roi.obj).Points[i - 1].Y + dy * ii, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                                    pixels.Add(pix.Color);
                                }
                            }
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.RectangleContour)
                {
                    // The first corner is listed again at the end so the loop walks all four
                    // edges, clockwise in image coordinates from the top-left. Example: Width 30
                    // and Height 40 give 30 + 40 + 30 + 40 = 140 samples.
                    var points = new System.Collections.Generic.List<Emgu.CV.UI.Overlay.PointContour>()
                    {
                        new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Left, ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Top, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross),
                        new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Left + ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Width, ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Top, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross),
                        new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Left + ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Width, ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Top + ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Height, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross),
                        new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Left, ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Top + ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Height, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross),
                        new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Left, ((Emgu.CV.UI.Overlay.RectangleContour)roi.obj).Top, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross),
                    };
                    for (var i = 1; i <= points.Count - 1; i++)
                    {
                        float dL = (int)Math.Truncate(Main.GetDistance(points[i - 1], points[i]));
                        float dx = (points[i].X - points[i - 1].X) / System.Convert.ToInt32(dL);
                        float dy = (points[i].Y - points[i - 1].Y) / System.Convert.ToInt32(dL);
                        for (var ii = 0; ii <= dL - 1; ii++)
                        {
                            PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(points[i - 1].X + dx * ii, points[i - 1].Y + dy * ii, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix.Color);
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.RotatedRectangleContour)
                {
                    // Takes the four corners from RotatedRectangleContour.Point in LeftUp,
                    // RightUp, RightDown, LeftDown order and repeats LeftUp to close the outline.
                    // The edges are then stepped just like the axis-aligned rectangle.
                    var points = new System.Collections.Generic.List<Emgu.CV.UI.Overlay.PointContour>()
                    {
                        ((Emgu.CV.UI.Overlay.RotatedRectangleContour)roi.obj).Point(Emgu.CV.UI.Overlay.RotatedRectangleContour.PosType.LeftUp, 1f),
                        ((Emgu.CV.UI.Overlay.RotatedRectangleContour)roi.obj).Point(Emgu.CV.UI.Overlay.RotatedRectangleContour.PosType.RightUp, 1f),
                        ((Emgu.CV.UI.Overlay.RotatedRectangleContour)roi.obj).Point(Emgu.CV.UI.Overlay.RotatedRectangleContour.PosType.RightDown, 1f),
                        ((Emgu.CV.UI.Overlay.RotatedRectangleContour)roi.obj).Point(Emgu.CV.UI.Overlay.RotatedRectangleContour.PosType.LeftDown, 1f),
                        ((Emgu.CV.UI.Overlay.RotatedRectangleContour)roi.obj).Point(Emgu.CV.UI.Overlay.RotatedRectangleContour.PosType.LeftUp, 1f),
                    };
                    for (var i = 1; i <= points.Count - 1; i++)
                    {
                        float dL = (int)Math.Truncate(Main.GetDistance(points[i - 1], points[i]));
                        float dx = (points[i].X - points[i - 1].X) / System.Convert.ToInt32(dL);
                        float dy = (points[i].Y - points[i - 1].Y) / System.Convert.ToInt32(dL);
                        for (var ii = 0; ii <= dL - 1; ii++)
                        {
                            PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(points[i - 1].X + dx * ii, points[i - 1].Y + dy * ii, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix.Color);
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.ArcContour)
                {
                    // A sweep of magnitude at most 1 yields a single sample at StartAngle.
                    // Otherwise the loop steps the angle by 1 per sample across the sweep.
                    if (Math.Abs(((Emgu.CV.UI.Overlay.ArcContour)roi.obj).SweepAngle) > 1)
                    {
                        // For a positive sweep the angle runs from StartAngle up to StartAngle +
                        // SweepAngle, end excluded. Example: StartAngle 30 and SweepAngle 45 give
                        // samples at 30 to 74, 45 samples in all.
                        if (((Emgu.CV.UI.Overlay.ArcContour)roi.obj).SweepAngle >= 0)
                        {
                            for (var i = ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).StartAngle; i < ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).StartAngle + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).SweepAngle; i++)
                            {
                                PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Radius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Radius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                                pixels.Add(pix.Color);
                            }
                        }
                        else
                        {
                            // A negative sweep is walked from StartAngle + SweepAngle up to
                            // StartAngle. Samples therefore come out in ascending angle order in
                            // both cases.
                            for (var i = ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).StartAngle + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).SweepAngle; i < ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).StartAngle; i++)
                            {
                                PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Radius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Radius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                                pixels.Add(pix.Color);
                            }
                        }
                    }
                    else
                    {
                        PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Radius * (float)Math.Cos(((Emgu.CV.UI.Overlay.ArcContour)roi.obj).StartAngle / 57.29577951308232d), ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.ArcContour)roi.obj).Radius * (float)Math.Sin(((Emgu.CV.UI.Overlay.ArcContour)roi.obj).StartAngle / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                        pixels.Add(pix.Color);
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.Arc1Contour)
                {
                    // In Center mode MidPoint is the centre. The radius runs from the start
                    // point's distance to the end point's distance, so the sampled path is a
                    // spiral between them.
                    if (((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).Type == Emgu.CV.UI.Overlay.Arc1Contour.ArcType.Center)
                    {
                        float angle = 0;
                        float intensity = 0;
                        var r_inside = (float)Main.GetDistance(((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).StartPoint, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint);
                        var r_outside = (float)Main.GetDistance(((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).EndPoint, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint);
                        var a_start = (float)(Main.Angle(((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).StartPoint) * 57.29577951308232d);
                        var a_end = (float)(Main.Angle(((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).EndPoint) * 57.29577951308232d);
                        // For Arc_Dir.顺时针 the angle increases from a_start to a_end, adding 360
                        // when the end is numerically smaller. Example: a_start 350 and a_end 20
                        // give an angle of 30.
                        if (((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).ArcDir == Arc_Dir.顺时针)
                        {
                            if (a_end >= a_start)
                                angle = a_end - a_start;
                            else
                                angle = a_end - a_start + 360;
                            // The sweep is split into trunc(angle) equal steps. intensity is the
                            // step size, at least 1, and a_add is the radius gain per step.
                            // Example: an angle of 30.5 gives 30 steps of about 1.0167 each, with
                            // a radius gain of (r_outside - r_inside) / 30 per step.
                            var a_add = (r_outside - r_inside) / (int)Math.Truncate(angle);
                            intensity = angle / (int)Math.Truncate(angle);
                            var pt = new Emgu.CV.UI.Overlay.PointContour();
                            // The loop runs Circle extra full turns past the end angle. Once i
                            // reaches a_start + angle, the radius is held at r_outside, so the
                            // extra turns trace a full circle.
                            for (var i = a_start; i <= a_start + angle + ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).Circle * 360; i = i + intensity)
                            {
                                if (i >= a_start + angle)
                                {
                                    pt.X = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.X + (float)(r_outside * Math.Cos(i / 57.29577951308232d));
                                    pt.Y = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.Y + (float)(r_outside * Math.Sin(i / 57.29577951308232d));
                                }
                                else
                                {
                                    // (i - a_start) / intensity is the step number, so the radius
                                    // grows linearly from r_inside at the start angle.
                                    pt.X = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.X + (float)((r_inside + a_add * ((i - a_start) / intensity)) * Math.Cos(i / 57.29577951308232d));
                                    pt.Y = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.Y + (float)((r_inside + a_add * ((i - a_start) / intensity)) * Math.Sin(i / 57.29577951308232d));
                                }
                                // Points with a NaN coordinate are skipped rather than sampled.
                                if (!float.IsNaN(pt.X) & !float.IsNaN(pt.Y))
                                {
                                    PixelValue pix = GetPixel(pt);
                                    pixels.Add(pix.Color);
                                }
                            }
                        }
                        else
                        {
                            // Mirror of the clockwise case: the angle decreases from a_start to
                            // a_end, and 360 is added when a_end is not below a_start.
                            if (a_end >= a_start)
                                angle = a_start - a_end + 360;
                            else
                                angle = a_start - a_end;
                            var a_add = (r_outside - r_inside) / (int)Math.Truncate(angle);
                            // The step is negative. Math.Abs below turns the negative step count
                            // into the positive step number used for the radius.
                            intensity = -angle / (int)Math.Truncate(angle);
                            var pt = new Emgu.CV.UI.Overlay.PointContour();
                            for (var i = a_start; i >= a_start - angle - ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).Circle * 360; i = i + intensity)
                            {
                                if (i <= a_start - angle)
                                {
                                    pt.X = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.X + (float)(r_outside * Math.Cos(i / 57.29577951308232d));
                                    pt.Y = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.Y + (float)(r_outside * Math.Sin(i / 57.29577951308232d));
                                }
                                else
                                {
                                    pt.X = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.X + (float)((r_inside + a_add * Math.Abs((i - a_start) / intensity)) * Math.Cos(i / 57.29577951308232d));
                                    pt.Y = ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint.Y + (float)((r_inside + a_add * Math.Abs((i - a_start) / intensity)) * Math.Sin(i / 57.29577951308232d));
                                }
                                if (!float.IsNaN(pt.X) & !float.IsNaN(pt.Y))
                                {
                                    PixelValue pix = GetPixel(pt);
                                    pixels.Add(pix.Color);
                                }
                            }
                        }
                    }
                    else
                    {
                        // In the other mode the three points define a circle through
                        // Main.GetCenter, which fills arcpass. When it returns false, nothing is
                        // added and the result is empty.
                        var arcpass = new ArcPass();
                        if (Main.GetCenter(((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).StartPoint, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).MidPoint, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).EndPoint, ref arcpass))
                        {
                            // The walk starts at the start point's angle around the computed
                            // centre and keeps the radius constant at arcpass.R. The direction
                            // comes from arcpass.Arc_Dir, and Circle extra turns are added in
                            // either direction.
                            var a = (float)(Main.Angle(arcpass.Center, ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).StartPoint) * 57.29577951308232d);
                            var angle = arcpass.CenterAngle;
                            if (arcpass.Arc_Dir == Arc_Dir.顺时针)
                            {
                                // Splits CenterAngle into trunc(CenterAngle) equal steps of size
                                // at least 1, as in the Center mode.
                                var intensity_angle = angle / (int)Math.Truncate(angle);
                                for (var i = a; i <= a + angle + ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).Circle * 360; i = i + intensity_angle)
                                {
                                    var pt = new Emgu.CV.UI.Overlay.PointContour();
                                    pt.X = arcpass.Center.X + arcpass.R * (float)Math.Cos(i / 57.29577951308232);
                                    pt.Y = arcpass.Center.Y + arcpass.R * (float)Math.Sin(i / 57.29577951308232);
                                    if (!float.IsNaN(pt.X) & !float.IsNaN(pt.Y))
                                    {
                                        PixelValue pix = GetPixel(pt);
                                        pixels.Add(pix.Color);
                                    }
                                }
                            }
                            else
                            {
                                var intensity_angle = -angle / (int)Math.Truncate(angle);
                                for (var i = a; i >= a - angle - ((Emgu.CV.UI.Overlay.Arc1Contour)roi.obj).Circle * 360; i = i + intensity_angle)
                                {
                                    var pt = new Emgu.CV.UI.Overlay.PointContour();
                                    pt.X = arcpass.Center.X + arcpass.R * (float)Math.Cos(i / 57.29577951308232);
                                    pt.Y = arcpass.Center.Y + arcpass.R * (float)Math.Sin(i / 57.29577951308232);
                                    if (!float.IsNaN(pt.X) & !float.IsNaN(pt.Y))
                                    {
                                        PixelValue pix = GetPixel(pt);
                                        pixels.Add(pix.Color);
                                    }
                                }
                            }
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.OvalContour)
                {
                    // Takes 360 samples at integer parameters 0 to 359, positioned by
                    // Main.GetArcPoint on the oval's bounding rectangle.
                    for (var i = 0; i <= 359; i++)
                    {
                        Emgu.CV.UI.Overlay.PointContour pt = Main.GetArcPoint(((Emgu.CV.UI.Overlay.OvalContour)roi.obj).Rectangle, i);
                        PixelValue pix = GetPixel(pt);
                        pixels.Add(pix.Color);
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.AnnulusContour)
                {
                    // For each integer angle, two samples are added: the inner radius first, then
                    // the outer. The result therefore interleaves inner and outer pixels.
                    if (((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).EndAngle > ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle)
                    {
                        // When EndAngle is greater than StartAngle, both ends are included.
                        // Example: 10 to 20 gives 11 angles and 22 samples.
                        for (var i = ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle; i <= ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).EndAngle; i++)
                        {
                            PixelValue pix1 = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).InnerRadius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).InnerRadius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix1.Color);
                            PixelValue pix2 = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).OuterRadius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).OuterRadius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix2.Color);
                        }
                    }
                    else if (((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).EndAngle < ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle)
                    {
                        // The upper bound reduces to EndAngle + 360, so the walk wraps past 360
                        // back to EndAngle. Example: StartAngle 300 and EndAngle 60 give angles
                        // 300 to 419, which is 120 angles and 240 samples.
                        for (var i = ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle; i < (((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).EndAngle - ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle + 360); i++)
                        {
                            PixelValue pix1 = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).InnerRadius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).InnerRadius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix1.Color);
                            PixelValue pix2 = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).OuterRadius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).OuterRadius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix2.Color);
                        }
                    }
                    else
                    {
                        // Equal start and end angles mean a full ring: 360 angles from StartAngle,
                        // giving 720 samples.
                        for (var i = ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle; i < ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).StartAngle + 360; i++)
                        {
                            PixelValue pix1 = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).InnerRadius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).InnerRadius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix1.Color);
                            PixelValue pix2 = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.X + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).OuterRadius * (float)Math.Cos(i / 57.29577951308232d), ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).Center.Y + ((Emgu.CV.UI.Overlay.AnnulusContour)roi.obj).OuterRadius * (float)Math.Sin(i / 57.29577951308232d), Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix2.Color);
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.FreehandRegionContour)
                {
                    // Walks consecutive points like the polyline branch. With fewer than two
                    // points the loop does not run and the result is empty. No segment from the
                    // last point back to the first is sampled.
                    for (var i = 1; i <= ((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points.Count - 1; i++)
                    {
                        var L = (int)Math.Truncate(Main.GetDistance(((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i - 1], ((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i]));
                        float dX = (((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i].X - ((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i - 1].X) / L;
                        float dY = (((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i].Y - ((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i - 1].Y) / L;
                        for (var ii = 0; ii <= L - 1; ii++)
                        {
                            PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i - 1].X + dX * ii, ((Emgu.CV.UI.Overlay.FreehandRegionContour)roi.obj).Points[i - 1].Y + dY * ii, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix.Color);
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
                else if (roi.obj is Emgu.CV.UI.Overlay.FreehandLineContour)
                {
                    // Same segment walk as the freehand region.
                    for (var i = 1; i <= ((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points.Count - 1; i++)
                    {
                        var L = (int)Math.Truncate(Main.GetDistance(((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i - 1], ((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i]));
                        float dX = (((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i].X - ((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i - 1].X) / L;
                        float dY = (((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i].Y - ((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i - 1].Y) / L;
                        for (var ii = 0; ii <= L - 1; ii++)
                        {
                            PixelValue pix = GetPixel(new Emgu.CV.UI.Overlay.PointContour(((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i - 1].X + dX * ii, ((Emgu.CV.UI.Overlay.FreehandLineContour)roi.obj).Points[i - 1].Y + dY * ii, Emgu.CV.UI.Overlay.PointContour.PointSymbolType.Cross));
                            pixels.Add(pix.Color);
                        }
                    }
                    return new PixelValue1D(pixels.ToArray());
                }
            }
            return new PixelValue1D(pixels.ToArray());
        }

        /// <summary>
        /// Uses the same rounding bounds test and truncating read as SetPixel. Points off the image
        /// give BlackColor; with no image loaded, the default PixelValue is returned.
        /// </summary>
        public PixelValue GetPixel(Emgu.CV.UI.Overlay.PointContour point)
        {
            if (Image != null)
            {
                if (Convert.ToInt32(point.X) >= 0 && Convert.ToInt32(point.X) < Image.Width && Convert.ToInt32(point.Y) >= 0 && Convert.ToInt32(point.Y) < Image.Height)
                {
                    // cvGet2D takes row (Y) first, then column (X); the scalar is wrapped as an
                    // Rgb32Value.
                    MCvScalar sca = CvInvoke.cvGet2D(Image.Ptr, (int)point.Y, (int)point.X);
                    return new PixelValue(new Rgb32Value(sca));
                }
                else
                    return new PixelValue(Rgb32Value.BlackColor);
            }
            else
                return default;
        }
        /// <summary>
        /// Coordinate-pair form of GetPixel(PointContour), with identical bounds and out-of-range
        /// handling. ImageToArray calls this form.
        /// </summary>
        public PixelValue GetPixel(float x, float y)
        {
            if (Image != null)
            {
                if (Convert.ToInt32(x) >= 0 && Convert.ToInt32(x) < Image.Width && Convert.ToInt32(y) >= 0 && Convert.ToInt32(y) < Image.Height)
                {
                    MCvScalar sca = CvInvoke.cvGet2D(Image.Ptr, (int)y, (int)x);
                    return new PixelValue(new Rgb32Value(sca));
                }
                else
                    return new PixelValue(Rgb32Value.BlackColor);
            }
            else
                return default;
        }
        #endregion

        /// <summary>
        /// Produces an independent VisionImage with a cloned image, a cloned MaskOffset, the stored
        /// line width and copies of the overlays. The copy is not bound to any ImageBox, has no
        /// ImageChanged subscribers and leaves myCamera unset.
        /// </summary>
        public VisionImage Clone()
        {
            var v_Image = new VisionImage();
            // Assigning through the setter raises ImageChanged on the new instance, which has no
            // subscribers yet.
            v_Image.Image = Image?.Clone();
            if (MaskOffset != null)
                v_Image.MaskOffset = (Emgu.CV.UI.Overlay.PointContour)MaskOffset.Clone();
            else
                v_Image.MaskOffset = null;
            v_Image.LineWidthInBytesT = LineWidthInBytesT;
            // copy Overlays
            Overlays.CopyTo(v_Image);

            return v_Image;
        }

        public override string ToString()
        {
            return "VisionImage";
        }

        /// <summary>
        /// Converts the camera image to a new Bgr byte image and assigns it through the Image
        /// setter. The caller keeps ownership of CamImage.
        /// </summary>
        public void UpdateImage<TColor>(Image<TColor, byte> CamImage) where TColor : struct, IColor
        {
            this.Image = CamImage.Convert<Bgr, byte>();
        }

        /// <summary>
        /// Repeats the Image setter's sequence inline: swap the field, raise the event, then
        /// dispose the old image.
        /// </summary>
        public void UpdateImage(System.Drawing.Bitmap CamImage)
        {
            var holder = this._Image;
            _Image = CamImage.ToImage<Bgr, byte>();
            OnImageChange();
            holder?.Dispose();  //删除旧显存
        }

        #region 序列化-存储和读取

        /// <summary>
        /// The default mode loads the file as grayscale, so the converted Bgr image has three equal
        /// channels. The temporary Mat is disposed by the using block once it has been converted
        /// and assigned.
        /// </summary>
        public void ReadFile(string fileName, ImreadModes loadType = ImreadModes.Grayscale)
        {
            using (var image = CvInvoke.Imread(fileName, loadType))
                this.Image = image.ToImage<Bgr, byte>();
        }

        /// <summary>
        /// Nothing is written when no image is loaded. Imwrite picks the file format from the file
        /// name's extension.
        /// </summary>
        public void WriteFile(string fileName)
        {
            if (Image != null)
                CvInvoke.Imwrite(fileName, Image);
        }
        #endregion

        /// <summary>
        /// Handler signature for ImageChanged; it receives only the VisionImage that changed.
        /// </summary>
        public delegate void ImageChangedEventHandler(VisionImage sender);
    }
}
