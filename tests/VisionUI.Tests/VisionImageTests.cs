/*
 * These xUnit tests check VisionImage through its public calls: file write and read, pixel reads
 * and writes by point, line and region, outline reads for each shape kind, mean colour under a
 * shape, array conversion, fills, resizing, image replacement with its change event, cloning and
 * binary serialization. Most tests build their input with TestImages.Positions, whose pixel (x, y)
 * holds red x, green y and blue 7, so the colour read back shows which pixel was read. The others
 * use TestImages.Filled for a uniform image. Each test builds its own images, and the assembly
 * runs tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Emgu.CV.UI.Overlay;
using Emgu.CV.UI.ROI;
using ZalbetoAvision;
using Xunit;

namespace VisionUI.Tests
{
    public class VisionImageTests
    {
        /// <summary>
        /// Its three channels all differ, so a swap of red and blue would fail every comparison
        /// that uses it.
        /// </summary>
        private static readonly Rgb32Value Orange = new Rgb32Value(250, 120, 10);

        [Fact]
        public void WriteFile_then_ReadFile_keeps_colour_pixels_and_grayscale_read_gives_grey()
        {
            var image = TestImages.Positions(12, 9);
            // The GUID name keeps runs from colliding, and PNG is lossless, so the exact pixel
            // values can be compared after reading back.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                image.WriteFile(path);
                var colour = new VisionImage();
                colour.ReadFile(path, ImreadModes.Color);
                Assert.Equal(12, colour.Width);
                Assert.Equal(9, colour.Height);
                // (11, 8) is the last pixel of the 12 by 9 image, so its colour is its own
                // coordinates plus blue 7.
                Assert.Equal(new Rgb32Value(11, 8, 7), colour.GetPixel(11, 8).Color);
                Assert.True(colour.IsImageColor);

                var grey = new VisionImage();
                grey.ReadFile(path);
                Assert.False(grey.IsImageColor);
                Rgb32Value g = grey.GetPixel(10, 0).Color;
                // Pixel (10, 0) is red 10, green 0, blue 7, so the luma sum 0.299*10 + 0.587*0 +
                // 0.114*7 = 3.788 rounds to 4; the green term is left out because it is zero.
                Assert.Equal(Math.Round(0.299 * 10 + 0.114 * 7), g.Red, 0);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GetPixel_reads_inside_gives_black_outside_and_nothing_without_image()
        {
            var image = TestImages.Positions(10, 10);
            Assert.Equal(new Rgb32Value(3, 4, 7), image.GetPixel(new PointContour(3, 4)).Color);
            // x = 10 is one past the right edge of a 10 wide image, and an outside read gives
            // black rather than throwing.
            Assert.Equal(Rgb32Value.BlackColor, image.GetPixel(10, 4).Color);
            Assert.Equal(Rgb32Value.BlackColor, image.GetPixel(new PointContour(-1, 2)).Color);
            // With no image loaded at all, the result is the default PixelValue, not black.
            Assert.Equal(default(PixelValue), new VisionImage().GetPixel(1, 1));
        }

        [Fact]
        public void GetLinePixels_reads_along_the_line_and_white_past_the_image()
        {
            var image = TestImages.Positions(20, 20);
            // The line runs from x 15 to x 25 on a 20 wide image. It yields 10 pixels, so the end
            // point is not read.
            var pixels = image.GetLinePixels(new LineContour(new PointContour(15, 3), new PointContour(25, 3))).Rgb32;
            Assert.Equal(10, pixels.Length);
            Assert.Equal(new Rgb32Value(15, 3, 7), pixels[0]);
            Assert.Equal(new Rgb32Value(19, 3, 7), pixels[4]);
            // Index 5 would be x = 20, just outside the image. Line reads give white there,
            // whereas GetPixel gives black.
            Assert.Equal(Rgb32Value.WhiteColor, pixels[5]);
        }

        /// <summary>
        /// Each row is a shape, the number of pixels its outline should give, and the x and y of
        /// the first pixel.
        /// </summary>
        public static IEnumerable<object[]> Shapes()
        {
            var pts = new[] { new PointContour(10, 10), new PointContour(40, 10), new PointContour(40, 30) };
            yield return new object[] { new PointContour(20, 30), 1, 20, 30 };
            yield return new object[] { new LineContour(new PointContour(10, 10), new PointContour(40, 10)), 30, 10, 10 };
            // The two sides are 30 and 20 long, giving 50.
            yield return new object[] { new PolylineContour(pts), 50, 10, 10 };
            yield return new object[] { new PolygonContour(pts), 50, 10, 10 };
            // A 30 by 20 rectangle at (10, 10) has a perimeter of 2 * (30 + 20) = 100, starting at
            // its top left corner.
            yield return new object[] { new RectangleContour(10, 10, 30, 20), 100, 10, 10 };
            // Centred on (25, 20) at angle 0, this covers the same rectangle as the row above, so
            // the count and first pixel match.
            yield return new object[] { new RotatedRectangleContour(new PointContour(25, 20), 30, 20, 0), 100, 10, 10 };
            // Centre (50, 50), radius 20, sweep 90 gives one pixel per degree, starting at angle
            // 0, which is (70, 50).
            yield return new object[] { new ArcContour(new PointContour(50, 50), 20, 0, 90), 90, 70, 50 };
            // Starting at 90 with a sweep of -90 covers the same quarter circle and still starts
            // at (70, 50).
            yield return new object[] { new ArcContour(new PointContour(50, 50), 20, 90, -90), 90, 70, 50 };
            // A half degree sweep gives one pixel, at angle 90. Y grows downward, so that point is
            // (50, 70).
            yield return new object[] { new ArcContour(new PointContour(50, 50), 20, 90, 0.5f), 1, 50, 70 };
            // Three points on a half circle of radius 20 give 180 degrees plus the closing point:
            // 181.
            yield return new object[] { new Arc1Contour(new PointContour(70, 50), new PointContour(50, 70), new PointContour(30, 50), Arc1Contour.ArcType.Three), 181, 70, 50 };
            // About its middle point, anticlockwise from 0 to 90 degrees: the long way round
            yield return new object[] { new Arc1Contour(new PointContour(70, 50), new PointContour(50, 50), new PointContour(50, 70), Arc1Contour.ArcType.Center, Arc_Dir.逆时针), 271, 70, 50 };
            yield return new object[] { new OvalContour(50, 50, 40, 20), 360, 70, 50 };
            // 722 is twice 361: one closed circle for each radius. The inner circle comes first,
            // at (60, 50).
            yield return new object[] { new AnnulusContour(new PointContour(50, 50), 10, 20), 722, 60, 50 };
            yield return new object[] { new FreehandRegionContour(pts), 50, 10, 10 };
            yield return new object[] { new FreehandLineContour(pts), 50, 10, 10 };
        }

        [Theory]
        [MemberData(nameof(Shapes))]
        public void GetPixels_reads_the_outline_of_each_shape(Shape shape, int count, int firstX, int firstY)
        {
            // The default 100 by 100 image holds every shape above, so each read pixel still
            // encodes its own coordinates.
            var pixels = TestImages.Positions().GetPixels(shape.ConvertToRoi()).Rgb32;
            Assert.Equal(count, pixels.Length);
            Assert.Equal(new Rgb32Value((byte)firstX, (byte)firstY, 7), pixels[0]);
        }

        [Fact]
        public void GetPixels_of_an_arc_through_three_points_stays_on_their_circle_and_follows_the_middle_point()
        {
            var image = TestImages.Positions();
            // From (70,50) through (50,30) to (30,50): the upper half, angles falling from 0 to -180
            var arc = new Arc1Contour(new PointContour(70, 50), new PointContour(50, 30), new PointContour(30, 50), Arc1Contour.ArcType.Three);
            var pixels = image.GetPixels(arc.ConvertToRoi()).Rgb32;
            Assert.Equal(181, pixels.Length);
            // Red and green are the pixel's x and y, so this is its distance from (50, 50). The
            // range allows rounding around radius 20.
            Assert.All(pixels, p => Assert.InRange(Math.Sqrt((p.Red - 50) * (p.Red - 50) + (p.Green - 50) * (p.Green - 50)), 18.5, 21.5));
            // Green is y, and y grows downward, so every pixel lies on the upper half through the
            // middle point (50, 30).
            Assert.All(pixels, p => Assert.True(p.Green <= 50));
        }

        [Fact]
        public void BackColor_is_the_mean_colour_under_the_shape()
        {
            var image = TestImages.Filled(50, 50, Orange);
            image.SetPixel(new PointContour(5, 5), new PixelValue(Rgb32Value.WhiteColor));
            // A point shape covers only its own pixel, so the mean is that pixel's white.
            Assert.Equal(Rgb32Value.WhiteColor, new Contour(new PointContour(5, 5)).BackColor(image));
            // The rectangle lies away from the white pixel at (5, 5), so every pixel under it is
            // orange.
            Assert.Equal(Orange, new Contour(new RectangleContour(10, 10, 20, 20)).BackColor(image));
            var half = new Contour(new LineContour(new PointContour(0, 5), new PointContour(2, 5)));
            image.SetPixel(new PointContour(0, 5), new PixelValue(Rgb32Value.BlackColor));
            image.SetPixel(new PointContour(1, 5), new PixelValue(Rgb32Value.WhiteColor));
            // The line covers only (0, 5) and (1, 5), black and white. Their mean is 127.5, which
            // the expected value rounds up to 128. The pixels are set before BackColor reads them.
            Assert.Equal(new Rgb32Value(128, 128, 128), half.BackColor(image));
        }

        [Fact]
        public void ImageToArray_and_ArrayToImage_go_by_rows()
        {
            var image = TestImages.Positions(6, 4);
            PixelValue2D whole = image.ImageToArray();
            Assert.Equal(4, whole.Rgb32.GetLength(0));
            Assert.Equal(6, whole.Rgb32.GetLength(1));
            // The arrays are indexed [row, column], so [3, 5] is pixel (5, 3).
            Assert.Equal(new Rgb32Value(5, 3, 7), whole.Rgb32[3, 5]);
            // The region starts at x 2, y 1 and is 3 wide and 2 high.
            PixelValue2D part = image.ImageToArray(new RectangleContour(2, 1, 3, 2).ConvertToRoi());
            Assert.Equal(new Rgb32Value(2, 1, 7), part.Rgb32[0, 0]);
            // Part [1, 2] is one row and two columns past (2, 1), that is (4, 2).
            Assert.Equal(new Rgb32Value(4, 2, 7), part.Rgb32[1, 2]);

            var copy = TestImages.Filled(6, 4, Rgb32Value.BlackColor);
            copy.ArrayToImage(whole);
            // ArrayToImage reads the same [row, column] layout back, so the positions come out
            // where they were read.
            Assert.Equal(new Rgb32Value(5, 3, 7), copy.GetPixel(5, 3).Color);
            Assert.Equal(new Rgb32Value(1, 2, 7), copy.GetPixel(1, 2).Color);
        }

        [Fact]
        public void SetPixel_through_a_roi_sets_a_point_a_line_or_a_rectangle_outline()
        {
            var image = TestImages.Filled(30, 30, Rgb32Value.BlackColor);
            var white = new PixelValue(Rgb32Value.WhiteColor);
            image.SetPixel(new PointContour(1, 2).ConvertToRoi(), white);
            Assert.Equal(Rgb32Value.WhiteColor, image.GetPixel(1, 2).Color);

            image.SetPixel(new LineContour(new PointContour(0, 20), new PointContour(10, 20)).ConvertToRoi(), white);
            Assert.All(image.GetLinePixels(new LineContour(new PointContour(0, 20), new PointContour(10, 20))).Rgb32, p => Assert.Equal(Rgb32Value.WhiteColor, p));
            // The line's end point (10, 20) stays black: a line region writes the same pixels a
            // line read covers, end excluded.
            Assert.Equal(Rgb32Value.BlackColor, image.GetPixel(10, 20).Color);

            image.SetPixel(new RectangleContour(5, 5, 10, 8).ConvertToRoi(), white);
            // (5, 9) lies on the left edge.
            Assert.Equal(Rgb32Value.WhiteColor, image.GetPixel(5, 9).Color);
            // (14, 12) is the bottom right corner: 5 + 10 - 1 and 5 + 8 - 1.
            Assert.Equal(Rgb32Value.WhiteColor, image.GetPixel(14, 12).Color);
            // An inside pixel stays black, so a rectangle region sets only its outline.
            Assert.Equal(Rgb32Value.BlackColor, image.GetPixel(10, 9).Color);
        }

        [Fact]
        public void SetLinePixels_writes_values_in_the_order_GetLinePixels_reads_them()
        {
            var source = TestImages.Positions(20, 20);
            var line = new LineContour(new PointContour(2, 2), new PointContour(12, 12));
            PixelValue1D values = source.GetLinePixels(line);
            var target = TestImages.Filled(20, 20, Rgb32Value.BlackColor);
            target.SetLinePixels(line.ConvertToRoi(), values);
            Assert.Equal(values.Rgb32, target.GetLinePixels(line).Rgb32);
            // (3, 2) is off the diagonal, so only pixels on the line were written.
            Assert.Equal(Rgb32Value.BlackColor, target.GetPixel(3, 2).Color);
        }

        [Fact]
        public void FillImage_fills_everything_or_where_the_mask_is_not_black()
        {
            var image = TestImages.Filled(8, 8, Orange);
            Assert.Equal(Orange, image.GetPixel(7, 7).Color);

            var mask = TestImages.Filled(8, 8, Rgb32Value.BlackColor);
            // Only blue is 1 here, which is enough for the mask to count this pixel.
            mask.SetPixel(new PointContour(2, 3), new PixelValue(new Rgb32Value(0, 0, 1)));
            image.FillImage(new PixelValue(Rgb32Value.GreenColor), mask);
            Assert.Equal(Rgb32Value.GreenColor, image.GetPixel(2, 3).Color);
            Assert.Equal(Orange, image.GetPixel(3, 3).Color);
        }

        [Fact]
        public void SetSize_resizes_the_image_and_keeps_its_colours()
        {
            var image = TestImages.Filled(4, 4, Orange);
            image.SetPixel(new PointContour(3, 3), new PixelValue(Rgb32Value.WhiteColor));
            image.SetSize(8, 6);
            Assert.Equal(8, image.Width);
            Assert.Equal(6, image.Height);
            Assert.Equal(Orange, image.GetPixel(0, 0).Color);
            // The white corner (3, 3) maps to the new corner (7, 5), so corners keep their colours
            // through the resize.
            Assert.Equal(Rgb32Value.WhiteColor, image.GetPixel(7, 5).Color);
        }

        [Fact]
        public void UpdateImage_and_ChageImage_take_new_pixels_and_announce_the_change()
        {
            var image = new VisionImage();
            int changes = 0;
            // The handler counts events. Only the two UpdateImage calls come before the check on
            // the count.
            image.ImageChanged += sender => changes++;

            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(2, 1, Color.FromArgb(200, 100, 50));
                image.UpdateImage(bitmap);
            }
            Assert.Equal(new Rgb32Value(200, 100, 50), image.GetPixel(2, 1).Color);

            var gray = new Image<Gray, byte>(5, 5);
            gray.SetValue(new Gray(90).MCvScalar);
            image.UpdateImage(gray);
            // A grey image is taken in as colour, with all three channels equal to 90.
            Assert.Equal(new Rgb32Value(90, 90, 90), image.GetPixel(4, 4).Color);
            Assert.Equal(2, changes);

            var mat = new Mat();
            // Resizing a uniform orange image keeps every pixel orange, whatever the
            // interpolation.
            CvInvoke.Resize(TestImages.Filled(2, 2, Orange).Image, mat, new Size(3, 3));
            image.ChageImage(mat);
            Assert.Equal(3, image.Width);
            Assert.Equal(Orange, image.GetPixel(1, 1).Color);
        }

        [Fact]
        public void Clone_copies_pixels_and_overlays_apart_from_the_original()
        {
            var image = TestImages.Positions(10, 10);
            image.Overlays.Default.AddRectangle(new RectangleContour(1, 1, 4, 4), Rgb32Value.RedColor);
            image.Overlays["marks"].AddLine(new LineContour(new PointContour(0, 0), new PointContour(5, 5)), Rgb32Value.GreenColor);
            VisionImage clone = image.Clone();
            image.SetPixel(new PointContour(1, 1), new PixelValue(Rgb32Value.WhiteColor));
            // The white written to the original afterwards does not reach the clone.
            Assert.Equal(new Rgb32Value(1, 1, 7), clone.GetPixel(1, 1).Color);
            Assert.Single(clone.Overlays.Default);
            // Enumerating Overlays yields only the named overlay; the default one is checked
            // through Default.
            Assert.Equal("marks", Assert.Single(clone.Overlays).Name);
        }

        [Fact]
        public void A_cloned_shape_keeps_its_kind_and_moves_apart_from_the_original()
        {
            var pts = new[] { new PointContour(10, 10), new PointContour(40, 10), new PointContour(40, 30) };
            foreach (OpenClosedContour shape in new OpenClosedContour[] { new PolygonContour(pts), new PolylineContour(pts), new CurveContour(pts), new FreehandLineContour(pts), new FreehandRegionContour(pts) })
            {
                var clone = (OpenClosedContour)shape.Clone();
                clone.Move(5, 5);
                // The original's first point stays at x 10 after the clone moved, so the points
                // are not shared.
                Assert.Equal(10, shape.Points[0].X);
                Assert.Equal(15, clone.Points[0].X);
            }
            // PositioningContour keeps all four of its values through Clone, checked together
            // below.
            var mark = (PositioningContour)new PositioningContour(20, 30, 15, 150).Clone();
            Assert.Equal(new[] { 20f, 30f, 15f, 150f }, new[] { mark.X, mark.Y, mark.Radius, mark.LineLength });
            var arrow = new LineContour(new PointContour(0, 0), new PointContour(5, 5), LineContour.LineType.DragStartArrow);
            Assert.Equal(LineContour.LineType.DragStartArrow, ((LineContour)arrow.Clone()).Type);
            var arc = new Arc1Contour(new PointContour(70, 50), new PointContour(50, 50), new PointContour(50, 70), Arc1Contour.ArcType.Center, Arc_Dir.逆时针);
            Assert.Equal(Arc_Dir.逆时针, ((Arc1Contour)arc.Clone()).ArcDir);
        }

        [Fact]
        public void A_serialized_image_keeps_its_pixels_and_takes_overlays_after_the_trip()
        {
            // Shapes hold a WPF member (PointContour.ToVector3D) that Mono cannot load, so the overlay sent is a bitmap
            var image = TestImages.Positions(10, 10);
            image.Overlays.Default.AddBitmap(new Bitmap(2, 2), new RectangleF(1, 1, 2, 2));
            var back = BinarySerializer.Deserialize<VisionImage>(BinarySerializer.Serialize(image));
            // (9, 8) checks a pixel near the far corner after the trip.
            Assert.Equal(new Rgb32Value(9, 8, 7), back.GetPixel(9, 8).Color);
            Assert.Single(back.Overlays.Default);
            back.Overlays.Default.AddBitmap(new Bitmap(2, 2), new RectangleF(3, 3, 2, 2));
            // The count of 2 shows that the overlay list restored by deserializing still accepts
            // new items.
            Assert.Equal(2, back.Overlays.Default.Count);
        }
    }
}
