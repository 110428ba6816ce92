/*
 * Keeps one named layer of shapes, text and bitmaps drawn over the image in an ImageBox. Each item
 * is an OverlayStructure entry that pairs a DrawType tag with the shape object, color, mode and
 * text settings. The add and remove methods change the list and tell the owning Overlays object,
 * either at once or through its OverlaysChangedTimer. Draw walks the entries under a lock on the
 * owner's Image and hands each one to a static DrawX method by its DrawType; sizes are in image
 * units divided by ZoomScale. When an entry's PosNum is above zero, those methods switch to an
 * editing look: they sample the image under the outline, paint each dot in the ReversibleColor of
 * the pixel beneath it, and add handle circles at the editable points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// A List subclass whose Add, Remove, RemoveAt, Insert, InsertRange and Clear hide the base
    /// methods with new rather than override them. A call made through a
    /// List&lt;OverlayStructure&gt; or IList reference therefore binds to the base method and
    /// changes the list without any notification or group detaching.
    /// </summary>
    [Serializable]
    public sealed class Overlay : List<Overlay.OverlayStructure>
    {
        /// <summary>
        /// Only code in this assembly can create a layer, and each layer is tied to one Overlays
        /// owner. Overlays must not be null: Draw locks on Overlays.Image, and every change
        /// notification writes to the owner.
        /// </summary>
        internal Overlay(string Name, Overlays Overlays)
        {
            this.Name = Name;
            this.Overlays = Overlays;
        }

        #region Public constants

        public const int Radius = 4;

        #endregion

        #region Public properties
        /// <summary>
        /// Set only by the constructor, so the name cannot be changed from outside after creation.
        /// </summary>
        public string Name { get; private set; }

        #endregion

        #region Internal properties
        /// <summary>
        /// The owning collection. The notify methods set its ChangedOverlay to this layer and then
        /// start its timer or call OnOverlaysChanged; Draw and Merge read its Image.
        /// </summary>
        internal Overlays Overlays;
        #endregion

        #region Public structures

        /// <summary>
        /// Text settings stored by value in each Text entry. DrawText turns FontName, FontSize, the
        /// decorations and the alignments into a GDI+ Font and StringFormat. It fills
        /// BackgroundColor behind the text unless that equals TransparentColor, and it rotates the
        /// text by Angle degrees about the anchor point.
        /// </summary>
        [Serializable]
        public struct OverlayTextOptions
        {
            // Rotation angle
            public float Angle;

            // Background color
            public Rgb32Value BackgroundColor;

            // Text Alignment
            public HorizontalTextAlignment HorizontalAlignment;
            /// <summary>
            /// DrawText maps Bottom to StringAlignment.Far, so the text sits above the anchor
            /// point. Top places it below the point, and Baseline centers it vertically on the
            /// point.
            /// </summary>
            public VerticalTextAlignment VerticalAlignment;

            // Decorations
            public TextDecoration TextDecoration;

            // Size of the font
            public float FontSize;

            // Name of the font
            public string FontName;

            // Constructors
            public OverlayTextOptions(string fontName, float fontSize)
            {
                // A struct constructor must assign every field before it returns. Here they get
                // left and bottom alignment, no decorations, no rotation and a transparent
                // background, which DrawText treats as no background box at all.
                this.FontName = fontName;
                this.FontSize = fontSize;
                BackgroundColor = Rgb32Value.TransparentColor;

                this.HorizontalAlignment = HorizontalTextAlignment.Left;
                this.VerticalAlignment = VerticalTextAlignment.Bottom;
                // Assigning each of the four flags counts as assigning the nested TextDecoration
                // struct, which the constructor needs before it can return.
                this.TextDecoration.Bold = false;
                this.TextDecoration.Italic = false;
                this.TextDecoration.Strikeout = false;
                this.TextDecoration.Underline = false;
                
                Angle = 0;

                BackgroundColor = Rgb32Value.TransparentColor;
            }
            /// <summary>
            /// Same defaults as the two-argument form, except that the caller chooses the
            /// horizontal alignment; vertical alignment stays Bottom.
            /// </summary>
            public OverlayTextOptions(string fontName, float fontSize, HorizontalTextAlignment alignment)
            {
                this.FontName = fontName;
                this.FontSize = fontSize;
                this.HorizontalAlignment = alignment;
                this.VerticalAlignment = VerticalTextAlignment.Bottom;
                this.TextDecoration.Bold = false;
                this.TextDecoration.Italic = false;
                this.TextDecoration.Strikeout = false;
                this.TextDecoration.Underline = false;
                Angle = 0;
                BackgroundColor = Rgb32Value.TransparentColor;
            }
        }

        /// <summary>
        /// Style flags that DrawText combines into one System.Drawing.FontStyle. Any mix of the
        /// four may be set, and all false gives Regular.
        /// </summary>
        [Serializable]
        public struct TextDecoration
        {
            public bool Strikeout;
            public bool Underline;
            public bool Italic;
            public bool Bold;
        }
        #endregion

        #region Internal structures

        /// <summary>
        /// One drawable entry. Which fields matter depends on Type. obj holds the shape: a
        /// PointContour anchor for Text, a PointContour array for Points, and a RectangleF or
        /// RectangleContour for Image. Bitmap is read only for Image, options and Text only for
        /// Text, and Mode only by shapes whose draw method switches on it. The Add methods build
        /// entries with an object initializer on the parameterless constructor, so any field they
        /// do not name keeps its default: Text is null, options is all zero, and PosNum and
        /// SelectNum are 0.
        /// </summary>
        [Serializable]
        public struct OverlayStructure
        {
            /// <summary>
            /// Object drawn type
            /// </summary>
            public DrawType Type;
            /// <summary>
            /// Object to draw, such as a point, polyline, ellipse or rectangle
            /// </summary>
            public object obj;
            /// <summary>
            /// color/ the color of the drawing object
            /// </summary>
            public Rgb32Value color;
            /// <summary>
            /// Drawing mode: DrawValue draws the outline, PaintValue fills, etc
            /// </summary>
            public DrawingMode Mode;
            /// <summary>
            /// Text options
            /// </summary>
            public OverlayTextOptions options;
            /// <summary>
            /// text
            /// </summary>
            public string Text;
            /// <summary>
            /// Image to be drawn
            /// </summary>
            public System.Drawing.Bitmap Bitmap;
            /// <summary>
            /// Whether the object is being modified, not in modification 0, if modified, then a value that puts the position of the object that needs to be modified
            /// </summary>
            public int SelectNum;
            /// <summary>
            /// Record the sequence number/position of the mouse position that needs to be modified
            /// </summary>
            internal int PosNum;
            /// <summary>
            /// Check if it is drawn in the reverse color
            /// </summary>
            /// <returns></returns>
            public bool IsReversibleColor
            {
                // Every DrawX method checks this to choose between plain drawing in color and the
                // editing look. The Add methods never set PosNum, so entries they create start
                // with this false.
                get { return PosNum > 0; }
            }
            /// <summary>
            /// initialization
            /// </summary>
            public OverlayStructure(Rgb32Value color)
            {
                // Unlike new OverlayStructure() with an initializer, this constructor gives
                // options an empty font name at size 12 and Text an empty string. The Add methods
                // below do not call it, so their entries do not get these values.
                this.color = color;
                Type = DrawType.Point; //The default type is a point
                obj = null;
                Mode = DrawingMode.DrawValue;
                options = new OverlayTextOptions("", 12);
                Text = "";
                Bitmap = null;
                SelectNum = 0;
                PosNum = 0;
            }
        }
        #endregion

        #region Public enumeration action-----------------
        /// <summary>
        /// Drawing sign
        /// </summary>
        public enum DrawType
        {
            /// <summary>
            /// one point
            /// </summary>
            Point,
            /// <summary>
            /// dot array
            /// </summary>
            Points,
            /// <summary>
            /// line
            /// </summary>
            Line,
            /// <summary>
            /// Polyline
            /// </summary>
            Polyline,
            /// <summary>
            /// curve
            /// </summary>
            Curve,
            /// <summary>
            /// Polygon
            /// </summary>
            Polygon,
            /// <summary>
            /// rectangle
            /// </summary>
            Rectangle,
            /// <summary>
            /// Rotating rectangle
            /// </summary>
            RotatedRectangle,
            /// <summary>
            /// Arc
            /// </summary>
            Arc,
            /// <summary>
            ///Arc1
            /// </summary>
            Arc1,
            /// <summary>
            /// ellipse
            /// </summary>
            Oval,
            /// <summary>
            /// Annular
            /// </summary>
            Annulus,
            /// <summary>
            /// text
            /// </summary>
            Text,
            /// <summary>
            /// image
            /// </summary>
            Image,
            /// <summary>
            /// Positioning cross graticule
            /// </summary>
            Positioning,
            /// <summary>
            /// Group shape
            /// </summary>
            Group
        }

        /// <summary>
        /// drawing mode
        /// </summary>
        public enum DrawingMode
        {
            /// <summary>
            /// Draw mode
            /// </summary>
            DrawValue,
            /// <summary>
            /// Fill mode
            /// </summary>
            PaintValue,
            /// <summary>
            /// Closed drawing drawing
            /// </summary>
            ClosedDraw,
            /// <summary>
            /// Closed drawing
            /// </summary>
            ClosedPaint
        }
        /// <summary>
        /// Horizontal alignment
        /// </summary>
        public enum HorizontalTextAlignment
        {
            /// <summary>
            /// To the left
            /// </summary>
            Left,
            /// <summary>
            /// Centered
            /// </summary>
            Center,
            /// <summary>
            /// Right alignment
            /// </summary>
            Right
        }
        /// <summary>
        /// vertical alignment
        /// </summary>
        public enum VerticalTextAlignment
        {
            /// <summary>
            /// Reference font box bottom
            /// </summary>
            Bottom,
            /// <summary>
            /// Reference font frame top
            /// </summary>
            Top,
            /// <summary>
            /// Reference font alignment
            /// </summary>
            Baseline
        }
        #endregion

        #region Public/internal event-add overlay----------------
        /// <summary>
        /// Handlers receive the layer that changed. Both notify methods raise the event before they
        /// tell the owner.
        /// </summary>
        public delegate void OverlayChangedEventHandler(Overlay sender);
        public event OverlayChangedEventHandler OverlayChanged;
        /// <summary>
        /// Changed overlay layout
        /// </summary>
        internal void OnOverlayChanged()
        {
            // Raises this layer's own event, records the layer as the owner's ChangedOverlay, then
            // starts the owner's OverlaysChangedTimer, so the owner reacts later on its timer
            // rather than during this call. A change on another layer before the owner reads
            // ChangedOverlay replaces the value written here.
            OverlayChanged?.Invoke(this);
            Overlays.ChangedOverlay = this;
            Overlays.OverlaysChangedTimer.Start();
        }
        /// <summary>
        /// Changed overlay layout, immediately
        /// </summary>
        internal void OnOverlayChangedImmediately()
        {
            // Same order as OnOverlayChanged, but it calls OnOverlaysChanged directly with this
            // layer, so the owner's handling runs inside the list change that triggered it.
            OverlayChanged?.Invoke(this);
            Overlays.ChangedOverlay = this;
            Overlays.OnOverlaysChanged(Overlays.ChangedOverlay);
        }
        #endregion

        #region Remove/add object methods

        public new void Clear()
        {
            // An empty list returns without any notification, so clearing an already empty layer
            // raises no event.
            if (Count == 0)
            {
                return;
            }
            // Each GroupContour entry's back-reference, set by AddGroup, is cleared before the
            // entries go. Otherwise a group would still point at a layer that no longer holds it.
            for (int i = 0; i < Count; i++)
            {
                GroupContour g = this[i].obj as GroupContour;
                if (g != null)
                {
                    g.Overlay = null;
                }
            }
            base.Clear(); //Call base class method: delete all elements in the list
            OnOverlayChangedImmediately(); //Changed overlay layout
        }

        /// <summary>
        /// Add data
        /// </summary>
        /// <param name="obj">Data</param>
        public new void Add(OverlayStructure obj)
        {
            // Every Add and AddX call passes through here, so each one notifies the owner at once.
            // The AddX helpers then also call OnOverlayChanged, which raises OverlayChanged a
            // second time and starts the owner's timer.
            base.Add(obj);
            OnOverlayChangedImmediately();
        }

        /// <summary>
        /// Delete data
        /// </summary>
        /// <param name="obj">Data</param>
        /// <returns>delete success</returns>
        public new bool Remove(OverlayStructure obj)
        {
            // base.Remove compares structs with ValueType.Equals, so it removes the first entry
            // whose fields all match, using Equals for obj. When nothing matches, the list, the
            // group link and the owner are all left untouched.
            bool ret = base.Remove(obj);
            if (ret)
            {
                // The group's back-reference is cleared only after a removal succeeded, so a
                // failed Remove never detaches a group that is still listed.
                var g = obj.obj as GroupContour;
                if (g != null)
                {
                    g.Overlay = null;
                }
                OnOverlayChangedImmediately();
            }
            return ret;
        }

        public new bool Remove(object obj)
        {
            // Accepts either a boxed OverlayStructure, which goes to the typed overload, or a
            // shape object, which is matched against each entry's obj.
            if (obj is OverlayStructure)
            {
                OverlayStructure st = (OverlayStructure)obj;
                return Remove(st);
            }
            else
            {
                // Using == on two object references is reference equality, so only the exact
                // instance stored in obj matches. Only the first such entry is removed, even if
                // the same shape was added twice. A boxed value such as a RectangleF is a fresh
                // box and never matches this way.
                int index = FindIndex(s => (s.obj == obj));
                if (index >= 0)
                {
                    // Calling base.RemoveAt directly keeps the group detach and the notification
                    // to one pass, below, instead of also running this class's RemoveAt.
                    base.RemoveAt(index);
                }
                if (index >= 0)
                {
                    GroupContour g = obj as GroupContour;
                    if (g != null)
                    {
                        g.Overlay = null;
                    }
                    OnOverlayChangedImmediately();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Delete data
        /// </summary>
        /// <param name="Index">data index</param>
        public new void RemoveAt(int Index)
        {
            // An index outside 0 to Count − 1 removes nothing and throws nothing, yet the owner is
            // still notified below.
            if (Index >= 0 && Index < Count)
            {
                var g = this[Index].obj as GroupContour;
                if (g != null)
                {
                    g.Overlay = null;
                }
                base.RemoveAt(Index);
            }
            OnOverlayChangedImmediately();
        }

        public new void Insert(int index, OverlayStructure obj)
        {
            // index may equal Count to append. base.Insert throws for anything outside 0 to Count,
            // before any notification is raised.
            base.Insert(index, obj);
            OnOverlayChangedImmediately();
        }

        public new void InsertRange(int index, IEnumerable<OverlayStructure> obj)
        {
            // The whole range raises one immediate notification, not one per entry. A null
            // sequence makes base.InsertRange throw before that happens.
            base.InsertRange(index, obj);
            OnOverlayChangedImmediately();
        }

        /// <summary>
        /// Notify that the overlay has changed
        /// </summary>
        public void Merge()
        {
            // Lets a caller announce a change the list itself cannot see, such as editing a shape
            // object in place. It sends only the deferred notification, and does nothing while the
            // owner has no Image.
            if (Overlays.Image != null)
            {
                OnOverlayChanged();
            }
        }
        #endregion

        #region Add Shape Methods
        public void AddGroup(GroupContour Group)
        {
            // The back-reference is set before adding; Clear and the Remove methods undo it. Draw
            // later recurses into the group's own entries. Like every AddX, this notifies twice:
            // immediately through Add, then deferred through OnOverlayChanged.
            Group.Overlay = this;
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Group,
                color = DefaultColor,
                obj = Group
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddPoint(PointContour point)
        {
            // Builds a Point entry with DefaultColor and whatever symbol the point already has.
            // DrawPoint handles only the Pixel and Cross symbols, so a point with any other symbol
            // adds an entry that renders nothing.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Point,
                color = DefaultColor,
                obj = point
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddPoint(PointContour point, PointContour.PointSymbolType symbol)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Point,
                color = DefaultColor
            };
            point.symbol = symbol;
            overlay.obj = point;
            this.Add(overlay);
            OnOverlayChanged();
        }

        /// <summary>
        /// Color used by every AddX overload that takes no color argument. It is read when an entry
        /// is added, so reassigning it affects only later additions.
        /// </summary>
        public Rgb32Value DefaultColor = Rgb32Value.RedColor;

        public void AddPoint(PointContour point, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Point,
                color = color,
                obj = point
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        /// <summary>
        /// Combines an explicit color with the symbol override that the other overloads apply
        /// separately.
        /// </summary>
        public void AddPoint(PointContour point, Rgb32Value color, PointContour.PointSymbolType symbol)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Point,
                color = color
            };
            point.symbol = symbol;
            overlay.obj = point;
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddPositioningContour(PositioningContour Positioning)
        {
            // Draw routes Positioning entries to DrawPositioning. That draws the width edge with a
            // double arrow, the height edge with a single arrow, an optional circle and a center
            // mark.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Positioning,
                color = DefaultColor,
                obj = Positioning
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddPositioningContour(PositioningContour Positioning, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Positioning,
                color = color,
                obj = Positioning
            };
            this.Add(overlay);
            OnOverlayChanged();
        }


        public void AddPoints(PointContour[] points)
        {
            // ToArray stores a new array, so reassigning slots of the caller's array later does
            // not change the entry. A null array throws here. Draw paints each element in the
            // entry color through the plain DrawPoint and never uses the editing path for Points.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Points,
                color = DefaultColor,
                obj = points.ToArray()
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddPoints(PointContour[] points, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Points,
                color = color,
                obj = points.ToArray()
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddPoints(PointContour[] points, Rgb32Value color, PointContour.PointSymbolType symbol)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Points,
                color = color
            };
            // The symbol is written into the caller's array elements before ToArray copies them,
            // so both the caller's array and the stored one carry it.
            for (int i = 0; i < points.Length; i++)
            {
                points[i].symbol = symbol;
            }
            overlay.obj = points.ToArray();

            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddLine(LineContour line)
        {
            // DrawLine reads the arrow and handle style from the line's own Type, not from the
            // entry. Set LineContour.Type before adding to get arrows or drag circles.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Line,
                color = DefaultColor,
                obj = line
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddLine(LineContour line, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Line,
                color = color,
                obj = line
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddPolyline(PolylineContour Polyline)
        {
            // With three or more points, DrawValue draws an open chain. The three-argument
            // overload can choose ClosedDraw, which returns to the first point, or ClosedPaint,
            // which fills. PaintValue still draws the open chain in DrawLines.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Polyline,
                color = DefaultColor,
                obj = Polyline,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddPolyline(PolylineContour Polyline, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Polyline,
                color = color,
                obj = Polyline,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddPolyline(PolylineContour Polyline, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Polyline,
                color = color,
                obj = Polyline,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddCurve(CurveContour Curve)
        {
            // DrawCurve draws two points as a straight line, three as a circular arc through them,
            // and four or more as a cardinal spline. The mode matters only in that last case.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Curve,
                color = DefaultColor,
                obj = Curve,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddCurve(CurveContour Curve, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Curve,
                color = color,
                obj = Curve,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddCurve(CurveContour Curve, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Curve,
                color = color,
                obj = Curve,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddPolygon(PolygonContour Polygon)
        {
            // For polygons, DrawValue already closes the outline just as ClosedDraw does, and both
            // paint modes fill.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Polygon,
                color = DefaultColor,
                obj = Polygon,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddPolygon(PolygonContour Polygon, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Polygon,
                color = color,
                obj = Polygon,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddPolygon(PolygonContour Polygon, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Polygon,
                color = color,
                obj = Polygon,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddText(string text, PointContour origin)
        {
            // A fresh Arial 12 option set: left and bottom aligned, unrotated, no background. The
            // origin is the anchor that DrawText aligns the text to. The font size is later
            // divided by ZoomScale, so the text keeps the same size on screen at any zoom.
            var options = new OverlayTextOptions("Arial", 12);
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Text,
                color = DefaultColor,
                obj = origin,
                options = options,
                Text = text
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddText(string text, PointContour origin, Rgb32Value color)
        {
            var options = new OverlayTextOptions("Arial", 12);
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Text,
                color = color,
                obj = origin,
                options = options,
                Text = text
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddText(string text, PointContour origin, Rgb32Value color, OverlayTextOptions options)
        {
            // The options struct is stored as given, and DrawText builds a new Font from its
            // FontName and FontSize on every draw.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Text,
                color = color,
                obj = origin,
                options = options,
                Text = text
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddArc(ArcContour arc)
        {
            // ArcContour entries use StartAngle and SweepAngle in degrees and a Radius about
            // Center. DrawArc draws nothing while Radius is zero or less.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Arc,
                color = DefaultColor,
                obj = arc,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddArc(ArcContour arc, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Arc,
                color = color,
                obj = arc,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddArc(ArcContour arc, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Arc,
                color = color,
                obj = arc,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddArc(Arc1Contour arc)
        {
            // This overload is chosen when the argument is an Arc1Contour and is tagged
            // DrawType.Arc1. DrawArc1 samples it point by point, as a three-point arc or a
            // centered spiral depending on the contour's Type.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Arc1,
                color = DefaultColor,
                obj = arc,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddArc(Arc1Contour arc, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Arc1,
                color = color,
                obj = arc,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddArc(Arc1Contour arc, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Arc1,
                color = color,
                obj = arc,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddRectangle(RectangleContour rect)
        {
            // Rectangle entries draw only in DrawValue (outline) or PaintValue (fill). A rectangle
            // added with ClosedDraw or ClosedPaint draws nothing.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Rectangle,
                color = DefaultColor,
                obj = rect,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddRectangle(RectangleContour rect, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Rectangle,
                color = color,
                obj = rect,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddRectangle(RectangleContour rect, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Rectangle,
                color = color,
                obj = rect,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddRotatedRectangle(RotatedRectangleContour rect)
        {
            // DrawRotatedRectangle uses the first four of eight positions read from the contour as
            // corners. The same mode rules as for plain rectangles apply: only DrawValue and
            // PaintValue draw.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.RotatedRectangle,
                color = DefaultColor,
                obj = rect,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddRotatedRectangle(RotatedRectangleContour rect, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.RotatedRectangle,
                color = color,
                obj = rect,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddRotatedRectangle(RotatedRectangleContour rect, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.RotatedRectangle,
                color = color,
                obj = rect,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddOval(OvalContour oval)
        {
            // Oval entries also honour only DrawValue and PaintValue. The ellipse fits the
            // contour's Left, Top, Width and Height box.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Oval,
                color = DefaultColor,
                obj = oval,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddOval(OvalContour oval, Rgb32Value color)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Oval,
                color = color,
                obj = oval,
                Mode = DrawingMode.DrawValue
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddOval(OvalContour oval, Rgb32Value color, DrawingMode drawMode)
        {
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Oval,
                color = color,
                obj = oval,
                Mode = drawMode
            };
            this.Add(overlay);
            OnOverlayChanged();
        }

        public void AddBitmap(System.Drawing.Bitmap bitmap, System.Drawing.PointF origin)
        {
            // A zero-size RectangleF tells DrawImage to draw the bitmap at its own size, with its
            // top-left at origin. color is left at its default because DrawImage does not read it.
            // The entry keeps a reference to the bitmap and nothing here disposes it, so the
            // caller owns it and must keep it alive while the entry exists.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Image,
                obj = new System.Drawing.RectangleF(origin.X, origin.Y, 0, 0),
                Bitmap = bitmap
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        public void AddBitmap(System.Drawing.Bitmap bitmap, System.Drawing.RectangleF rect)
        {
            // A rectangle with nonzero Width stretches the bitmap into it. A Width of zero falls
            // back to native size at the rectangle's location, whatever its Height.
            OverlayStructure overlay = new OverlayStructure()
            {
                Type = DrawType.Image,
                obj = rect,
                Bitmap = bitmap
            };
            this.Add(overlay);
            OnOverlayChanged();
        }
        #endregion

        #region Draw shape corresponding methods
        internal void Draw(ImageBox ImageViewer)
        {
            // The lock on the owner's Image keeps other code that locks the same object from
            // running while the entries are drawn. Nothing is drawn without a viewer, a
            // VisionImage and at least one entry. Entries are drawn in list order, so later ones
            // paint over earlier ones. Changing the list during the foreach would make the
            // enumerator throw.
            lock (Overlays.Image)
            {
                if (ImageViewer != null && ImageViewer.VisionImage != null && Count > 0)
                {
                    foreach (OverlayStructure os in this)
                    {
                        Draw(ImageViewer, os);
                    }
                }
            }
        }
        internal void Draw(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Without a Graphics from the viewer the entry is silently skipped. If obj is of a
            // different class than its Type expects, the cast in the matching method throws
            // InvalidCastException.
            if (ImageViewer.Graphics != null)
            {
                switch (Overlay.Type)
                {
                    case DrawType.Point:
                        DrawPoint(ImageViewer, Overlay);
                        break;
                    case DrawType.Points:
                        // Points entries draw each element in the entry color through the plain
                        // DrawPoint, so PosNum has no effect on them.
                        PointContour[] points = (PointContour[])Overlay.obj;
                        for (int i = 0; i < points.Length; i++)
                        {
                            DrawPoint(ImageViewer, points[i], Overlay.color);
                        }
                        break;
                    case DrawType.Positioning:
                        DrawPositioning(ImageViewer, Overlay);
                        break;
                    case DrawType.Line:
                        DrawLine(ImageViewer, Overlay);
                        break;
                    case DrawType.Polyline:
                        DrawLines(ImageViewer, Overlay);
                        break;
                    case DrawType.Curve:
                        DrawCurve(ImageViewer, Overlay);
                        break;
                    case DrawType.Polygon:
                        DrawPolygon(ImageViewer, Overlay);
                        break;
                    case DrawType.Rectangle:
                        DrawRectangle(ImageViewer, Overlay);
                        break;
                    case DrawType.RotatedRectangle:
                        DrawRotatedRectangle(ImageViewer, Overlay);
                        break;
                    case DrawType.Arc:
                        DrawArc(ImageViewer, Overlay);
                        break;
                    case DrawType.Arc1:
                        DrawArc1(ImageViewer, Overlay);
                        break;
                    case DrawType.Oval:
                        DrawOval(ImageViewer, Overlay);
                        break;
                    case DrawType.Annulus:
                        DrawAnnulus(ImageViewer, Overlay);
                        break;
                    case DrawType.Text:
                        DrawText(ImageViewer, Overlay);
                        break;
                    case DrawType.Image:
                        DrawImage(ImageViewer, Overlay);
                        break;
                    case DrawType.Group:
                        // A group recurses into each entry it holds, so nested groups are drawn
                        // depth first in the group's own order.
                        GroupContour gp = (GroupContour)Overlay.obj;
                        for (int i = 0; i < gp.Count; i++)
                        {
                            Draw(ImageViewer, gp[i]);
                        }
                        break;
                }
            }
        }
        #endregion

        #region Transform between screen coordinates and image coordinates
        /// <summary>
        /// Converts an image-space point to screen coordinates. It subtracts the viewer's
        /// ImagePosition, scales by ZoomScale into client pixels (the int cast truncates toward
        /// zero), then calls PointToScreen. Example: point (110, 60), ImagePosition (100, 50) and
        /// ZoomScale 2 give client point (20, 20) before the screen offset is added.
        /// </summary>
        internal static System.Drawing.Point ToRegion(ImageBox ImageViewer, System.Drawing.PointF Point)
        {
            System.Drawing.PointF imgpos = ImageViewer.ImagePosition;
            System.Drawing.Point p = new System.Drawing.Point
            {
                X = (int)((Point.X - imgpos.X) * ImageViewer.ZoomScale),
                Y = (int)((Point.Y - imgpos.Y) * ImageViewer.ZoomScale)
            };
            System.Drawing.Point p1 = ImageViewer.PointToScreen(p);

            return p1;
        }


        /// <summary>
        /// Rotates Pos about CenPos by Angle in radians, as Math.Cos and Math.Sin expect, and
        /// returns a new point without changing its inputs. With image y pointing down, a positive
        /// angle turns clockwise on screen. Example: Pos (2, 1), CenPos (1, 1) and Angle π/2 give
        /// (1, 2).
        /// </summary>
        internal static PointContour OperationPos(PointContour Pos, PointContour CenPos, double Angle)
        {
            PointContour p = new PointContour();
            p.X = (float)((Pos.X - CenPos.X) * Math.Cos(Angle) - (Pos.Y - CenPos.Y) * Math.Sin(Angle) + CenPos.X);
            p.Y = (float)((Pos.X - CenPos.X) * Math.Sin(Angle) + (Pos.Y - CenPos.Y) * Math.Cos(Angle) + CenPos.Y);
            return p;
        }
        #endregion

        #region Draw shape methods corresponding to drawing signs
        /// <summary>
        /// Draw point
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Point"></param>
        /// <param name="Color"></param>
        internal static void DrawPoint(ImageBox ImageViewer, PointContour Point, Rgb32Value Color)
        {
            LineContour l = new LineContour();
            // ToRegion maps image lengths to screen pixels by multiplying by ZoomScale, so 1 /
            // ZoomScale image units is one screen pixel. That is why pen widths and handle sizes
            // throughout this class are divided by ZoomScale.
            using (System.Drawing.Pen p = new System.Drawing.Pen(Color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) }) //The line must be slightly thinner
            {
                // The cross arms run from 8 to 3 image units out from the point and are not
                // divided by ZoomScale. The cross therefore grows and shrinks with zoom, and
                // leaves a 3-unit gap around its center.
                float r = 8;

                // Symbols other than Pixel and Cross match no case and draw nothing.
                switch (Point.symbol) //Symbol check
                {
                    case PointContour.PointSymbolType.Pixel: //Only one pixel
                        using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Color.Color))
                        {
                            // A 2 by 2 image-unit square centered on the point.
                            ImageViewer.Graphics.FillRectangle(sb, new System.Drawing.RectangleF(Point.X - 1, Point.Y - 1, 2, 2));
                        }
                        break;
                    case PointContour.PointSymbolType.Cross:
                        // Arm i points at Point.C + 270° × i. For i = 0 to 3 that is C, C + 270°,
                        // C + 180° and C + 90°, one arm every quarter turn. Example: C = 0 and
                        // point (50, 50) give a first arm from (58, 50) to (53, 50).
                        for (int i = 0; i < 4; i++)
                        {
                            l.Start.X = (float)(Point.X + r * Math.Cos(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i)); //Angle conversion radians
                            l.Start.Y = (float)(Point.Y + r * Math.Sin(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i));
                            l.End.X = (float)(Point.X + 3 * Math.Cos(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i));
                            l.End.Y = (float)(Point.Y + 3 * Math.Sin(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i));
                            DrawLine(ImageViewer, l, Color);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Editing counterpart of DrawPoint. The Pixel square takes the ReversibleColor of the
        /// image pixel under the point, and each cross arm goes through DrawReversibleLine so every
        /// dot takes the ReversibleColor of its own pixel. Both cases read ImageViewer.VisionImage
        /// through GetPixel.
        /// </summary>
        internal static void DrawReversiblePoint(ImageBox ImageViewer, PointContour Point)
        {
            LineContour l = new LineContour();
            float r = 8;

            switch (Point.symbol) //Symbol check
            {
                case PointContour.PointSymbolType.Pixel:
                    PixelValue ar = ImageViewer.VisionImage.GetPixel(Point);
                    Rgb32Value rgb = ar.Color;
                    rgb = rgb.ReversibleColor;
                    using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(rgb.Color))
                    {
                        ImageViewer.Graphics.FillRectangle(sb, new System.Drawing.RectangleF(Point.X - 1, Point.Y - 1, 2, 2));
                    }
                    break;
                case PointContour.PointSymbolType.Cross:
                    for (int i = 0; i < 4; i++)
                    {
                        l.Start.X = (float)(Point.X + r * Math.Cos(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i)); //Angle conversion radians
                        l.Start.Y = (float)(Point.Y + r * Math.Sin(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i));
                        l.End.X = (float)(Point.X + 3 * Math.Cos(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i));
                        l.End.Y = (float)(Point.Y + 3 * Math.Sin(Point.C / 57.29577951308232 + Math.PI / 2 * 3 * i));
                        DrawReversibleLine(ImageViewer, l);
                    }
                    break;
            }
        }

        internal static void DrawPoint(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Point entries must hold a PointContour in obj. The editing path does not read the
            // entry color.
            PointContour p = (PointContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversiblePoint(ImageViewer, p);
            }
            else
            {
                DrawPoint(ImageViewer, p, Overlay.color);
            }
        }

        internal static void DrawPositioning(ImageBox ImageViewer, PositioningContour Positioning, Rgb32Value Color)
        {
            // Both edges are drawn with IsRealArrow true, so their heads are 32 image units long
            // instead of 16 screen pixels. When Radius is above zero, the circle has diameter 2 ×
            // Radius and uses the contour itself as its center point.
            DrawLine(ImageViewer, Positioning.Line(PositioningContour.PosType.WidthEdge), Color, true, LineContour.LineType.DoubleArrow);
            DrawLine(ImageViewer, Positioning.Line(PositioningContour.PosType.HeightEdge), Color, true, LineContour.LineType.Arrow);
            if (Positioning.Radius > 0)
            {
                OvalContour Oval = new OvalContour(Positioning, Positioning.Radius * 2, Positioning.Radius * 2);
                DrawOval(ImageViewer, Oval, Color);
            }
            DrawPoint(ImageViewer, Positioning, Color);
        }
        internal static void DrawReversiblePositioning(ImageBox ImageViewer, PositioningContour Positioning)
        {
            // Same layout as DrawPositioning, but every part samples the image and uses
            // ReversibleColor dots instead of the entry color.
            DrawReversibleLine(ImageViewer, Positioning.Line(PositioningContour.PosType.WidthEdge), true, LineContour.LineType.DoubleArrow);
            DrawReversibleLine(ImageViewer, Positioning.Line(PositioningContour.PosType.HeightEdge), true, LineContour.LineType.Arrow);
            if (Positioning.Radius > 0)
            {
                OvalContour Oval = new OvalContour(Positioning, Positioning.Radius * 2, Positioning.Radius * 2);
                System.Drawing.Color[] colors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, colors);
            }

            DrawReversiblePoint(ImageViewer, Positioning);
        }
        internal static void DrawPositioning(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            PositioningContour Positioning = (PositioningContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversiblePositioning(ImageViewer, Positioning);
            }
            else
            {
                DrawPositioning(ImageViewer, Positioning, Overlay.color);
            }
        }
        /// <summary>
        /// Draw straight lines
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        /// <param name="IsRealArrow">True represents an absolute length arrow</param>
        internal static void DrawLine(ImageBox ImageViewer, OverlayStructure Overlay, bool IsRealArrow = false)
        {
            // IsRealArrow stays false for Line entries, so their heads keep a length of 16 screen
            // pixels at any zoom.
            LineContour Line = (LineContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleLine(ImageViewer, Line, IsRealArrow, Line.Type);
            }
            else
            {
                DrawLine(ImageViewer, Line, Overlay.color, IsRealArrow, Line.Type);
            }
        }
        /// <summary>
        /// Draw straight lines
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Line"></param>
        /// <param name="Color"></param>
        /// <param name="IsRealArrow">True represents a long arrow</param>
        /// <param name="Type">Draw type</param>
        internal static void DrawLine(ImageBox ImageViewer, LineContour Line, Rgb32Value Color, bool IsRealArrow = false, LineContour.LineType Type = LineContour.LineType.None)
        {
            // Draws the segment with a one-screen-pixel pen, then adds decorations by Type. A
            // start handle is drawn for DragStart, DragStartEnd and DragStartArrow, and an end
            // handle for DragEnd and DragStartEnd. A 15° head at End is added for Arrow and the
            // three Drag…Arrow types, and a 20° head at ArrowEnd for DoubleArrow and
            // DragStartDoubleArrow. DragEndArrow, DragStartEndArrow and DragStartDoubleArrow thus
            // get a head but no handle circles, and None gets only the line.
            System.Drawing.PointF from = new System.Drawing.PointF();
            System.Drawing.PointF to = new System.Drawing.PointF();
            from.X = Line.Start.X;
            from.Y = Line.Start.Y;
            to.X = Line.End.X;
            to.Y = Line.End.Y;
            // Handle circle size: 8 screen pixels expressed in image units.
            float r = (float)(8 / ImageViewer.ZoomScale);

            using (System.Drawing.Pen p = new System.Drawing.Pen(Color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Color.Color))
            {
                ImageViewer.Graphics.DrawLine(p, from, to);
                if (Type == LineContour.LineType.DragStart || Type == LineContour.LineType.DragStartEnd || Type == LineContour.LineType.DragStartArrow)
                {
                    OvalContour Oval = new OvalContour(Line.Start.X, Line.Start.Y, r, r);
                    DrawOval(ImageViewer, Oval, Color);
                }
                if (Type == LineContour.LineType.DragEnd || Type == LineContour.LineType.DragStartEnd)
                {
                    OvalContour Oval = new OvalContour(Line.End.X, Line.End.Y, r, r);
                    DrawOval(ImageViewer, Oval, Color);
                }
                if (Type == LineContour.LineType.Arrow || Type == LineContour.LineType.DragStartArrow || Type == LineContour.LineType.DragEndArrow || Type == LineContour.LineType.DragStartEndArrow)
                {
                    List<System.Drawing.PointF> pts = new List<System.Drawing.PointF>();
                    System.Drawing.PointF to1 = new System.Drawing.PointF(); //Temporary points for storing coordinates
                    // IsRealArrow fixes the head length at 32 image units, so it scales with zoom
                    // like the shape. Otherwise 16 / ZoomScale keeps it at 16 screen pixels at any
                    // zoom.
                    if (IsRealArrow)
                    {
                        r = 32;
                    }
                    else
                    {
                        r = (float)(16 / ImageViewer.ZoomScale);
                    }
                    // The head is a triangle with its tip at End and two base corners r back along
                    // the line, 15° to either side; Line.Angle is in degrees. Example: Angle 0,
                    // End (100, 100) and r 16 put the corners at 195° and 165°, that is (84.55,
                    // 95.86) and (84.55, 104.14). The tip is added again to close the outline.
                    pts.Add(Line.End.ToPointF);
                    to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 + Math.PI / 12 + Math.PI) + Line.End.X); //Point 1
                    to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 + Math.PI / 12 + Math.PI) + Line.End.Y);
                    pts.Add(to1);
                    to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 - Math.PI / 12 + Math.PI) + Line.End.X); //Point 2
                    to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 - Math.PI / 12 + Math.PI) + Line.End.Y);
                    pts.Add(to1);
                    pts.Add(Line.End.ToPointF);
                    // Smoothing is on only for the fill. Afterwards the Graphics is set to None,
                    // NearestNeighbor and Default rather than to whatever it had before, so later
                    // drawing on it runs with those settings.
                    ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; //Set drawing quality
                    ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    ImageViewer.Graphics.FillPolygon(sb, pts.ToArray());
                    ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None; //Turn off drawing quality
                    ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
                }


                if (Type == LineContour.LineType.DoubleArrow || Type == LineContour.LineType.DragStartDoubleArrow)
                {
                    List<System.Drawing.PointF> pts = new List<System.Drawing.PointF>();
                    System.Drawing.PointF to1 = new System.Drawing.PointF(); //Temporary points for storing coordinates
                    if (IsRealArrow)
                    {
                        r = 32;
                    }
                    else
                    {
                        r = (float)(16 / ImageViewer.ZoomScale);
                    }
                    // The tip here is Line.ArrowEnd, not End. The base corners sit 20° either side
                    // of the reverse direction, so this head is wider than the single arrow's.
                    // Only one head is drawn on this path.
                    PointContour Poi = Line.ArrowEnd;
                    pts.Add(Poi.ToPointF);
                    to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 + Math.PI / 9 + Math.PI) + Poi.X); //Point 1
                    to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 + Math.PI / 9 + Math.PI) + Poi.Y);
                    pts.Add(to1);
                    to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 - Math.PI / 9 + Math.PI) + Poi.X); //Point 2
                    to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 - Math.PI / 9 + Math.PI) + Poi.Y);
                    pts.Add(to1);
                    pts.Add(Poi.ToPointF);
                    ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    ImageViewer.Graphics.FillPolygon(sb, pts.ToArray());
                    ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
                }
            }
        }

        /// <summary>
        /// Editing form of DrawLine. GetLineColor samples ReversibleColor at each screen-pixel step
        /// along the line, and the private DrawLine paints one dot per sample. Handles are sampled
        /// and painted the same way, and the handle and arrow rules by Type match the colored
        /// DrawLine. Returns the last color sampled along the line. Requires
        /// ImageViewer.VisionImage.
        /// </summary>
        internal static System.Drawing.Color DrawReversibleLine(ImageBox ImageViewer, LineContour Line, bool IsRealArrow = false, LineContour.LineType Type = LineContour.LineType.None)
        {
            System.Drawing.Color[] colors = GetLineColor(ImageViewer, Line);
            DrawLine(ImageViewer, Line, colors);
            float r = (float)(8 / ImageViewer.ZoomScale);
            if (Type == LineContour.LineType.DragStart || Type == LineContour.LineType.DragStartEnd || Type == LineContour.LineType.DragStartArrow)
            {
                OvalContour Oval = new OvalContour(Line.Start.X, Line.Start.Y, r, r);
                System.Drawing.Color[] ovalcolors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, ovalcolors);
            }
            if (Type == LineContour.LineType.DragEnd || Type == LineContour.LineType.DragStartEnd)
            {
                OvalContour Oval = new OvalContour(Line.End.X, Line.End.Y, r, r);
                System.Drawing.Color[] ovalcolors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, ovalcolors);
            }


            if (Type == LineContour.LineType.Arrow || Type == LineContour.LineType.DragStartArrow || Type == LineContour.LineType.DragEndArrow || Type == LineContour.LineType.DragStartEndArrow)
            {
                List<System.Drawing.PointF> pts = new List<System.Drawing.PointF>();
                System.Drawing.PointF to1 = new System.Drawing.PointF(); //Temporary points for storing coordinates
                if (IsRealArrow)
                {
                    r = 32;
                }
                else
                {
                    r = (float)(16 / ImageViewer.ZoomScale);
                }
                pts.Add(Line.End.ToPointF);
                to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 + Math.PI / 12 + Math.PI) + Line.End.X); //Point 1
                to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 + Math.PI / 12 + Math.PI) + Line.End.Y);
                pts.Add(to1);
                to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 - Math.PI / 12 + Math.PI) + Line.End.X); //Point 2
                to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 - Math.PI / 12 + Math.PI) + Line.End.Y);
                pts.Add(to1);
                pts.Add(Line.End.ToPointF);
                ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; //Set drawing quality
                ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                // The head is filled with the last line sample, the one taken at or nearest End.
                using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(colors[colors.Length - 1]))
                {
                    ImageViewer.Graphics.FillPolygon(sb, pts.ToArray());
                }
                ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None; //Turn off drawing quality
                ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
            }

            if (Type == LineContour.LineType.DoubleArrow || Type == LineContour.LineType.DragStartDoubleArrow)
            {
                List<System.Drawing.PointF> pts = new List<System.Drawing.PointF>();
                System.Drawing.PointF to1 = new System.Drawing.PointF(); //Temporary points for storing coordinates
                if (IsRealArrow)
                {
                    r = 32;
                }
                else
                {
                    r = (float)(16 / ImageViewer.ZoomScale);
                }
                PointContour Poi = Line.ArrowEnd;
                pts.Add(Poi.ToPointF);
                to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 + Math.PI / 9 + Math.PI) + Poi.X); //Point 1
                to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 + Math.PI / 9 + Math.PI) + Poi.Y);
                pts.Add(to1);
                to1.X = (float)(r * Math.Cos(Line.Angle / 57.29577951308232 - Math.PI / 9 + Math.PI) + Poi.X); //Point 2
                to1.Y = (float)(r * Math.Sin(Line.Angle / 57.29577951308232 - Math.PI / 9 + Math.PI) + Poi.Y);
                pts.Add(to1);
                pts.Add(Poi.ToPointF);
                ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(colors[colors.Length - 1]))
                {
                    ImageViewer.Graphics.FillPolygon(sb, pts.ToArray());
                }
                ImageViewer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                ImageViewer.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                ImageViewer.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
            }
            return colors[colors.Length - 1];
        }

        /// <summary>
        /// Polyline entries. Editing mode goes to DrawReversibleLines. Otherwise obj may be a
        /// FreehandLineContour or a PolylineContour, tested in that order, and its points are
        /// copied into a PointF array.
        /// </summary>
        internal static void DrawLines(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleLines(ImageViewer, Overlay);
            }
            else
            {
                System.Drawing.PointF[] points = new System.Drawing.PointF[0];
                FreehandLineContour freehand = Overlay.obj as FreehandLineContour;
                if (freehand != null)
                {
                    points = new System.Drawing.PointF[freehand.Points.Count()];
                    for (int i = 0; i < points.Length; i++)
                    {
                        points[i].X = freehand.Points[i].X;
                        points[i].Y = freehand.Points[i].Y;
                    }
                }
                else
                {
                    PolylineContour polyline = Overlay.obj as PolylineContour;
                    if (polyline != null)
                    {
                        points = new System.Drawing.PointF[polyline.Points.Count()];
                        for (int i = 0; i < points.Length; i++)
                        {
                            points[i].X = polyline.Points[i].X;
                            points[i].Y = polyline.Points[i].Y;
                        }
                    }
                }
                // An obj of neither class leaves the array empty, so nothing is drawn.
                if (points.Length > 0)
                {
                    using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color))
                    {
                        p.Width = (float)(1 / ImageViewer.ZoomScale); //The line must be slightly thinner
                        // One point draws a circle 2 image units across around it, and two points
                        // draw a single segment, whatever Mode is.
                        switch (points.Length)
                        {
                            case 1:
                                ImageViewer.Graphics.DrawEllipse(p, new System.Drawing.RectangleF(points[0].X - 1, points[0].Y - 1, 2, 2));
                                break;
                            case 2:
                                ImageViewer.Graphics.DrawLine(p, points[0], points[1]);
                                break;
                            default:
                                // With three or more points, DrawValue and PaintValue both draw
                                // the open chain segment by segment. ClosedDraw joins the last
                                // point back to the first, and ClosedPaint fills that closed
                                // shape.
                                switch (Overlay.Mode)
                                {
                                    case DrawingMode.DrawValue:
                                    case DrawingMode.PaintValue:
                                        for (int i = 1; i < points.Length; i++)
                                        {
                                            ImageViewer.Graphics.DrawLine(p, points[i - 1], points[i]);
                                        }
                                        break;
                                    case DrawingMode.ClosedDraw:
                                        ImageViewer.Graphics.DrawPolygon(p, points);
                                        break;
                                    case DrawingMode.ClosedPaint:
                                        using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                                        {
                                            ImageViewer.Graphics.FillPolygon(sb, points);
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Editing form of DrawLines. It refers to the contour's Points list directly rather than
        /// copying it. Each segment goes through DrawReversibleLine with DragStartEnd, so every
        /// vertex gets a sampled handle circle from each segment that ends there. ClosedPaint
        /// matches no case below, so it draws no segments on this path.
        /// </summary>
        internal static void DrawReversibleLines(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            //Class FreehandLineContour or PolylineContour
            List<PointContour> points = new List<PointContour>();
            LineContour line = new LineContour(); //A line to draw a reversible line
            OvalContour Oval = new OvalContour();
            float r = (float)(8 / ImageViewer.ZoomScale);
            Oval.Width = r;
            Oval.Height = r;
            FreehandLineContour freehand = Overlay.obj as FreehandLineContour;
            if (freehand != null)
            {
                points = freehand.Points;
            }
            else
            {
                PolylineContour polyline = Overlay.obj as PolylineContour;
                if (polyline != null)
                {
                    points = polyline.Points;
                }
            }
            // i is the point count, used by the switch and as the loop bound below.
            int i = points.Count;
            if (i > 0 && Overlay.IsReversibleColor)
            {
                switch (i)
                {
                    // A single point becomes a sampled circle 8 screen pixels across, centered on
                    // it.
                    case 1:
                        Oval.Center = points[0];
                        System.Drawing.Color[] colors = GetOvalColor(ImageViewer, Oval);
                        DrawOval(ImageViewer, Oval, colors);
                        break;
                    case 2:
                        line.Start.X = points[0].X;
                        line.Start.Y = points[0].Y;
                        line.End.X = points[1].X;
                        line.End.Y = points[1].Y;
                        DrawReversibleLine(ImageViewer, line, false, LineContour.LineType.DragStartEnd);
                        break;
                    default:
                        switch (Overlay.Mode)
                        {
                            case DrawingMode.DrawValue:
                            case DrawingMode.PaintValue:
                                for (int j = 1; j < i; j++)
                                {
                                    line.Start.X = points[j - 1].X;
                                    line.Start.Y = points[j - 1].Y;
                                    line.End.X = points[j].X;
                                    line.End.Y = points[j].Y;
                                    DrawReversibleLine(ImageViewer, line, false, LineContour.LineType.DragStartEnd);
                                }
                                break;
                            case DrawingMode.ClosedDraw:
                                // j runs up to i inclusive, and the pass with j == i joins
                                // points[i − 1] back to points[0]. Example: four points give edges
                                // 0–1, 1–2, 2–3 and 3–0.
                                for (int j = 1; j <= i; j++)
                                {
                                    if (j < i)
                                    {
                                        line.Start.X = points[j - 1].X;
                                        line.Start.Y = points[j - 1].Y;
                                        line.End.X = points[j].X;
                                        line.End.Y = points[j].Y;
                                        DrawReversibleLine(ImageViewer, line, false, LineContour.LineType.DragStartEnd);
                                    }
                                    else
                                    {
                                        line.Start.X = points[j - 1].X;
                                        line.Start.Y = points[j - 1].Y;
                                        line.End.X = points[0].X;
                                        line.End.Y = points[0].Y;
                                        DrawReversibleLine(ImageViewer, line, false, LineContour.LineType.DragStartEnd);
                                    }
                                }
                                break;
                        }
                        break;
                }

                // SelectNum is 1-based: 0 means nothing is selected, and k fills a circle over
                // points[k − 1]. Values above the point count are ignored. The circle is r (8
                // screen pixels) across, cast to int, so at ZoomScale 3 it is 2 image units wide.
                if (Overlay.SelectNum <= i && Overlay.SelectNum > 0) //Circle out edit positions
                {
                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                    rt.Width = (int)r;
                    rt.Height = (int)r;
                    rt.X = (int)(points[Overlay.SelectNum - 1].X - r / 2);
                    rt.Y = (int)(points[Overlay.SelectNum - 1].Y - r / 2);
                    using (System.Drawing.SolidBrush bd = new System.Drawing.SolidBrush(Overlay.color.Color))
                    {
                        ImageViewer.Graphics.FillEllipse(bd, rt);
                    }
                }
            }
        }

        /// <summary>
        /// Draw smooth curves
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawCurve(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Curve entries. obj may be a CurveContour, a FreehandRegionContour or a plain
            // PointContour array; anything else returns without drawing. The points are copied to
            // PointF and drawn by count: none or one draws nothing, two draw a straight line,
            // three a circular arc through them, and four or more a cardinal spline chosen by
            // Mode.
            PointContour[] points = new PointContour[0];
            double r = 4 / ImageViewer.ZoomScale; //Radius of the edit point marks
            CurveContour curve = Overlay.obj as CurveContour;
            if (curve != null)
            {
                points = curve.Points.ToArray();
            }
            else
            {
                FreehandRegionContour freehand = Overlay.obj as FreehandRegionContour;
                if (freehand != null)
                {
                    points = freehand.Points.ToArray();
                }
                else
                {
                    PointContour[] poi = Overlay.obj as PointContour[];
                    if (poi != null)
                    {
                        points = poi;
                    }
                    else
                    {
                        return; //Curve contour, FreehandRegionContour class not used in Overlay.obj of OverlayStructure structure
                    }
                }
            }
            System.Drawing.PointF[] Poi = new System.Drawing.PointF[points.Length];
            for (int i = 0; i < Poi.Length; i++)
            {
                Poi[i].X = points[i].X;
                Poi[i].Y = points[i].Y;
            }

            // Three points are always drawn as an arc, whatever Mode is.
            switch (Poi.Length)
            {
                case 0:
                case 1:
                    break;
                case 2:
                    using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                    {
                        ImageViewer.Graphics.DrawLine(p, Poi[0], Poi[1]);
                    }
                    break;
                case 3: //Draw the arc
                    ArcContour arc = new ArcContour();
                    ArcPass ArcPass = new ArcPass();
                    PointContour pt1 = new PointContour(Poi[0]);
                    PointContour pt2 = new PointContour(Poi[1]);
                    PointContour pt3 = new PointContour(Poi[2]);
                    // Main.GetCenter fills ArcPass with the circle through the three points and
                    // its direction. When it returns false, nothing is drawn. Only the first and
                    // third points set where the arc starts and ends.
                    if (Main.GetCenter(pt1, pt2, pt3, ref ArcPass))
                    {
                        float sang = (float)(Main.Angle(ArcPass.Center, pt1) * 57.29577951308232);
                        float endang = (float)(Main.Angle(ArcPass.Center, pt3) * 57.29577951308232);
                        arc.Center.X = ArcPass.Center.X;
                        arc.Center.Y = ArcPass.Center.Y;
                        arc.Radius = ArcPass.R;
                        arc.StartAngle = sang;
                        // For Arc_Dir.顺时针 the sweep is made positive, at most 360: start 350°, end
                        // 10° gives 10 − 350 + 360 = 20°, and equal angles give a full 360°.
                        // Otherwise it is made zero or negative: start 10°, end 350° gives 350 −
                        // 10 − 360 = −20°. GDI+ DrawArc turns clockwise on screen for positive
                        // sweeps and counterclockwise for negative ones.
                        if (ArcPass.Arc_Dir == Arc_Dir.顺时针) //clockwise://Adjust the end point angle, so that the mouse moves along the direction of the arc along when the arc is drawn
                        {
                            if (endang > sang)
                            {
                                arc.SweepAngle = endang - sang;
                            }
                            else
                            {
                                arc.SweepAngle = endang - sang + 360;
                            }
                        }
                        else if (endang > sang)
                        {
                            arc.SweepAngle = endang - sang - 360;
                        }
                        else
                        {
                            arc.SweepAngle = endang - sang;
                        }
                        using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color))
                        {
                            ImageViewer.Graphics.DrawArc(p, arc.Center.X - arc.Radius, arc.Center.Y - arc.Radius, arc.Radius * 2, arc.Radius * 2, arc.StartAngle, arc.SweepAngle);
                        }
                    }
                    break;
                default:
                    // DrawCurve and DrawClosedCurve draw GDI+ cardinal splines through every point
                    // with the default tension. Both paint modes fill the closed spline, which
                    // joins the last point back to the first.
                    switch (Overlay.Mode)
                    {
                        case DrawingMode.DrawValue: //Display the line mode
                            using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                            {
                                ImageViewer.Graphics.DrawCurve(p, Poi);
                            }
                            break;
                        case DrawingMode.ClosedDraw: //Display the closed line mode
                            using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                            {
                                ImageViewer.Graphics.DrawClosedCurve(p, Poi);
                            }
                            break;
                        case DrawingMode.PaintValue:
                        case DrawingMode.ClosedPaint: //Show Paint/Cavity Surface Mode
                            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                            {
                                ImageViewer.Graphics.FillClosedCurve(sb, Poi);
                            }
                            break;
                    }
                    break;
            }
            // Edit markers appear only when obj is a CurveContour. In editing mode every point
            // gets an outline circle of radius 4 screen pixels. Whether or not editing is on, a
            // SelectNum from 1 to the point count fills the circle at Poi[SelectNum − 1]. Sizes
            // are cast to int, so the circle is 8 by 8 at ZoomScale 1 and 2 by 2 at ZoomScale 3.
            if (Poi.Length != 0 && Overlay.obj is CurveContour) //Drawing modification coordinates
            {
                if (Overlay.IsReversibleColor)
                {
                    using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) }) //The line is very thin
                    {
                        for (int i = 0; i < Poi.Length; i++)
                        {
                            System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                            rt.Width = (int)(r * 2);
                            rt.Height = (int)(r * 2);
                            rt.X = (int)(Poi[i].X - r);
                            rt.Y = (int)(Poi[i].Y - r);
                            ImageViewer.Graphics.DrawEllipse(p, rt);
                        }
                    }
                }
                if (Overlay.SelectNum <= Poi.Length && Overlay.SelectNum > 0) //Circle out edit points
                {
                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                    rt.Width = (int)(r * 2);
                    rt.Height = (int)(r * 2);
                    rt.X = (int)(Poi[Overlay.SelectNum - 1].X - r);
                    rt.Y = (int)(Poi[Overlay.SelectNum - 1].Y - r);
                    using (System.Drawing.SolidBrush bd = new System.Drawing.SolidBrush(Overlay.color.Color))
                    {
                        ImageViewer.Graphics.FillEllipse(bd, rt);
                    }
                }
            }
        }

        /// <summary>
        /// General polygon, different from rectangles, circles, ellipse for single-point manipulation
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawPolygon(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Polygon entries. Two points draw a segment; three or more follow Mode, where
            // DrawValue and ClosedDraw both draw the closed outline and both paint modes fill. The
            // last default branch, an open chain, is reached only by Mode values outside the four
            // named ones. Polygons have no separate reversible path: editing mode keeps the entry
            // color and adds vertex circles.
            PolygonContour Polygon = (PolygonContour)Overlay.obj;
            System.Drawing.PointF[] points = new System.Drawing.PointF[Polygon.Points.Count()];
            double r = 4 / ImageViewer.ZoomScale; //Used to modify overlay
            for (int i = 0; i < points.Length; i++)
            {
                points[i].X = Polygon.Points[i].X;
                points[i].Y = Polygon.Points[i].Y;
            }
            switch (points.Length)
            {
                case 0:
                case 1:
                    break;
                case 2:
                    using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                    {
                        ImageViewer.Graphics.DrawLine(p, points[0], points[1]);
                    }
                    break;
                default:
                    switch (Overlay.Mode)
                    {
                        case DrawingMode.DrawValue:
                        case DrawingMode.ClosedDraw:
                            using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                            {
                                ImageViewer.Graphics.DrawPolygon(p, points);
                            }
                            break;
                        case DrawingMode.PaintValue:
                        case DrawingMode.ClosedPaint:
                            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                            {
                                ImageViewer.Graphics.FillPolygon(sb, points); //Display cavity surface mode
                            }
                            break;
                        default:
                            using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                            {
                                for (int i = 1; i < points.Length; i++)
                                {
                                    ImageViewer.Graphics.DrawLine(p, points[i - 1], points[i]);
                                }
                            }
                            break;
                    }
                    break;
            }
            // In editing mode every vertex gets a circle of radius 4 screen pixels. The one at
            // index SelectNum − 1 is filled and the others are outlined, so SelectNum 0 leaves
            // them all outlined.
            if (points.Length != 0 && Overlay.IsReversibleColor) //draw position
            {
                for (int i = 0; i < points.Length; i++)
                {
                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                    rt.Width = (int)(r * 2);
                    rt.Height = (int)(r * 2);
                    rt.X = (int)(points[i].X - r);
                    rt.Y = (int)(points[i].Y - r);
                    if (i == Overlay.SelectNum - 1)
                    {
                        using (System.Drawing.SolidBrush bd = new System.Drawing.SolidBrush(Overlay.color.Color))
                        {
                            ImageViewer.Graphics.FillEllipse(bd, rt);
                        }
                    }
                    else
                    {
                        using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                        {
                            ImageViewer.Graphics.DrawEllipse(p, rt); //paint
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draw a rectangle
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawRectangle(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Editing mode hands off to DrawReversibleRectangle. Otherwise DrawValue outlines the
            // Left, Top, Width, Height box and PaintValue fills it. ClosedDraw and ClosedPaint
            // match neither case and draw nothing.
            RectangleContour Rectangle = (RectangleContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleRectangle(ImageViewer, Rectangle, Overlay.color);
            }
            else
            {
                System.Drawing.RectangleF r = new System.Drawing.RectangleF();
                double m = 4 / ImageViewer.ZoomScale; //Used to modify overlay
                r.X = Rectangle.Left;
                r.Y = Rectangle.Top;
                r.Width = Rectangle.Width;
                r.Height = Rectangle.Height;
                switch (Overlay.Mode)
                {
                    case DrawingMode.DrawValue:
                        using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                        {
                            ImageViewer.Graphics.DrawRectangle(p, r.Left, r.Top, r.Width, r.Height);
                            if (Overlay.IsReversibleColor) //draw position
                            {
                                System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                                rt.Width = (int)m * 2;
                                rt.Height = (int)m * 2;
                                rt.X = (int)(r.Left - m);
                                rt.Y = (int)(r.Top - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(r.Left + r.Width - m);
                                rt.Y = (int)(r.Top - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(r.Left + r.Width - m);
                                rt.Y = (int)(r.Top + r.Height - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(r.Left - m);
                                rt.Y = (int)(r.Top + r.Height - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                            }
                        }
                        if (Overlay.IsReversibleColor) //The top of the cross
                        {
                            DrawPoint(ImageViewer, Rectangle.Center, Overlay.color);
                        }
                        break;
                    case DrawingMode.PaintValue:
                        using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                        {
                            ImageViewer.Graphics.FillRectangle(sb, r);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Draw a positive rectangle that can be modified
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Rectangle"></param>
        /// <param name="Color"></param>
        internal static void DrawReversibleRectangle(ImageBox ImageViewer, RectangleContour Rectangle, Rgb32Value Color)
        {
            // The four edges are drawn as separate sampled lines with handles at both ends, so
            // each corner gets two overlapping handle circles. The center is then marked with
            // DrawReversiblePoint, using the center point's own symbol.
            DrawReversibleLine(ImageViewer, Rectangle.Line(RectangleContour.PosType.TopEdge), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, Rectangle.Line(RectangleContour.PosType.RightEdge), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, Rectangle.Line(RectangleContour.PosType.BottomEdge), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, Rectangle.Line(RectangleContour.PosType.LeftEdge), false, LineContour.LineType.DragStartEnd);
            DrawReversiblePoint(ImageViewer, Rectangle.Center);
        }

        /// <summary>
        /// Draw rotated rectangle
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawRotatedRectangle(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Editing mode hands off to DrawReversibleRotatedRectangle. Otherwise eight positions
            // are read by casting 1 through 8 to RotatedRectangleContour.PosType, each requested
            // with a second argument of 1. The first four are the corners used for the outline in
            // DrawValue and the fill in PaintValue; other modes draw nothing.
            RotatedRectangleContour RotatedRectangle = (RotatedRectangleContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleRotatedRectangle(ImageViewer, RotatedRectangle, Overlay.color);
            }
            else
            {
                List<System.Drawing.PointF> pts = new List<System.Drawing.PointF>();
                double m = 4 / ImageViewer.ZoomScale; //Used to modify overlay
                for (int i = 0; i < 8; i++)
                {
                    System.Drawing.PointF to1 = new System.Drawing.PointF();
                    // Positions 1 to 4 become the polygon corners, so the PosType numbering
                    // decides which points are joined. Changing that enum's values changes the
                    // drawn outline.
                    to1.X = RotatedRectangle.Point((RotatedRectangleContour.PosType)(1 + i), 1).X;
                    to1.Y = RotatedRectangle.Point((RotatedRectangleContour.PosType)(1 + i), 1).Y;
                    pts.Add(to1);
                }
                switch (Overlay.Mode)
                {
                    case DrawingMode.DrawValue:
                        using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                        {
                            System.Drawing.PointF[] Poi1 = new System.Drawing.PointF[4];
                            for (int i = 0; i < 4; i++)
                            {
                                Poi1[i].X = pts[i].X;
                                Poi1[i].Y = pts[i].Y;
                            }
                            ImageViewer.Graphics.DrawPolygon(p, Poi1);
                            if (Overlay.IsReversibleColor) //draw position
                            {

                                System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                                rt.Width = (int)(m * 2);
                                rt.Height = (int)(m * 2);
                                for (int j = 0; j < 4; j++)
                                {
                                    rt.X = (int)(pts[j].X - m);
                                    rt.Y = (int)(pts[j].Y - m);
                                    ImageViewer.Graphics.DrawEllipse(p, rt);
                                }
                                ImageViewer.Graphics.DrawLine(p, pts[4], pts[5]);
                                ImageViewer.Graphics.DrawLine(p, pts[6], pts[7]);
                                rt.X = (int)(pts[4].X - m);//from point
                                rt.Y = (int)(pts[4].Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(pts[6].X - m);//The two ends of the arrow1
                                rt.Y = (int)(pts[6].Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(pts[7].X - m);//The two ends of the arrow2
                                rt.Y = (int)(pts[7].Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);

                            }
                        }
                        if (Overlay.IsReversibleColor) //Draw the arrow head
                        {
                            using (System.Drawing.SolidBrush bd = new System.Drawing.SolidBrush(Overlay.color.Color))
                            {
                                List<System.Drawing.PointF> Ptss = new List<System.Drawing.PointF>();
                                System.Drawing.PointF to5 = new System.Drawing.PointF();
                                System.Drawing.PointF to6 = new System.Drawing.PointF();
                                System.Drawing.PointF to7 = new System.Drawing.PointF();
                                Ptss.Add(pts[5]);
                                to5.X = (float)(15 / ImageViewer.ZoomScale * Math.Cos(RotatedRectangle.Angle / 57.29577951308232 + Math.PI / 12 + Math.PI) + pts[5].X); //Point 1
                                to5.Y = (float)(15 / ImageViewer.ZoomScale * Math.Sin(RotatedRectangle.Angle / 57.29577951308232 + Math.PI / 12 + Math.PI) + pts[5].Y);
                                Ptss.Add(to5);
                                to6.X = (float)(15 / ImageViewer.ZoomScale * Math.Cos(RotatedRectangle.Angle / 57.29577951308232 - Math.PI / 12 + Math.PI) + pts[5].X); //Point 2
                                to6.Y = (float)(15 / ImageViewer.ZoomScale * Math.Sin(RotatedRectangle.Angle / 57.29577951308232 - Math.PI / 12 + Math.PI) + pts[5].Y);
                                Ptss.Add(to6);
                                to7.X = pts[5].X;
                                to7.Y = pts[5].Y;
                                Ptss.Add(to7);
                                ImageViewer.Graphics.FillPolygon(bd, Ptss.ToArray());
                            }
                        }
                        break;
                    case DrawingMode.PaintValue:
                        using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                        {
                            ImageViewer.Graphics.FillPolygon(sb, pts.GetRange(0, 4).ToArray());
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Draw a rectangle with direction that can be edited
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="RotatedRectangle"></param>
        /// <param name="Color"></param>
        internal static void DrawReversibleRotatedRectangle(ImageBox ImageViewer, RotatedRectangleContour RotatedRectangle, Rgb32Value Color)
        {
            // Draws four edges with handles at both ends, then the WidthEdge and HeightEdge lines,
            // requested with ZoomScale as the second argument instead of 1. The height line uses
            // DragStartArrow, which gives it a handle at its start and a 15° head at its end.
            DrawReversibleLine(ImageViewer, RotatedRectangle.Line(RotatedRectangleContour.PosType.TopEdge, 1), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, RotatedRectangle.Line(RotatedRectangleContour.PosType.RightEdge, 1), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, RotatedRectangle.Line(RotatedRectangleContour.PosType.BottomEdge, 1), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, RotatedRectangle.Line(RotatedRectangleContour.PosType.LeftEdge, 1), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, RotatedRectangle.Line(RotatedRectangleContour.PosType.WidthEdge, (float)ImageViewer.ZoomScale), false, LineContour.LineType.DragStartEnd);
            DrawReversibleLine(ImageViewer, RotatedRectangle.Line(RotatedRectangleContour.PosType.HeightEdge, (float)ImageViewer.ZoomScale), false, LineContour.LineType.DragStartArrow);
        }

        /// <summary>
        /// Draw Arc
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawArc(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // ArcContour entries. Editing mode goes to DrawReversibleArc with handles. Otherwise a
            // positive Radius is drawn as an arc in DrawValue, or as a pie wedge that includes the
            // center in PaintValue, both on the square Center ± Radius with angles in degrees. The
            // closed modes and a Radius of zero or less draw nothing.
            ArcContour Arc = (ArcContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleArc(ImageViewer, Arc, true);
            }
            else
            {
                double m = 4 / ImageViewer.ZoomScale;
                if (Arc.Radius > 0)
                {
                    switch (Overlay.Mode)
                    {
                        case DrawingMode.DrawValue:
                            using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                            {
                                // GDI+ measures StartAngle clockwise on screen from the positive x
                                // axis, and a positive SweepAngle also turns clockwise.
                                ImageViewer.Graphics.DrawArc(p, Arc.Center.X - Arc.Radius, Arc.Center.Y - Arc.Radius, Arc.Radius * 2, Arc.Radius * 2, Arc.StartAngle, Arc.SweepAngle);
                                if (Overlay.IsReversibleColor)
                                {
                                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                                    rt.Width = (int)(m * 2);
                                    rt.Height = (int)(m * 2);
                                    rt.X = (int)(Arc.Center.X + Arc.Radius * Math.Cos(Arc.StartAngle / 57.29577951308232) - m);
                                    rt.Y = (int)(Arc.Center.Y + Arc.Radius * Math.Sin(Arc.StartAngle / 57.29577951308232) - m);
                                    ImageViewer.Graphics.DrawEllipse(p, rt);
                                    rt.X = (int)(Arc.Center.X + Arc.Radius * Math.Cos((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232) - m);
                                    rt.Y = (int)(Arc.Center.Y + Arc.Radius * Math.Sin((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232) - m);
                                    ImageViewer.Graphics.DrawEllipse(p, rt);
                                }
                            }
                            if (Overlay.IsReversibleColor) //draw cross 
                            {
                                DrawReversiblePoint(ImageViewer, Arc.Center);
                            }
                            break;
                        case DrawingMode.PaintValue:
                            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                            {
                                ImageViewer.Graphics.FillPie(sb, Arc.Center.X - Arc.Radius, Arc.Center.Y - Arc.Radius, Arc.Radius * 2, Arc.Radius * 2, Arc.StartAngle, Arc.SweepAngle);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Draw an editable arc
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Arc"></param>
        /// <param name="IsEdit">Check if it's edited</param>
        /// <returns></returns>
        internal static System.Drawing.Color DrawReversibleArc(ImageBox ImageViewer, ArcContour Arc, bool IsEdit)
        {
            // GetArcColor and the private DrawArc step through the same angles, so each sampled
            // color lands on its own dot. With IsEdit, handle circles 8 screen pixels across are
            // sampled and drawn at StartAngle and at StartAngle + SweepAngle. The returned color
            // is the last entry of the last array sampled: the end handle's when IsEdit is true,
            // the arc's own otherwise.
            System.Drawing.Color[] colors = GetArcColor(ImageViewer, Arc);
            DrawArc(ImageViewer, Arc, colors);
            if (IsEdit)
            {
                float r = (float)(8 / ImageViewer.ZoomScale);
                OvalContour Oval = new OvalContour((float)(Arc.Center.X + Arc.Radius * Math.Cos(Arc.StartAngle / 57.29577951308232)), (float)(Arc.Center.Y + Arc.Radius * Math.Sin(Arc.StartAngle / 57.29577951308232)), r, r);
                colors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, colors);
                Oval.Center.X = (float)(Arc.Center.X + Arc.Radius * Math.Cos((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232));
                Oval.Center.Y = (float)(Arc.Center.Y + Arc.Radius * Math.Sin((Arc.StartAngle + Arc.SweepAngle) / 57.29577951308232));
                colors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, colors);
            }
            DrawReversiblePoint(ImageViewer, Arc.Center);
            return colors[colors.Length - 1];
        }

        /// <summary>
        /// Draw Arc1
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawArc1(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Arc1 entries are drawn from sampled points rather than a GDI+ arc. Type Three fits a
            // circle through StartPoint, MidPoint and EndPoint. Type Center uses MidPoint as the
            // center and changes the radius from the StartPoint distance to the EndPoint distance,
            // giving a spiral. In both types Arc.Circle adds whole extra turns. Editing mode goes
            // to DrawReversibleArc1.
            Arc1Contour Arc = (Arc1Contour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleArc1(ImageViewer, Arc, true);
            }
            else
            {
                List<System.Drawing.PointF> pts = new List<System.Drawing.PointF>(); //save coordinate points
                float sweep = 0f; //Sweep angle
                float step_r = 0f; //Every degree of change in radius, in the center mode
                float step_angle = 0f; //Change the angle of each sweep
                float radiusStart = 0f; //Starting radius
                float radiusEnd = 0f; //End radius
                bool IsDraw = false; //Indicates that the arc is not drawn
                System.Drawing.PointF Cen1 = new System.Drawing.PointF();
                //Draw an arc by three points, easy to draw a lively arc, but will be deformed into an elliptical shape, in the case of amplification
                double m = 4 / ImageViewer.ZoomScale;
                switch (Arc.Type)
                {
                    case Arc1Contour.ArcType.Three:
                        ArcPass ArcPass = new ArcPass();
                        // When Main.GetCenter returns false, IsDraw stays false and nothing at all
                        // is drawn for this entry.
                        if (Main.GetCenter(Arc.StartPoint, Arc.MidPoint, Arc.EndPoint, ref ArcPass))
                        {
                            IsDraw = true;
                            ArcPass.StartAngle = (float)(Main.Angle(ArcPass.Center, Arc.StartPoint) * 57.29577951308232);
                            sweep = ArcPass.CenterAngle;
                            if (ArcPass.Arc_Dir == Arc_Dir.顺时针)
                            {
                                // Dividing the sweep by its whole-degree part from Conversion.Int
                                // gives a step just over 1° that ends exactly on the sweep.
                                // Example: a sweep of 90.5° gives Int 90, a step of about 1.0056°
                                // and about 91 angles from the start to start + 90.5°. With Circle
                                // 1, the same step continues for another 360°.
                                step_angle = sweep / Microsoft.VisualBasic.Conversion.Int(sweep);
                                for (double ang = ArcPass.StartAngle; ang <= ArcPass.StartAngle + sweep + Arc.Circle * 360; ang += step_angle)
                                {
                                    System.Drawing.PointF to = new System.Drawing.PointF();
                                    to.X = (float)(ArcPass.Center.X + ArcPass.R * Math.Cos(ang / 57.29577951308232));
                                    to.Y = (float)(ArcPass.Center.Y + ArcPass.R * Math.Sin(ang / 57.29577951308232));
                                    // Points whose coordinates come out NaN are left out rather
                                    // than added to the curve.
                                    if (!float.IsNaN(to.X) && !float.IsNaN(to.Y))
                                        pts.Add(to);
                                }
                            }
                            else
                            {
                                // The other direction walks the angles downward with a negative
                                // step of the same size, ending at start − sweep − Circle × 360.
                                step_angle = -1 * sweep / Microsoft.VisualBasic.Conversion.Int(sweep);
                                for (float ang = ArcPass.StartAngle; ang >= ArcPass.StartAngle - sweep - Arc.Circle * 360; ang += step_angle)
                                {
                                    System.Drawing.PointF to = new System.Drawing.PointF();
                                    to.X = (float)(ArcPass.Center.X + ArcPass.R * Math.Cos(ang / 57.29577951308232));
                                    to.Y = (float)(ArcPass.Center.Y + ArcPass.R * Math.Sin(ang / 57.29577951308232));
                                    if (!float.IsNaN(to.X) && !float.IsNaN(to.Y))
                                        pts.Add(to);
                                }
                            }
                            Cen1.X = ArcPass.Center.X;
                            Cen1.Y = ArcPass.Center.Y;
                        }
                        break;
                    case Arc1Contour.ArcType.Center:
                        IsDraw = true;
                        // IsDraw is set before the radius check. A zero radius at either end still
                        // leaves pts empty, and the pts.Count test below then skips all drawing.
                        radiusStart = (float)Main.GetDistance(Arc.MidPoint, Arc.StartPoint);
                        radiusEnd = (float)Main.GetDistance(Arc.MidPoint, Arc.EndPoint);
                        if (radiusStart > 0 && radiusEnd > 0)
                        {
                            float StartAng = (float)(Main.Angle(Arc.MidPoint, Arc.StartPoint) * 57.29577951308232); //Angle
                            float EndAng = (float)(Main.Angle(Arc.MidPoint, Arc.EndPoint) * 57.29577951308232);
                            // For Arc_Dir.顺时针 the sweep runs upward from StartAng to EndAng,
                            // wrapped below 360: start 300°, end 30° gives 90°. The other
                            // direction measures downward: start 0°, end 90° gives 270°.
                            if (Arc.ArcDir == Arc_Dir.顺时针)
                            {
                                if (EndAng >= StartAng) //right judgement 
                                {
                                    sweep = EndAng - StartAng;
                                }
                                else
                                {
                                    sweep = EndAng - StartAng + 360;
                                }
                                // step_r is the radius change per step, so the radius grows
                                // linearly with the step count (ang − StartAng) / step_angle.
                                // Example: StartAng 0°, sweep 90° and radii 10 and 20 give
                                // step_angle 1°, step_r about 0.111, and a radius of 15 at 45°.
                                step_r = (radiusEnd - radiusStart) / Microsoft.VisualBasic.Conversion.Int(sweep);
                                step_angle = sweep / Microsoft.VisualBasic.Conversion.Int(sweep);
                                for (float ang = StartAng; ang <= StartAng + sweep + Arc.Circle * 360; ang += step_angle)
                                {
                                    System.Drawing.PointF to = new System.Drawing.PointF();
                                    // Past StartAng + sweep, in the extra Circle turns, the radius
                                    // stays at radiusEnd, so those turns form a plain circle.
                                    if (ang >= StartAng + sweep)
                                    {
                                        to.X = (float)(Arc.MidPoint.X + radiusEnd * Math.Cos(ang / 57.29577951308232));
                                        to.Y = (float)(Arc.MidPoint.Y + radiusEnd * Math.Sin(ang / 57.29577951308232));
                                    }
                                    else
                                    {
                                        to.X = (float)(Arc.MidPoint.X + (radiusStart + step_r * ((ang - StartAng) / step_angle)) * Math.Cos(ang / 57.29577951308232));
                                        to.Y = (float)(Arc.MidPoint.Y + (radiusStart + step_r * ((ang - StartAng) / step_angle)) * Math.Sin(ang / 57.29577951308232));
                                    }
                                    if (!float.IsNaN(to.X) && !float.IsNaN(to.Y))
                                        pts.Add(to);
                                }
                            }
                            else
                            {
                                if (EndAng >= StartAng) //right judgement 
                                {
                                    sweep = StartAng - EndAng + 360;
                                }
                                else
                                {
                                    sweep = StartAng - EndAng;
                                }
                                step_r = (radiusEnd - radiusStart) / Microsoft.VisualBasic.Conversion.Int(sweep);
                                // In this direction the step count (ang − StartAng) / step_angle
                                // is still positive, because both terms are negative, so the
                                // radius still moves from radiusStart toward radiusEnd.
                                step_angle = -1 * sweep / Microsoft.VisualBasic.Conversion.Int(sweep);
                                for (double ang = StartAng; ang >= StartAng - sweep - Arc.Circle * 360; ang += step_angle)
                                {
                                    System.Drawing.PointF to = new System.Drawing.PointF();
                                    if (ang <= StartAng - sweep)
                                    {
                                        to.X = (float)(Arc.MidPoint.X + radiusEnd * Math.Cos(ang / 57.29577951308232));
                                        to.Y = (float)(Arc.MidPoint.Y + radiusEnd * Math.Sin(ang / 57.29577951308232));
                                    }
                                    else
                                    {
                                        to.X = (float)(Arc.MidPoint.X + (radiusStart + step_r * Math.Abs((ang - StartAng) / step_angle)) * Math.Cos(ang / 57.29577951308232));
                                        to.Y = (float)(Arc.MidPoint.Y + (radiusStart + step_r * Math.Abs((ang - StartAng) / step_angle)) * Math.Sin(ang / 57.29577951308232));
                                    }
                                    if (!float.IsNaN(to.X) && !float.IsNaN(to.Y))
                                        pts.Add(to);
                                }
                            }
                            Cen1.X = Arc.MidPoint.X;
                            Cen1.Y = Arc.MidPoint.Y;
                        }
                        break;
                }
                // In DrawValue, two samples are joined by a line and more by a GDI+ cardinal
                // spline, while a single sample becomes a 1 by 1 rectangle at its truncated
                // coordinates. PaintValue fills the closed spline, which adds a chord from the
                // last sample back to the first. ClosedDraw and ClosedPaint draw nothing.
                if (pts.Count > 0 & IsDraw)
                {
                    switch (Overlay.Mode)
                    {
                        case DrawingMode.DrawValue:
                            using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                            {
                                switch (pts.Count)
                                {
                                    case 1:
                                        ImageViewer.Graphics.DrawRectangle(p, new System.Drawing.Rectangle((int)pts[0].X, (int)pts[0].Y, 1, 1));
                                        break;
                                    case 2:
                                        ImageViewer.Graphics.DrawLine(p, pts[0], pts[1]);
                                        break;
                                    default:
                                        ImageViewer.Graphics.DrawCurve(p, pts.ToArray());
                                        break;
                                }
                            }
                            break;
                        case DrawingMode.PaintValue:
                            switch (pts.Count)
                            {
                                case 0:
                                    break;
                                case 1:
                                    using (var penv = new System.Drawing.Pen(Overlay.color.Color))
                                    {
                                        ImageViewer.Graphics.DrawRectangle(penv, new System.Drawing.Rectangle((int)pts[0].X, (int)pts[0].Y, 1, 1));
                                    }
                                    break;
                                case 2:
                                    using (var penv = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                                    {
                                        ImageViewer.Graphics.DrawLine(penv, pts[0], pts[1]);
                                    }
                                    break;
                                default:
                                    using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                                    {
                                        ImageViewer.Graphics.FillClosedCurve(sb, pts.ToArray()); //Display cavity surface mode
                                    }
                                    break;
                            }
                            break;
                    }
                    switch (Arc.Type)
                    {
                        case Arc1Contour.ArcType.Three:
                            if (Overlay.IsReversibleColor) //The edit coordinates are drawn
                            {
                                using (var pen2 = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                                {
                                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                                    rt.Width = (int)(m * 2);
                                    rt.Height = (int)(m * 2);
                                    rt.X = (int)(Arc.StartPoint.X - m);
                                    rt.Y = (int)(Arc.StartPoint.Y - m);
                                    ImageViewer.Graphics.DrawEllipse(pen2, rt);
                                    rt.X = (int)(Arc.MidPoint.X - m);
                                    rt.Y = (int)(Arc.MidPoint.Y - m);
                                    ImageViewer.Graphics.DrawEllipse(pen2, rt);
                                    rt.X = (int)(Arc.EndPoint.X - m);
                                    rt.Y = (int)(Arc.EndPoint.Y - m);
                                    ImageViewer.Graphics.DrawEllipse(pen2, rt);
                                }
                                var Cen = new PointContour() { X = Cen1.X, Y = Cen1.Y };
                                DrawReversiblePoint(ImageViewer, Cen);
                            }
                            break;
                        case Arc1Contour.ArcType.Center: //Arc1 center edit point
                            if (Overlay.IsReversibleColor)
                            {
                                using (System.Drawing.Pen pen2 = new System.Drawing.Pen(Overlay.color.Color))
                                {

                                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                                    rt.Width = (int)(m * 2);
                                    rt.Height = (int)(m * 2);
                                    rt.X = (int)(Arc.StartPoint.X - m);
                                    rt.Y = (int)(Arc.StartPoint.Y - m);
                                    ImageViewer.Graphics.DrawEllipse(pen2, rt);
                                    rt.X = (int)(Arc.EndPoint.X - m);
                                    rt.Y = (int)(Arc.EndPoint.Y - m);
                                    ImageViewer.Graphics.DrawEllipse(pen2, rt);
                                }
                                DrawReversiblePoint(ImageViewer, Arc.MidPoint);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draw an editable Arc1 arc
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Arc"></param>
        /// <param name="IsEdit"></param>
        /// <returns></returns>
        internal static System.Drawing.Color DrawReversibleArc1(ImageBox ImageViewer, Arc1Contour Arc, bool IsEdit)
        {
            // Takes center, radius, startAng, sweepAngle and arcLength from Arc.Info, both for
            // sampling and for the handle positions at startAng and startAng + sweepAngle. Returns
            // the last sampled color: the end handle's when IsEdit is true.
            Arc1Contour.ArcInfo ArcInfo = Arc.Info;
            System.Drawing.Color[] colors = GetArc1Color(ImageViewer, Arc);
            DrawArc1(ImageViewer, Arc, colors);
            if (IsEdit)
            {
                float r = (float)(8 / ImageViewer.ZoomScale);
                OvalContour Oval = new OvalContour((float)(ArcInfo.center.X + ArcInfo.radius * Math.Cos(ArcInfo.startAng / 57.29577951308232)), (float)(ArcInfo.center.Y + ArcInfo.radius * Math.Sin(ArcInfo.startAng / 57.29577951308232)), r, r);
                colors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, colors);
                Oval.Center.X = (float)(ArcInfo.center.X + ArcInfo.radius * Math.Cos((ArcInfo.startAng + ArcInfo.sweepAngle) / 57.29577951308232));
                Oval.Center.Y = (float)(ArcInfo.center.Y + ArcInfo.radius * Math.Sin((ArcInfo.startAng + ArcInfo.sweepAngle) / 57.29577951308232));
                colors = GetOvalColor(ImageViewer, Oval);
                DrawOval(ImageViewer, Oval, colors);
            }
            DrawReversiblePoint(ImageViewer, ArcInfo.center);
            return colors[colors.Length - 1];
        }


        /// <summary>
        /// Draw  the ellipse
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawOval(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Oval entries. Editing mode hands off to DrawReversibleOval. Otherwise DrawValue
            // outlines and PaintValue fills the ellipse in the Left, Top, Width, Height box; the
            // closed modes draw nothing.
            OvalContour Ellipse = (OvalContour)Overlay.obj;
            if (Overlay.IsReversibleColor)
            {
                DrawReversibleOval(ImageViewer, Ellipse);
            }
            else
            {
                double m = 4 / ImageViewer.ZoomScale; //Used to modify overlay
                switch (Overlay.Mode)
                {
                    case DrawingMode.DrawValue:
                        using (System.Drawing.Pen p = new System.Drawing.Pen(Overlay.color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                        {
                            ImageViewer.Graphics.DrawEllipse(p, new System.Drawing.RectangleF(Ellipse.Left, Ellipse.Top, Ellipse.Width, Ellipse.Height));
                            if (Overlay.IsReversibleColor)
                            {
                                System.Drawing.Rectangle rt = new System.Drawing.Rectangle();
                                rt.Width = 8;
                                rt.Height = 8;
                                rt.X = (int)(Ellipse.Point(OvalContour.PosType.Left).X - m);
                                rt.Y = (int)(Ellipse.Point(OvalContour.PosType.Left).Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(Ellipse.Point(OvalContour.PosType.Right).X - m);
                                rt.Y = (int)(Ellipse.Point(OvalContour.PosType.Right).Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(Ellipse.Point(OvalContour.PosType.Top).X - m);
                                rt.Y = (int)(Ellipse.Point(OvalContour.PosType.Top).Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                                rt.X = (int)(Ellipse.Point(OvalContour.PosType.Bottom).X - m);
                                rt.Y = (int)(Ellipse.Point(OvalContour.PosType.Bottom).Y - m);
                                ImageViewer.Graphics.DrawEllipse(p, rt);
                            }
                        }
                        if (Overlay.IsReversibleColor) //Set the top of the cross
                        {
                            DrawReversiblePoint(ImageViewer, Ellipse.Center);
                        }
                        break;
                    case DrawingMode.PaintValue:
                        using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                        {
                            ImageViewer.Graphics.FillEllipse(sb, new System.Drawing.RectangleF(Ellipse.Left, Ellipse.Top, Ellipse.Width, Ellipse.Height));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Outline only, in the given color with a one-screen-pixel pen. The positioning circle and
        /// the line handles use it on the plain color path.
        /// </summary>
        internal static void DrawOval(ImageBox ImageViewer, OvalContour Oval, Rgb32Value Color)
        {
            using (System.Drawing.Pen p = new System.Drawing.Pen(Color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
            {
                ImageViewer.Graphics.DrawEllipse(p, new System.Drawing.RectangleF(Oval.Left, Oval.Top, Oval.Width, Oval.Height));
            }
        }

        /// <summary>
        /// Samples ReversibleColor around the ellipse, paints one dot per sample, marks the center
        /// and returns the last sampled color.
        /// </summary>
        internal static System.Drawing.Color DrawReversibleOval(ImageBox ImageViewer, OvalContour Oval)
        {
            System.Drawing.Color[] colors = GetOvalColor(ImageViewer, Oval);
            DrawOval(ImageViewer, Oval, colors);
            DrawReversiblePoint(ImageViewer, Oval.Center);
            return colors[colors.Length - 1];
        }


        /// <summary>
        /// Draw an annular, mainly arc based on actual application-is actually drawn two arcs +1 line and some points
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawAnnulus(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Annulus entries are drawn only when OuterRadius is above zero. The sweep from
            // StartAngle to EndAngle is wrapped below 360: start 300°, end 30° gives 90°, and
            // equal angles give 0. Editing mode stays in this method but switches the pen to the
            // entry color's ContrastingColor.
            AnnulusContour annu = (AnnulusContour)Overlay.obj;
            if (annu.OuterRadius > 0) //arc
            {
                float sweep;
                if (annu.EndAngle >= annu.StartAngle)
                {
                    sweep = annu.EndAngle - annu.StartAngle;
                }
                else
                {
                    sweep = annu.EndAngle - annu.StartAngle + 360;
                }
                Rgb32Value Color;
                if (Overlay.IsReversibleColor)
                {
                    Color = Overlay.color.ContrastingColor;
                }
                else
                {
                    Color = Overlay.color;
                }
                using (System.Drawing.Pen p = new System.Drawing.Pen(Color.Color) { Width = (float)(1 / ImageViewer.ZoomScale) })
                {
                    LineContour line;
                    switch (Overlay.Mode) //Display 
                    {
                        case DrawingMode.DrawValue:  //show the shape drawn out
                            //Draw a line from the inner diameter to the outer diameter
                            line = new LineContour();
                            // Spokes run from the inner to the outer radius at each IntervalAngle
                            // strictly inside the sweep, never on its two edges, which get arrows
                            // instead. Example: start 0°, sweep 90° and interval 30° give spokes
                            // at 30° and 60°. Spokes always go through DrawReversibleLine, so they
                            // take sampled image colors whatever the mode.
                            for (double ang = annu.StartAngle + annu.IntervalAngle; ang < annu.StartAngle + sweep; ang += annu.IntervalAngle)
                            {
                                line.Start.X = (float)(annu.Center.X + annu.InnerRadius * Math.Cos(ang / 57.29577951308232));
                                line.Start.Y = (float)(annu.Center.Y + annu.InnerRadius * Math.Sin(ang / 57.29577951308232));
                                line.End.X = (float)(annu.Center.X + annu.OuterRadius * Math.Cos(ang / 57.29577951308232));
                                line.End.Y = (float)(annu.Center.Y + annu.OuterRadius * Math.Sin(ang / 57.29577951308232));
                                DrawReversibleLine(ImageViewer, line);
                            }
                            ImageViewer.Graphics.DrawArc(p, annu.Center.X - annu.InnerRadius, annu.Center.Y - annu.InnerRadius,
                                                 annu.InnerRadius * 2, annu.InnerRadius * 2, annu.StartAngle, sweep);//Draw inner arc
                            ImageViewer.Graphics.DrawArc(p, annu.Center.X - annu.OuterRadius, annu.Center.Y - annu.OuterRadius,
                                                 annu.OuterRadius * 2, annu.OuterRadius * 2, annu.StartAngle, sweep); //Draw outer arc

                            //draw arrow of thickness
                            line.Start.X = (float)(annu.Center.X + annu.InnerRadius * Math.Cos(annu.StartAngle / 57.29577951308232));
                            line.Start.Y = (float)(annu.Center.Y + annu.InnerRadius * Math.Sin(annu.StartAngle / 57.29577951308232));
                            line.End.X = (float)(annu.Center.X + annu.OuterRadius * Math.Cos(annu.StartAngle / 57.29577951308232));
                            line.End.Y = (float)(annu.Center.Y + annu.OuterRadius * Math.Sin(annu.StartAngle / 57.29577951308232));
                            // The start edge runs from inner to outer radius and gets the wider
                            // double-arrow head. IsRealArrow true makes that head 32 image units
                            // long.
                            DrawLine(ImageViewer, line, Color, true, LineContour.LineType.DoubleArrow);
                            // The end edge is built from outer to inner, with End set before
                            // Start, so its single 15° head points at the inner arc.
                            line.End.X = (float)(annu.Center.X + annu.InnerRadius * Math.Cos((annu.StartAngle + sweep) / 57.29577951308232));
                            line.End.Y = (float)(annu.Center.Y + annu.InnerRadius * Math.Sin((annu.StartAngle + sweep) / 57.29577951308232));
                            line.Start.X = (float)(annu.Center.X + annu.OuterRadius * Math.Cos((annu.StartAngle + sweep) / 57.29577951308232));
                            line.Start.Y = (float)(annu.Center.Y + annu.OuterRadius * Math.Sin((annu.StartAngle + sweep) / 57.29577951308232));
                            DrawLine(ImageViewer, line, Color, true, LineContour.LineType.Arrow);

                            if (Overlay.IsReversibleColor) //middle mark
                            {
                                // Editing marks sit at the middle angle on the mean radius, and at
                                // the center, drawn in the entry color. Example: center (0, 0),
                                // radii 10 and 20, start 0° and sweep 90° put the mark at 15 ×
                                // (cos 45°, sin 45°), about (10.6, 10.6).
                                float r = annu.StartAngle + sweep / 2;
                                PointContour cen = new PointContour()
                                {
                                    X = annu.Center.X + (annu.InnerRadius + annu.OuterRadius) / 2 * (float)Math.Cos(r / 57.29577951308232),
                                    Y = annu.Center.Y + (annu.InnerRadius + annu.OuterRadius) / 2 * (float)Math.Sin(r / 57.29577951308232)
                                };
                                DrawPoint(ImageViewer, cen, Overlay.color);
                                DrawPoint(ImageViewer, annu.Center, Overlay.color);
                            }

                            break;
                        case DrawingMode.PaintValue:    //Display fill area
                            // The fill is a pie of the outer radius, so the area inside the inner
                            // radius is filled too. It uses the entry color even in editing mode.
                            // ClosedDraw and ClosedPaint draw nothing.
                            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
                            {
                                ImageViewer.Graphics.FillPie(sb, annu.Center.X - annu.OuterRadius, annu.Center.Y - annu.OuterRadius,
                                                     annu.OuterRadius * 2, annu.OuterRadius * 2, annu.StartAngle, sweep);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Draws text text
        /// </summary>
        /// <param name="ImageViewer">Window</param>
        /// <param name="Overlay">Structure contains basic information such as color, width, and so on</param>
        internal static void DrawText(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // Text entries; obj is the anchor PointContour. The decoration flags are combined into
            // one FontStyle, the alignments become a NoClip StringFormat, and the font size is
            // divided by ZoomScale so the text keeps its screen size: FontSize 12 at ZoomScale 2
            // is 6 image units. Font and format are disposed at the end of the call.
            PointContour Poi = (PointContour)Overlay.obj;
            System.Drawing.PointF p = new System.Drawing.PointF();
            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(Overlay.color.Color))
            {
                System.Drawing.FontStyle f = System.Drawing.FontStyle.Regular; //Create enumeration to specify font style

                if (Overlay.options.TextDecoration.Bold)
                {
                    // Bold is assigned rather than OR-ed. That is equivalent here because Regular
                    // is zero and Bold is the first flag checked.
                    f = System.Drawing.FontStyle.Bold;
                }
                if (Overlay.options.TextDecoration.Italic)
                {
                    f |= System.Drawing.FontStyle.Italic;
                }
                if (Overlay.options.TextDecoration.Strikeout)
                {
                    f |= System.Drawing.FontStyle.Strikeout;
                }
                if (Overlay.options.TextDecoration.Underline)
                {
                    f |= System.Drawing.FontStyle.Underline;
                }
                // Specify the font\text alignment format
                System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoClip);
                // Horizontally, Left, Center and Right map to Near, Center and Far about the
                // anchor's x. Vertically, Bottom maps to Far, Top to Near and Baseline to Center,
                // so Baseline centers the text on the anchor rather than using the font's
                // baseline.
                switch (Overlay.options.HorizontalAlignment)
                {
                    case HorizontalTextAlignment.Left:
                        format.Alignment = System.Drawing.StringAlignment.Near;
                        break;
                    case HorizontalTextAlignment.Center:
                        format.Alignment = System.Drawing.StringAlignment.Center;
                        break;
                    case HorizontalTextAlignment.Right:
                        format.Alignment = System.Drawing.StringAlignment.Far;
                        break;
                }
                switch (Overlay.options.VerticalAlignment)
                {
                    case VerticalTextAlignment.Bottom:
                        format.LineAlignment = System.Drawing.StringAlignment.Far;
                        break;
                    case VerticalTextAlignment.Top:
                        format.LineAlignment = System.Drawing.StringAlignment.Near;
                        break;
                    case VerticalTextAlignment.Baseline:
                        format.LineAlignment = System.Drawing.StringAlignment.Center;
                        break;
                }

                System.Drawing.Font font = new System.Drawing.Font(Overlay.options.FontName, Convert.ToSingle(Overlay.options.FontSize / ImageViewer.ZoomScale), f);
                if (Overlay.options.Angle == 0)
                {
                    p.X = Poi.X;
                    p.Y = Poi.Y;
                    // Text Background
                    if (Overlay.options.BackgroundColor != Rgb32Value.TransparentColor)
                    {
                        // The background box is placed to match the alignment. With Center and
                        // Bottom, an anchor at (100, 50) and a measured size of 40 by 10, the box
                        // is (80, 40, 40, 10), centered on the point and above it. MeasureString
                        // includes some padding, so the box is slightly larger than the glyphs.
                        System.Drawing.SizeF size = ImageViewer.Graphics.MeasureString(Overlay.Text, font);   //Measure the size of the text
                        System.Drawing.RectangleF backgroundRectangle = new System.Drawing.RectangleF();
                        switch (Overlay.options.HorizontalAlignment)
                        {
                            case HorizontalTextAlignment.Left:
                                switch (Overlay.options.VerticalAlignment)
                                {
                                    case VerticalTextAlignment.Bottom:  //Bottom
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X, p.Y - size.Height, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Top:
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X, p.Y, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Baseline: //Center
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X, p.Y - size.Height / 2, size.Width, size.Height);
                                        break;
                                }
                                break;
                            case HorizontalTextAlignment.Center:
                                switch (Overlay.options.VerticalAlignment)
                                {
                                    case VerticalTextAlignment.Bottom: //Bottom
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width / 2, p.Y - size.Height, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Top:
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width / 2, p.Y, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Baseline: //Center
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width / 2, p.Y - size.Height / 2, size.Width, size.Height);
                                        break;
                                }
                                break;
                            case HorizontalTextAlignment.Right:
                                switch (Overlay.options.VerticalAlignment)
                                {
                                    case VerticalTextAlignment.Bottom:  //Bottom
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width, p.Y - size.Height, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Top:
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width, p.Y, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Baseline: //Center
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width, p.Y - size.Height / 2, size.Width, size.Height);
                                        break;
                                }
                                break;
                        }
                        // The box is filled before the string is drawn, so the text lies on top of
                        // it; its brush is disposed right after.
                        System.Drawing.SolidBrush sbb = new System.Drawing.SolidBrush(Overlay.options.BackgroundColor.Color);
                        ImageViewer.Graphics.FillRectangle(sbb, backgroundRectangle);
                        sbb.Dispose();
                    }
                    // Drawn at the anchor with the NoClip format, so the alignment decides which
                    // side of the point the text extends to.
                    ImageViewer.Graphics.DrawString(Overlay.Text, font, sb, p, format); //Draw the string with the brush at the specified location
                }
                else
                {
                    p.X = Poi.X;
                    p.Y = Poi.Y;
                    // Saving the state, translating to the anchor and rotating by Angle degrees
                    // makes the anchor both the origin and the pivot. The same alignment rules
                    // then apply in the rotated frame, and the text turns about the anchor.
                    System.Drawing.Drawing2D.GraphicsState state = ImageViewer.Graphics.Save(); //Keep the transform of the later overlays
                    ImageViewer.Graphics.TranslateTransform(p.X, p.Y); //Replacement transform matrix
                    ImageViewer.Graphics.RotateTransform(Overlay.options.Angle); //Change the drawing surface by angle degrees
                    // With the transform in place the anchor is (0, 0), so the background box and
                    // the string are placed relative to zero.
                    p.X = 0;
                    p.Y = 0;
                    // Text Background
                    if (Overlay.options.BackgroundColor != Rgb32Value.TransparentColor)
                    {
                        System.Drawing.SizeF size = ImageViewer.Graphics.MeasureString(Overlay.Text, font);     //Measure the size of the text
                        System.Drawing.RectangleF backgroundRectangle = new System.Drawing.RectangleF();
                        switch (Overlay.options.HorizontalAlignment)
                        {
                            case HorizontalTextAlignment.Left:
                                switch (Overlay.options.VerticalAlignment)
                                {
                                    case VerticalTextAlignment.Bottom: //Bottom
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X, p.Y - size.Height, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Top:
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X, p.Y, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Baseline: //Center
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X, p.Y - size.Height / 2, size.Width, size.Height);
                                        break;
                                }
                                break;
                            case HorizontalTextAlignment.Center:
                                switch (Overlay.options.VerticalAlignment)
                                {
                                    case VerticalTextAlignment.Bottom: //Bottom
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width / 2, p.Y - size.Height, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Top:
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width / 2, p.Y, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Baseline: //Center
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width / 2, p.Y - size.Height / 2, size.Width, size.Height);
                                        break;
                                }
                                break;
                            case HorizontalTextAlignment.Right:
                                switch (Overlay.options.VerticalAlignment)
                                {
                                    case VerticalTextAlignment.Bottom: //Bottom
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width, p.Y - size.Height, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Top:
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width, p.Y, size.Width, size.Height);
                                        break;
                                    case VerticalTextAlignment.Baseline: //Center
                                        backgroundRectangle = new System.Drawing.RectangleF(p.X - size.Width, p.Y - size.Height / 2, size.Width, size.Height);
                                        break;
                                }
                                break;
                        }
                        System.Drawing.SolidBrush sbb = new System.Drawing.SolidBrush(Overlay.options.BackgroundColor.Color);
                        ImageViewer.Graphics.FillRectangle(sbb, backgroundRectangle);
                        sbb.Dispose();
                    }
                    ImageViewer.Graphics.DrawString(Overlay.Text, font, sb, p, format); // Draws a string in the specified position on the drawing surface using the specified brush
                    // Restoring the saved state puts the transform back before the next entry is
                    // drawn.
                    ImageViewer.Graphics.Restore(state);
                }
                font.Dispose();
                format.Dispose();
            }
        }

        /// <summary>
        /// Draw picture
        /// </summary>
        /// <param name="ImageViewer"></param>
        /// <param name="Overlay"></param>
        internal static void DrawImage(ImageBox ImageViewer, OverlayStructure Overlay)
        {
            // obj is a RectangleF when the entry came from AddBitmap; any other obj must be a
            // RectangleContour or the cast throws. A zero Width draws the bitmap at its own size
            // at the rectangle's location; otherwise it is stretched into X, Y, Width and Height.
            // A null Bitmap makes GDI+ DrawImage throw.
            System.Drawing.RectangleF r = new System.Drawing.RectangleF();
            if (Overlay.obj is System.Drawing.RectangleF)
            {
                r = (System.Drawing.RectangleF)Overlay.obj;
            }
            else
            {
                RectangleContour rc = (RectangleContour)Overlay.obj;
                r.X = (float)rc.Left;
                r.Y = (float)rc.Top;
                r.Width = (float)rc.Width;
                r.Height = (float)rc.Height;
            }
            if (r.Width == 0)
            {
                ImageViewer.Graphics.DrawImage(Overlay.Bitmap, r.Location);
            }
            else
            {
                ImageViewer.Graphics.DrawImage(Overlay.Bitmap, r.X, r.Y, r.Width, r.Height);
            }
        }
        #endregion

        #region Calculate the color corresponding to the reverse color coordinates
        /// <summary>
        /// Samples ReversibleColor along the line in steps of one screen pixel. NoPoints is the
        /// length in screen pixels, rounded, and spacing is the image length of one step. Example:
        /// Length 10 at ZoomScale 2 gives 20 steps of 0.5, sampled at 0, 0.5 and so on up to 10: up
        /// to 21 colors, the first at Start and the last at or near End.
        /// </summary>
        private static System.Drawing.Color[] GetLineColor(ImageBox ImageViewer, LineContour Line)
        {
            float dx = Line.End.X - Line.Start.X;
            float dY = Line.End.Y - Line.Start.Y;

            int NoPoints = (int)Math.Round(Line.Length * ImageViewer.ZoomScale);

            float spacing = Line.Length / NoPoints;
            List<System.Drawing.Color> RGB = new List<System.Drawing.Color>();

            // Adding spacing as a float can stop one step short of Length, so the sample count may
            // be NoPoints or NoPoints + 1.
            for (float delta = 0; delta <= Line.Length; delta += spacing)
            {
                float factor = delta / Line.Length;
                float iXOffset = Line.Start.X + factor * dx;
                float iYOffset = Line.Start.Y + factor * dY;

                RGB.Add(ImageViewer.VisionImage.GetPixel(iXOffset, iYOffset).Color.ReversibleColor.Color);
            }

            return RGB.ToArray();
        }

        /// <summary>
        /// Paints one square per step, 1 / ZoomScale on a side (one screen pixel), centered on the
        /// sample point by subtracting half its size. The index Delta / Spacing picks the color
        /// sampled at the same step in GetLineColor, and a step with no matching color is skipped
        /// rather than drawn.
        /// </summary>
        private static void DrawLine(ImageBox ImageViewer, LineContour Line, System.Drawing.Color[] Colors)
        {
            float dx = Line.End.X - Line.Start.X;
            float dy = Line.End.Y - Line.Start.Y;

            int NoPoints = (int)Math.Round(Line.Length * ImageViewer.ZoomScale);
            float Spacing = Line.Length / NoPoints;

            for (float Delta = 0; Delta <= Line.Length; Delta += Spacing)
            {
                float Scale = (float)(1 / ImageViewer.ZoomScale);
                float Factor = Delta / Line.Length;
                float XOffset = Line.Start.X + Factor * dx - Scale / 2;
                float YOffset = Line.Start.Y + Factor * dy - Scale / 2;
                int index = (int)(Delta / Spacing);
                if (index >= 0 && index < Colors.Length)
                {
                    using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(Colors[index]))
                    {
                        ImageViewer.Graphics.FillRectangle(solidBrush, new System.Drawing.RectangleF(XOffset, YOffset, Scale, Scale));
                    }
                }
            }
        }

        /// <summary>
        /// Samples around the ellipse at about one screen pixel per step: Oval.Length times
        /// ZoomScale gives the step count, and 360 divided by that gives the angle step in degrees.
        /// Example: Length 100 at ZoomScale 1 gives 3.6° and about 101 samples from 0° to 360°. x
        /// uses sine and y cosine, so angle 0 is the bottom point (Center.X, Center.Y + Height / 2)
        /// and the angles run counterclockwise on screen.
        /// </summary>
        private static System.Drawing.Color[] GetOvalColor(ImageBox ImageViewer, OvalContour Oval)
        {
            float LengthOfLine = (float)(Oval.Length * ImageViewer.ZoomScale);
            float AngleIncrement = 360 / LengthOfLine;
            List<System.Drawing.Color> RGB = new List<System.Drawing.Color>();
            for (float Angle = 0; Angle <= 360; Angle += AngleIncrement)
            {
                float x = (Oval.Center.X + Oval.Width / 2 * (float)Math.Sin(Angle / 57.29577951308232));
                float y = Oval.Center.Y + Oval.Height / 2 * (float)Math.Cos(Angle / 57.29577951308232);

                RGB.Add(ImageViewer.VisionImage.GetPixel(x, y).Color.ReversibleColor.Color);
            }

            return RGB.ToArray();
        }
        /// <summary>
        /// Walks the same angles as GetOvalColor and paints the color at index Angle /
        /// AngleIncrement. Both must be called with the same oval and ZoomScale for the indices to
        /// match.
        /// </summary>
        private static void DrawOval(ImageBox ImageViewer, OvalContour Oval, System.Drawing.Color[] Colors)
        {
            float LengthOfLine = (float)(Oval.Length * ImageViewer.ZoomScale);
            float AngleIncrement = 360 / LengthOfLine;
            for (float Angle = 0; Angle <= 360; Angle += AngleIncrement)
            {
                float Scale = (float)(1 / ImageViewer.ZoomScale);
                float x = (Oval.Center.X + Oval.Width / 2 * (float)Math.Sin(Angle / 57.29577951308232)) - Scale / 2;
                float y = Oval.Center.Y + Oval.Height / 2 * (float)Math.Cos(Angle / 57.29577951308232) - Scale / 2;

                using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(Colors[(int)(Angle / AngleIncrement)]))
                {
                    ImageViewer.Graphics.FillRectangle(solidBrush, new System.Drawing.RectangleF(x, y, Scale, Scale));
                }
            }
        }

        /// <summary>
        /// Same scheme as GetOvalColor along a circular arc. The angle step is SweepAngle divided
        /// by the arc's length in screen pixels, starting at StartAngle, with x by cosine and y by
        /// sine as in GDI+ DrawArc. Example: SweepAngle 90° over 50 screen pixels gives steps of
        /// 1.8° and about 51 samples.
        /// </summary>
        private static System.Drawing.Color[] GetArcColor(ImageBox ImageViewer, ArcContour Arc)
        {
            float LengthOfLine = (float)(Arc.Length * ImageViewer.ZoomScale);
            float AngleIncrement = Arc.SweepAngle / LengthOfLine;
            List<System.Drawing.Color> RGB = new List<System.Drawing.Color>();
            for (float Angle = Arc.StartAngle; Angle <= Arc.StartAngle + Arc.SweepAngle; Angle += AngleIncrement)
            {
                float x = (Arc.Center.X + Arc.Radius * (float)Math.Cos(Angle / 57.29577951308232));
                float y = Arc.Center.Y + Arc.Radius * (float)Math.Sin(Angle / 57.29577951308232);

                RGB.Add(ImageViewer.VisionImage.GetPixel(x, y).Color.ReversibleColor.Color);
            }
            return RGB.ToArray();
        }

        /// <summary>
        /// The index (Angle − StartAngle) / AngleIncrement matches the sample GetArcColor took at
        /// the same angle, so both must use the same arc and ZoomScale.
        /// </summary>
        private static void DrawArc(ImageBox ImageViewer, ArcContour Arc, System.Drawing.Color[] Colors)
        {
            float LengthOfLine = (float)(Arc.Length * ImageViewer.ZoomScale);
            float AngleIncrement = Arc.SweepAngle / LengthOfLine;
            for (float Angle = Arc.StartAngle; Angle <= Arc.StartAngle + Arc.SweepAngle; Angle += AngleIncrement)
            {
                float Scale = (float)(1 / ImageViewer.ZoomScale);
                float x = Arc.Center.X + Arc.Radius * (float)Math.Cos(Angle / 57.29577951308232) - Scale / 2;
                float y = Arc.Center.Y + Arc.Radius * (float)Math.Sin(Angle / 57.29577951308232) - Scale / 2;
                using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(Colors[(int)((Angle - Arc.StartAngle) / AngleIncrement)]))
                {
                    ImageViewer.Graphics.FillRectangle(solidBrush, new System.Drawing.RectangleF(x, y, Scale, Scale));
                }
            }
        }
        /// <summary>
        /// Like GetArcColor, but center, radius, startAng, sweepAngle and arcLength come from
        /// Arc.Info. Each sample uses that one radius, so the editing look follows a circle even
        /// for a Center-type Arc1 whose plain drawing is a spiral.
        /// </summary>
        private static System.Drawing.Color[] GetArc1Color(ImageBox ImageViewer, Arc1Contour Arc)
        {
            Arc1Contour.ArcInfo ab = Arc.Info;
            float LengthOfLine = (float)(ab.arcLength * ImageViewer.ZoomScale);
            float AngleIncrement = ab.sweepAngle / LengthOfLine;
            List<System.Drawing.Color> RGB = new List<System.Drawing.Color>();
            for (float Angle = ab.startAng; Angle <= ab.startAng + ab.sweepAngle; Angle += AngleIncrement)
            {
                float x = (float)(ab.center.X + ab.radius * Math.Cos(Angle / 57.29577951308232));
                float y = (float)(ab.center.Y + ab.radius * Math.Sin(Angle / 57.29577951308232));

                RGB.Add(ImageViewer.VisionImage.GetPixel(x, y).Color.ReversibleColor.Color);
            }
            return RGB.ToArray();
        }

        /// <summary>
        /// Paints the Arc1 samples with the same stepping. Arc.Info is read again here, so it must
        /// give the same values as in GetArc1Color for the colors to line up with their dots.
        /// </summary>
        private static void DrawArc1(ImageBox ImageViewer, Arc1Contour Arc, System.Drawing.Color[] Colors)
        {
            Arc1Contour.ArcInfo ab = Arc.Info;
            float LengthOfLine = (float)(ab.arcLength * ImageViewer.ZoomScale);
            float AngleIncrement = ab.sweepAngle / LengthOfLine;
            for (float Angle = ab.startAng; Angle <= ab.startAng + ab.sweepAngle; Angle += AngleIncrement)
            {
                float Scale = (float)(1 / ImageViewer.ZoomScale);
                float x = (float)(ab.center.X + ab.radius * Math.Cos(Angle / 57.29577951308232)) - Scale / 2;
                float y = (float)(ab.center.Y + ab.radius * Math.Sin(Angle / 57.29577951308232)) - Scale / 2;
                using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(Colors[(int)((Angle - ab.startAng) / AngleIncrement)]))
                {
                    ImageViewer.Graphics.FillRectangle(solidBrush, new System.Drawing.RectangleF(x, y, Scale, Scale));
                }
            }
        }
        #endregion
    }
}
