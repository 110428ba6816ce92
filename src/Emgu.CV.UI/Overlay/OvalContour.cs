/*
 * Models an axis-aligned oval as a center point plus full width and height, and derives its corner
 * and edge points, bounding rectangle and perimeter from those. Static mouse handlers let an
 * ImageBox draw and edit ovals in its ROI list. MouseDown appends a zero-size oval marked as being
 * added. MouseMove stretches it between the press point and the cursor, and MouseUp ends the add
 * and discards it if either size is zero. For existing ovals, CheckEx records which handle lies
 * near the pointer, MouseDownSelection stores that handle's position in View.Roi.InitPoint, and
 * MouseMoveSelection moves or resizes the oval.
 */
using static Emgu.CV.UI.ROI.Contour;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Emgu.CV.UI.Overlay
{
    [Serializable]
    public sealed class OvalContour : Shape
    {
        /// <summary>
        /// Created with the instance, so every constructor and Initialize write coordinates into it
        /// rather than replacing it.
        /// </summary>
        public PointContour Center = new PointContour();

        /// <summary>
        /// Full extent along X, not a half-axis; Left and the edge points subtract half of it from
        /// Center.X.
        /// </summary>
        public float Width;

        public float Height;

        public OvalContour()
        {
        }

        /// <summary>
        /// The first two arguments are the center, not the top-left corner.
        /// </summary>
        public OvalContour(float x, float y, float Width, float Height)
        {
            Center.X = x;
            Center.Y = y;
            this.Width = Width;
            this.Height = Height;
        }

        /// <summary>
        /// Converts a top-left rectangle to center form, e.g. (10, 20, 40, 30) gives center (30,
        /// 35), width 40, height 30.
        /// </summary>
        public OvalContour(RectangleF Rect)
        {
            Center.X = Rect.X + Rect.Width / 2f;
            Center.Y = Rect.Y + Rect.Height / 2f;
            Width = Rect.Width;
            Height = Rect.Height;
        }

        /// <summary>
        /// Copies the coordinates into this oval's own Center, so later Move calls leave the
        /// caller's point untouched.
        /// </summary>
        public OvalContour(PointContour Point, float Width, float Height)
        {
            Center.X = Point.X;
            Center.Y = Point.Y;
            this.Width = Width;
            this.Height = Height;
        }

        /// <summary>
        /// Copies values field by field; Clone uses this so the copy gets its own Center.
        /// </summary>
        public OvalContour(OvalContour Oval)
        {
            Center.X = Oval.Center.X;
            Center.Y = Oval.Center.Y;
            Width = Oval.Width;
            Height = Oval.Height;
        }
        public float Left
        {
            get
            {
                return Center.X - Width / 2f;
            }
        }
        public float Top
        {
            get
            {
                return Center.Y - Height / 2f;
            }
        }
        /// <summary>
        /// When width equals height this is π times the diameter, e.g. 10 by 10 gives about 31.42;
        /// otherwise it uses the approximation in CalculatePerimeter.
        /// </summary>
        public float Length
        {
            get
            {
                if (Width == Height)
                {
                    return (float)((Width + Height) / 2f * Math.PI);
                }
                else
                {
                    return (float)CalculatePerimeter(Width, Height);
                }
            }
        }
        /// <summary>
        /// The integer values are compared with EditObj.PosNum in the mouse handlers, so reordering
        /// members changes which handle a stored number means.
        /// </summary>
        public enum PosType
        {
            None,
            Center,
            LeftUp,
            RightUp,
            RightDown,
            LeftDown,
            Left,
            Right,
            Top,
            Bottom
        }
        /// <summary>
        /// Returns a new point on the bounding box, e.g. center (30, 35) with size 40 by 30 gives
        /// RightDown (50, 50); None yields a default PointContour.
        /// </summary>
        public PointContour Point(PosType Type)
        {
            PointContour Cont = new PointContour();
            switch (Type)
            {
                case PosType.Center:
                    Cont.X = Center.X;
                    Cont.Y = Center.Y;
                    break;
                case PosType.LeftUp:
                    Cont.X = Center.X - Width / 2f;
                    Cont.Y = Center.Y - Height / 2f;
                    break;
                case PosType.RightUp:
                    Cont.X = Center.X + Width / 2f;
                    Cont.Y = Center.Y - Height / 2f;
                    break;
                case PosType.RightDown:
                    Cont.X = Center.X + Width / 2f;
                    Cont.Y = Center.Y + Height / 2f;
                    break;
                case PosType.LeftDown:
                    Cont.X = Center.X - Width / 2f;
                    Cont.Y = Center.Y + Height / 2f;
                    break;
                case PosType.Left:
                    Cont.X = Center.X - Width / 2f;
                    Cont.Y = Center.Y;
                    break;
                case PosType.Right:
                    Cont.X = Center.X + Width / 2f;
                    Cont.Y = Center.Y;
                    break;
                case PosType.Top:
                    Cont.X = Center.X;
                    Cont.Y = Center.Y - Height / 2f;
                    break;
                case PosType.Bottom:
                    Cont.X = Center.X;
                    Cont.Y = Center.Y + Height / 2f;
                    break;
            }
            return Cont;
        }

        public RectangleContour Rectangle => new RectangleContour(Center, Width, Height);

        /// <summary>
        /// Same effect as the four-value constructor, but reuses the existing Center.
        /// </summary>
        public void Initialize(float x, float y, float Width, float Height)
        {
            Center.X = x;
            Center.Y = y;
            this.Width = Width;
            this.Height = Height;
        }

        /// <summary>
        /// Shifts only the center, so the size stays the same.
        /// </summary>
        public override void Move(float dx, float dy)
        {
            Center.X += dx;
            Center.Y += dy;
        }

        /// <summary>
        /// Despite the parameter names, these are absolute center coordinates.
        /// </summary>
        public override void MoveTo(float dx, float dy)
        {
            Center.X = dx;
            Center.Y = dy;
        }

        public override object Clone()
        {
            return new OvalContour(this);
        }

        public override string ToString()
        {
            return "Oval";
        }
        /// <summary>
        /// Ignored when there is no image or an add is already in progress. The new oval starts
        /// with zero size at the press point, and its IsAdding flag is how MouseMove finds it.
        /// </summary>
        internal static void MouseDown(ImageBox View)
        {
            if (View.Image is null || View.Roi.IsAdding)
            {
                return;
            }
            System.Drawing.PointF point = View.ImagePosition;
            View.Roi.InitPoint.X = point.X;
            View.Roi.InitPoint.Y = point.Y;
            OvalContour Oval = new OvalContour(View.Roi.InitPoint.X, View.Roi.InitPoint.Y, 0f, 0f);
            View.Roi.Add(Oval);
            // Count - 1 is taken as the item just added.
            View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
            View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
            View.Roi.IsAdding = true;
        }
        /// <summary>
        /// Only center and edge handles set the start point; corner handles leave InitPoint as it
        /// was, and MouseMoveSelection ignores them too.
        /// </summary>
        internal static void MouseDownSelection(ImageBox View, int i)
        {
            OvalContour Oval = (OvalContour)View.Roi.Items[i].EditObj.obj;
            switch (View.Roi.Items[i].EditObj.PosNum)
            {
                case (int)PosType.Center:
                    View.Roi.InitPoint.X = Oval.Center.X;
                    View.Roi.InitPoint.Y = Oval.Center.Y;
                    break;
                case (int)PosType.Left:
                    View.Roi.InitPoint.X = Oval.Point(PosType.Left).X;
                    View.Roi.InitPoint.Y = Oval.Point(PosType.Left).Y;
                    break;
                case (int)PosType.Right:
                    View.Roi.InitPoint.X = Oval.Point(PosType.Right).X;
                    View.Roi.InitPoint.Y = Oval.Point(PosType.Right).Y;
                    break;
                case (int)PosType.Top:
                    View.Roi.InitPoint.X = Oval.Point(PosType.Top).X;
                    View.Roi.InitPoint.Y = Oval.Point(PosType.Top).Y;
                    break;
                case (int)PosType.Bottom:
                    View.Roi.InitPoint.X = Oval.Point(PosType.Bottom).X;
                    View.Roi.InitPoint.Y = Oval.Point(PosType.Bottom).Y;
                    break;
                case (int)PosType.LeftUp:
                case (int)PosType.RightUp:
                case (int)PosType.RightDown:
                case (int)PosType.LeftDown:
                    break;
            }
        }

        internal static void MouseUp(ImageBox View)
        {
            if (View.Image is null | !View.Roi.IsAdding)
            {
                return;
            }

            View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
            OvalContour Oval = (OvalContour)View.Roi.Items[View.Roi.Count - 1].Shape;
            // A click without a drag leaves width or height at zero, so that oval is dropped.
            if (Oval.Width == 0f | Oval.Height == 0f)
            {
                View.Roi.Items.RemoveAt(View.Roi.Count - 1);
            }
            // Cleared even after a removal so the next MouseDown can start a new oval.
            View.Roi.IsAdding = false;
        }

        /// <summary>
        /// Acts on the first item being added; if that item is not an oval, it stops without
        /// changing anything.
        /// </summary>
        internal static void MouseMove(ImageBox View)
        {
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding)
                {
                    if (View.Roi.Items[i].Type != ContourType.Oval)
                    {
                        break;
                    }
                    OvalContour Oval = (OvalContour)View.Roi.Items[i].EditObj.obj;
                    System.Drawing.PointF point = View.ImagePosition;
                    // The press point and cursor are opposite corners. With InitPoint (10, 10) and
                    // cursor (4, 20), dx is -6 and dy is 10, giving center (7, 15), width 6 and
                    // height 10. Taking absolute values lets a drag go in any direction.
                    float dx = point.X - View.Roi.InitPoint.X;
                    float dy = point.Y - View.Roi.InitPoint.Y;
                    Oval.Center.X = View.Roi.InitPoint.X + dx / 2f;
                    Oval.Center.Y = View.Roi.InitPoint.Y + dy / 2f;
                    Oval.Width = Math.Abs(dx);
                    Oval.Height = Math.Abs(dy);
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                }
            }
        }
        /// <summary>
        /// A center drag puts the center exactly on the cursor, not offset by where it was grabbed.
        /// </summary>
        internal static void MouseMoveSelection(ImageBox View, int i)
        {
            OvalContour oval = (OvalContour)View.Roi.Items[i].EditObj.obj;
            System.Drawing.PointF point = View.ImagePosition;
            switch (View.Roi.Items[i].EditObj.PosNum)
            {
                case (int)PosType.Center:
                    oval.Center.X = point.X;
                    oval.Center.Y = point.Y;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case (int)PosType.Left:
                case (int)PosType.Right:
                    // Resizes symmetrically about the center, so both side handles give the same
                    // result, e.g. center X 30 and cursor X 45 give width 30.
                    oval.Width = Math.Abs(point.X - oval.Center.X) * 2f;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case (int)PosType.Top:
                case (int)PosType.Bottom:
                    oval.Height = Math.Abs(point.Y - oval.Center.Y) * 2f;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case (int)PosType.LeftUp:
                case (int)PosType.RightUp:
                case (int)PosType.RightDown:
                case (int)PosType.LeftDown:
                    break;
            }
        }
        /// <summary>
        /// Stores the handle index from CheckDistance in PosNum, which the selection handlers read
        /// later. Only center and edge handles change the cursor and set OnRefresh; otherwise both
        /// stay as they were. The return value is the item's IsScope flag.
        /// </summary>
        internal static bool CheckEx(ImageBox View, int i, PointF Point, ref bool OnRefresh)
        {
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            switch (View.Roi.Items[i].EditObj.PosNum)
            {
                case (int)PosType.Center:
                    View.Cursor = Cursors.SizeAll;
                    OnRefresh = true;
                    break;
                case (int)PosType.Left:
                case (int)PosType.Right:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
                case (int)PosType.Top:
                case (int)PosType.Bottom:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
            }
            return View.Roi.Items[i].IsScope;
        }

        /// <summary>
        /// Takes the half-axes a and b and uses the well-known closed-form ellipse perimeter
        /// approximation with h = ((a - b) / (a + b))². E.g. width 20 and height 10 give a = 10, b
        /// = 5, h ≈ 0.111 and a perimeter ≈ 48.44.
        /// </summary>
        private static double CalculatePerimeter(double width, double height)
        {
            double a = width / 2d;
            double b = height / 2d;
            double h = Math.Pow((a - b), 2d) / Math.Pow(a + b, 2d);

            return Math.PI * (a + b) * (1 + 3 * h / (10 + Math.Sqrt(4 - 3 * h)));
        }
    }
}
