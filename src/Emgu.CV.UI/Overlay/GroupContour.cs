/*
 * Keeps an ordered list of overlay entries and creates line shapes that can be drawn and edited
 * with the mouse. Each entry wraps a shape object together with its draw type, color and drawing
 * mode. The list's mutating methods tell the owning Overlay through OnOverlayChangedImmediately.
 * The Add* helpers build an entry, add it through Add, and then also call OnOverlayChanged.
 * LineContour stores two owned endpoints and has static handlers that take an ImageBox and edit
 * lines in its Roi: MouseDown places a line, MouseMove stretches it, and CheckEx hit-tests and
 * stores a handle that MouseMoveSelection then drags. OpenClosedContour keeps a point list for its
 * subclasses.
 */
using System.Drawing;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Linq;

namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// An entry's obj can itself be a GroupContour, so groups can nest. Clear, Add, Remove,
    /// RemoveAt, Insert and InsertRange hide the List&lt;T&gt; members rather than override them.
    /// Code that holds this object as a List&lt;T&gt; or IList therefore calls the base versions,
    /// and no notification is sent.
    /// </summary>
    [Serializable]
    public class GroupContour : List<Overlay.OverlayStructure>
    {
        /// <summary>
        /// Color that every overload without a color argument puts into the new entry. Changing it
        /// affects only entries added afterwards.
        /// </summary>
        public Rgb32Value DefaultColor = Rgb32Value.RedColor;
        /// <summary>
        /// Owning overlay that is told about changes. When it is null, the list is changed
        /// silently. Removal methods set it to null on nested groups so that a detached group stops
        /// notifying.
        /// </summary>
        internal Overlay Overlay;

        /// <summary>
        /// Detaches every nested group before emptying the list, then notifies the owner once.
        /// </summary>
        public void Clear()
        {
            // An empty list returns before the notification, so clearing it again causes no
            // redraw.
            if (Count == 0)
            {
                return;
            }

            // The nested groups must be found before base.Clear, because after that the entries
            // can no longer be reached.
            for (int i = 0; i < Count; i++)
            {
                GroupContour item = this[i].obj as GroupContour;
                if (item != null)
                {
                    item.Overlay = null;
                }
            }

            base.Clear();

            if (Overlay != null)
            {
                Overlay.OnOverlayChangedImmediately();
            }
        }
        
        /// <summary>
        /// Appends the entry and notifies at once. It does not set Overlay on a GroupContour held
        /// in obj, so a nested group added this way has no link to the owner.
        /// </summary>
        public void Add(Overlay.OverlayStructure obj)
        {
            base.Add(obj);

            if (Overlay != null)
            {
                Overlay.OnOverlayChangedImmediately();
            }
        }
        

        /// <summary>
        /// Matches by the list's own equality for OverlayStructure. It detaches a nested group and
        /// notifies only when something was actually removed, and returns the base result.
        /// </summary>
        public bool Remove(Overlay.OverlayStructure obj)
        {
            bool r = base.Remove(obj);
            if (r)
            {
                GroupContour item = obj.obj as GroupContour;
                if (item != null)
                {
                    item.Overlay = null;
                }

                if (Overlay != null)
                {
                    Overlay.OnOverlayChangedImmediately();
                }
            }

            return r;
        }

        /// <summary>
        /// Removes the first entry whose wrapped shape is obj. This lets a caller drop a shape
        /// without keeping its entry. It returns false, with no notification, when nothing matches.
        /// </summary>
        public bool Remove(object obj)
        {
            // Both operands are typed object, so == compares references. A boxed value passed in
            // never matches an entry that stores a different box.
            int index = FindIndex(delegate (Overlay.OverlayStructure s) { return s.obj == obj; });
            if (index >= 0)
            {
                base.RemoveAt(index);
            }

            if (index >= 0)
            {
                GroupContour item = obj as GroupContour;
                if (item != null)
                {
                    item.Overlay = null;
                }

                if (Overlay != null)
                {
                    Overlay.OnOverlayChangedImmediately();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// An index outside 0..Count-1 removes nothing and throws nothing.
        /// </summary>
        public void RemoveAt(int Index)
        {
            if (Index >= 0 && Index < Count)
            {
                GroupContour item = this[Index].obj as GroupContour;
                if (item != null)
                {
                    item.Overlay = null;
                }

                base.RemoveAt(Index);
            }

            // This notification runs even when the index was out of range and nothing was removed.
            if (Overlay != null)
            {
                Overlay.OnOverlayChangedImmediately();
            }
        }

        /// <summary>
        /// The base call throws for an invalid index before any notification is sent. The same
        /// holds for InsertRange.
        /// </summary>
        public void Insert(int index, Overlay.OverlayStructure obj)
        {
            base.Insert(index, obj);

            if (Overlay != null)
            {
                Overlay.OnOverlayChangedImmediately();
            }
        }

        public void InsertRange(int index, IEnumerable<Overlay.OverlayStructure> obj)
        {
            base.InsertRange(index, obj);

            if (Overlay != null)
            {
                Overlay.OnOverlayChangedImmediately();
            }
        }

        /// <summary>
        /// Stores the point itself as obj with DrawType.Point. Mode is not set, so the entry keeps
        /// whatever OverlayStructure starts with.
        /// </summary>
        public void AddPoint(PointContour point)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Point;
            os.color = DefaultColor;
            os.obj = point;
            Add(os);

            // Add has already sent the immediate notification; this sends OnOverlayChanged as
            // well. Every Add* helper below ends with this same pair.
            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }
        public void AddPoint(PointContour point, PointContour.PointSymbolType symbol)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Point;
            os.color = DefaultColor;
            // The symbol is written onto the point before it is stored, so the drawn entry uses
            // it.
            point.symbol = symbol;
            os.obj = point;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPoint(PointContour point, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Point;
            os.color = color;
            os.obj = point;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPoint(PointContour point, Rgb32Value color, PointContour.PointSymbolType symbol)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Point;
            os.color = color;
            point.symbol = symbol;
            os.obj = point;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Wraps a positioning contour with DrawType.Positioning. Like the point and line helpers,
        /// it leaves Mode unset.
        /// </summary>
        public void AddPositioningContour(PositioningContour Positioning)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Positioning;
            os.color = DefaultColor;
            os.obj = Positioning;

            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }


        public void AddPositioningContour(PositioningContour Positioning, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Positioning;
            os.color = color;
            os.obj = Positioning;

            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }


        /// <summary>
        /// Stores the result of ToArray, a new array. Replacing slots in the caller's array later
        /// does not change the stored entry.
        /// </summary>
        public void AddPoints(PointContour[] points)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Points;
            os.color = DefaultColor;
            os.obj = points.ToArray();
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPoints(PointContour[] points, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Points;
            os.color = color;
            os.obj = points.ToArray();
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPoints(PointContour[] points, Rgb32Value color, PointContour.PointSymbolType symbol)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Points;
            os.color = color;
            // The loop writes into the caller's array before the copy is taken, so the caller's
            // elements get the symbol too.
            for (int i = 0; i < points.Length; i++)
            {
                points[i].symbol = symbol;
            }
            os.obj = points.ToArray();
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Stores the LineContour directly under DrawType.Line. Its own LineType decides how the
        /// ends look, and Mode is left unset.
        /// </summary>
        public void AddLine(LineContour line)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Line;
            os.color = DefaultColor;
            os.obj = line;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddLine(LineContour line, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Line;
            os.color = color;
            os.obj = line;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Overloads without a drawMode use DrawingMode.DrawValue. This is the same for polylines,
        /// curves, polygons, arcs, rectangles, rotated rectangles and ovals.
        /// </summary>
        public void AddPolyline(PolylineContour Polyline)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Polyline;
            os.color = DefaultColor;
            os.obj = Polyline;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPolyline(PolylineContour Polyline, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Polyline;
            os.color = color;
            os.obj = Polyline;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// The caller's drawMode is stored unchanged; the other fields follow the two-argument
        /// overload.
        /// </summary>
        public void AddPolyline(PolylineContour Polyline, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Polyline;
            os.color = color;
            os.obj = Polyline;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddCurve(CurveContour Curve)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Curve;
            os.color = DefaultColor;
            os.obj = Curve;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddCurve(CurveContour Curve, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Curve;
            os.color = color;
            os.obj = Curve;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddCurve(CurveContour Curve, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Curve;
            os.color = color;
            os.obj = Curve;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPolygon(PolygonContour Polygon)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Polygon;
            os.color = DefaultColor;
            os.obj = Polygon;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPolygon(PolygonContour Polygon, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Polygon;
            os.color = color;
            os.obj = Polygon;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddPolygon(PolygonContour Polygon, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Polygon;
            os.color = color;
            os.obj = Polygon;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Text entries store the anchor point in obj and the string in Text. The two shorter
        /// overloads create fresh options with Arial at size 12 on each call.
        /// </summary>
        public void AddText(string text, PointContour origin)
        {
            Overlay.OverlayTextOptions options = new Overlay.OverlayTextOptions("Arial", 12);
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Text;
            os.color = DefaultColor;
            os.obj = origin;
            os.options = options;
            os.Text = text;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddText(string text, PointContour origin, Rgb32Value color)
        {
            Overlay.OverlayTextOptions options = new Overlay.OverlayTextOptions("Arial", 12);
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Text;
            os.color = color;
            os.obj = origin;
            os.options = options;
            os.Text = text;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// The caller's options object is stored as given, so later changes to it show up in this
        /// entry.
        /// </summary>
        public void AddText(string text, PointContour origin, Rgb32Value color, Overlay.OverlayTextOptions options)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Text;
            os.color = color;
            os.obj = origin;
            os.options = options;
            os.Text = text;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// ArcContour maps to DrawType.Arc; the Arc1Contour overloads below map to DrawType.Arc1.
        /// The draw type is chosen by the argument's static type.
        /// </summary>
        public void AddArc(ArcContour arc)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Arc;
            os.color = DefaultColor;
            os.obj = arc;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddArc(ArcContour arc, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Arc;
            os.color = color;
            os.obj = arc;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddArc(ArcContour arc, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Arc;
            os.color = color;
            os.obj = arc;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Overload resolution picks this method only when the argument's declared type is
        /// Arc1Contour.
        /// </summary>
        public void AddArc(Arc1Contour arc)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Arc1;
            os.color = DefaultColor;
            os.obj = arc;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddArc(Arc1Contour arc, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Arc1;
            os.color = color;
            os.obj = arc;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddArc(Arc1Contour arc, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Arc1;
            os.color = color;
            os.obj = arc;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Rectangle helpers follow the same three-overload pattern of default color, given color,
        /// and given color with drawMode.
        /// </summary>
        public void AddRectangle(RectangleContour rect)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Rectangle;
            os.color = DefaultColor;
            os.obj = rect;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddRectangle(RectangleContour rect, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Rectangle;
            os.color = color;
            os.obj = rect;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddRectangle(RectangleContour rect, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Rectangle;
            os.color = color;
            os.obj = rect;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }


        /// <summary>
        /// Stored under DrawType.RotatedRectangle, so drawing is kept apart from the axis-aligned
        /// rectangle entries.
        /// </summary>
        public void AddRotatedRectangle(RotatedRectangleContour rect)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.RotatedRectangle;
            os.color = DefaultColor;
            os.obj = rect;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddRotatedRectangle(RotatedRectangleContour rect, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.RotatedRectangle;
            os.color = color;
            os.obj = rect;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddRotatedRectangle(RotatedRectangleContour rect, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.RotatedRectangle;
            os.color = color;
            os.obj = rect;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        /// <summary>
        /// Oval helpers follow the same pattern, with DrawType.Oval.
        /// </summary>
        public void AddOval(OvalContour oval)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Oval;
            os.color = DefaultColor;
            os.obj = oval;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddOval(OvalContour oval, Rgb32Value color)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Oval;
            os.color = color;
            os.obj = oval;
            os.Mode = Overlay.DrawingMode.DrawValue;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }

        public void AddOval(OvalContour oval, Rgb32Value color, Overlay.DrawingMode drawMode)
        {
            Overlay.OverlayStructure os = new Overlay.OverlayStructure();
            os.Type = Overlay.DrawType.Oval;
            os.color = color;
            os.obj = oval;
            os.Mode = drawMode;
            Add(os);

            if (Overlay != null)
            {
                Overlay.OnOverlayChanged();
            }
        }
    }

    /// <summary>
    /// A line segment shape with two endpoints and a LineType that chooses its arrowheads and which
    /// ends can be dragged. It also holds the static mouse handlers that create and edit lines
    /// inside an ImageBox's Roi.
    /// </summary>
    [Serializable]
    public sealed class LineContour : Shape
    {
        /// <summary>
        /// Combines drag handles (start, end or both) with arrowheads (single or double). None
        /// means a plain line with no marked handles.
        /// </summary>
        public enum LineType
        {
            None,
            DragStart,
            DragEnd,
            DragStartEnd,
            DragStartArrow,
            DragStartDoubleArrow,
            Arrow,
            DoubleArrow,
            DragEndArrow,
            DragStartEndArrow
        }
        public LineType Type;

        /// <summary>
        /// The numeric value of Roi.CheckDistance is cast to this enum. The order None, Start, End,
        /// Line must therefore match the codes CheckDistance returns.
        /// </summary>
        public enum PosType { None, Start, End, Line }

        /// <summary>
        /// Each line owns its two point objects. Every constructor copies coordinates into them
        /// rather than storing the caller's points.
        /// </summary>
        public PointContour Start = new PointContour();
        public PointContour End = new PointContour();

        public LineContour()
        {
            Start.X = 0;
            Start.Y = 0;
            End.X = 0;
            End.Y = 0;

            this.Type = LineType.None;
        }

        /// <summary>
        /// Only X and Y are copied from start and end. Their symbol is not taken over, and later
        /// changes to the arguments do not move this line.
        /// </summary>
        public LineContour(PointContour start, PointContour end, LineType Type = LineType.None)
        {
            Start.X = start.X;
            Start.Y = start.Y;
            End.X = end.X;
            End.Y = end.Y;

            this.Type = Type;
        }
        public LineContour(Point start, Point end, LineType Type = LineType.None)
        {
            Start.X = start.X;
            Start.Y = start.Y;
            End.X = end.X;
            End.Y = end.Y;

            this.Type = Type;
        }
        public LineContour(PointF start, PointF end, LineType Type = LineType.None)
        {
            Start.X = start.X;
            Start.Y = start.Y;
            End.X = end.X;
            End.Y = end.Y;

            this.Type = Type;
        }


        public LineContour(Single startX, Single startY, Single endX, Single endY, LineType Type = LineType.None)
        {
            Start.X = startX;
            Start.Y = startY;
            End.X = endX;
            End.Y = endY;

            this.Type = Type;
        }

        /// <summary>
        /// The source line's Type is not copied; the Type argument, None by default, is used
        /// instead. Clone passes Type explicitly for this reason.
        /// </summary>
        public LineContour(LineContour Line, LineType Type = LineType.None)
        {
            Start.X = Line.Start.X;
            Start.Y = Line.Start.Y;
            End.X = Line.End.X;
            End.Y = Line.End.Y;

            this.Type = Type;
        }

        /// <summary>
        /// Point 20 units back from End toward Start, found with LineExtend and a distance of -20.
        /// For Start (0,0) and End (100,0) it is (80,0).
        /// </summary>
        public PointContour ArrowEnd
        {
            get
            {
                return LineExtend(Start, End, -20);
            }
        }

        /// <summary>
        /// Y is subtracted as Start minus End so that upward on screen, where Y decreases, counts
        /// as a positive angle. Atan2 gives -180..180 degrees, so the result lies between 180 and
        /// 540. A line to the right gives 360, upward gives 270 and downward gives 450.
        /// </summary>
        public Single Angle
        {
            get
            {
                return (Single)(360 - Math.Atan2(Start.Y - End.Y, (End.X - Start.X)) * (180 / Math.PI));
            }
        }
        /// <summary>
        /// Narrows Main.GetDistance between the two endpoints to Single.
        /// </summary>
        public Single Length
        {
            get
            {
                return (Single)(Main.GetDistance(this.Start, this.End));
            }
        }
        /// <summary>
        /// Same value as Angle, widened to double.
        /// </summary>
        public double Angle_A
        {
            get
            {
                return Angle;
            }
        }

        /// <summary>
        /// Translates both endpoints by the same delta, so length and angle stay the same.
        /// </summary>
        public override void Move(Single dx, Single dy)
        {
            Start.X += dx;
            Start.Y += dy;
            End.X += dx;
            End.Y += dy;
        }
        /// <summary>
        /// Places Start at (dx, dy) and keeps End's offset from it. End must be computed first,
        /// while Start still holds its old value. For example, Start (10,10), End (30,20) and
        /// MoveTo(0,0) give End (20,10) and Start (0,0).
        /// </summary>
        public override void MoveTo(float dx, float dy)
        {
            End.X = dx + (End.X - Start.X);
            End.Y = dy + (End.Y - Start.Y);

            Start.X = dx;
            Start.Y = dy;

        }

        /// <summary>
        /// Passes Type explicitly because the copy constructor would otherwise reset it to None.
        /// </summary>
        public override object Clone()
        {
            return new LineContour(this, Type);
        }

        public override string ToString()
        {
            return "Line";
        }

        /// <summary>
        /// Returns the point on the line through p1 and p2 that lies mDistance beyond p2. A
        /// negative mDistance moves back toward p1. The returned point uses the Cross symbol.
        /// </summary>
        public static PointContour LineExtend(PointContour p1, PointContour p2, float mDistance)
        {
            double length = Main.GetDistance(p1, p2);
            // Lambda scales the p1-to-p2 vector. With length 100 and mDistance -20, lambda is 0.8.
            // With a length of 0, the division gives an infinite lambda and NaN coordinates.
            double lambda = 1 + mDistance / length;
            Single dx = (Single)(p1.X + lambda * (p2.X - p1.X));
            Single dy = (Single)(p1.Y + lambda * (p2.Y - p1.Y));
            return new PointContour(dx, dy, PointContour.PointSymbolType.Cross);
        }

        /// <summary>
        /// Placing a line takes two clicks. The first click creates a zero-length line at the
        /// cursor and marks it as being added. The next click ends adding, and this MouseDown
        /// handler reacts only while an image is loaded.
        /// </summary>
        internal static void MouseDown(ImageBox View)
        {
            if (View.Image != null)
            {
                if (View.Roi.IsAdding)
                {
                    // The line being added is assumed to be the last Roi item, which is where the
                    // else branch puts it.
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
                    View.Roi.IsAdding = false;
                }
                else
                {
                    // Start and End both begin at the click position; MouseMove then moves End to
                    // follow the cursor.
                    System.Drawing.PointF Pos = View.ImagePosition;

                    PointContour p = new PointContour(Pos.X, Pos.Y, PointContour.PointSymbolType.Cross);
                    LineContour l = new LineContour(p, p, LineContour.LineType.None);

                    View.Roi.Add(l);
                    // The new item's color comes from the Roi's DefaultColor, not the color given
                    // to the shape.
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    View.Roi.IsAdding = true;
                }
            }
        }

        /// <summary>
        /// Moves End of the line being added to the cursor and reports a Change, so the line
        /// stretches while the mouse moves.
        /// </summary>
        internal static void MouseMove(ImageBox View)
        {
            for (int i = 0; i <= View.Roi.Count - 1; i++)
            {
                if (View.Roi.Items[i].IsAdding == true)
                {
                    if (View.Roi.Items[i].Type == Emgu.CV.UI.ROI.Contour.ContourType.Line)
                    {
                        LineContour l = (LineContour)View.Roi.Items[i].EditObj.obj;
                        System.Drawing.PointF Pos = View.ImagePosition;
                        l.End.X = Pos.X;
                        l.End.Y = Pos.Y;

                        View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                    }
                    // The loop stops at the first item marked as adding, even when that item is
                    // not a line, so at most one item is changed.
                    break;
                }
            }
        }

        /// <summary>
        /// Drags the handle that CheckEx stored in PosNum for item i. It moves by the cursor's
        /// change since the stored offset. For example, offset (50,50) and Pos (53,48) move by
        /// (3,-2).
        /// </summary>
        internal static void MouseMoveSelection(ImageBox View, int i)
        {
            System.Drawing.PointF Pos = View.ImagePosition;
            System.Drawing.PointF offset = View.ImagePositionOffset;

            // A PosNum of None matches no case, so nothing moves and no change is reported.
            switch ((PosType)(View.Roi.Items[i].EditObj.PosNum))
            {
                case PosType.Start:
                    ((LineContour)View.Roi.Items[i].EditObj.obj).Start.Move(Pos.X - offset.X, Pos.Y - offset.Y);
                    // The current position becomes the new offset, so the next mouse move applies
                    // only the new movement and not the total since the press.
                    offset.X = Pos.X;
                    offset.Y = Pos.Y;
                    View.ImagePositionOffset = offset;
                    View.Invalidate();

                    View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                    break;
                case PosType.End:
                    ((LineContour)View.Roi.Items[i].EditObj.obj).End.Move(Pos.X - offset.X, Pos.Y - offset.Y);
                    offset.X = Pos.X;
                    offset.Y = Pos.Y;
                    View.ImagePositionOffset = offset;
                    View.Invalidate();

                    View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                    break;
                case PosType.Line:
                    // Dragging the body moves the whole shape through the item's Shape, not just
                    // one endpoint.
                    View.Roi.Items[i].Shape.Move(Pos.X - offset.X, Pos.Y - offset.Y);
                    offset.X = Pos.X;
                    offset.Y = Pos.Y;
                    View.ImagePositionOffset = offset;
                    View.Invalidate();

                    View.OnRoiChanged(View.Roi.Items[i], Emgu.CV.UI.ROI.Contour.ContoursChangedAction.Change);
                    break;
            }
        }

        /// <summary>
        /// Hit-tests Point against item i and records which handle is under it for
        /// MouseMoveSelection. It also sets the cursor: a cross over an endpoint and a four-way
        /// arrow over the body.
        /// </summary>
        internal static bool CheckEx(ImageBox View, int i, System.Drawing.PointF Point, ref bool OnRefresh)
        {
            // PosNum must be written here, before any drag, because MouseMoveSelection reads it.
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);

            switch ((PosType)(View.Roi.Items[i].EditObj.PosNum))
            {
                case PosType.Start:
                    View.Cursor = System.Windows.Forms.Cursors.Cross;
                    // OnRefresh is only ever set to true, and only on a hit; on a miss the
                    // caller's value is left as it was.
                    OnRefresh = true;
                    break;
                case PosType.End:
                    View.Cursor = System.Windows.Forms.Cursors.Cross;
                    OnRefresh = true;
                    break;
                case PosType.Line:
                    View.Cursor = System.Windows.Forms.Cursors.SizeAll;
                    OnRefresh = true;
                    break;
            }

            // The return value is the item's IsScope flag and does not depend on the hit test
            // above.
            return View.Roi.Items[i].IsScope;

        }
    }

    /// <summary>
    /// Base for shapes defined by a list of points. All three constructors copy the points into
    /// this object's own list.
    /// </summary>
    [Serializable]
    public abstract class OpenClosedContour : Shape
    {
        /// <summary>
        /// The property is get-only, so callers can change the list's contents but cannot replace
        /// the list.
        /// </summary>
        public List<PointContour> Points { get; } = new List<PointContour>();

        public OpenClosedContour()
        {
            Points.Clear();
        }

        /// <summary>
        /// An empty array leaves the list empty, and a null array throws at the Length check. The
        /// array's elements are added, but later changes to the array's slots do not affect this
        /// list.
        /// </summary>
        public OpenClosedContour(PointContour[] Points)
        {
            if (Points.Length != 0)
            {
                this.Points.Clear();
                // The parameter named Points hides the property, so this.Points is needed to reach
                // the list.
                this.Points.AddRange(Points);
            }
        }

        /// <summary>
        /// Copies the source's current points into a new list, so adding to or removing from either
        /// list later does not affect the other.
        /// </summary>
        public OpenClosedContour(OpenClosedContour OpenClosedContour)
        {
            if (OpenClosedContour.Points.Count > 0)
            {
                Points.Clear();
                Points.AddRange(OpenClosedContour.Points.ToArray());
            }
        }
    }

    /// <summary>
    /// Adds no members of its own; it sits between OpenClosedContour and the shapes derived from
    /// it.
    /// </summary>
    [Serializable]
    public abstract class OpenContour : OpenClosedContour
    {
    }
}
