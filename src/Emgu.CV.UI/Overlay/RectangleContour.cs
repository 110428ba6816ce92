/*
 * Models an axis-aligned rectangle overlay as a center point plus a width and height, and derives
 * its edges, corners, side lines and System.Drawing rectangles from those values on demand. Static
 * handlers let the user draw and edit rectangles on an ImageBox. MouseDown adds a zero-size item
 * and raises the ROI adding flag, MouseMove stretches it from the anchored View.Roi.InitPoint, and
 * MouseUp ends the add and drops a rectangle with no area. To edit an existing item, CheckEx
 * records the handle under the cursor in EditObj.PosNum, MouseDownSelection anchors InitPoint
 * opposite that handle, and MouseMoveSelection resizes against the anchor, switching handles when
 * the cursor crosses it.
 */
#region using
using System;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV.Structure;
#endregion
namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// Rectangle
    /// </summary>
    [Serializable()]
    public sealed class RectangleContour : Emgu.CV.UI.Overlay.Shape
    {
        /// <summary>
        /// Width
        /// </summary>
        public float Width;
        /// <summary>
        /// Height
        /// </summary>
        public float Height;
        /// <summary>
        /// Center
        /// </summary>
        public Emgu.CV.UI.Overlay.PointContour Center = new PointContour();
        /// <summary>
        /// Create a Rectangle
        /// </summary>
        public RectangleContour()
        {
            // Center already holds a fresh PointContour from its field initializer, so every
            // constructor writes only its X and Y components rather than replacing the object.
            this.Width = 0;
            this.Height = 0;
            this.Center.X = 0;
            this.Center.Y = 0;
        }
        /// <summary>
        ///  Create a Rectangle
        /// </summary>
        /// <param name="Rectangle">Rectangle</param>
        public RectangleContour(RectangleContour Rectangle)
        {
            // Copies the source's center coordinates into this instance's own Center object, so
            // moving the copy later leaves the source unchanged; Clone depends on this.
            this.Width = Rectangle.Width;
            this.Height = Rectangle.Height;
            this.Center.X = Rectangle.Center.X;
            this.Center.Y = Rectangle.Center.Y;
        }
        /// <summary>
        /// Create a Rectangle
        /// </summary>
        /// <param name="Location">Location</param>
        /// <param name="Size">Size</param>
        public RectangleContour(Point Location, Size Size)
        {
            // Location is the top-left corner, so the center is offset by half the size; the float
            // divisor keeps half pixels, e.g. Location (10,20) and Size (5,4) give Center (12.5,
            // 22).
            this.Width = Size.Width;
            this.Height = Size.Height;
            this.Center.X = Location.X + Size.Width / 2f;
            this.Center.Y = Location.Y + Size.Height / 2f;
        }
        /// <summary>
        /// Create a Rectangle
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public RectangleContour(Emgu.CV.UI.Overlay.PointContour center, float width, float height)
        {
            // Only the coordinates of center are taken, not the reference, so the caller's
            // PointContour stays independent of this rectangle.
            this.Width = width;
            this.Height = height;
            this.Center.X = center.X;
            this.Center.Y = center.Y;
        }
        /// <summary>
        /// Create a Rectangle
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public RectangleContour(float x, float y, float width, float height)
        {
            // x and y are the top-left corner; e.g. (0, 0, 10, 6) gives Center (5, 3).
            this.Width = width;
            this.Height = height;
            this.Center.X = x + width / 2;
            this.Center.Y = y + height / 2;
        }
        /// <summary>
        /// Left
        /// </summary>
        public float Left
        {
            get
            {
                // Edges are recomputed from center and half-size on every read, e.g. Center.X 5
                // and Width 10 give Left 0.
                return this.Center.X - this.Width / 2;
            }
        }
        /// <summary>
        /// Right
        /// </summary>
        public float Right
        {
            get
            {
                // With the same numbers, 5 + 10 / 2 gives Right 10.
                return this.Center.X + this.Width / 2;
            }
        }
        /// <summary>
        /// Top
        /// </summary>
        public float Top
        {
            get
            {
                // Top is the smaller Y value, which matches image coordinates, where Y grows
                // downward.
                return this.Center.Y - this.Height / 2;
            }
        }
        /// <summary>
        /// Bottom
        /// </summary>
        public float Bottom
        {
            get
            {
                // Bottom is the larger Y value, e.g. Center.Y 3 and Height 6 give Bottom 6.
                return this.Center.Y + this.Height / 2;
            }
        }
        /// <summary>
        /// Point
        /// </summary>
        /// <param name="Type">PosType</param>
        /// <returns>Point</returns>
        public PointContour Point(PosType Type)
        {
            // Result keeps its default PointContour for None, Center and the edge types, because
            // only the four corner cases assign it.
            PointContour Result = new PointContour();
            switch (Type)
            {
                case PosType.LeftUp:
                    Result.X = this.Left;
                    Result.Y = this.Top;
                    break;
                case PosType.RightUp:
                    Result.X = this.Right;
                    Result.Y = this.Top;
                    break;
                case PosType.RightDown:
                    Result.X = this.Right;
                    Result.Y = this.Bottom;
                    break;
                case PosType.LeftDown:
                    Result.X = this.Left;
                    Result.Y = this.Bottom;
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Line
        /// </summary>
        /// <param name="Type">PosType</param>
        /// <returns>Line</returns>
        public Emgu.CV.UI.Overlay.LineContour Line(PosType Type)
        {
            // Each side is built from two corners through Point. Top and bottom run left to right,
            // and left and right run top to bottom; any other type returns the default
            // LineContour.
            LineContour Result = new LineContour();
            switch (Type)
            {
                case PosType.TopEdge:
                    Result.Start = this.Point(PosType.LeftUp);
                    Result.End = this.Point(PosType.RightUp);
                    break;
                case PosType.RightEdge:
                    Result.Start = this.Point(PosType.RightUp);
                    Result.End = this.Point(PosType.RightDown);
                    break;
                case PosType.BottomEdge:
                    Result.Start = this.Point(PosType.LeftDown);
                    Result.End = this.Point(PosType.RightDown);
                    break;
                case PosType.LeftEdge:
                    Result.Start = this.Point(PosType.LeftUp);
                    Result.End = this.Point(PosType.LeftDown);
                    break;
            }
            return Result;
        }
        /// <summary>
        /// To Rectangle
        /// </summary>
        public Rectangle ToRectangle
        {
            get
            {
                // The casts truncate toward zero instead of rounding, so Left 2.7 and Width 5.6
                // give X 2 and Width 5, and the result can be up to a pixel off from ToRectangleF.
                return new Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
            }
        }
        /// <summary>
        /// To RectangleF
        /// </summary>
        public RectangleF ToRectangleF
        {
            get
            {
                // Keeps the fractional coordinates; callers that need the exact area should use
                // this rather than ToRectangle.
                return new RectangleF(this.Left, this.Top, this.Width, this.Height);
            }
        }
        /// <summary>
        /// Move
        /// </summary>
        /// <param name="dx">DX</param>
        /// <param name="dy">DY</param>
        public override void Move(float dx, float dy)
        {
            // Only the center shifts; width and height stay fixed, so every edge moves by the same
            // offset.
            this.Center.X += dx;
            this.Center.Y += dy;
        }
        /// <summary>
        /// Move To
        /// </summary>
        /// <param name="dx">DX</param>
        /// <param name="dy">DY</param>
        public override void MoveTo(float dx, float dy)
        {
            // Despite their names, the arguments are absolute coordinates for the new center, not
            // offsets; the Center handle in MouseMoveSelection uses this to keep the rectangle
            // centered under the cursor.
            this.Center.X = dx;
            this.Center.Y = dy;
        }
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Object</returns>
        public override object Clone()
        {
            // Goes through the copy constructor, so the clone gets its own Center object.
            return new RectangleContour(this);
        }
        /// <summary>
        /// Get Bounding Rectangle
        /// </summary>
        /// <returns>RectangleF</returns>
        public RectangleF GetBoundingRectangle()
        {
            // Produces the same values as ToRectangleF, computed directly from the center and half
            // of each size.
            RectangleF outrect = new RectangleF();
            outrect.X = this.Center.X - this.Width / 2;
            outrect.Y = this.Center.Y - this.Height / 2;
            outrect.Width = this.Width;
            outrect.Height = this.Height;
            return outrect;
        }
        /// <summary>
        /// To String
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // Returns the fixed shape name, not the coordinates.
            return "Rectangle";
        }
        /// <summary>
        /// Pos
        /// </summary>
        public enum PosType
        {
            /// <summary>
            /// None
            /// </summary>
            None = 0,
            /// <summary>
            /// LeftUp
            /// </summary>
            LeftUp = 1,
            /// <summary>
            /// RightUp
            /// </summary>
            RightUp = 2,
            /// <summary>
            /// RightDown
            /// </summary>
            RightDown = 3,
            /// <summary>
            /// LeftDown
            /// </summary>
            LeftDown = 4,
            /// <summary>
            /// Center
            /// </summary>
            Center = 5,
            /// <summary>
            /// TopEdge
            /// </summary>
            TopEdge = 6,
            /// <summary>
            /// RightEdge
            /// </summary>
            RightEdge = 7,
            /// <summary>
            /// BottomEdge
            /// </summary>
            BottomEdge = 8,
            /// <summary>
            /// LeftEdge
            /// </summary>
            LeftEdge = 9,
        }
        /// <summary>
        /// Starts drawing a new rectangle. This needs a loaded image and no add already in
        /// progress, so a second press during a drag does not add another item.
        /// </summary>
        internal static void MouseDown(Emgu.CV.UI.ImageBox View)
        {
            if (View.Image != null && !View.Roi.IsAdding)
            {
                // The press position becomes InitPoint, the fixed anchor that MouseMove measures
                // the drag against.
                PointF point = View.ImagePosition;
                View.Roi.InitPoint.X = point.X;
                View.Roi.InitPoint.Y = point.Y;
                // The rectangle starts with zero size at the press point and only gets an area
                // once MouseMove runs.
                RectangleContour rec = new RectangleContour(View.Roi.InitPoint.X, View.Roi.InitPoint.Y, 0, 0);
                View.Roi.Add(rec);
                // The new item is reached at index Count - 1, where this code expects Add to have
                // placed it.
                View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                // The per-item flag tells MouseMove which item to stretch; the ROI-level flag set
                // next gates both MouseDown and MouseUp.
                View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                View.Roi.IsAdding = true;
            }
        }
        /// <summary>
        /// Runs when a press lands on a handle of item i, using the PosNum that CheckEx stored. It
        /// anchors InitPoint at the part opposite that handle. A corner takes the opposite corner,
        /// e.g. LeftUp on Left 0, Right 10, Top 0, Bottom 6 anchors (10, 6). An edge sets only the
        /// coordinate it resizes, and Center takes the current center. Any other PosNum leaves
        /// InitPoint as it was.
        /// </summary>
        internal static void MouseDownSelection(Emgu.CV.UI.ImageBox View, int i)
        {
            RectangleContour obj = (RectangleContour)View.Roi.Items[i].EditObj.obj;
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.LeftUp:
                    {
                        View.Roi.InitPoint.X = obj.Right;
                        View.Roi.InitPoint.Y = obj.Bottom;
                        break;
                    }
                case PosType.RightUp:
                    {
                        View.Roi.InitPoint.X = obj.Left;
                        View.Roi.InitPoint.Y = obj.Bottom;
                        break;
                    }
                case PosType.RightDown:
                    {
                        View.Roi.InitPoint.X = obj.Left;
                        View.Roi.InitPoint.Y = obj.Top;
                        break;
                    }
                case PosType.LeftDown:
                    {
                        View.Roi.InitPoint.X = obj.Right;
                        View.Roi.InitPoint.Y = obj.Top;
                        break;
                    }
                case PosType.Center:
                    {
                        View.Roi.InitPoint.X = obj.Center.X;
                        View.Roi.InitPoint.Y = obj.Center.Y;
                        break;
                    }
                case PosType.TopEdge:
                    {
                        // Only Y is anchored, because dragging a horizontal edge changes the
                        // height alone; InitPoint.X keeps whatever value it held before.
                        View.Roi.InitPoint.Y = obj.Bottom;
                        break;
                    }
                case PosType.RightEdge:
                    {
                        // Only X is anchored, because dragging a vertical edge changes the width
                        // alone.
                        View.Roi.InitPoint.X = obj.Left;
                        break;
                    }
                case PosType.BottomEdge:
                    {
                        View.Roi.InitPoint.Y = obj.Top;
                        break;
                    }
                case PosType.LeftEdge:
                    {
                        View.Roi.InitPoint.X = obj.Right;
                        break;
                    }
            }
        }
        /// <summary>
        /// Ends the add. The item flag is cleared first, then a rectangle with zero width or
        /// height, such as one from a click with no drag, is removed. The ROI flag is cleared
        /// either way so the next MouseDown can start a new rectangle.
        /// </summary>
        internal static void MouseUp(Emgu.CV.UI.ImageBox View)
        {
            if (View.Image != null && View.Roi.IsAdding)
            {
                View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
                // Reads the item's Shape, while MouseDown and MouseMove work through EditObj.obj.
                RectangleContour rec = (RectangleContour)View.Roi.Items[View.Roi.Count - 1].Shape;
                if (rec.Width == 0 || rec.Height == 0)
                {
                    View.Roi.Items.RemoveAt(View.Roi.Count - 1);
                }
                View.Roi.IsAdding = false;
            }
        }
        /// <summary>
        /// Stretches the item being added. Width and height are the absolute distances between
        /// cursor and anchor, and each center coordinate is the smaller of the two plus half the
        /// size, so dragging in any direction gives a positive size. Example: anchor (10,10) and
        /// cursor (4,16) give Width 6 and Center.X 4 + 3 = 7, then Height 6 and Center.Y 10 + 3 =
        /// 13.
        /// </summary>
        internal static void MouseMove(Emgu.CV.UI.ImageBox View)
        {
            PointF point = View.ImagePosition;
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding)
                {
                    if (View.Roi.Items[i].Type == ROI.Contour.ContourType.Rectangle)
                    {
                        RectangleContour obj = (RectangleContour)View.Roi.Items[i].EditObj.obj;
                        obj.Width = Math.Abs(point.X - View.Roi.InitPoint.X);
                        if (point.X >= View.Roi.InitPoint.X)
                        {
                            obj.Center.X = View.Roi.InitPoint.X + obj.Width / 2;
                        }
                        else
                        {
                            obj.Center.X = point.X + obj.Width / 2;
                        }
                        obj.Height = Math.Abs(point.Y - View.Roi.InitPoint.Y);
                        if (point.Y >= View.Roi.InitPoint.Y)
                        {
                            obj.Center.Y = View.Roi.InitPoint.Y + obj.Height / 2;
                        }
                        else
                        {
                            obj.Center.Y = point.Y + obj.Height / 2;
                        }
                        // Listeners are notified on every move, not only when the drag ends.
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                    }
                    // The loop stops at the first adding item, whether or not it is a rectangle.
                    break;
                }
            }
        }
        /// <summary>
        /// Resizes or moves existing item i by the handle in PosNum against the anchor that
        /// MouseDownSelection set. If the cursor passes the anchor on an axis, the handle switches
        /// to the mirrored one and this call returns without resizing; the next move then resizes
        /// with the new handle, whose crossing tests face the other way.
        /// </summary>
        internal static void MouseMoveSelection(Emgu.CV.UI.ImageBox View, int i)
        {
            RectangleContour obj = (RectangleContour)View.Roi.Items[i].EditObj.obj;
            PointF point = View.ImagePosition;
            // p is used only for its coordinates here; the symbol type has no effect on the
            // result.
            PointContour p = new PointContour(point.X, point.Y, PointContour.PointSymbolType.Cross);
            float x = 0;
            float y = 0;
            bool CrossedX = false;
            bool CrossedY = false;
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.LeftUp:
                    {
                        // The tests are strict, so a cursor exactly on the anchor does not count
                        // as a crossing and gives a zero size on that axis.
                        if (p.X > View.Roi.InitPoint.X)
                        {
                            CrossedX = true;
                        }
                        if (p.Y > View.Roi.InitPoint.Y)
                        {
                            CrossedY = true;
                        }
                        if (CrossedX && CrossedY)
                        {
                            // Crossing both axes moves the handle to the diagonally opposite
                            // corner; crossing one axis mirrors it along that axis only.
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightDown;
                            break;
                        }
                        else if (CrossedX)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightUp;
                            break;
                        }
                        else if (CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftDown;
                            break;
                        }
                        // x and y are signed offsets from the anchor, and subtracting half of each
                        // from the cursor gives the midpoint. Example: anchor (10,6) and cursor
                        // (2,1) give x -8, y -5, Width 8, Height 5 and Center (6, 3.5).
                        x = p.X - View.Roi.InitPoint.X;
                        y = p.Y - View.Roi.InitPoint.Y;
                        obj.Width = Math.Abs(x);
                        obj.Height = Math.Abs(y);
                        obj.Center.X = p.X - x / 2;
                        obj.Center.Y = p.Y - y / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.RightUp:
                    {
                        if (p.X < View.Roi.InitPoint.X)
                        {
                            CrossedX = true;
                        }
                        if (p.Y > View.Roi.InitPoint.Y)
                        {
                            CrossedY = true;
                        }
                        if (CrossedX && CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftDown;
                            break;
                        }
                        else if (CrossedX)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftUp;
                            break;
                        }
                        else if (CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightDown;
                            break;
                        }
                        
                        // The same midpoint formula works for every corner because the signed
                        // offset already holds the direction.
                        x = p.X - View.Roi.InitPoint.X;
                        y = p.Y - View.Roi.InitPoint.Y;
                        obj.Width = Math.Abs(x);
                        obj.Height = Math.Abs(y);
                        obj.Center.X = p.X - x / 2;
                        obj.Center.Y = p.Y - y / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.RightDown:
                    {
                        if (p.X < View.Roi.InitPoint.X)
                        {
                            CrossedX = true;
                        }
                        if (p.Y < View.Roi.InitPoint.Y)
                        {
                            CrossedY = true;
                        }
                        if (CrossedX && CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftUp;
                            break;
                        }
                        else if (CrossedX)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftDown;
                            break;
                        }
                        else if (CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightUp;
                            break;
                        }
                        
                        x = p.X - View.Roi.InitPoint.X;
                        y = p.Y - View.Roi.InitPoint.Y;
                        obj.Width = Math.Abs(x);
                        obj.Height = Math.Abs(y);
                        obj.Center.X = p.X - x / 2;
                        obj.Center.Y = p.Y - y / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.LeftDown:
                    {
                        if (p.X > View.Roi.InitPoint.X)
                        {
                            CrossedX = true;
                        }
                        if (p.Y < View.Roi.InitPoint.Y)
                        {
                            CrossedY = true;
                        }
                        if (CrossedX && CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightUp;
                            break;
                        }
                        else if (CrossedX)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightDown;
                            break;
                        }
                        else if (CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftUp;
                            break;
                        }
                        
                        x = p.X - View.Roi.InitPoint.X;
                        y = p.Y - View.Roi.InitPoint.Y;
                        obj.Width = Math.Abs(x);
                        obj.Height = Math.Abs(y);
                        obj.Center.X = p.X - x / 2;
                        obj.Center.Y = p.Y - y / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.Center:
                    {
                        // The Center handle ignores InitPoint and places the center on the cursor
                        // through MoveTo, leaving the size unchanged.
                        View.Roi.Items[i].Shape.MoveTo(p.X, p.Y);
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.TopEdge:
                    {
                        // Edge handles test and change only one axis, so the width is untouched
                        // while the top edge moves.
                        if (p.Y > View.Roi.InitPoint.Y)
                        {
                            CrossedY = true;
                        }
                        if (CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.BottomEdge;
                            break;
                        }
                        // Example: anchor Y 6 (old bottom) and cursor Y 2 give y -4, Height 4 and
                        // Center.Y 4.
                        y = p.Y - View.Roi.InitPoint.Y;
                        obj.Height = Math.Abs(y);
                        obj.Center.Y = p.Y - y / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.RightEdge:
                    {
                        if (p.X < View.Roi.InitPoint.X)
                        {
                            CrossedX = true;
                        }
                        if (CrossedX)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.LeftEdge;
                            break;
                        }
                        // Example: anchor X 0 (old left) and cursor X 7 give Width 7 and Center.X
                        // 3.5.
                        x = p.X - View.Roi.InitPoint.X;
                        obj.Width = Math.Abs(x);
                        obj.Center.X = p.X - x / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.BottomEdge:
                    {
                        if (p.Y < View.Roi.InitPoint.Y)
                        {
                            CrossedY = true;
                        }
                        if (CrossedY)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.TopEdge;
                            break;
                        }
                        y = p.Y - View.Roi.InitPoint.Y;
                        obj.Height = Math.Abs(y);
                        obj.Center.Y = p.Y - y / 2;
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
                case PosType.LeftEdge:
                    {
                        if (p.X > View.Roi.InitPoint.X)
                        {
                            CrossedX = true;
                        }
                        // Unlike the other handles, the left edge resizes before it acts on the
                        // crossing, so the move that crosses the anchor still updates the shape
                        // and raises the change event while it switches to RightEdge.
                        x = p.X - View.Roi.InitPoint.X;
                        obj.Width = Math.Abs(x);
                        obj.Center.X = p.X - x / 2;
                        if (CrossedX)
                        {
                            View.Roi.Items[i].EditObj.PosNum = (int)PosType.RightEdge;
                            View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                            break;
                        }
                        
                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                        break;
                    }
            }
        }
        /// <summary>
        /// Hit-tests Point against item i through Roi.CheckDistance and stores the result in
        /// PosNum, which MouseDownSelection and MouseMoveSelection then act on. It sets Cross over
        /// corners, SizeAll over the center, HSplit over the top and bottom edges and VSplit over
        /// the side edges, and sets OnRefresh to true only on such a hit. For any other value, such
        /// as None, the cursor and OnRefresh stay unchanged.
        /// </summary>
        internal static bool CheckEx(Emgu.CV.UI.ImageBox View, int i, PointF Point, ref bool OnRefresh)
        {
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.LeftUp:
                    {
                        View.Cursor = Cursors.Cross;
                        OnRefresh = true;
                        break;
                    }
                case PosType.RightUp:
                    {
                        View.Cursor = Cursors.Cross;
                        OnRefresh = true;
                        break;
                    }
                case PosType.RightDown:
                    {
                        View.Cursor = Cursors.Cross;
                        OnRefresh = true;
                        break;
                    }
                case PosType.LeftDown:
                    {
                        View.Cursor = Cursors.Cross;
                        OnRefresh = true;
                        break;
                    }
                case PosType.Center:
                    {
                        View.Cursor = Cursors.SizeAll;
                        OnRefresh = true;
                        break;
                    }
                case PosType.TopEdge:
                    {
                        View.Cursor = Cursors.HSplit;
                        OnRefresh = true;
                        break;
                    }
                case PosType.RightEdge:
                    {
                        View.Cursor = Cursors.VSplit;
                        OnRefresh = true;
                        break;
                    }
                case PosType.BottomEdge:
                    {
                        View.Cursor = Cursors.HSplit;
                        OnRefresh = true;
                        break;
                    }
                case PosType.LeftEdge:
                    {
                        View.Cursor = Cursors.VSplit;
                        OnRefresh = true;
                        break;
                    }
            }
            // The return value is the item's IsScope flag, which does not depend on which handle,
            // if any, was hit.
            return View.Roi.Items[i].IsScope;
        }
    }
}
