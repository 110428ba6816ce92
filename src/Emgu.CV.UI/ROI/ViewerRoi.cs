/*
 * Keeps the list of region-of-interest contours shown on one ImageBox and does the geometry for
 * drawing, picking and dragging them. Every change to the list (the Add overloads, InsertAt,
 * RemoveAt, Clear) is reported to the viewer through OnRoiChanged. Draw hands a contour's EditObj
 * to the Overlay routine for its type. CheckDistance tests an image-space point against one item
 * and returns a handle code, with 0 meaning no hit. PointOffset later reads a code of the same
 * scheme from the item's EditObj.PosNum and returns the viewer-space offset between the mouse and
 * that handle. ToRegion and ToVisionImage convert between image and viewer coordinates using the
 * viewer's ImagePosition and ZoomScale, which every hit tolerance also depends on.
 */
using Emgu.CV.UI.Overlay;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Emgu.CV.UI.ROI
{
    /// <summary>
    /// Sealed, with only an internal constructor, so instances can be created only from inside this
    /// assembly, each bound to the ImageBox passed in.
    /// </summary>
    [Serializable]
    public sealed class ViewerRoi : Roi
    {
        /// <summary>
        /// Clear sets this back to false, and only on the branch where the list was non-empty;
        /// clearing an empty list leaves it as it was.
        /// </summary>
        internal bool IsAdding;
        /// <summary>
        /// Source of ImagePosition and ZoomScale for every coordinate conversion and hit tolerance
        /// below, and receiver of every OnRoiChanged notification. Draw takes its own ImageBox
        /// parameter, which hides this field inside that method.
        /// </summary>
        internal ImageBox ImageViewer;
        internal PointContour InitPoint = new PointContour();
        internal LineContour InitLine = new LineContour();
        internal LineContour InitLine1 = new LineContour();
        /// <summary>
        /// Colour stamped on the new Contour by the Add overloads that take no colour argument. It
        /// is read at add time, so assigning a new value here affects only items added afterwards.
        /// </summary>
        public Rgb32Value DefaultColor = Rgb32Value.GreenColor;
        /// <summary>
        /// Items is inherited, not declared here; it is replaced with a new empty list, so the
        /// instance starts with no contours and the first Add lands at index 0.
        /// </summary>
        internal ViewerRoi(ImageBox ImageViewer)
        {
            this.ImageViewer = ImageViewer;
            Items = new List<Contour>();
        }
        public void Clear()
        {
            // The guard makes Clear a no-op on an empty list: no notification is raised and
            // IsAdding is left untouched.
            if (Items.Count > 0)
            {
                Items.Clear();
                // Null is passed as the item because no single contour is affected; the Clear
                // action alone tells the viewer that the whole list went away.
                ImageViewer.OnRoiChanged(null, Contour.ContoursChangedAction.Clear);
                IsAdding = false;
            }
        }
        public void RemoveAt(int index)
        {
            // Indices at or past the end are filtered out, and such calls return silently without
            // notifying the viewer. Example: with 3 items, RemoveAt(3) does nothing.
            if (Items.Count > index)
            {
                Items.RemoveAt(index);
                // The removed contour is already gone from the list here, so null is passed and
                // the listener learns only the Remove action, not which item was taken out.
                ImageViewer.OnRoiChanged(null, Contour.ContoursChangedAction.Remove);
            }
        }
        /// <summary>
        /// No bounds check is made; List.Insert accepts 0 through Items.Count, so inserting at
        /// Count appends. Later items shift up one index, which changes the Num that CheckDistance
        /// and PointOffset must be given for them.
        /// </summary>
        public void InsertAt(int index, Contour item)
        {
            Items.Insert(index, item);
            // Read back after the insert, Items[index] is the contour just inserted, so the
            // listener receives the new item with the Add action.
            ImageViewer.OnRoiChanged(Items[index], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// All Add overloads share one pattern: wrap the shape in a new Contour, set its Color,
        /// append it, then notify the viewer with the appended item. This one uses DefaultColor and
        /// leaves the point's own settings as they are.
        /// </summary>
        public void Add(PointContour point)
        {
            Contour item = new Contour(point) { Color = DefaultColor };
            Items.Add(item);
            // Items.Count - 1 is the index of the element appended on the line before, so the
            // listener receives the new contour.
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Writes the symbol onto the caller's PointContour before wrapping it, so the caller's
        /// object carries the new symbol after the call.
        /// </summary>
        public void Add(PointContour point, PointContour.PointSymbolType symbol)
        {
            point.symbol = symbol;
            Contour item = new Contour(point) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Same as the plain point overload but with an explicit colour in place of DefaultColor;
        /// the point's symbol is left unchanged.
        /// </summary>
        public void Add(PointContour point, Rgb32Value Color)
        {
            Contour item = new Contour(point) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }

        /// <summary>
        /// Positioning shapes are wrapped like the others; CheckDistance gives them their own
        /// handle codes for the centre, the width and height end points and the width and height
        /// lines.
        /// </summary>
        public void Add(PositioningContour Positioning)
        {
            Contour item = new Contour(Positioning) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(PositioningContour Positioning, Rgb32Value Color)
        {
            Contour item = new Contour(Positioning) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Besides colouring, this overload writes Type = DragStartEnd onto the caller's line
        /// before wrapping it.
        /// </summary>
        public void Add(LineContour Line)
        {
            Line.Type = LineContour.LineType.DragStartEnd;
            Contour item = new Contour(Line) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// The colour overload does not set Line.Type, so a line added this way keeps whatever type
        /// it already had; only the default-colour overload forces DragStartEnd.
        /// </summary>
        public void Add(LineContour Line, Rgb32Value Color)
        {
            Contour item = new Contour(Line) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Polyline vertices are later hit-tested as codes of vertex index plus 2, and their
        /// segments as the whole-shape code; see CheckDistance.
        /// </summary>
        public void Add(PolylineContour Polyline)
        {
            Contour item = new Contour(Polyline) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(PolylineContour Polyline, Rgb32Value Color)
        {
            Contour item = new Contour(Polyline) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// The polygon is stored as its open vertex list; the closing edge from the last vertex
        /// back to the first is added only during hit testing.
        /// </summary>
        public void Add(PolygonContour Polygon)
        {
            Contour item = new Contour(Polygon) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(PolygonContour Polygon, Rgb32Value Color)
        {
            Contour item = new Contour(Polygon) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Curves are hit-tested against straight segments between their stored points, not against
        /// the curve DrawCurve renders.
        /// </summary>
        public void Add(CurveContour Curve)
        {
            Contour item = new Contour(Curve) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(CurveContour Curve, Rgb32Value Color)
        {
            Contour item = new Contour(Curve) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Rectangle hit codes come from RectangleContour.PosType: four corners, the centre, then
        /// four edges.
        /// </summary>
        public void Add(RectangleContour Rectangle)
        {
            Contour item = new Contour(Rectangle) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(RectangleContour Rectangle, Rgb32Value Color)
        {
            Contour item = new Contour(Rectangle) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Rotated rectangles have corner, edge and width/height handle codes; the width/height
        /// handle positions are computed with the viewer's ZoomScale at hit-test time.
        /// </summary>
        public void Add(RotatedRectangleContour RotatedRectangle)
        {
            Contour item = new Contour(RotatedRectangle) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(RotatedRectangleContour RotatedRectangle, Rgb32Value Color)
        {
            Contour item = new Contour(RotatedRectangle) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// ArcContour is read through Center, Radius, StartAngle and SweepAngle in degrees; the hit
        /// test handles a negative sweep separately.
        /// </summary>
        public void Add(ArcContour Arc)
        {
            Contour item = new Contour(Arc) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(ArcContour Arc, Rgb32Value Color)
        {
            Contour item = new Contour(Arc) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Arc1Contour is defined by StartPoint, MidPoint and EndPoint; how its body is hit-tested
        /// depends on its Type and ArcDir.
        /// </summary>
        public void Add(Arc1Contour Arc)
        {
            Contour item = new Contour(Arc) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(Arc1Contour Arc, Rgb32Value Color)
        {
            Contour item = new Contour(Arc) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Oval hit testing uses its Center, Width, Height and bounding Rectangle.
        /// </summary>
        public void Add(OvalContour Oval)
        {
            Contour item = new Contour(Oval) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(OvalContour Oval, Rgb32Value Color)
        {
            Contour item = new Contour(Oval) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Annulus angles may wrap past 360 with EndAngle below StartAngle; the hit test handles
        /// that case separately.
        /// </summary>
        public void Add(AnnulusContour Annulus)
        {
            Contour item = new Contour(Annulus) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(AnnulusContour Annulus, Rgb32Value Color)
        {
            Contour item = new Contour(Annulus) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Freehand regions are picked only by their vertices, and a hit on any vertex selects the
        /// whole shape.
        /// </summary>
        public void Add(FreehandRegionContour FreehandRegion)
        {
            Contour item = new Contour(FreehandRegion) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(FreehandRegionContour FreehandRegion, Rgb32Value Color)
        {
            Contour item = new Contour(FreehandRegion) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        /// <summary>
        /// Freehand lines are picked like polylines: vertex hits return index plus 2 and segment
        /// hits return the whole-line code.
        /// </summary>
        public void Add(FreehandLineContour FreehandLine)
        {
            Contour item = new Contour(FreehandLine) { Color = DefaultColor };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }
        public void Add(FreehandLineContour FreehandLine, Rgb32Value Color)
        {
            Contour item = new Contour(FreehandLine) { Color = Color };
            Items.Add(item);
            ImageViewer.OnRoiChanged(Items[Items.Count - 1], Contour.ContoursChangedAction.Add);
        }

        #region Main Draw
        /// <summary>
        /// Draws one contour using the ImageBox parameter, not the ImageViewer field, so the same
        /// contour can be rendered onto whichever viewer is passed. Nothing is drawn until both an
        /// image and a Graphics object are present.
        /// </summary>
        internal void Draw(ImageBox ImageViewer, Contour Contour)
        {
            if (ImageViewer.Image != null && ImageViewer.Graphics != null)
            {
                // Dispatch is by Contour.Type, and the Overlay routine receives the EditObj rather
                // than the shape; a type with no case draws nothing.
                switch (Contour.Type)
                {
                    case Contour.ContourType.Positioning:
                        // 绘制定位图形
                        Overlay.Overlay.DrawPositioning(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Point:
                        // 绘制点
                        Overlay.Overlay.DrawPoint(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Line:
                        // 绘制线
                        Overlay.Overlay.DrawLine(ImageViewer, Contour.EditObj, false);
                        break;
                    case Contour.ContourType.Polyline:
                        // 绘制折线
                        Overlay.Overlay.DrawLines(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Polygon:
                        // 绘制多边形
                        Overlay.Overlay.DrawPolygon(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Curve:
                        // 绘制曲线
                        Overlay.Overlay.DrawCurve(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Rectangle:
                        // 绘制矩形
                        Overlay.Overlay.DrawRectangle(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.RotatedRectangle:
                        // 绘制旋转矩形
                        Overlay.Overlay.DrawRotatedRectangle(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Arc:
                        // 绘制圆弧
                        Overlay.Overlay.DrawArc(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Arc1:
                        // 绘制3点圆弧
                        Overlay.Overlay.DrawArc1(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Oval:
                        // 绘制椭圆
                        Overlay.Overlay.DrawOval(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.Annulus:
                        // 绘制环状
                        Overlay.Overlay.DrawAnnulus(ImageViewer, Contour.EditObj);
                        break;
                    // Freehand regions reuse the curve routine and freehand lines reuse the
                    // polyline routine, so changes to DrawCurve or DrawLines affect these types as
                    // well.
                    case Contour.ContourType.FreehandRegion:
                        // 绘制自由形状区域
                        Overlay.Overlay.DrawCurve(ImageViewer, Contour.EditObj);
                        break;
                    case Contour.ContourType.FreehandLine:
                        // 绘制自由形状线
                        Overlay.Overlay.DrawLines(ImageViewer, Contour.EditObj);
                        break;
                }
            }
        }
        #endregion

        #region Check Point/Line  
        // 检查选中的实体
        // Num 实体索引,Point 为绝对坐标
        internal int CheckDistance(int Num, PointF Point)
        {
            // Num indexes Items and Point is in image coordinates. Shapes are identified by
            // successive as-casts, and each shape's block returns, so only the first matching type
            // is examined. Inside a block, handles are tested in a fixed order and the first one
            // within reach wins, which is why point handles come before edges. Reach is 10 /
            // ZoomScale image units, that is 10 units in the viewer coordinates ToRegion produces;
            // at ZoomScale 2 that is 5 image units. With no image loaded the result is 0.
            if (ImageViewer.Image != null)
            {
                PositioningContour Positioning = Items[Num].Shape as PositioningContour;
                // The centre test uses Radius + 5 in image units, not divided by ZoomScale, so its
                // reach does not change with zoom. It runs first, so a click inside that circle
                // picks the centre even when it is also near an end point.
                if (Positioning != null)
                {
                    // 选中定位实体
                    if (Main.GetDistance(Positioning.Point(PositioningContour.PosType.Center), Point) <= Positioning.Radius + 5)
                    {
                        // 拖拽整个实体
                        return (int)PositioningContour.PosType.Center;
                    }
                    if (Main.GetDistance(Positioning.Point(PositioningContour.PosType.WidthRight), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽宽度线结束点
                        return (int)PositioningContour.PosType.WidthRight;
                    }
                    if (Main.GetDistance(Positioning.Point(PositioningContour.PosType.HeightUp), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽高度线结束点
                        return (int)PositioningContour.PosType.HeightUp;
                    }
                    // Whole-line tests come after both end-point tests, so clicking an end point
                    // picks that point rather than the line through it.
                    if (CheckLine(Positioning.Line(PositioningContour.PosType.WidthEdge), Point))
                    {
                        // 拖拽整个宽度线
                        return (int)PositioningContour.PosType.WidthEdge;
                    }
                    if (CheckLine(Positioning.Line(PositioningContour.PosType.HeightEdge), Point))
                    {
                        // 拖拽整个高度线
                        return (int)PositioningContour.PosType.HeightEdge;
                    }
                    return 0;
                }

                // A point shape has a single handle, and a hit returns the fixed code 1.
                PointContour Point1 = Items[Num].Shape as PointContour;
                if (Point1 != null)
                {
                    // 选中点
                    if (Main.GetDistance(Point1, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽实体
                        return 1;
                    }
                    return 0;
                }

                LineContour Line = Items[Num].Shape as LineContour;
                if (Line != null)
                {
                    // 选中直线
                    int tDistance = Convert.ToInt32(Main.GetDistance(Line.Start, Line.End));
                    // Convert.ToInt32 rounds the length to the nearest integer, so a line shorter
                    // than about half a unit counts as zero length. Start and end then coincide,
                    // and only the End code can be returned.
                    if (tDistance == 0)
                    {
                        if (Main.GetDistance(new PointContour(Line.End.X, Line.End.Y, PointContour.PointSymbolType.Cross), Point) <= 10 / ImageViewer.ZoomScale)
                        {
                            // 拖拽线的结束点
                            return (int)LineContour.PosType.End;
                        }
                        return 0;
                    }
                    // Start is tested before End, so on a short line where both are within reach
                    // the Start code wins.
                    if (Main.GetDistance(Line.Start, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽实体
                        return (int)LineContour.PosType.Start;
                    }
                    if (Main.GetDistance(Line.End, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽线的结束点
                        return (int)LineContour.PosType.End;
                    }
                    // The segment is checked only after both end points missed; CheckLine samples
                    // along it with the same 10 / ZoomScale reach.
                    if (CheckLine(Line, Point))
                    {
                        // 拖拽整条线
                        return (int)LineContour.PosType.Line;
                    }
                    return 0;
                }
                PolylineContour Polyline = Items[Num].Shape as PolylineContour;
                if (Polyline != null)
                {
                    // 选中折线
                    if (Polyline.Points.Count > 0)
                    {
                        int i;
                        // Vertices are scanned from last to first, so when vertices overlap the
                        // most recently stored one is picked. The code returned is the real vertex
                        // index plus 2: with 3 points, i = 0 tests Points[2] and returns 4.
                        // PointOffset subtracts 2 to recover the index.
                        for (i = 0; i <= Polyline.Points.Count - 1; i++)
                        {
                            if (Main.GetDistance(Polyline.Points[Polyline.Points.Count - 1 - i], Point) <= 10 / ImageViewer.ZoomScale)
                            {
                                // 拖拽某个点
                                return Polyline.Points.Count - 1 - i + 2;
                            }
                        }
                    }
                    // Segments are tested only after no vertex matched; with a single point there
                    // is no segment and the result is 0.
                    if (Polyline.Points.Count > 1)
                    {
                        int i;
                        for (i = 1; i <= Polyline.Points.Count - 1; i++)
                        {
                            LineContour LineTemp = new LineContour();
                            LineTemp.Start.X = Polyline.Points[i - 1].X;
                            LineTemp.Start.Y = Polyline.Points[i - 1].Y;
                            LineTemp.End.X = Polyline.Points[i].X;
                            LineTemp.End.Y = Polyline.Points[i].Y;
                            if (CheckLine(LineTemp, Point))
                            {
                                // 拖拽整个实体
                                return (int)PolylineContour.PosType.Polyline;
                            }
                        }
                    }
                    return 0;
                }
                PolygonContour Polygon = Items[Num].Shape as PolygonContour;
                if (Polygon != null)
                {
                    // 选中多边形
                    List<PointContour> pointList = new List<PointContour>();
                    // The vertex list is copied and the first vertex appended again, which adds
                    // the closing edge to the segment loop. Example: vertices A, B, C give
                    // segments AB, BC and CA.
                    pointList.AddRange(Polygon.Points.ToArray());
                    pointList.Add(pointList[0]);

                    if (pointList.Count > 0)
                    {
                        int i;
                        // Unlike polylines, polygon vertices are scanned first to last. The
                        // appended copy of the first vertex is never returned on its own, because
                        // index 0 at the same place is tested before it. Codes are index plus 2,
                        // so B in A, B, C returns 3.
                        for (i = 0; i <= pointList.Count - 1; i++)
                        {
                            if (Main.GetDistance(pointList[i], Point) <= 10 / ImageViewer.ZoomScale)
                            {
                                // 拖拽某个点
                                return i + 2;
                            }
                        }
                    }
                    if (pointList.Count > 1)
                    {
                        int i;
                        for (i = 1; i <= pointList.Count - 1; i++)
                        {
                            LineContour LineTemp = new LineContour();
                            LineTemp.Start.X = pointList[i - 1].X;
                            LineTemp.Start.Y = pointList[i - 1].Y;
                            LineTemp.End.X = pointList[i].X;
                            LineTemp.End.Y = pointList[i].Y;
                            if (CheckLine(LineTemp, Point))
                            {
                                // 拖拽整个实体
                                return (int)PolygonContour.PosType.Polygon;
                            }
                        }
                    }
                    return 0;
                }
                // Curve hit testing mirrors the polyline: a reverse vertex scan returning index
                // plus 2, then straight segments between consecutive stored points.
                CurveContour Curve = Items[Num].Shape as CurveContour;
                if (Curve != null)
                {
                    // 选中曲线
                    if (Curve.Points.Count > 0)
                    {
                        int i;
                        for (i = 0; i <= Curve.Points.Count - 1; i++)
                        {
                            if (Main.GetDistance(Curve.Points[Curve.Points.Count - 1 - i], Point) <= 10 / ImageViewer.ZoomScale)
                            {
                                // 拖拽某个点
                                return Curve.Points.Count - 1 - i + 2;
                            }
                        }
                    }
                    if (Curve.Points.Count > 1)
                    {
                        int i;
                        for (i = 1; i <= Curve.Points.Count - 1; i++)
                        {
                            LineContour LineTemp = new LineContour();
                            LineTemp.Start.X = Curve.Points[i - 1].X;
                            LineTemp.Start.Y = Curve.Points[i - 1].Y;
                            LineTemp.End.X = Curve.Points[i].X;
                            LineTemp.End.Y = Curve.Points[i].Y;
                            if (CheckLine(LineTemp, Point))
                            {
                                // 拖拽整个实体
                                return (int)CurveContour.PosType.Curve;
                            }
                        }
                    }
                    return 0;
                }
                ArcContour Arc = Items[Num].Shape as ArcContour;
                if (Arc != null)
                {
                    // 选中圆弧
                    float tAngle;
                    // ArcPoint is one reusable point, set first to the centre and then to each
                    // computed position in turn. Angles are in degrees; dividing by
                    // 57.29577951308232 (degrees per radian) converts them for Math.Cos and
                    // Math.Sin.
                    PointContour ArcPoint = new PointContour(Arc.Center.X, Arc.Center.Y, PointContour.PointSymbolType.Cross);
                    // 拖拽整个圆弧
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)ArcContour.PosType.Center;
                    }
                    // 起点
                    ArcPoint.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos(Arc.StartAngle / 57.29577951308232));
                    ArcPoint.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin(Arc.StartAngle / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽起点
                        return (int)ArcContour.PosType.Start;
                    }
                    // 终点
                    ArcPoint.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232));
                    // The end angle is StartAngle + SweepAngle, so a negative sweep puts the end
                    // before the start. Example: start 30, sweep -90 puts the end at -60 degrees.
                    ArcPoint.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽终点
                        return (int)ArcContour.PosType.End;
                    }
                    // 圆弧上的每个点
                    if (Arc.Radius > 0)
                    {
                        // The arc body is sampled at 1-degree steps from the smaller angle upward.
                        // The last degree before the far end is skipped, since that end was
                        // already tested as a handle. Example: start 0, sweep 90 samples 0 through
                        // 89. A radius of 0 skips sampling entirely.
                        if (Arc.SweepAngle >= 0)
                        {
                            for (tAngle = Arc.StartAngle; tAngle <= Arc.StartAngle + Arc.SweepAngle - 1; tAngle += 1)
                            {
                                ArcPoint.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos(tAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin(tAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽整个圆弧
                                    return (int)ArcContour.PosType.Center;
                                }
                            }
                        }
                        else
                        {
                            // For a negative sweep the range is flipped: start 30, sweep -90
                            // samples -60 up to 29.
                            for (tAngle = Arc.StartAngle + Arc.SweepAngle; tAngle <= Arc.StartAngle - 1; tAngle += 1)
                            {
                                ArcPoint.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos(tAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin(tAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽整个圆弧
                                    return (int)ArcContour.PosType.Center;
                                }
                            }
                        }
                    }
                    return 0;
                }
                Arc1Contour Arc1 = Items[Num].Shape as Arc1Contour;
                if (Arc1 != null)
                {
                    // The three defining points are tested first, in the order start, mid, end, so
                    // they win over the computed centre and the body.
                    if (Main.GetDistance(Arc1.StartPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)Arc1Contour.PosType.Start;
                    }
                    if (Main.GetDistance(Arc1.MidPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)Arc1Contour.PosType.Mid;
                    }
                    if (Main.GetDistance(Arc1.EndPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)Arc1Contour.PosType.End;
                    }

                    ArcPass pass = new ArcPass();
                    // Main.GetCenter fills pass by reference; its centre is offered as a handle
                    // only when the call returns true. The same call is repeated further down for
                    // arcs whose Type is not Center.
                    if (Main.GetCenter(Arc1.StartPoint, Arc1.MidPoint, Arc1.EndPoint, ref pass))
                    {
                        if (Main.GetDistance(pass.Center, Point) <= 10 / ImageViewer.ZoomScale)
                        {
                            return (int)Arc1Contour.PosType.Center;
                        }
                    }

                    // For Type Center the shape is sampled as a spiral around MidPoint. The radius
                    // moves linearly from the start point's distance to the end point's distance
                    // while the angle sweeps from the start direction to the end direction. Other
                    // types are sampled as a circular arc through the three points.
                    if (Arc1.Type == Arc1Contour.ArcType.Center)
                    {
                        float tAngle = 0;
                        float tRadius = 0;
                        float tStartDist;
                        float tEndDist;
                        float tStartAngle;
                        float tEndAngle;
                        // tStartDist and tEndDist are the radii at the spiral's two ends, both
                        // measured from MidPoint.
                        tStartDist = (float)Main.GetDistance(Arc1.StartPoint, Arc1.MidPoint);
                        tEndDist = (float)Main.GetDistance(Arc1.EndPoint, Arc1.MidPoint);
                        // Main.Angle's result is multiplied by 57.29577951308232, so it is taken
                        // as radians and turned into degrees here.
                        tStartAngle = (float)(Main.Angle(Arc1.MidPoint, Arc1.StartPoint) * 57.29577951308232);
                        tEndAngle = (float)(Main.Angle(Arc1.MidPoint, Arc1.EndPoint) * 57.29577951308232);
                        // The 顺时针 branch walks angles upward. Its span is the upward distance from
                        // the start angle to the end angle, wrapped into 0..360: start 300, end 30
                        // gives 30 - 300 + 360 = 90.
                        if (Arc1.ArcDir == Arc_Dir.顺时针)
                        {
                            if (tEndAngle >= tStartAngle)
                            {
                                // 顺时针
                                tAngle = tEndAngle - tStartAngle;
                            }
                            else
                            {
                                tAngle = tEndAngle - tStartAngle + 360;
                            }

                            // Conversion.Int drops the fraction, giving a whole number of steps.
                            // tStep1 is the radius change per step, and tRadius is the angle step,
                            // at or slightly over one degree, so that Int(tAngle) steps cover the
                            // whole span. Example: a span of 90.5 gives 90 steps of about 1.0056
                            // degrees.
                            float tStep1 = (tEndDist - tStartDist) / Conversion.Int(tAngle);
                            tRadius = tAngle / Conversion.Int(tAngle);
                            PointContour ArcPoint = new PointContour();
                            // The loop runs past the end direction by Arc1.Circle full turns;
                            // samples beyond the span use the constant radius tEndDist.
                            for (float tRAngle = tStartAngle; tRAngle <= tStartAngle + tAngle + Arc1.Circle * 360; tRAngle += tRadius)
                            {
                                if (tRAngle >= (tStartAngle + tAngle))
                                {
                                    ArcPoint.X = (float)(Arc1.MidPoint.X + tEndDist * Math.Cos(tRAngle / 57.29577951308232));
                                    ArcPoint.Y = (float)(Arc1.MidPoint.Y + tEndDist * Math.Sin(tRAngle / 57.29577951308232));
                                }
                                else
                                {
                                    // (tRAngle - tStartAngle) / tRadius is the number of steps
                                    // taken so far, so the radius grows by tStep1 per step.
                                    // Example: radii 20 and 30 over 90 one-degree steps give
                                    // tStep1 of about 0.111 and a radius of 25 at step 45.
                                    ArcPoint.X = (float)(Arc1.MidPoint.X + (tStartDist + tStep1 * ((tRAngle - tStartAngle) / tRadius)) * Math.Cos(tRAngle / 57.29577951308232));
                                    ArcPoint.Y = (float)(Arc1.MidPoint.Y + (tStartDist + tStep1 * ((tRAngle - tStartAngle) / tRadius)) * Math.Sin(tRAngle / 57.29577951308232));
                                }
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽整个圆弧
                                    return (int)Arc1Contour.PosType.Center;
                                }
                            }

                        }
                        else
                        {
                            // The other direction walks angles downward. Its span is the downward
                            // distance from start to end, wrapped the same way: start 30, end 300
                            // gives 30 - 300 + 360 = 90.
                            if (tEndAngle >= tStartAngle)
                            {
                                // 逆时针  
                                tAngle = tStartAngle - tEndAngle + 360;
                            }
                            else
                            {
                                tAngle = tStartAngle - tEndAngle;
                            }

                            float tStep1 = (tEndDist - tStartDist) / Conversion.Int(tAngle);
                            // tRadius is negative here, so the loop counts tRAngle down and stops
                            // below tStartAngle - tAngle - Circle * 360.
                            tRadius = -tAngle / Conversion.Int(tAngle);
                            PointContour ArcPoint = new PointContour();
                            for (float tRAngle = tStartAngle; tRAngle >= tStartAngle - tAngle - Arc1.Circle * 360; tRAngle += tRadius)
                            {
                                if (tRAngle <= (tStartAngle - tAngle))
                                {
                                    ArcPoint.X = (float)(Arc1.MidPoint.X + tEndDist * Math.Cos(tRAngle / 57.29577951308232));
                                    ArcPoint.Y = (float)(Arc1.MidPoint.Y + tEndDist * Math.Sin(tRAngle / 57.29577951308232));
                                }
                                else
                                {
                                    // Math.Abs keeps the step count non-negative while the angle
                                    // decreases, so the radius still moves from tStartDist toward
                                    // tEndDist as in the upward branch.
                                    ArcPoint.X = (float)(Arc1.MidPoint.X + (tStartDist + tStep1 * Math.Abs((tRAngle - tStartAngle) / tRadius)) * Math.Cos(tRAngle / 57.29577951308232));
                                    ArcPoint.Y = (float)(Arc1.MidPoint.Y + (tStartDist + tStep1 * Math.Abs((tRAngle - tStartAngle) / tRadius)) * Math.Sin(tRAngle / 57.29577951308232));
                                }
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽整个圆弧
                                    return (int)Arc1Contour.PosType.Center;
                                }
                            }
                        }
                    }
                    else
                    {
                        // For other types the circle through the three points supplies the centre
                        // pass.Center, radius pass.R, span pass.CenterAngle and direction
                        // pass.Arc_Dir. If GetCenter returns false the body is not tested and the
                        // result is 0.
                        if (Main.GetCenter(Arc1.StartPoint, Arc1.MidPoint, Arc1.EndPoint, ref pass))
                        {
                            // The start direction is measured from the circle's centre, not from
                            // MidPoint as in the spiral case.
                            float tStartAngle = (float)(Main.Angle(pass.Center, Arc1.StartPoint) * 57.29577951308232);
                            float tCenterAngle = pass.CenterAngle;
                            // pass.CenterAngle is added to a degree value unconverted, so it is
                            // used as degrees. Stepping follows the spiral case: Int(span) equal
                            // steps, extended by Arc1.Circle full turns, with a constant radius
                            // pass.R.
                            if (pass.Arc_Dir == Arc_Dir.顺时针)
                            {
                                // 顺时针
                                float tRAngle = tCenterAngle / Conversion.Int(tCenterAngle);
                                for (float tAngle = tStartAngle; tAngle <= tStartAngle + tCenterAngle + Arc1.Circle * 360; tAngle += tRAngle)
                                {
                                    PointContour ArcPoint = new PointContour();
                                    ArcPoint.X = (float)(pass.Center.X + pass.R * Math.Cos(tAngle / 57.29577951308232));
                                    ArcPoint.Y = (float)(pass.Center.Y + pass.R * Math.Sin(tAngle / 57.29577951308232));
                                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                    {
                                        // 拖拽整个圆弧
                                        return (int)Arc1Contour.PosType.Center;
                                    }
                                }
                            }
                            else
                            {
                                // 逆时针
                                float tRAngle = -tCenterAngle / Conversion.Int(tCenterAngle);
                                // Negative step: angles fall from tStartAngle by the span plus the
                                // extra turns.
                                for (float tAngle = tStartAngle; tAngle >= tStartAngle - tCenterAngle - Arc1.Circle * 360; tAngle += tRAngle)
                                {
                                    PointContour ArcPoint = new PointContour();
                                    ArcPoint.X = (float)(pass.Center.X + pass.R * Math.Cos(tAngle / 57.29577951308232));
                                    ArcPoint.Y = (float)(pass.Center.Y + pass.R * Math.Sin(tAngle / 57.29577951308232));
                                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                    {
                                        // 拖拽整个圆弧
                                        return (int)Arc1Contour.PosType.Center;
                                    }
                                }
                            }
                        }
                    }
                    return 0;
                }
                OvalContour Oval = Items[Num].Shape as OvalContour;
                if (Oval != null)
                {
                    // Oval handles are tested centre first, then the ends of the horizontal axis,
                    // then the ends of the vertical axis, each half Width or half Height from
                    // Center.
                    PointContour ArcPoint = new PointContour(Oval.Center.X, Oval.Center.Y, PointContour.PointSymbolType.Cross);
                    // 拖拽整个椭圆
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)OvalContour.PosType.Center;
                    }
                    // 左边点
                    ArcPoint.X = Oval.Center.X - Oval.Width / 2;
                    ArcPoint.Y = Oval.Center.Y;
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽长半轴
                        return (int)OvalContour.PosType.Left;
                    }
                    // 右边点
                    ArcPoint.X = Oval.Center.X + Oval.Width / 2;
                    ArcPoint.Y = Oval.Center.Y;
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽长半轴
                        return (int)OvalContour.PosType.Right;
                    }
                    // 上边点
                    ArcPoint.X = Oval.Center.X;
                    ArcPoint.Y = Oval.Center.Y - Oval.Height / 2;
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽短半轴
                        return (int)OvalContour.PosType.Top;
                    }
                    // 下边点
                    ArcPoint.X = Oval.Center.X;
                    ArcPoint.Y = Oval.Center.Y + Oval.Height / 2;
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽短半轴
                        return (int)OvalContour.PosType.Bottom;
                    }
                    // 椭圆上的每个点
                    if (Oval.Width > 0 && Oval.Height > 0)
                    {
                        // The outline is sampled at 360 whole-degree positions from
                        // Main.GetArcPoint on the bounding Rectangle. An oval with zero Width or
                        // Height skips this and can be picked only by its handles. An outline hit
                        // returns the Center code.
                        for (int tAngle = 0; tAngle <= 359; tAngle += 1)
                        {
                            ArcPoint = Main.GetArcPoint(Oval.Rectangle, tAngle);
                            if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                            {
                                // 拖拽整个圆弧
                                return (int)OvalContour.PosType.Center;
                            }
                        }
                    }
                    return 0;
                }
                AnnulusContour Annulus = Items[Num].Shape as AnnulusContour;
                if (Annulus != null)
                {
                    // tAngle is the angular span from StartAngle to EndAngle wrapped into 0..360;
                    // equal angles give 0.
                    float tAngle = 0;
                    PointContour ArcPoint = new PointContour();

                    if (Annulus.EndAngle >= Annulus.StartAngle)
                    {
                        //角度分割
                        tAngle = Annulus.EndAngle - Annulus.StartAngle;
                    }
                    else
                    {
                        // Example of the wrap: start 350, end 10 gives 10 - 350 + 360 = 20.
                        tAngle = Annulus.EndAngle - Annulus.StartAngle + 360;
                    }

                    // The Mid handle lies halfway along the span, at the mean of the two radii;
                    // with start 350 and span 20 it sits at 360 degrees. It is tested before the
                    // four corner handles, so it wins where they overlap.
                    float tMidArc = Annulus.StartAngle + tAngle / 2;
                    ArcPoint.X = (float)(Annulus.Center.X + ((Annulus.InnerRadius + Annulus.OuterRadius) / 2) * Math.Cos(tMidArc / 57.29577951308232));
                    ArcPoint.Y = (float)(Annulus.Center.Y + ((Annulus.InnerRadius + Annulus.OuterRadius) / 2) * Math.Sin(tMidArc / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽平均弧
                        return (int)AnnulusContour.PosType.Mid;
                    }

                    // Corner handles follow in the order outer start, outer end, inner start,
                    // inner end, each placed at one radius and one edge angle.
                    ArcPoint.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(Annulus.StartAngle / 57.29577951308232));
                    ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(Annulus.StartAngle / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽大半径开始角度
                        return (int)AnnulusContour.PosType.OuterStart;
                    }
                    ArcPoint.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(Annulus.EndAngle / 57.29577951308232));
                    ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(Annulus.EndAngle / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽大半径结束角度
                        return (int)AnnulusContour.PosType.OuterEnd;
                    }

                    ArcPoint.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(Annulus.StartAngle / 57.29577951308232));
                    ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(Annulus.StartAngle / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽小半径开始角度
                        return (int)AnnulusContour.PosType.InnerStart;
                    }
                    ArcPoint.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(Annulus.EndAngle / 57.29577951308232));
                    ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(Annulus.EndAngle / 57.29577951308232));
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽小半径结束角度
                        return (int)AnnulusContour.PosType.InnerEnd;
                    }

                    // The centre and the two straight edge lines are tested after every corner
                    // handle but before the curved edges.
                    ArcPoint.X = Annulus.Center.X;
                    ArcPoint.Y = Annulus.Center.Y;
                    // 拖拽整个圆环
                    if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)AnnulusContour.PosType.Center;
                    }
                    // 拖拽起始线
                    if (CheckLine(Annulus.StartLine, Point))
                    {
                        return (int)AnnulusContour.PosType.StartLine;
                    }
                    // 拖拽结束线
                    if (CheckLine(Annulus.EndLine, Point))
                    {
                        return (int)AnnulusContour.PosType.EndLine;
                    }

                    // 小半径线上的点
                    if (Annulus.InnerRadius > 0)
                    {
                        // Inner edge sampling has three cases: a normal span from StartAngle to
                        // EndAngle, a wrapped span, and equal angles treated as a full ring of 360
                        // samples. A hit in any case returns the Inner code.
                        if (Annulus.EndAngle > Annulus.StartAngle)
                        {
                            for (float TAngle = Annulus.StartAngle; TAngle <= Annulus.EndAngle; TAngle += 1)
                            {
                                ArcPoint.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(TAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(TAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽小半径线
                                    return (int)AnnulusContour.PosType.Inner;
                                }
                            }
                        }
                        else if (Annulus.EndAngle < Annulus.StartAngle)
                        {
                            // The bound simplifies to EndAngle + 360, so samples continue past 360
                            // and the trig functions wrap them: start 350, end 10 samples 350
                            // through 370.
                            for (float TAngle = Annulus.StartAngle; TAngle <= Annulus.StartAngle + Annulus.EndAngle - Annulus.StartAngle + 360; TAngle += 1)
                            {
                                ArcPoint.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(TAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(TAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽小半径线
                                    return (int)AnnulusContour.PosType.Inner;
                                }
                            }
                        }
                        else
                        {
                            // Equal start and end angles are sampled as a complete circle, even
                            // though tAngle above came out as 0 for the same input.
                            for (float TAngle = Annulus.StartAngle; TAngle <= Annulus.StartAngle + 359; TAngle += 1)
                            {
                                ArcPoint.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(TAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(TAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽小半径线
                                    return (int)AnnulusContour.PosType.Inner;
                                }
                            }
                        }
                    }

                    // 大半径线上的点
                    if (Annulus.OuterRadius > 0)
                    {
                        // The outer edge is sampled the same way as the inner one and only after
                        // it, so where both rings are within reach the Inner code is returned. The
                        // != test below covers the same case as the < test in the inner block.
                        if (Annulus.EndAngle > Annulus.StartAngle)
                        {
                            for (float TAngle = Annulus.StartAngle; TAngle <= Annulus.EndAngle; TAngle += 1)
                            {
                                ArcPoint.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(TAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(TAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽大半径线
                                    return (int)AnnulusContour.PosType.Outer;
                                }
                            }
                        }
                        else if (Annulus.EndAngle != Annulus.StartAngle)
                        {
                            for (float TAngle = Annulus.StartAngle; TAngle <= Annulus.StartAngle + Annulus.EndAngle - Annulus.StartAngle + 360; TAngle += 1)
                            {
                                ArcPoint.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(TAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(TAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽大半径线
                                    return (int)AnnulusContour.PosType.Outer;
                                }
                            }
                        }
                        else
                        {
                            for (float TAngle = Annulus.StartAngle; TAngle <= Annulus.StartAngle + 359; TAngle += 1)
                            {
                                ArcPoint.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(TAngle / 57.29577951308232));
                                ArcPoint.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(TAngle / 57.29577951308232));
                                if (Main.GetDistance(ArcPoint, Point) <= 10 / ImageViewer.ZoomScale)
                                {
                                    // 拖拽大半径线
                                    return (int)AnnulusContour.PosType.Outer;
                                }
                            }
                        }
                    }
                    return 0;
                }
                RectangleContour Rectangle = Items[Num].Shape as RectangleContour;
                if (Rectangle != null)
                {
                    // 选中矩形
                    LineContour Line_t;
                    // Point_t is reused for every handle. Corners come first, going from top-left
                    // to top-right, bottom-right and bottom-left, then the centre, then the four
                    // edges from Rectangle.Line in top, right, bottom, left order.
                    PointContour Point_t = new PointContour(Rectangle.Left, Rectangle.Top, PointContour.PointSymbolType.Cross);
                    // 左上
                    if (Main.GetDistance(Point_t, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RectangleContour.PosType.LeftUp;
                    }
                    // 右上
                    Point_t.X = Rectangle.Left + Rectangle.Width;
                    Point_t.Y = Rectangle.Top;
                    if (Main.GetDistance(Point_t, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽右上
                        return (int)RectangleContour.PosType.RightUp;
                    }
                    // 右下
                    Point_t.X = Rectangle.Left + Rectangle.Width;
                    Point_t.Y = Rectangle.Top + Rectangle.Height;
                    if (Main.GetDistance(Point_t, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽右下
                        return (int)RectangleContour.PosType.RightDown;
                    }
                    // 左下
                    Point_t.X = Rectangle.Left;
                    Point_t.Y = Rectangle.Top + Rectangle.Height;
                    if (Main.GetDistance(Point_t, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽左下
                        return (int)RectangleContour.PosType.LeftDown;
                    }
                    // 拖拽中点
                    Point_t.X = Rectangle.Center.X;
                    Point_t.Y = Rectangle.Center.Y;
                    if (Main.GetDistance(Point_t, Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        // 拖拽中点
                        return (int)RectangleContour.PosType.Center;
                    }
                    // 拖拽上边线
                    Line_t = Rectangle.Line(RectangleContour.PosType.TopEdge);
                    if (CheckLine(Line_t, Point))
                    {
                        return (int)RectangleContour.PosType.TopEdge;
                    }
                    // 拖拽右边线
                    Line_t = Rectangle.Line(RectangleContour.PosType.RightEdge);
                    if (CheckLine(Line_t, Point))
                    {
                        return (int)RectangleContour.PosType.RightEdge;
                    }
                    // 拖拽下边线
                    Line_t = Rectangle.Line(RectangleContour.PosType.BottomEdge);
                    if (CheckLine(Line_t, Point))
                    {
                        return (int)RectangleContour.PosType.BottomEdge;
                    }
                    // 拖拽左边线
                    Line_t = Rectangle.Line(RectangleContour.PosType.LeftEdge);
                    if (CheckLine(Line_t, Point))
                    {
                        return (int)RectangleContour.PosType.LeftEdge;
                    }
                    return 0;
                }
                // 选中旋转矩形
                RotatedRectangleContour RotatedRectangle = Items[Num].Shape as RotatedRectangleContour;
                if (RotatedRectangle != null)
                {
                    // Corners and edges are computed with a scale argument of 1, while the four
                    // width and height handles, tested after all corners, are computed with the
                    // current ZoomScale. PointOffset passes the same arguments, so the anchor it
                    // returns matches the point that was hit.
                    if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.LeftUp, 1), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.LeftUp;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.RightUp, 1), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.RightUp;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.RightDown, 1), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.RightDown;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.LeftDown, 1), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.LeftDown;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.WidthLeft, (float)ImageViewer.ZoomScale), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.WidthLeft;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.WidthRight, (float)ImageViewer.ZoomScale), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.WidthRight;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.HeightUp, (float)ImageViewer.ZoomScale), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.HeightUp;
                    }
                    else if (Main.GetDistance(RotatedRectangle.Point(RotatedRectangleContour.PosType.HeightDown, (float)ImageViewer.ZoomScale), Point) <= 10 / ImageViewer.ZoomScale)
                    {
                        return (int)RotatedRectangleContour.PosType.HeightDown;
                    }
                    else if (CheckLine(RotatedRectangle.Line(RotatedRectangleContour.PosType.TopEdge, 1), Point))
                    {
                        return (int)RotatedRectangleContour.PosType.TopEdge;
                    }
                    else if (CheckLine(RotatedRectangle.Line(RotatedRectangleContour.PosType.RightEdge, 1), Point))
                    {
                        return (int)RotatedRectangleContour.PosType.RightEdge;
                    }
                    else if (CheckLine(RotatedRectangle.Line(RotatedRectangleContour.PosType.BottomEdge, 1), Point))
                    {
                        return (int)RotatedRectangleContour.PosType.BottomEdge;
                    }
                    else if (CheckLine(RotatedRectangle.Line(RotatedRectangleContour.PosType.LeftEdge, 1), Point))
                    {
                        return (int)RotatedRectangleContour.PosType.LeftEdge;
                    }
                    else if (CheckLine(RotatedRectangle.Line(RotatedRectangleContour.PosType.WidthEdge, 1), Point))
                    {
                        return (int)RotatedRectangleContour.PosType.WidthEdge;
                    }
                    else if (CheckLine(RotatedRectangle.Line(RotatedRectangleContour.PosType.HeightEdge, 1), Point))
                    {
                        return (int)RotatedRectangleContour.PosType.HeightEdge;
                    }
                    // Reached when no corner, handle or edge matched. The four outer edges are
                    // tested before WidthEdge and HeightEdge, so they win where those lines
                    // overlap them.
                    return 0;
                }
                // 选中自由区域形状
                FreehandRegionContour FreehandRegion = Items[Num].Shape as FreehandRegionContour;
                if (FreehandRegion != null)
                {
                    // 选中自由区域形状
                    if (FreehandRegion.Points.Count > 0)
                    {
                        // Only the stored vertices are tested, not the segments between them, and
                        // any vertex hit returns the single whole-region code rather than a
                        // per-vertex one.
                        for (int i = 0; i <= FreehandRegion.Points.Count - 1; i++)
                        {
                            if (Main.GetDistance(FreehandRegion.Points[i], Point) <= 10 / ImageViewer.ZoomScale)
                            {
                                // 拖拽某个点
                                return (int)FreehandRegionContour.PosType.FreehandRegion;
                            }
                        }
                    }
                    return 0;
                }
                // 自由形状线
                FreehandLineContour FreehandLine = Items[Num].Shape as FreehandLineContour;
                if (FreehandLine != null)
                {
                    // 选中直线
                    if (FreehandLine.Points.Count > 0)
                    {
                        // Unlike the freehand region, vertex hits return a per-vertex code k + 2,
                        // scanned first to last, and segment hits return the whole-line code.
                        for (int k = 0; k <= FreehandLine.Points.Count - 1; k++)
                        {
                            if (Main.GetDistance(FreehandLine.Points[k], Point) <= 10 / ImageViewer.ZoomScale)
                            {
                                // 拖拽自由形状线
                                return k + 2;
                            }
                        }
                    }
                    if (FreehandLine.Points.Count > 1)
                    {
                        for (int k = 1; k <= FreehandLine.Points.Count - 1; k++)
                        {
                            LineContour LineTemp = new LineContour();
                            LineTemp.Start.X = FreehandLine.Points[k - 1].X;
                            LineTemp.Start.Y = FreehandLine.Points[k - 1].Y;
                            LineTemp.End.X = FreehandLine.Points[k].X;
                            LineTemp.End.Y = FreehandLine.Points[k].Y;
                            if (CheckLine(LineTemp, Point))
                            {
                                // 拖拽整个自由形状线
                                return (int)FreehandLineContour.PosType.FreehandLine;
                            }
                        }
                    }
                    return 0;
                }
                // Reached when the item's shape matches none of the types above.
                return 0;
            }
            // With no image loaded nothing can be hit.
            return 0;
        }
        // 检查是否在线上
        internal bool CheckLine(LineContour Line, PointF ImagePoint)
        {
            // CheckLine walks from Start toward End in steps of one image unit and reports a hit
            // when any sample lies within 10 / ZoomScale of the point. Samples run for i = 0 up to
            // the largest integer not above length - 1: a line of length 5.5 is sampled at
            // distances 0 through 4 from Start, so End itself is not sampled and is covered only
            // through the tolerance.
            PointF tPoint = ImagePoint;
            float tDistance = (float)Main.GetDistance(Line.Start, Line.End);
            // tStepX and tStepY form the unit direction vector: for a line from (0, 0) to (3, 4),
            // of length 5, the steps are 0.6 and 0.8.
            float tStepX = (Line.End.X - Line.Start.X) / tDistance;
            float tStepY = (Line.End.Y - Line.Start.Y) / tDistance;
            PointContour tPoint1 = new PointContour(Line.Start.X, Line.Start.Y, PointContour.PointSymbolType.Cross);
            for (int i = 0; i <= tDistance - 1; i++)
            {
                tPoint1.X = Line.Start.X + i * tStepX;
                tPoint1.Y = Line.Start.Y + i * tStepY;

                // ImagePoint is compared as given, so it must be in image coordinates like the
                // line.
                if (Main.GetDistance(tPoint1, tPoint) <= 10 / ImageViewer.ZoomScale)
                {
                    return true;
                }
            }
            // 不在线上
            return false;
        }
        // 检查偏移
        internal PointContour PointOffset(int Num, int MouseX, int MouseY)
        {
            // Returns ToRegion(anchor) minus the mouse position, the viewer-space offset from the
            // mouse to the handle named by the item's EditObj.PosNum; adding it to a later mouse
            // position gives where that anchor should appear. The as-cast blocks run in sequence
            // without returning, but only the block matching the shape assigns tPoint. With no
            // image loaded or no matching shape, tPoint stays the freshly constructed
            // PointContour.
            PointContour tPoint = new PointContour();
            if (ImageViewer.Image != null)
            {
                PointContour Point = Items[Num].Shape as PointContour;
                if (Point != null)
                {
                    // MouseX and MouseY are taken as viewer coordinates: the anchor is converted
                    // with ToRegion before the subtraction.
                    tPoint = ToRegion(Point);
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }

                LineContour Line = Items[Num].Shape as LineContour;
                if (Line != null)
                {
                    // Start anchors every code except End, including the whole-line drag.
                    if (Items[Num].EditObj.PosNum != (int)LineContour.PosType.End)
                    {
                        tPoint = ToRegion(Line.Start);
                    }
                    else
                    {
                        tPoint = ToRegion(Line.End);
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                PolylineContour Polyline = Items[Num].Shape as PolylineContour;
                if (Polyline != null)
                {
                    // The whole-shape code anchors on the first vertex; vertex codes are index
                    // plus 2, so PosNum 4 anchors on Points[2]. A code below the whole-shape value
                    // leaves tPoint fresh before the subtraction.
                    if (Items[Num].EditObj.PosNum == (int)PolylineContour.PosType.Polyline)
                    {
                        tPoint = ToRegion(Polyline.Points[0]);
                    }
                    else if (Items[Num].EditObj.PosNum > (int)PolylineContour.PosType.Polyline)
                    {
                        tPoint = ToRegion(Polyline.Points[Items[Num].EditObj.PosNum - 2]);
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                PolygonContour Polygon = Items[Num].Shape as PolygonContour;
                if (Polygon != null)
                {
                    if (Items[Num].EditObj.PosNum == (int)PolygonContour.PosType.Polygon)
                    {
                        tPoint = ToRegion(Polygon.Points[0]);
                    }
                    else if (Items[Num].EditObj.PosNum > (int)PolygonContour.PosType.Polygon)
                    {
                        tPoint = ToRegion(Polygon.Points[Items[Num].EditObj.PosNum - 2]);
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                CurveContour Curve = Items[Num].Shape as CurveContour;
                if (Curve != null)
                {
                    if (Items[Num].EditObj.PosNum == (int)CurveContour.PosType.Curve)
                    {
                        tPoint = ToRegion(Curve.Points[0]);
                    }
                    else if (Items[Num].EditObj.PosNum > (int)CurveContour.PosType.Curve)
                    {
                        tPoint = ToRegion(Curve.Points[Items[Num].EditObj.PosNum - 2]);
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                ArcContour Arc = Items[Num].Shape as ArcContour;
                if (Arc != null)
                {
                    // Start and End anchors are recomputed from Center, Radius and the angles
                    // exactly as CheckDistance placed them; Center and any other code anchor on
                    // the centre.
                    switch ((ArcContour.PosType)Items[Num].EditObj.PosNum)
                    {
                        case ArcContour.PosType.Start:
                            PointContour Start = new PointContour();
                            Start.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos(Arc.StartAngle / 57.29577951308232));
                            Start.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin(Arc.StartAngle / 57.29577951308232));
                            tPoint = ToRegion(Start);
                            break;
                        case ArcContour.PosType.End:
                            PointContour End = new PointContour();
                            End.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232));
                            End.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232));
                            tPoint = ToRegion(End);
                            break;
                        case ArcContour.PosType.Center:
                        default:
                            // 区域内
                            tPoint = ToRegion(Arc.Center);
                            break;
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                Arc1Contour Arc1 = Items[Num].Shape as Arc1Contour;
                if (Arc1 != null)
                {
                    // The default case, which includes the circle-centre code from CheckDistance,
                    // anchors on StartPoint rather than on the computed centre.
                    switch ((Arc1Contour.PosType)Items[Num].EditObj.PosNum)
                    {
                        case Arc1Contour.PosType.Start:
                            tPoint = ToRegion(Arc1.StartPoint);
                            break;
                        case Arc1Contour.PosType.Mid:
                            tPoint = ToRegion(Arc1.MidPoint);
                            break;
                        case Arc1Contour.PosType.End:
                            tPoint = ToRegion(Arc1.EndPoint);
                            break;
                        default:
                            tPoint = ToRegion(Arc1.StartPoint);
                            break;
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                OvalContour Oval = Items[Num].Shape as OvalContour;
                if (Oval != null)
                {
                    // Axis ends come from Oval.Point. There is no default case, so an unrecognised
                    // code leaves tPoint fresh before the mouse is subtracted.
                    switch ((OvalContour.PosType)Items[Num].EditObj.PosNum)
                    {
                        case OvalContour.PosType.Center:
                            tPoint = ToRegion(Oval.Center);
                            break;
                        case OvalContour.PosType.Left:
                            tPoint = ToRegion(Oval.Point(OvalContour.PosType.Left));
                            break;
                        case OvalContour.PosType.Right:
                            tPoint = ToRegion(Oval.Point(OvalContour.PosType.Right));
                            break;
                        case OvalContour.PosType.Top:
                            tPoint = ToRegion(Oval.Point(OvalContour.PosType.Top));
                            break;
                        case OvalContour.PosType.Bottom:
                            tPoint = ToRegion(Oval.Point(OvalContour.PosType.Bottom));
                            break;
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                AnnulusContour Annulus = Items[Num].Shape as AnnulusContour;
                if (Annulus != null)
                {
                    switch ((AnnulusContour.PosType)Items[Num].EditObj.PosNum)
                    {
                        // Centre and Mid drags both anchor on the annulus centre.
                        case AnnulusContour.PosType.Center:
                        case AnnulusContour.PosType.Mid:
                            // 区域内
                            tPoint = ToRegion(Annulus.Center);
                            break;
                        case AnnulusContour.PosType.StartLine:
                            // For edge-line drags the mouse is converted to image coordinates,
                            // replaced by the point Main.GetVerticalPoint returns for it and the
                            // line, then converted back, so the anchor follows the mouse position
                            // rather than a fixed point of the shape.
                            tPoint = ToVisionImage(new Point(MouseX, MouseY));
                            tPoint = Main.GetVerticalPoint(tPoint, Annulus.StartLine);
                            tPoint = ToRegion(tPoint);
                            break;
                        case AnnulusContour.PosType.EndLine:
                            tPoint = ToVisionImage(new Point(MouseX, MouseY));
                            tPoint = Main.GetVerticalPoint(tPoint, Annulus.EndLine);
                            tPoint = ToRegion(tPoint);
                            break;
                        case AnnulusContour.PosType.InnerStart:
                            PointContour InnerStart = new PointContour();
                            InnerStart.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(Annulus.StartAngle / 57.29577951308232));
                            InnerStart.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(Annulus.StartAngle / 57.29577951308232));
                            tPoint = ToRegion(InnerStart);
                            break;
                        case AnnulusContour.PosType.InnerEnd:
                            PointContour InnerEnd = new PointContour();
                            InnerEnd.X = (float)(Annulus.Center.X + Annulus.InnerRadius * Math.Cos(Annulus.EndAngle / 57.29577951308232));
                            InnerEnd.Y = (float)(Annulus.Center.Y + Annulus.InnerRadius * Math.Sin(Annulus.EndAngle / 57.29577951308232));
                            tPoint = ToRegion(InnerEnd);
                            break;
                        case AnnulusContour.PosType.OuterStart:
                            PointContour OuterStart = new PointContour();
                            OuterStart.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(Annulus.StartAngle / 57.29577951308232));
                            OuterStart.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(Annulus.StartAngle / 57.29577951308232));
                            tPoint = ToRegion(OuterStart);
                            break;
                        case AnnulusContour.PosType.OuterEnd:
                            PointContour OuterEnd = new PointContour();
                            OuterEnd.X = (float)(Annulus.Center.X + Annulus.OuterRadius * Math.Cos(Annulus.EndAngle / 57.29577951308232));
                            OuterEnd.Y = (float)(Annulus.Center.Y + Annulus.OuterRadius * Math.Sin(Annulus.EndAngle / 57.29577951308232));
                            tPoint = ToRegion(OuterEnd);
                            break;
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                RectangleContour Rectangle = Items[Num].Shape as RectangleContour;
                if (Rectangle != null)
                {
                    PointContour Point1 = new PointContour();
                    // Each edge code shares the anchor of a corner: the top edge with top-left,
                    // the right edge with top-right, the bottom edge with bottom-right, and the
                    // left edge with bottom-left.
                    switch ((RectangleContour.PosType)Items[Num].EditObj.PosNum)
                    {
                        case RectangleContour.PosType.LeftUp:
                        case RectangleContour.PosType.TopEdge:
                            Point1.X = Rectangle.Left;
                            Point1.Y = Rectangle.Top;
                            tPoint = ToRegion(Point1);
                            break;
                        case RectangleContour.PosType.RightUp:
                        case RectangleContour.PosType.RightEdge:
                            Point1.X = Rectangle.Right;
                            Point1.Y = Rectangle.Top;
                            tPoint = ToRegion(Point1);
                            break;
                        case RectangleContour.PosType.RightDown:
                        case RectangleContour.PosType.BottomEdge:
                            Point1.X = Rectangle.Left + Rectangle.Width;
                            Point1.Y = Rectangle.Top + Rectangle.Height;
                            tPoint = ToRegion(Point1);
                            break;
                        case RectangleContour.PosType.LeftDown:
                        case RectangleContour.PosType.LeftEdge:
                            Point1.X = Rectangle.Left;
                            Point1.Y = Rectangle.Bottom;
                            tPoint = ToRegion(Point1);
                            break;
                        case RectangleContour.PosType.Center:
                            tPoint = ToRegion(Rectangle.Center);
                            break;
                        // The default leaves Point1 unused and tPoint fresh before the
                        // subtraction.
                        default:
                            // 区域内
                            break;
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                // 旋转矩形
                RotatedRectangleContour RotatedRectangle = Items[Num].Shape as RotatedRectangleContour;
                if (RotatedRectangle != null)
                {
                    switch ((RotatedRectangleContour.PosType)Items[Num].EditObj.PosNum)
                    {
                        // Width and height line drags anchor on the rectangle's centre, while the
                        // four outer edges use the mouse-dependent point from
                        // Main.GetVerticalPoint, as the annulus edge lines do.
                        case RotatedRectangleContour.PosType.WidthEdge:
                        case RotatedRectangleContour.PosType.HeightEdge:
                            tPoint = ToRegion(RotatedRectangle.Center);
                            break;
                        case RotatedRectangleContour.PosType.LeftUp:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.LeftUp, 1));
                            break;
                        case RotatedRectangleContour.PosType.RightUp:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.RightUp, 1));
                            break;
                        case RotatedRectangleContour.PosType.RightDown:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.RightDown, 1));
                            break;
                        case RotatedRectangleContour.PosType.LeftDown:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.LeftDown, 1));
                            break;
                        case RotatedRectangleContour.PosType.WidthLeft:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.WidthLeft, (float)ImageViewer.ZoomScale));
                            break;
                        case RotatedRectangleContour.PosType.WidthRight:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.WidthRight, (float)ImageViewer.ZoomScale));
                            break;
                        case RotatedRectangleContour.PosType.HeightUp:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.HeightUp, (float)ImageViewer.ZoomScale));
                            break;
                        case RotatedRectangleContour.PosType.HeightDown:
                            tPoint = ToRegion(RotatedRectangle.Point(RotatedRectangleContour.PosType.HeightDown, (float)ImageViewer.ZoomScale));
                            break;
                        case RotatedRectangleContour.PosType.TopEdge:
                            tPoint = ToVisionImage(new Point(MouseX, MouseY));
                            tPoint = Main.GetVerticalPoint(tPoint, RotatedRectangle.Line(RotatedRectangleContour.PosType.TopEdge, 1));
                            tPoint = ToRegion(tPoint);
                            break;
                        case RotatedRectangleContour.PosType.BottomEdge:
                            tPoint = ToVisionImage(new Point(MouseX, MouseY));
                            tPoint = Main.GetVerticalPoint(tPoint, RotatedRectangle.Line(RotatedRectangleContour.PosType.BottomEdge, 1));
                            tPoint = ToRegion(tPoint);
                            break;
                        case RotatedRectangleContour.PosType.LeftEdge:
                            tPoint = ToVisionImage(new Point(MouseX, MouseY));
                            tPoint = Main.GetVerticalPoint(tPoint, RotatedRectangle.Line(RotatedRectangleContour.PosType.LeftEdge, 1));
                            tPoint = ToRegion(tPoint);
                            break;
                        case RotatedRectangleContour.PosType.RightEdge:
                            tPoint = ToVisionImage(new Point(MouseX, MouseY));
                            tPoint = Main.GetVerticalPoint(tPoint, RotatedRectangle.Line(RotatedRectangleContour.PosType.RightEdge, 1));
                            tPoint = ToRegion(tPoint);
                            break;
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                // 选中自由形状区域
                FreehandRegionContour FreehandRegion = Items[Num].Shape as FreehandRegionContour;
                // CheckDistance returns only the whole-region code for this shape, and that code
                // anchors on the first vertex.
                if (FreehandRegion != null)
                {
                    if (Items[Num].EditObj.PosNum == (int)FreehandRegionContour.PosType.FreehandRegion)
                    {
                        tPoint = ToRegion(FreehandRegion.Points[0]);
                    }
                    else if (Items[Num].EditObj.PosNum > (int)FreehandRegionContour.PosType.FreehandRegion)
                    {
                        tPoint = ToRegion(FreehandRegion.Points[Items[Num].EditObj.PosNum - 2]);
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
                // 选中自由形状线
                FreehandLineContour FreehandLine = Items[Num].Shape as FreehandLineContour;
                if (FreehandLine != null)
                {
                    // Vertex codes k + 2 from CheckDistance map back to FreehandLine.Points[PosNum
                    // - 2].
                    if (Items[Num].EditObj.PosNum == (int)FreehandLineContour.PosType.FreehandLine)
                    {
                        tPoint = ToRegion(FreehandLine.Points[0]);
                    }
                    else if (Items[Num].EditObj.PosNum > (int)FreehandLineContour.PosType.FreehandLine)
                    {
                        tPoint = ToRegion(FreehandLine.Points[Items[Num].EditObj.PosNum - 2]);
                    }
                    tPoint.X -= MouseX;
                    tPoint.Y -= MouseY;
                }
            }
            return tPoint;
        }
        // 临时坐标转换(相对于图像区域)
        internal PointContour ToRegion(PointContour Point)
        {
            // Maps image coordinates to viewer coordinates by subtracting ImagePosition, then
            // scaling by ZoomScale. Example: with ImagePosition (100, 50) and ZoomScale 2, the
            // point (110, 60) becomes (20, 20). A new PointContour is returned and the input is
            // left unchanged.
            PointF ImagePosition = ImageViewer.ImagePosition;
            return new PointContour() { X = (float)((Point.X - ImagePosition.X) * ImageViewer.ZoomScale), Y = (float)((Point.Y - ImagePosition.Y) * ImageViewer.ZoomScale) };
        }

        internal PointContour ToVisionImage(PointF Point)
        {
            // Inverse of ToRegion: divide by ZoomScale, then add ImagePosition, so (20, 20) goes
            // back to (110, 60) in the example above.
            PointF ImagePosition = ImageViewer.ImagePosition;
            return new PointContour() { X = (float)(ImagePosition.X + Point.X / ImageViewer.ZoomScale), Y = (float)(ImagePosition.Y + Point.Y / ImageViewer.ZoomScale) };
        }
        #endregion
    }
}
