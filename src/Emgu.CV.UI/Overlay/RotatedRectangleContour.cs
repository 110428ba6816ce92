/*
 * Models a rectangle rotated about its centre as an image overlay and drives its interactive
 * editing in an ImageBox. Width and Height are the unrotated sides, Center holds the middle point,
 * and the rotation in degrees is kept in Center.C. Point and Line derive the corners, the edges
 * and the handles set off beyond the edges, and the static mouse handlers build on them. MouseDown
 * adds a zero-size rectangle, MouseMove stretches it and MouseUp drops it if it is still empty.
 * For an existing item, CheckEx stores the handle under the pointer in EditObj.PosNum,
 * MouseDownSelection snapshots the fixed corner or edges into View.Roi, and MouseMoveSelection
 * resizes, rotates or moves the shape from those snapshots.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Emgu.CV;
using Emgu.CV.UI.Overlay;
using Emgu.CV.UI.ROI;


namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// 矩形框
    /// </summary>
    [Serializable]
    public sealed class RotatedRectangleContour : Shape
    {
        /// <summary>
        /// 考虑到感官方式缩放 边线边动只限于真实增长
        /// </summary>
        internal const int ExLength = 15;
        /// <summary>
        /// 矩型宽
        /// </summary>
        public float Width;
        /// <summary>
        /// 矩型高
        /// </summary>
        public float Height;
        /// <summary>
        /// 图形中心
        /// </summary>
        public PointContour Center = new PointContour();

        /// <summary>
        /// Zero size with no rotation. Center is already created by its field initializer, which
        /// runs before this body, so the Angle setter can write Center.C.
        /// </summary>
        public RotatedRectangleContour()
        {
            Width = 0;
            Height = 0;
            Angle =0;
            Center.X = 0;
            Center.Y = 0;
        }
        /// <summary>
        /// 拷贝矩形框
        /// </summary>
        /// <param name="Rectangle">矩形框</param>
        public RotatedRectangleContour(RectangleContour Rectangle)
        {
            Width = Rectangle.Width;
            Height = Rectangle.Height;
            // RectangleContour carries no angle, so the copy starts unrotated while its size and
            // centre are copied.
            Angle = 0;
            Center.X = Rectangle.Center.X;
            Center.Y = Rectangle.Center.Y;
        }
        /// <summary>
        /// 旋转矩型拷贝框
        /// </summary>
        /// <param name="RotatedRectangle">旋转矩形框</param>
        public RotatedRectangleContour(RotatedRectangleContour RotatedRectangle)
        {
            Width = RotatedRectangle.Width;
            Height = RotatedRectangle.Height;
            // The two Center lines below copy only X and Y, so the angle has to be carried over
            // through the property.
            Angle = RotatedRectangle.Angle;
            Center.X = RotatedRectangle.Center.X;
            Center.Y = RotatedRectangle.Center.Y;
        }
        /// <summary>
        /// 旋转矩型框构造
        /// </summary>
        /// <param name="center">中心点</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="angle">角度</param>
        public RotatedRectangleContour(PointContour center, float width, float height, float angle)
        {
            Width = width;
            Height = height;
            Angle= angle;
            // Only X and Y of center are copied into this shape's own Center. The caller's point,
            // such as View.Roi.InitPoint from MouseDown, stays separate, and later changes to it
            // don't move this shape.
            Center.X = center.X;
            Center.Y = center.Y;
        }
        /// <summary>
        /// 绕中心点旋转角度
        /// </summary>
        public float Angle
        {
            // Kept in Center.C, in degrees. Every trigonometric use divides by 57.2957795130823
            // (180/π) to get radians, and Move and MoveTo leave it alone because they touch only X
            // and Y.
            get { return this.Center.C; }
            set { this.Center.C = value; }
        }
        /// <summary>
        /// Returns the absolute position of a corner or rotate handle. For a corner, it builds the
        /// unrotated offset from the centre, takes that offset's direction with Main.Angle and its
        /// length (half the diagonal) with Main.GetDistance, adds Angle, and projects from Center.
        /// Example: Center (10,10), Width 4, Height 2 and Angle 0 put LeftUp at (8,9) and RightDown
        /// at (12,11). Only the handle cases use zoom; any other Type returns the freshly
        /// constructed point unchanged.
        /// </summary>
        public PointContour Point(PosType Type, float zoom = 1)
        {
            PointContour point = new PointContour();
            switch (Type)
            {
                case PosType.LeftUp:
                    PointContour ps1 = new PointContour() { X = -Width / 2, Y = -Height / 2 };
                    // The direction is taken before the centre is added, so it is relative to
                    // Center.
                    double a1 = Main.Angle(ps1);
                    // The offset is made absolute only so Main.GetDistance can measure from
                    // Center; the result is the half diagonal.
                    ps1.X += Center.X;
                    ps1.Y += Center.Y;
                    float r1 = (float)Main.GetDistance(Center, ps1);
                    // Rotates the corner by adding Angle, converted from degrees to radians, to
                    // the corner's own direction.
                    point.X = Center.X + r1 * (float)Math.Cos(a1 + Angle / 57.2957795130823);
                    point.Y = Center.Y + r1 * (float)Math.Sin(a1 + Angle / 57.2957795130823);
                    // The returned point carries the rectangle's angle in C.
                    point.C = Center.C;
                    break;
                case PosType.RightUp:
                    PointContour ps2 = new PointContour() { X = Width / 2, Y = -Height / 2 };
                    double a2 = Main.Angle(ps2);
                    ps2.X += Center.X;
                    ps2.Y += Center.Y;
                    float r2 = (float)Main.GetDistance(Center, ps2);
                    point.X = Center.X + r2 * (float)Math.Cos(a2 + Angle / 57.2957795130823);
                    point.Y = Center.Y + r2 * (float)Math.Sin(a2 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
                case PosType.RightDown:
                    PointContour ps3 = new PointContour() { X = Width / 2, Y = Height / 2 };
                    double a3 = Main.Angle(ps3);
                    ps3.X += Center.X;
                    ps3.Y += Center.Y;
                    float r3 = (float)Main.GetDistance(Center, ps3);
                    point.X = Center.X + r3 * (float)Math.Cos(a3 + Angle / 57.2957795130823);
                    point.Y = Center.Y + r3 * (float)Math.Sin(a3 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
                case PosType.LeftDown:
                    PointContour ps4 = new PointContour() { X = -Width / 2, Y = Height / 2 };
                    double a4 = Main.Angle(ps4);
                    ps4.X += Center.X;
                    ps4.Y += Center.Y;
                    float r4 = (float)Main.GetDistance(Center, ps4);
                    point.X = Center.X + r4 * (float)Math.Cos(a4 + Angle / 57.2957795130823);
                    point.Y = Center.Y + r4 * (float)Math.Sin(a4 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
                case PosType.WidthLeft:
                    // The handle sits ExLength/zoom beyond the half width, so it keeps a constant
                    // gap on screen. Example: Width 100 at zoom 2 places it 50 + 7.5 = 57.5 from
                    // the centre.
                    float e1 = (Width / 2) + ExLength / zoom;
                    double a5 = Main.Angle(new PointContour() { X = -e1, Y = 0 });
                    point.X = Center.X + e1 * (float)Math.Cos(a5 + Angle / 57.2957795130823);
                    point.Y = Center.Y + e1 * (float)Math.Sin(a5 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
                case PosType.WidthRight:
                    float e2 = (Width / 2) + ExLength / zoom;
                    double a6 = Main.Angle(new PointContour() { X = e2, Y = 0 });
                    point.X = Center.X + e2 * (float)Math.Cos(a6 + Angle / 57.2957795130823);
                    point.Y = Center.Y + e2 * (float)Math.Sin(a6 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
                case PosType.HeightUp:
                    // The top handle is set twice as far out as the others, 30/zoom beyond the
                    // edge.
                    float e3 = (Height / 2) + ExLength * 2 / zoom;
                    double a7 = Main.Angle(new PointContour() { X = 0, Y = -e3 });
                    point.X = Center.X + e3 * (float)Math.Cos(a7 + Angle / 57.2957795130823);
                    point.Y = Center.Y + e3 * (float)Math.Sin(a7 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
                case PosType.HeightDown:
                    float e4 = (Height / 2) + ExLength / zoom;
                    double a8 = Main.Angle(new PointContour() { X = 0, Y = e4 });
                    point.X = Center.X + e4 * (float)Math.Cos(a8 + Angle / 57.2957795130823);
                    point.Y = Center.Y + e4 * (float)Math.Sin(a8 + Angle / 57.2957795130823);
                    point.C = Center.C;
                    break;
            }
            return point;
        }

        /// <summary>
        /// Builds an edge from two corners, or one of the two guide lines through the centre that
        /// run between opposite handles. zoom is passed on only for the guide lines, since corners
        /// don't depend on it.
        /// </summary>
        public LineContour Line(PosType Type, float zoom = 1)
        {
            LineContour line = new LineContour();
            switch (Type)
            {
                case PosType.TopEdge:
                    // Top and bottom edges run left to right and side edges top to bottom.
                    // MouseMoveSelection relies on which corner is Start or End when it anchors a
                    // resize.
                    line.Start = Point(PosType.LeftUp);
                    line.End = Point(PosType.RightUp);
                    break;
                case PosType.RightEdge:
                    line.Start = Point(PosType.RightUp);
                    line.End = Point(PosType.RightDown);
                    break;
                case PosType.BottomEdge:
                    line.Start = Point(PosType.LeftDown);
                    line.End = Point(PosType.RightDown);
                    break;
                case PosType.LeftEdge:
                    line.Start = Point(PosType.LeftUp);
                    line.End = Point(PosType.LeftDown);
                    break;
                case PosType.WidthEdge://做导向线防止抖动
                    line.Start = Point(PosType.WidthLeft, zoom);
                    line.End = Point(PosType.WidthRight, zoom);
                    break;
                case PosType.HeightEdge://同上
                    // The height guide runs from the lower handle to the upper one.
                    line.Start = Point(PosType.HeightDown, zoom);
                    line.End = Point(PosType.HeightUp, zoom);
                    break;
            }
            return line;
        }
        /// <summary>
        /// 偏移矩型框
        /// </summary>
        /// <param name="dx">x轴</param>
        /// <param name="dy">y轴</param>
        public override void Move(float dx, float dy)
        {
            // Translates by shifting Center only; Angle lives in Center.C and is untouched.
            Center.X += dx;
            Center.Y += dy;

        }
        /// <summary>
        /// 指定坐标矩型框
        /// </summary>
        /// <param name="dx">x点定位</param>
        /// <param name="dy">y点定位</param>
        public override void MoveTo(float dx, float dy)
        {
            // Places the centre absolutely; size and angle stay as they are.
            Center.X = dx;
            Center.Y = dy;
        }

        /// <summary>
        /// 得到外接矩形的包围框
        /// </summary>
        /// <returns>返回值</returns>
        public RectangleContour GetBoundingRectangle()
        {
            // Computes the axis-aligned size that encloses the rotated rectangle, centred on the
            // same point: W|cos a| + H|sin a| wide by W|sin a| + H|cos a| high. Example: Width 4,
            // Height 2 at 90 degrees gives 2 by 4; at 45 degrees both sides are about 4.24.
            double a = Angle / 57.2957795130823;
            return new RectangleContour() { Center = { X = Center.X, Y = Center.Y }, Width = (float)(Math.Abs(Width * Math.Cos(a)) + Math.Abs(Height * Math.Sin(a))), Height = (float)(Math.Abs(Width * Math.Sin(a)) + Math.Abs(Height * Math.Cos(a))) };
        }
        /// <summary>
        /// 拷贝
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy constructor builds a new Center and copies the size and angle values, so
            // the clone and the original don't share a point.
            return new RotatedRectangleContour(this);
        }
        /// <summary>
        /// 返回对象字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns a fixed type name, not the geometry.
            return "RotatedRectangle";
        }

        /// <summary>
        /// Starts drawing a new rectangle, but only when an image is shown and no add is already in
        /// progress. The pointer's image position becomes InitPoint, which is the anchor for
        /// MouseMove, and a zero-size, unrotated rectangle is added there.
        /// </summary>
        internal static void MouseDown(ImageBox View)
        {
            if (View.VisionImage != null)
            {
                if (!View.Roi.IsAdding)//区域不增
                {
                    PointF d = View.ImagePosition;//图像位置
                    View.Roi.InitPoint.X = d.X;
                    View.Roi.InitPoint.Y = d.Y;
                    RotatedRectangleContour a1 = new RotatedRectangleContour(View.Roi.InitPoint, 0, 0, 0);//添加矩形框
                    View.Roi.Add(a1);//赋值矩形框
                    // The item just added is the last one, so Count - 1 addresses it. Both the
                    // item and the ROI set are flagged so MouseMove and MouseUp know that a drag
                    // is creating it.
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;//在添加
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    View.Roi.IsAdding = true;
                }
            }
        }
        /// <summary>
        /// Runs when a drag begins on handle PosNum of item i and stores what must stay fixed,
        /// because MouseMoveSelection measures against these snapshots rather than the live shape.
        /// A corner keeps the two edges not touching it and the opposite corner, an edge keeps the
        /// opposite edge, a rotate handle keeps its own position, and a guide line keeps the
        /// centre. The snapshots are clones, so they don't follow the shape as it changes.
        /// </summary>
        internal static void MouseDownSelection(ImageBox View, int i)
        {
            RotatedRectangleContour r = (RotatedRectangleContour)(View.Roi.Items[i].EditObj.obj);
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.WidthEdge:
                case PosType.HeightEdge:
                    // A move needs only the centre and angle; the move itself works from
                    // ImagePositionOffset.
                    View.Roi.InitPoint.X = r.Center.X;
                    View.Roi.InitPoint.Y = r.Center.Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.LeftUp://右下
                    // When the top-left corner is dragged, the right and bottom edges and the
                    // bottom-right corner stay fixed.
                    View.Roi.InitLine = (LineContour)r.Line(PosType.RightEdge).Clone();//顶点
                    View.Roi.InitLine1 = (LineContour)r.Line(PosType.BottomEdge).Clone();//顶点
                    View.Roi.InitPoint.X = r.Point(PosType.RightDown).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.RightDown).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.RightUp://左下
                    View.Roi.InitLine = (LineContour)r.Line(PosType.LeftEdge).Clone();
                    View.Roi.InitLine1 = (LineContour)r.Line(PosType.BottomEdge).Clone();
                    View.Roi.InitPoint.X = r.Point(PosType.LeftDown).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.LeftDown).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.RightDown:
                    View.Roi.InitLine = (LineContour)r.Line(PosType.LeftEdge).Clone();
                    View.Roi.InitLine1 = (LineContour)r.Line(PosType.TopEdge).Clone();
                    View.Roi.InitPoint.X = r.Point(PosType.LeftUp).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.LeftUp).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.LeftDown:
                    View.Roi.InitLine = (LineContour)r.Line(PosType.RightEdge).Clone();
                    View.Roi.InitLine1 = (LineContour)r.Line(PosType.TopEdge).Clone();
                    View.Roi.InitPoint.X = r.Point(PosType.RightUp).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.RightUp).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.WidthLeft:
                    // The handle's position is computed with View.ZoomScale because its offset
                    // from the edge depends on zoom.
                    View.Roi.InitPoint.X = r.Point(PosType.WidthLeft, (float)(View.ZoomScale)).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.WidthLeft, (float)(View.ZoomScale)).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.WidthRight:
                    View.Roi.InitPoint.X = r.Point(PosType.WidthRight, (float)(View.ZoomScale)).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.WidthRight, (float)(View.ZoomScale)).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.HeightUp:
                    View.Roi.InitPoint.X = r.Point(PosType.HeightUp, (float)(View.ZoomScale)).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.HeightUp, (float)(View.ZoomScale)).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.HeightDown:
                    View.Roi.InitPoint.X = r.Point(PosType.HeightDown, (float)(View.ZoomScale)).X;
                    View.Roi.InitPoint.Y = r.Point(PosType.HeightDown, (float)(View.ZoomScale)).Y;
                    View.Roi.InitPoint.C = r.Angle;
                    break;
                case PosType.TopEdge:
                    // Dragging one edge keeps the opposite edge fixed, and that edge's corner
                    // anchors the new centre.
                    View.Roi.InitLine = (LineContour)r.Line(PosType.BottomEdge).Clone();
                    break;
                case PosType.BottomEdge:
                    View.Roi.InitLine = (LineContour)r.Line(PosType.TopEdge).Clone();
                    break;
                case PosType.RightEdge:
                    View.Roi.InitLine = (LineContour)r.Line(PosType.LeftEdge).Clone();
                    break;
                case PosType.LeftEdge:
                    View.Roi.InitLine = (LineContour)r.Line(PosType.RightEdge).Clone();
                    break;
                // None and any other code store nothing.
                default:
                    break;

            }
        }
        /// <summary>
        /// Ends an add started by MouseDown. A rectangle that still has zero width or height, as
        /// after a click without dragging, is removed so no empty shape is kept.
        /// </summary>
        internal static void MouseUp(ImageBox View)
        {
            if (View.VisionImage != null)
            {
                if (View.Roi.IsAdding)
                {
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = false;//清除增加标志
                    RotatedRectangleContour r = (RotatedRectangleContour)(View.Roi.Items[View.Roi.Count - 1].Shape);
                    if (r.Width == 0 || r.Height == 0)
                    {
                        View.Roi.Items.RemoveAt(View.Roi.Count - 1);
                    }
                    View.Roi.IsAdding = false;//清除正在增加标志
                }
            }
        }

        /// <summary>
        /// While adding, stretches the first item that is flagged IsAdding and is of
        /// rotated-rectangle type, spanning it between InitPoint and the pointer. The new shape's
        /// angle is 0, so the cosine factor is 1 and the sizes are the plain distances. Example:
        /// InitPoint (10,10) and pointer (4,30) give Width 6 and Center.X 4 + 3 = 7, and Height 20
        /// and Center.Y 10 + 10 = 20.
        /// </summary>
        internal static void MouseMove(ImageBox View)
        {
            PointF p = View.ImagePosition;
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding && View.Roi.Items[i].Type == Contour.ContourType.RotatedRectangle)//延长        
                {
                    RotatedRectangleContour c = (RotatedRectangleContour)(View.Roi.Items[i].EditObj.obj);
                    c.Width = (float)(Math.Abs(p.X - View.Roi.InitPoint.X) * Math.Cos(c.Angle / 57.2957795130823));
                    // The centre is placed half a side from whichever of the anchor and the
                    // pointer is smaller, so dragging left or up works as well.
                    if (p.X >= View.Roi.InitPoint.X)
                    {
                        c.Center.X = View.Roi.InitPoint.X + c.Width / 2;
                    }
                    else
                    {
                        c.Center.X = p.X + c.Width / 2;
                    }
                    c.Height = (float)(Math.Abs(p.Y - View.Roi.InitPoint.Y) * Math.Cos(c.Angle / 57.2957795130823));
                    if (p.Y >= View.Roi.InitPoint.Y)
                    {
                        c.Center.Y = View.Roi.InitPoint.Y + c.Height / 2;
                    }
                    else
                    {
                        c.Center.Y = p.Y + c.Height / 2;
                    }
                    // The event is raised on every step, so listeners see the shape grow.
                    View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    // The search stops at the first match; any later item flagged as adding is not
                    // stretched.
                    break;
                }
            }
        }
        /// <summary>
        /// Applies one drag step on the handle stored in EditObj.PosNum of item i, using the
        /// snapshots from MouseDownSelection. Corner and edge drags set the size from perpendicular
        /// distances to the fixed lines and recompute the centre from the fixed corner. Rotate
        /// handles set Angle from the pointer's direction, and the guide lines translate the shape.
        /// When the pointer crosses a fixed line, PosNum switches to the mirrored handle instead of
        /// resizing, and no change event is raised on that step.
        /// </summary>
        internal static void MouseMoveSelection(ImageBox View, int i)
        {
            RotatedRectangleContour r = (RotatedRectangleContour)(View.Roi.Items[i].EditObj.obj);

            PointF p = View.ImagePosition;
            PointF pOffset = View.ImagePositionOffset;
            // The pointer is wrapped as a PointContour for the Main distance and side helpers.
            PointContour pnt = new PointContour(p.X, p.Y, PointContour.PointSymbolType.Cross);
            bool Out = false;
            bool In = false;
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.WidthEdge:
                case PosType.HeightEdge:
                    // Moves by the pointer delta since the last step, then saves the pointer as
                    // the new offset so each step adds only its own delta.
                    View.Roi.Items[i].Shape.Move(p.X - pOffset.X, p.Y - pOffset.Y);
                    pOffset.X = p.X;
                    pOffset.Y = p.Y;
                    View.ImagePositionOffset = pOffset;
                    View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    break;
                case PosType.LeftUp:
                    // The new width and height are the pointer's perpendicular distances to the
                    // fixed right and bottom edges.
                    double d1 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);//距初始化点1垂直距离
                    double d2 = Main.GetVerticalDistance(pnt, View.Roi.InitLine1);//距初始化点2垂直距离
                    double k1 = Main.SideForPointToLine(pnt, View.Roi.InitLine);//判断位于初始化线的左侧、线上或右侧
                    double k2 = Main.SideForPointToLine(pnt, View.Roi.InitLine1);
                    // Out marks that the pointer passed the fixed right edge and In the fixed
                    // bottom edge, judged by the sign of Main.SideForPointToLine. Each crossing
                    // selects the corner mirrored across that edge.
                    if (k1 >= 0)
                    {
                        Out = true;
                    }
                    if (k2 <= 0)
                    {
                        In = true;
                    }
                    // Past both edges, the drag continues as the diagonal corner, and nothing is
                    // resized on this step.
                    if (In & Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightDown);
                    }
                    else if (Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightUp);
                    }
                    else if (In)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftDown);
                    }
                    else
                    {
                        PointF c = new PointF();//矩形框中心
                        r.Width = ((float)d1);//重新确定矩形框长宽
                        r.Height = ((float)d2);
                        //矩形框中心点确定
                        double y = r.Height / 2;
                        // x is half the diagonal and asin(y/x) the diagonal's slope. Adding π
                        // points from the fixed bottom-right corner back towards the top-left, and
                        // Angle rotates that direction. Example: Width 6, Height 8, Angle 0 and
                        // InitPoint (20,20) give x 5 and direction cos -0.6, sin -0.8, so the
                        // centre is (17,16).
                        double x = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        double ang = (Math.Asin(y / x) + Math.PI);
                        c.X = (float)(View.Roi.InitPoint.X + x * Math.Cos(ang + r.Angle / 57.2957795130823));
                        c.Y = (float)(View.Roi.InitPoint.Y + x * Math.Sin(ang + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c.X, c.Y);
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }

                    break;
                case PosType.RightUp:
                    double d3 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    double d4 = Main.GetVerticalDistance(pnt, View.Roi.InitLine1);
                    double k3 = Main.SideForPointToLine(pnt, View.Roi.InitLine);
                    double k4 = Main.SideForPointToLine(pnt, View.Roi.InitLine1);
                    // Here Out marks crossing the fixed left edge and In the fixed bottom edge.
                    if (k3 <= 0)
                    {
                        Out = true;
                    }
                    if (k4 <= 0)
                    {
                        In = true;
                    }
                    if (In & Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftDown);
                    }
                    else if (Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftUp);
                    }
                    else if (In)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightDown);
                    }
                    else
                    {
                        PointF c = new PointF();//矩形框中心
                        r.Width = ((float)d3);//重新确定矩形框长宽
                        r.Height = ((float)d4);
                        //矩形框中心点确定
                        double y = r.Height / 2;
                        double x = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        // 2π - asin(y/x) points up and to the right from the fixed bottom-left
                        // corner. Example: 6 by 8 at Angle 0 from (0,20) puts the centre at
                        // (3,16).
                        double angle = ((Math.PI * 2 - Math.Asin(y / x)));
                        c.X = (float)(View.Roi.InitPoint.X + x * Math.Cos(angle + r.Angle / 57.2957795130823));
                        c.Y = (float)(View.Roi.InitPoint.Y + x * Math.Sin(angle + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c.X, c.Y);
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }

                    break;
                case PosType.RightDown:
                    double d5 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    double d6 = Main.GetVerticalDistance(pnt, View.Roi.InitLine1);
                    double k5 = Main.SideForPointToLine(pnt, View.Roi.InitLine);
                    double k6 = Main.SideForPointToLine(pnt, View.Roi.InitLine1);
                    // Here Out marks crossing the fixed left edge and In the fixed top edge.
                    if (k5 <= 0)
                    {
                        Out = true;
                    }
                    if (k6 >= 0)
                    {
                        In = true;
                    }
                    if (In & Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftUp);
                    }
                    else if (Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftDown);
                    }
                    else if (In)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightUp);
                    }
                    else
                    {
                        PointF c = new PointF();//矩形框中心
                        r.Width = ((float)d5);//重新确定矩形框长宽
                        r.Height = ((float)d6);
                        //矩形框中心点确定
                        double y = r.Height / 2;
                        double x = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        // From the fixed top-left corner, the centre lies down and to the right
                        // along the diagonal's slope plus Angle.
                        double ang = ((Math.Asin(y / x)));
                        c.X = (float)(View.Roi.InitPoint.X + x * Math.Cos(ang + r.Angle / 57.2957795130823));
                        c.Y = (float)(View.Roi.InitPoint.Y + x * Math.Sin(ang + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c.X, c.Y);
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);

                    }
                    break;
                case PosType.LeftDown:
                    double d7 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    double d8 = Main.GetVerticalDistance(pnt, View.Roi.InitLine1);
                    double k7 = Main.SideForPointToLine(pnt, View.Roi.InitLine);
                    double k8 = Main.SideForPointToLine(pnt, View.Roi.InitLine1);
                    // The comparisons are strict here, so a pointer exactly on a fixed line counts
                    // as not crossed.
                    if (k7 > 0)
                    {
                        Out = true;
                    }
                    if (k8 > 0)
                    {
                        In = true;
                    }
                    if (In & Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightUp);
                    }
                    else if (Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightDown);
                    }
                    else if (In)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftUp);
                    }
                    else
                    {
                        PointF c = new PointF();//矩形框中心
                        r.Width = ((float)d7);//重新确定矩形框长宽
                        r.Height = ((float)d8);
                        //矩形框中心点确定
                        double y = r.Height / 2;
                        double x = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        // 3π - asin(y/x) has a negative cosine and a positive sine, so the centre
                        // lies down and to the left of the fixed top-right corner.
                        double ang = (Math.PI * 3 - Math.Asin(y / x));
                        c.X = (float)(View.Roi.InitPoint.X + x * Math.Cos(ang + r.Angle / 57.2957795130823));
                        c.Y = (float)(View.Roi.InitPoint.Y + x * Math.Sin(ang + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c.X, c.Y);
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }

                    break;
                case PosType.WidthLeft:
                    // The pointer's direction from the centre, turned into degrees, becomes the
                    // angle. The left handle sits 180 degrees round from the rectangle's x axis,
                    // so 180 is added before wrapping at 360.
                    PointContour s = new PointContour() { X = p.X - r.Center.X, Y = p.Y - r.Center.Y };
                    r.Angle = ((float)(Main.Angle(s) * 57.2957795130823 + 180) % 360);
                    View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    break;
                case PosType.WidthRight:
                    PointContour s1 = new PointContour() { X = p.X - r.Center.X, Y = p.Y - r.Center.Y };
                    // The right handle lies along the x axis, so the pointer's direction is the
                    // angle itself.
                    r.Angle = ((float)(Main.Angle(s1) * 57.2957795130823) % 360);
                    View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    break;
                case PosType.HeightUp:
                    PointContour s2 = new PointContour() { X = p.X - r.Center.X, Y = p.Y - r.Center.Y };
                    // The top handle lies a quarter turn before the x axis, hence +90.
                    r.Angle = ((float)(Main.Angle(s2) * 57.2957795130823 + 90) % 360);
                    View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    break;
                case PosType.HeightDown:
                    PointContour s3 = new PointContour() { X = p.X - r.Center.X, Y = p.Y - r.Center.Y };
                    // The bottom handle lies a quarter turn after the x axis, hence +270.
                    r.Angle = ((float)(Main.Angle(s3) * 57.2957795130823 + 270) % 360);
                    View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    break;
                case PosType.TopEdge:// 适合修改 垂线
                    // InitLine is the fixed bottom edge. The new height is the pointer's distance
                    // to it, and the width is kept.
                    double d9 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    if (Main.SideForPointToLine(pnt, View.Roi.InitLine) <= 0)
                    {
                        In = true;
                    }
                    else
                    {

                        r.Height = (float)d9;
                        PointF c1 = new PointF();//矩形框中心
                        //矩形框中心点确定
                        double x = r.Width / 2;
                        double y1 = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        // From the bottom edge's Start, which is the bottom-left corner, 2π -
                        // acos(x/y1) points up and to the right. Example: Width 6, Height 8 and
                        // Angle 0 give x 3 and y1 5, so the centre is 3 right of Start and 4 above
                        // it.
                        double ang1 = (Math.PI * 2 - Math.Acos(x / y1));
                        c1.X = (float)(View.Roi.InitLine.Start.X + y1 * Math.Cos(ang1 + r.Angle / 57.2957795130823));
                        c1.Y = (float)(View.Roi.InitLine.Start.Y + y1 * Math.Sin(ang1 + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c1.X, c1.Y);
                    }
                    // Past the bottom edge, the drag carries on as the bottom edge, with no change
                    // event on this step.
                    if (In)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.BottomEdge);
                    }
                    else
                    {
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }
                    break;
                case PosType.BottomEdge://适合修改 垂线
                    // InitLine is the fixed top edge. Its Start is the top-left corner, from which
                    // acos(x/y1) points down and to the right to the centre.
                    double d10 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    if (Main.SideForPointToLine(pnt, View.Roi.InitLine) >= 0)
                    {
                        In = true;

                    }
                    else
                    {
                        r.Height = (float)d10;
                        PointF c2 = new PointF();//矩形框中心
                        //矩形框中心点确定
                        double x = r.Width / 2;
                        double y1 = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        double ang1 = Math.Acos(x / y1);
                        c2.X = (float)(View.Roi.InitLine.Start.X + y1 * Math.Cos(ang1 + r.Angle / 57.2957795130823));
                        c2.Y = (float)(View.Roi.InitLine.Start.Y + y1 * Math.Sin(ang1 + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c2.X, c2.Y);
                    }
                    if (In)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.TopEdge);
                    }
                    else
                    {
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }
                    break;
                case PosType.LeftEdge://适合修改 垂线
                    // InitLine is the fixed right edge, whose End is the bottom-right corner.
                    // asin(y/x1) + π points from there up and to the left to the centre, and the
                    // height is kept.
                    double d11 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    if (Main.SideForPointToLine(pnt, View.Roi.InitLine) >= 0)
                    {
                        Out = true;
                    }
                    else
                    {
                        r.Width = (float)d11;
                        PointF c3 = new PointF();//矩形框中心
                        //矩形框中心点确定
                        double y = r.Height / 2;
                        double x1 = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        double ang1 = (Math.Asin(y / x1) + Math.PI);
                        c3.X = (float)(View.Roi.InitLine.End.X + x1 * Math.Cos(ang1 + r.Angle / 57.2957795130823));
                        c3.Y = (float)(View.Roi.InitLine.End.Y + x1 * Math.Sin(ang1 + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c3.X, c3.Y);
                    }
                    if (Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.RightEdge);
                    }
                    else
                    {
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }
                    break;
                case PosType.RightEdge://适合修改 垂线
                    // InitLine is the fixed left edge, whose Start is the top-left corner;
                    // asin(y/x1) points from there down and to the right to the centre.
                    double d12 = Main.GetVerticalDistance(pnt, View.Roi.InitLine);
                    if (Main.SideForPointToLine(pnt, View.Roi.InitLine) <= 0)
                    {
                        Out = true;
                    }
                    else
                    {
                        r.Width = (float)d12;
                        PointF c4 = new PointF();//矩形框中心
                        //矩形框中心点确定
                        double y = r.Height / 2;
                        double x1 = Math.Sqrt(Math.Pow(r.Width, 2) + Math.Pow(r.Height, 2)) / 2;
                        double ang1 = (Math.Asin(y / x1));
                        c4.X = (float)(View.Roi.InitLine.Start.X + x1 * Math.Cos(ang1 + r.Angle / 57.2957795130823));
                        c4.Y = (float)(View.Roi.InitLine.Start.Y + x1 * Math.Sin(ang1 + r.Angle / 57.2957795130823));
                        View.Roi.Items[i].Shape.MoveTo(c4.X, c4.Y);
                    }
                    if (Out)
                    {
                        View.Roi.Items[i].EditObj.PosNum = ((int)PosType.LeftEdge);
                    }
                    else
                    {
                        View.OnRoiChanged(View.Roi.Items[i], Contour.ContoursChangedAction.Change);
                    }
                    break;
            }
        }
        /// <summary>
        /// Hit-tests item i at Point. View.Roi.CheckDistance supplies the handle code, which is
        /// stored in PosNum for the mouse-down and drag handlers, and the cursor is chosen from
        /// that code. OnRefresh is set only when a listed handle is hit, and the return value is
        /// the item's IsScope flag.
        /// </summary>
        internal static bool CheckEx(ImageBox View, int i, PointF Point, ref bool OnRefresh)
        {
            RotatedRectangleContour r = (RotatedRectangleContour)(View.Roi.Items[i].Shape);
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            float a = 0;
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.LeftUp:
                    // Corners use a cross cursor whatever the angle.
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
                case PosType.RightUp:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
                case PosType.RightDown:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
                case PosType.LeftDown:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
                case PosType.WidthLeft:
                case PosType.WidthRight:
                case PosType.TopEdge:
                case PosType.BottomEdge:
                    // The cursor follows the rotation in 45-degree sectors centred on 0, 45, 90
                    // and 135 degrees and their opposites. Example: Angle 30 falls in 22.5 to 67.5
                    // and gives SizeNESW, while Angle 90 gives SizeWE. A shared bound goes to the
                    // earlier test, so 22.5 gives SizeNS.
                    a = r.Angle % 360;
                    if (((a >= 337.5 && a <= 360) || (a >= 0 && a <= 22.5)) || (a >= 157.5 && a <= 202.5))
                    {
                        View.Cursor = Cursors.SizeNS;
                    }
                    else if ((a >= 22.5 && a <= 67.5) || (a >= 202.5 && a <= 247.5))
                    {
                        View.Cursor = Cursors.SizeNESW;
                    }
                    else if ((a >= 67.5 && a <= 112.5) || (a >= 247.5 && a <= 292.5))
                    {
                        View.Cursor = Cursors.SizeWE;
                    }
                    else if ((a >= 112.5 && a <= 157.5) || (a >= 292.5 && a <= 337.5))
                    {
                        View.Cursor = Cursors.SizeNWSE;
                    }
                    OnRefresh = true;
                    break;
                case PosType.HeightUp:
                case PosType.HeightDown:
                case PosType.RightEdge:
                case PosType.LeftEdge:
                    // Height handles and side edges act at right angles to the width ones, so the
                    // same sectors are applied to Angle + 90; Angle 0 thus gives SizeWE.
                    a = (r.Angle + 90) % 360;
                    if (((a >= 337.5 && a <= 360) || (a >= 0 && a <= 22.5)) || (a >= 157.5 && a <= 202.5))
                    {
                        View.Cursor = Cursors.SizeNS;
                    }
                    else if ((a >= 22.5 && a <= 67.5) || (a >= 202.5 && a <= 247.5))
                    {
                        View.Cursor = Cursors.SizeNESW;
                    }
                    else if ((a >= 67.5 && a <= 112.5) || (a >= 247.5 && a <= 292.5))
                    {
                        View.Cursor = Cursors.SizeWE;
                    }
                    else if ((a >= 112.5 && a <= 157.5) || (a >= 292.5 && a <= 337.5))
                    {
                        View.Cursor = Cursors.SizeNWSE;
                    }
                    OnRefresh = true;
                    break;
                case PosType.WidthEdge:
                case PosType.HeightEdge:
                    // The guide lines move the whole shape, hence the all-direction cursor.
                    View.Cursor = Cursors.SizeAll;
                    OnRefresh = true;
                    break;
            }
            return View.Roi.Items[i].IsScope;
        }

        /// <summary>
        /// Handle codes, stored as an int in EditObj.PosNum: 1 to 4 are corners, 5 to 8 the rotate
        /// handles outside the edges, 9 to 12 the edges, and 13 and 14 the guide lines through the
        /// centre that move the shape. 0 means no hit.
        /// </summary>
        public enum PosType
        {
            None = 0,
            LeftUp = 1,
            RightUp = 2,
            RightDown = 3,
            LeftDown = 4,
            WidthLeft = 5,
            WidthRight = 6,
            HeightUp = 7,
            HeightDown = 8,
            TopEdge = 9,
            RightEdge = 10,
            BottomEdge = 11,
            LeftEdge = 12,
            WidthEdge = 13,
            HeightEdge = 14

        }
    }
}
