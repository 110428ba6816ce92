/*
 * Wraps drawing shapes as editable region-of-interest contours for an image overlay. A Contour
 * stores its Shape inside an OverlayStructure as the overlay's obj, so that structure holds both
 * the shape and the color, and the Shape and Color properties read back from it. The constructor
 * sorts the shape by runtime type into both a ContourType and an overlay DrawType. BackColor
 * samples the image under the shape. Roi groups contours in a list and points obj at the first
 * contour's shape when it is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Emgu.CV.UI.Overlay;
using static Emgu.CV.UI.Overlay.Overlay;

namespace Emgu.CV.UI.ROI
{
    [Serializable]
    public sealed class Contour
    {
        public enum ContourType
        {
            Point,
            Line,
            Polyline,
            Polygon,
            Curve,
            Rectangle,
            RotatedRectangle,
            Arc,
            Arc1,
            Oval,
            Annulus,
            FreehandRegion,
            FreehandLine,
            Positioning
        }

        private readonly ContourType TypeT;

        public OverlayStructure EditObj;
        internal bool IsEdit;
        internal bool IsAdding;

        public Contour(Shape shape)
        {
            EditObj = new OverlayStructure(Color) { obj = shape };
            // The tests run in order and the first match sets both types. If one of these classes
            // derives from another, the earlier test wins. A shape that matches no branch leaves
            // TypeT at its default, Point, and leaves EditObj.Type as the OverlayStructure
            // constructor set it.
            if (shape is PositioningContour)
            {
                TypeT = ContourType.Positioning;
                EditObj.Type = DrawType.Positioning;
            }
            else if (shape is PointContour)
            {
                TypeT = ContourType.Point;
                EditObj.Type = DrawType.Point;
            }
            else if (shape is LineContour)
            {
                TypeT = ContourType.Line;
                EditObj.Type = DrawType.Line;
            }
            else if (shape is PolylineContour)
            {
                TypeT = ContourType.Polyline;
                EditObj.Type = DrawType.Polyline;
            }
            else if (shape is PolygonContour)
            {
                TypeT = ContourType.Polygon;
                EditObj.Type = DrawType.Polygon;
            }
            else if (shape is CurveContour)
            {
                TypeT = ContourType.Curve;
                EditObj.Type = DrawType.Curve;
            }
            else if (shape is RectangleContour)
            {
                TypeT = ContourType.Rectangle;
                EditObj.Type = DrawType.Rectangle;
            }
            else if (shape is RotatedRectangleContour)
            {
                TypeT = ContourType.RotatedRectangle;
                EditObj.Type = DrawType.RotatedRectangle;
            }
            else if (shape is ArcContour)
            {
                TypeT = ContourType.Arc;
                EditObj.Type = DrawType.Arc;
            }
            else if (shape is Arc1Contour)
            {
                TypeT = ContourType.Arc1;
                EditObj.Type = DrawType.Arc1;
            }
            else if (shape is OvalContour)
            {
                TypeT = ContourType.Oval;
                EditObj.Type = DrawType.Oval;
            }
            else if (shape is AnnulusContour)
            {
                TypeT = ContourType.Annulus;
                EditObj.Type = DrawType.Annulus;
            }
            else if (shape is FreehandRegionContour)
            {
                TypeT = ContourType.FreehandRegion;
                // Freehand regions are drawn as Curve and freehand lines as Polyline. Only
                // ContourType keeps the freehand distinction.
                EditObj.Type = DrawType.Curve;
            }
            else if (shape is FreehandLineContour)
            {
                TypeT = ContourType.FreehandLine;
                EditObj.Type = DrawType.Polyline;
            }
        }

        /// <summary>
        /// Forwards to EditObj.color. The setter writes only when the new value differs from the
        /// stored one.
        /// </summary>
        public Rgb32Value Color
        {
            get { return EditObj.color; }
            set
            {
                if (EditObj.color != value)
                {
                    EditObj.color = value;
                }
            }
        }

        /// <summary>
        /// A point returns the single pixel under it, and a line averages the pixels along it.
        /// Every other handled shape converts to an ROI and averages the pixels that GetPixels
        /// returns. Curve and Positioning shapes have no branch, so they fall through to
        /// BlackColor.
        /// </summary>
        public Rgb32Value BackColor(VisionImage Image)
        {
            if (Shape is PointContour plC) return Image.GetPixel(plC).Color;

            if (Shape is LineContour LiC)
            {
                var Pixels = Image.GetLinePixels(LiC);
                return Pixels.Average;
            }

            if (Shape is PolylineContour PrC)
            {
                var Pixels = Image.GetPixels(PrC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is PolygonContour PgC)
            {
                var Pixels = Image.GetPixels(PgC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is RectangleContour RcC)
            {
                var Pixels = Image.GetPixels(RcC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is RotatedRectangleContour RRcC)
            {
                var Pixels = Image.GetPixels(RRcC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is ArcContour ArC)
            {
                var Pixels = Image.GetPixels(ArC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is Arc1Contour A1C)
            {
                var Pixels = Image.GetPixels(A1C.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is OvalContour OvC)
            {
                var Pixels = Image.GetPixels(OvC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is AnnulusContour AnC)
            {
                var Pixels = Image.GetPixels(AnC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is FreehandRegionContour FRC)
            {
                var Pixels = Image.GetPixels(FRC.ConvertToRoi());
                return Pixels.Average;
            }

            if (Shape is FreehandLineContour FLC)
            {
                var Pixels = Image.GetPixels(FLC.ConvertToRoi());
                return Pixels.Average;
            }
            return Rgb32Value.BlackColor;
        }

        public bool IsExternal { get; set; }

        /// <summary>
        /// Casts the overlay's obj on each read. If obj is later set to a non-null object that is
        /// not a Shape, the cast throws InvalidCastException.
        /// </summary>
        public Shape Shape { get { return (Shape)EditObj.obj; } }

        /// <summary>
        /// TypeT is readonly and set only in the constructor, so this value does not follow later
        /// changes to EditObj.obj.
        /// </summary>
        public ContourType Type { get { return TypeT; } }

        /// <summary>
        /// True when the overlay structure's PosNum is positive; zero or negative gives false.
        /// </summary>
        internal bool IsScope { get { return EditObj.PosNum > 0; } }

        public enum ContoursChangedAction
        {
            Add,

            Remove,

            Change,

            Clear
        }
    }

    /// <summary>
    /// A list of contours plus obj, a copy of the first contour's shape taken at construction.
    /// Later changes to Items do not update obj.
    /// </summary>
    [Serializable]
    public class Roi
    {
        public Shape obj;
        public Color Color;
        internal bool Choose;
        /// <summary>
        /// Leaves Items null. Count and the indexer throw NullReferenceException until Items is
        /// assigned.
        /// </summary>
        internal Roi() { Choose = false; }
        public List<Contour> Items;
        /// <summary>
        /// Builds a one-contour region, so obj and Items[0].Shape refer to the same shape.
        /// </summary>
        public Roi(Shape shape)
        {
            Contour C = new Contour(shape);
            Items = new List<Contour> { C };
            obj = Items[0].Shape;
        }

        /// <summary>
        /// Creates a new list, so adding or removing contours does not touch the source Roi. The
        /// Contour objects themselves are shared references. When the source is empty, obj stays
        /// null.
        /// </summary>
        public Roi(Roi Roi)
        {
            Items = new List<Contour>();
            if (Roi.Items.Count > 0)
            {
                Items.AddRange(Roi.Items);
                obj = Items[0].Shape;
            }
        }

        /// <summary>
        /// Read-only access into Items. An out-of-range index throws ArgumentOutOfRangeException
        /// from the list.
        /// </summary>
        public Contour this[int index]
        {
            get { return Items[index]; }
        }

        public int Count { get { return Items.Count; } }
    }
}
