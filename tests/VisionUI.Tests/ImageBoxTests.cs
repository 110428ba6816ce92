/*
 * Drives the ImageBox viewer with mouse events made in code and checks the shapes, repaints and
 * change reports that follow. TestImageBox calls the protected OnMouse handlers directly and
 * records every RoiChanged action. Viewer gives a 100 x 100 grey image at zoom 2, so each control
 * point is twice its image point, and the numbers below are traced through that halving. A theory
 * gives each drawing tool a gesture and a check of the shape it makes. The facts paint the control
 * into a bitmap and test pixel colours, or drag handles of shapes added in code and test their new
 * geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Emgu.CV.UI.Overlay;
using Emgu.CV.UI.ROI;
using Xunit;

namespace VisionUI.Tests
{
    public class ImageBoxTests
    {
        /// <summary>
        /// Hands mouse events to the control as a window would, in control coordinates
        /// </summary>
        public class TestImageBox : ImageBox
        {
            /// <summary>
            /// Actions are kept in the order they were raised, so tests can check both the first
            /// and the last.
            /// </summary>
            public readonly List<Contour.ContoursChangedAction> Changes = new List<Contour.ContoursChangedAction>();

            public TestImageBox()
            {
                RoiChanged += (contour, action) => Changes.Add(action);
            }

            /// <summary>
            /// Each helper returns the box, so gestures can be chained. The clicks argument lets a
            /// test send a double click.
            /// </summary>
            public TestImageBox Down(int x, int y, int clicks = 1)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0));
                return this;
            }

            public TestImageBox Move(int x, int y)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
                return this;
            }

            public TestImageBox Up(int x, int y)
            {
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                return this;
            }

            /// <summary>
            /// The move before the press puts the pointer over the start point first, as a real
            /// mouse would, and the press is then handled there.
            /// </summary>
            public TestImageBox Drag(int x1, int y1, int x2, int y2) => Move(x1, y1).Down(x1, y1).Move(x2, y2).Up(x2, y2);
        }

        /// <summary>
        /// A 100 x 100 grey image shown at ZoomScale 2: control point (x, y) is image point (x / 2, y / 2)
        /// </summary>
        private static TestImageBox Viewer()
        {
            // 200 pixels of control at zoom 2 show the 100 pixels of the image exactly.
            var box = new TestImageBox { Width = 200, Height = 200, ZoomScale = 2 };
            // Made with the box, this image is the one box.VisionImage returns in later tests.
            var image = new VisionImage(box) { Image = new Image<Bgr, byte>(100, 100) };
            // Grey 60 is the background colour the pixel asserts compare against.
            image.FillImage(new PixelValue(new Rgb32Value(60, 60, 60)));
            return box;
        }

        private static void At(PointContour p, float x, float y)
        {
            // One decimal digit of precision absorbs rounding from the halving of control
            // coordinates.
            Assert.Equal(x, p.X, 1);
            Assert.Equal(y, p.Y, 1);
        }

        private static object[] Tool(Contour.ContourType type, Action<TestImageBox> gesture, Action<Shape> check) => new object[] { type, gesture, check };

        /// <summary>
        /// Clicks at control (20, 20), (80, 20) and (80, 60), then a double click on the last
        /// point, which ends the shape. Points expects three image points, so the double click adds
        /// no fourth point.
        /// </summary>
        private static void Clicks(TestImageBox b) => b.Down(20, 20).Move(80, 20).Down(80, 20).Move(80, 60).Down(80, 60).Down(80, 60, 2);

        private static void Points(Shape s)
        {
            var points = ((OpenClosedContour)s).Points;
            Assert.Equal(3, points.Count);
            At(points[0], 10, 10);
            At(points[1], 40, 10);
            At(points[2], 40, 30);
        }

        /// <summary>
        /// Twenty moves 2 control pixels apart take the pointer from (20, 20) to (60, 20), which is
        /// image (10, 10) to (30, 10).
        /// </summary>
        private static void Freehand(TestImageBox b)
        {
            b.Down(20, 20);
            for (int i = 1; i <= 20; i++)
                b.Move(20 + 2 * i, 20);
            b.Up(60, 20);
        }

        public static IEnumerable<object[]> Tools()
        {
            // A press and release at control (40, 60) make a point at image (20, 30).
            yield return Tool(Contour.ContourType.Point, b => b.Down(40, 60).Up(40, 60), s => At((PointContour)s, 20, 30));
            // The line ends at a second press, with no release needed.
            yield return Tool(Contour.ContourType.Line, b => b.Down(20, 20).Move(80, 60).Down(80, 60), s =>
            {
                At(((LineContour)s).Start, 10, 10);
                At(((LineContour)s).End, 40, 30);
            });
            yield return Tool(Contour.ContourType.Polyline, Clicks, Points);
            yield return Tool(Contour.ContourType.Polygon, Clicks, Points);
            yield return Tool(Contour.ContourType.Curve, Clicks, Points);
            // The drag from image (10, 10) to (40, 30) gives left 10, top 10, width 30 and height
            // 20.
            yield return Tool(Contour.ContourType.Rectangle, b => b.Down(20, 20).Move(80, 60).Up(80, 60), s =>
            {
                var r = (RectangleContour)s;
                Assert.Equal(new[] { 10f, 10f, 30f, 20f }, new[] { r.Left, r.Top, r.Width, r.Height });
            });
            // The same drag centres the shape on the midpoint, (25, 20), with the same 30 x 20
            // size.
            yield return Tool(Contour.ContourType.RotatedRectangle, b => b.Down(20, 20).Move(80, 60).Up(80, 60), s =>
            {
                var r = (RotatedRectangleContour)s;
                At(r.Center, 25, 20);
                Assert.Equal(new[] { 30f, 20f }, new[] { r.Width, r.Height });
            });
            yield return Tool(Contour.ContourType.Oval, b => b.Down(20, 20).Move(80, 60).Up(80, 60), s =>
            {
                var o = (OvalContour)s;
                At(o.Center, 25, 20);
                Assert.Equal(new[] { 30f, 20f }, new[] { o.Width, o.Height });
            });
            // The press sets the centre at image (50, 50); dragging 40 control pixels right gives
            // radius 20.
            yield return Tool(Contour.ContourType.Arc, b => b.Down(100, 100).Move(140, 100).Up(140, 100), s =>
            {
                At(((ArcContour)s).Center, 50, 50);
                Assert.Equal(20, ((ArcContour)s).Radius, 1);
            });
            // The press and release give the start and end points, and the middle point falls
            // halfway between them at (25, 20).
            yield return Tool(Contour.ContourType.Arc1, b => b.Down(20, 20).Move(80, 60).Up(80, 60), s =>
            {
                var a = (Arc1Contour)s;
                At(a.StartPoint, 10, 10);
                At(a.MidPoint, 25, 20);
                At(a.EndPoint, 40, 30);
            });
            // A drag of 30 image pixels from the centre gives outer radius 30 and inner radius 10.
            yield return Tool(Contour.ContourType.Annulus, b => b.Down(100, 100).Move(160, 100).Up(160, 100), s =>
            {
                var a = (AnnulusContour)s;
                At(a.Center, 50, 50);
                Assert.Equal(new[] { 10f, 30f }, new[] { a.InnerRadius, a.OuterRadius });
            });
            // The freehand region keeps one point for the press and each of the 20 moves, 21 in
            // all.
            yield return Tool(Contour.ContourType.FreehandRegion, Freehand, s =>
            {
                var points = ((FreehandRegionContour)s).Points;
                Assert.Equal(21, points.Count);
                At(points[0], 10, 10);
                At(points[20], 30, 10);
            });
            // The freehand line keeps only three of those points, the last at the release point
            // (30, 10).
            yield return Tool(Contour.ContourType.FreehandLine, Freehand, s =>
            {
                var points = ((FreehandLineContour)s).Points;
                Assert.Equal(3, points.Count);
                At(points[1], 20, 10);
                At(points[2], 30, 10);
            });
        }

        [Theory]
        [MemberData(nameof(Tools))]
        public void Each_tool_draws_its_shape_in_image_pixels(Contour.ContourType tool, Action<TestImageBox> gesture, Action<Shape> check)
        {
            var box = Viewer();
            box.DrawingTool = tool;
            gesture(box);
            Contour drawn = Assert.Single(box.Roi.Items);
            Assert.Equal(tool, drawn.Type);
            check(drawn.Shape);
            // The first change reported for a drawn shape is Add.
            Assert.Equal(Contour.ContoursChangedAction.Add, box.Changes[0]);
            // The shape is finished: the next press starts another one
            box.Move(150, 150).Down(150, 150);
            // Had the press extended the finished shape, the last item would still be the one
            // drawn.
            Assert.NotSame(drawn, box.Roi.Items.Last());
        }

        [Fact]
        public void Without_a_tool_or_an_image_the_mouse_draws_nothing()
        {
            // The viewer has no drawing tool set, and the second box has a tool but no image;
            // neither adds anything.
            var box = Viewer();
            box.Down(20, 20).Move(80, 60).Up(80, 60);
            var empty = new TestImageBox { DrawingTool = Contour.ContourType.Rectangle };
            empty.Down(20, 20).Move(80, 60).Up(80, 60);
            Assert.Empty(box.Roi.Items);
            Assert.Empty(empty.Roi.Items);
        }

        [Fact]
        public void Shows_the_image_its_overlays_and_the_roi_at_the_zoom_scale()
        {
            var box = Viewer();
            // The red rectangle spans image (10, 10) to (40, 30), which is control (20, 20) to
            // (80, 60), so control (50, 40) lies inside it.
            box.VisionImage.Overlays.Default.AddRectangle(new RectangleContour(10, 10, 30, 20), Rgb32Value.RedColor, Overlay.DrawingMode.PaintValue);
            // Turned text draws nothing turned after it
            box.VisionImage.Overlays.Default.AddText("T", new PointContour(5, 80), Rgb32Value.RedColor, new Overlay.OverlayTextOptions("Arial", 8) { Angle = 30 });
            // The blue square at image (60, 60) covers control 120 to 140 on both axes, which
            // contains (130, 130).
            box.VisionImage.Overlays["marks"].AddRectangle(new RectangleContour(60, 60, 10, 10), new Rgb32Value(0, 0, 255), Overlay.DrawingMode.PaintValue);
            // At angle 0, this rotated rectangle spans image x 70 to 90 and y 25 to 35, which is
            // control 140 to 180 and 50 to 70. The block checked below stays 3 pixels inside those
            // edges, so the whole filled area must be blue, drawn after the turned text.
            box.VisionImage.Overlays["marks"].AddRotatedRectangle(new RotatedRectangleContour(new PointContour(80, 30), 20, 10, 0), new Rgb32Value(0, 0, 255), Overlay.DrawingMode.PaintValue);
            // The line at image y 90 is drawn at control y 180, so the check looks for Lime
            // between 178 and 182 and expects grey at 170. GreenColor paints as Color.Lime, full
            // green.
            box.Roi.Add(new LineContour(new PointContour(0, 90), new PointContour(100, 90)), Rgb32Value.GreenColor);
            // The upper half of the circle of radius 20 about (50, 50), drawn anticlockwise
            box.Roi.Add(new Arc1Contour(new PointContour(70, 50), new PointContour(50, 30), new PointContour(30, 50), Arc1Contour.ArcType.Three), Rgb32Value.GreenColor);
            using (var shot = new Bitmap(200, 200))
            {
                box.DrawToBitmap(shot, new Rectangle(0, 0, 200, 200));
                Assert.Equal(Color.FromArgb(60, 60, 60).ToArgb(), shot.GetPixel(5, 5).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(50, 40).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(130, 130).ToArgb());
                Assert.All(from x in Enumerable.Range(143, 35) from y in Enumerable.Range(53, 15) select shot.GetPixel(x, y).ToArgb(), c => Assert.Equal(Color.Blue.ToArgb(), c));
                // The arc's top point, image (50, 30), is control (100, 60). Control (100, 140) is
                // image (50, 70) on the lower half of the circle, which must stay grey.
                Assert.Contains(Enumerable.Range(178, 5), y => shot.GetPixel(100, y).ToArgb() == Color.Lime.ToArgb());
                Assert.Equal(Color.FromArgb(60, 60, 60).ToArgb(), shot.GetPixel(100, 170).ToArgb());
                Assert.Contains(Enumerable.Range(56, 8), y => shot.GetPixel(100, y).ToArgb() == Color.Lime.ToArgb());
                Assert.Equal(Color.FromArgb(60, 60, 60).ToArgb(), shot.GetPixel(100, 140).ToArgb());
            }
        }

        [Fact]
        public void New_pixels_are_shown_when_the_image_changes()
        {
            var box = Viewer();
            // Painting once before the fill makes the second paint show whether the control picks
            // up pixels changed after it was first drawn.
            using (var before = new Bitmap(200, 200))
                box.DrawToBitmap(before, new Rectangle(0, 0, 200, 200));
            box.VisionImage.FillImage(new PixelValue(Rgb32Value.WhiteColor));
            using (var after = new Bitmap(200, 200))
            {
                box.DrawToBitmap(after, new Rectangle(0, 0, 200, 200));
                Assert.Equal(Color.White.ToArgb(), after.GetPixel(100, 100).ToArgb());
            }
        }

        [Fact]
        public void A_click_while_a_shape_of_another_tool_is_added_ends_that_shape()
        {
            var box = Viewer();
            box.DrawingTool = Contour.ContourType.Line;
            // A press and a move leave the line still being added, with its end following the
            // pointer.
            box.Down(20, 20).Move(80, 60);
            box.DrawingTool = Contour.ContourType.Polyline;
            // This press, made with another tool selected, ends the line at image (40, 30) instead
            // of starting a polyline.
            box.Down(80, 60);
            At(((LineContour)box.Roi[0].Shape).End, 40, 30);
            box.Move(150, 150).Down(150, 150);
            Assert.Equal(Contour.ContourType.Polyline, box.Roi.Items.Last().Type);
        }

        [Fact]
        public void A_hovered_shape_is_repainted_when_the_mouse_leaves_it()
        {
            var box = Viewer();
            // Without a window handle, WinForms raises no Invalidated event, so the count below
            // would stay zero.
            box.CreateControl();
            box.Roi.Add(new RectangleContour(10, 10, 30, 20));
            // Control (20, 20) is image (10, 10), the rectangle's corner, so the rectangle becomes
            // the hovered shape.
            box.Move(20, 20);
            int repaints = 0;
            box.Invalidated += (sender, e) => repaints++;
            box.Move(150, 150);
            Assert.True(repaints > 0);
        }

        [Fact]
        public void A_hovered_oval_is_highlighted_on_its_own_outline()
        {
            var box = Viewer();
            // For an oval 40 wide and 20 high, Ramanujan's estimate π(3(20 + 10) − √((60 + 10)(20
            // + 30))) = π(90 − 59.16) gives 96.88. A flat oval of height 0 has length 80, twice
            // its width.
            Assert.Equal(96.88, new OvalContour(50, 50, 40, 20).Length, 2);
            Assert.Equal(80, new OvalContour(50, 50, 40, 0).Length, 0);
            box.Roi.Add(new OvalContour(50, 50, 40, 20));
            // The pointer at image (70, 50) lies on the oval's outline.
            box.Move(140, 100);
            using (var shot = new Bitmap(200, 200))
            {
                box.DrawToBitmap(shot, new Rectangle(0, 0, 200, 200));
                // The highlight must show near image (50, 60), another point of the outline. Image
                // (50, 69.5), off the outline though near its bounding box, stays grey.
                Assert.Contains(from x in Enumerable.Range(96, 9) from y in Enumerable.Range(117, 6) select shot.GetPixel(x, y).ToArgb(), c => c != Color.FromArgb(60, 60, 60).ToArgb());
                Assert.Equal(Color.FromArgb(60, 60, 60).ToArgb(), shot.GetPixel(100, 139).ToArgb());
            }
        }

        [Fact]
        public void A_line_is_stretched_by_its_end_and_moved_by_its_body()
        {
            var box = Viewer();
            box.Roi.Add(new LineContour(new PointContour(10, 10), new PointContour(40, 10)));
            var line = (LineContour)box.Roi[0].Shape;
            // Control (20, 20) is the start point (10, 10). Dragging to image (10, 20) moves only
            // the start, and the end stays at (40, 10).
            box.Drag(20, 20, 20, 40);
            At(line.Start, 10, 20);
            At(line.End, 40, 10);
            // Control (50, 30) is image (25, 15), the midpoint of the line from (10, 20) to (40,
            // 10). Held there, the line moves 5 to the right, both ends together.
            box.Drag(50, 30, 60, 30);
            At(line.Start, 15, 20);
            At(line.End, 45, 10);
            Assert.Equal(Contour.ContoursChangedAction.Change, box.Changes.Last());
        }

        [Fact]
        public void A_rectangle_is_resized_by_its_left_upper_corner_and_keeps_the_opposite_one()
        {
            var box = Viewer();
            box.Roi.Add(new RectangleContour(10, 10, 30, 20));
            var r = (RectangleContour)box.Roi[0].Shape;
            // The corner at image (10, 10) goes to (5, 8) while (40, 30) stays, so the width is 40
            // − 5 = 35 and the height is 30 − 8 = 22.
            box.Drag(20, 20, 10, 16);
            Assert.Equal(new[] { 5f, 8f, 35f, 22f }, new[] { r.Left, r.Top, r.Width, r.Height });
        }

        [Fact]
        public void A_rotated_rectangle_is_resized_by_a_corner_and_keeps_the_opposite_one()
        {
            var box = Viewer();
            box.Roi.Add(new RotatedRectangleContour(new PointContour(50, 50), 40, 20, 0));
            var r = (RotatedRectangleContour)box.Roi[0].Shape;
            // The upper left corner, image (30, 40), goes to (20, 30), and the lower right corner
            // (70, 60) stays. That gives 50 x 30 about centre (45, 45).
            box.Drag(60, 80, 40, 60);
            Assert.Equal(new[] { 50f, 30f }, new[] { r.Width, r.Height });
            At(r.Center, 45, 45);
            // The left lower corner taken above the top edge becomes the left upper one; the right lower corner stays
            box.Move(40, 120).Down(40, 120).Move(50, 58).Move(50, 40).Up(50, 40);
            Assert.Equal(new[] { 45f, 10f }, new[] { r.Width, r.Height });
            At(r.Center, 47.5f, 25);
            // Turned a quarter, it is bounded by its corners
            r.Angle = 90;
            RectangleContour bounds = r.GetBoundingRectangle();
            // At 90 degrees the width and height trade places in the bounding rectangle.
            Assert.Equal(10, bounds.Width, 3);
            Assert.Equal(45, bounds.Height, 3);
        }

        [Fact]
        public void An_arc_start_dragged_round_past_the_left_keeps_the_end()
        {
            var box = Viewer();
            // Radius 20, start angle 170 and sweep 20, so the end is at 190. Angles grow downward
            // on screen, so the start point is near image (30.3, 53.5).
            box.Roi.Add(new ArcContour(new PointContour(50, 50), 20, 170, 20));
            var arc = (ArcContour)box.Roi[0].Shape;
            // The press at image (30.5, 53.5) holds the start. The release at image (30, 48.5)
            // lies at about 184.3 degrees, so keeping the end at 190 leaves a sweep of about 5.7.
            box.Drag(61, 107, 60, 97);
            // Both modulo steps bring the end angle into 0 to 360 even if start plus sweep is
            // negative.
            Assert.Equal(190, ((arc.StartAngle + arc.SweepAngle) % 360 + 360) % 360, 0);
            Assert.InRange(arc.SweepAngle, 5, 7);
        }

        [Fact]
        public void An_arc_through_three_points_is_picked_on_its_curve_only()
        {
            var box = Viewer();
            // The upper half of the circle of radius 20 about (50, 50), drawn anticlockwise
            box.Roi.Add(new Arc1Contour(new PointContour(70, 50), new PointContour(50, 30), new PointContour(30, 50), Arc1Contour.ArcType.Three));
            var arc = (Arc1Contour)box.Roi[0].Shape;
            // Control (100, 140) is image (50, 70), on the lower half of the circle, which this
            // arc does not cover, so the drag changes nothing.
            box.Drag(100, 140, 110, 150);
            At(arc.StartPoint, 70, 50);
            // Held by its curve, the arc moves with its start point following the mouse
            box.Drag(128, 72, 140, 90);
            At(arc.StartPoint, 70, 45);
            At(arc.EndPoint, 30, 45);
        }

        [Fact]
        public void A_positioning_mark_is_moved_by_its_centre_and_turned_by_its_width_line_end()
        {
            var box = Viewer();
            box.Roi.Add(new PositioningContour(20, 50, 12, 100));
            var mark = (PositioningContour)box.Roi[0].Shape;
            // Control (40, 100) is the centre at image (20, 50); it is dragged to (30, 50).
            box.Drag(40, 100, 60, 100);
            At(mark, 30, 50);
            // The width line ends 100 + 12 pixels right of the centre
            box.Drag(284, 100, 60, 36);
            Assert.Equal(-90, mark.C, 1);
        }

        [Fact]
        public void Roi_changes_in_code_are_reported()
        {
            var box = Viewer();
            box.Roi.Add(new PointContour(5, 5));
            box.Roi.Add(new OvalContour(50, 50, 10, 10));
            // InsertAt at 0 puts the line first and is reported as Add, like the two Add calls.
            box.Roi.InsertAt(0, new Contour(new LineContour(new PointContour(1, 1), new PointContour(9, 9))));
            Assert.Equal(Contour.ContourType.Line, box.Roi[0].Type);
            // RemoveAt reports Remove, and Clear reports Clear once for all the items left.
            box.Roi.RemoveAt(2);
            box.Roi.Clear();
            Assert.Equal(0, box.Roi.Count);
            Assert.Equal(new[] { Contour.ContoursChangedAction.Add, Contour.ContoursChangedAction.Add, Contour.ContoursChangedAction.Add,
                Contour.ContoursChangedAction.Remove, Contour.ContoursChangedAction.Clear }, box.Changes.ToArray());
        }
    }
}
