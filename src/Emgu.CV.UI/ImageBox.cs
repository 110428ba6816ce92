/*
 * Shows the image of a VisionImage scaled by ZoomScale, with the default overlay, the other
 * overlays and then each ROI contour drawn over it, and routes mouse events to static handlers of
 * the contour classes, chosen by contour type. A press does one of four things: it starts dragging
 * a contour with IsScope set, it ends a point-by-point shape on a double click, it continues the
 * shape being added, or it starts a new shape with DrawingTool. The handlers receive this box and
 * read its ImagePosition, ImagePositionOffset and Graphics, all in image coordinates; Graphics is
 * set only while OnPaint runs. The cached bitmap is dropped whenever the image changes and is
 * rebuilt on the next paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Emgu.CV.Structure;
using Emgu.CV.UI.Overlay;
using Emgu.CV.UI.ROI;

namespace Emgu.CV.UI
{
    /// <summary>
    /// Shows a VisionImage with its overlays, and lets the user draw and edit ROI shapes with the mouse
    /// </summary>
    public class ImageBox : Control
    {
        /// <summary>
        /// Only the VisionImage setter assigns this, so the ImageChanged and OverlaysChanged
        /// subscriptions always follow the current image.
        /// </summary>
        private VisionImage visionImage;
        /// <summary>
        /// A bitmap copy of Image, made on the first paint and disposed whenever the image changes,
        /// so the conversion runs once per image rather than on every paint.
        /// </summary>
        private Bitmap bitmap;
        /// <summary>
        /// Screen pixels per image pixel. At 2, each image pixel covers 2×2 screen pixels.
        /// </summary>
        private double zoomScale = 1;
        /// <summary>
        /// Index in Roi.Items of the contour being dragged, or -1. It is set by a left press on an
        /// IsScope contour and reset on release, so every move in between goes to
        /// MouseMoveSelection for that contour.
        /// </summary>
        private int dragIndex = -1;
        internal int FreehandLineNum;

        public ImageBox()
        {
            // Each paint redraws the image, the overlays and the contours in full; double
            // buffering keeps that from flickering.
            DoubleBuffered = true;
            Roi = new ViewerRoi(this);
        }

        public delegate void RoiChangedEventHandler(Contour contour, Contour.ContoursChangedAction action);

        /// <summary>
        /// A contour of the ROI was added, changed or removed, or the ROI was cleared (contour null then)
        /// </summary>
        public event RoiChangedEventHandler RoiChanged;

        public ViewerRoi Roi { get; }

        /// <summary>
        /// The shape that the mouse draws; null draws none
        /// </summary>
        public Contour.ContourType? DrawingTool { get; set; }

        public VisionImage VisionImage
        {
            get { return visionImage; }
            set
            {
                // Unsubscribing from the old image stops its later changes from repainting this
                // box.
                if (visionImage != null)
                {
                    visionImage.ImageChanged -= VisionImage_ImageChanged;
                    visionImage.Overlays.OverlaysChanged -= Overlays_OverlaysChanged;
                }
                visionImage = value;
                if (visionImage != null)
                {
                    visionImage.ImageChanged += VisionImage_ImageChanged;
                    visionImage.Overlays.OverlaysChanged += Overlays_OverlaysChanged;
                }
                // This also runs when the value is null, so the old image's bitmap is always
                // disposed and the box is repainted empty.
                VisionImage_ImageChanged(value);
            }
        }

        /// <summary>
        /// The image shown, null when there is none
        /// </summary>
        public Image<Bgr, byte> Image => visionImage?.Image;

        public double ZoomScale
        {
            get { return zoomScale; }
            set
            {
                // ToImage divides by this value, so a zoom of 0 turns every mouse position into
                // infinite or NaN coordinates.
                zoomScale = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The graphics of the paint in progress, in image coordinates; null outside it
        /// </summary>
        public Graphics Graphics { get; private set; }

        /// <summary>
        /// The mouse position in image coordinates
        /// </summary>
        public PointF ImagePosition { get; private set; }

        /// <summary>
        /// The position of the last step of a drag, in image coordinates
        /// </summary>
        public PointF ImagePositionOffset { get; set; }

        internal void OnRoiChanged(Contour contour, Contour.ContoursChangedAction action)
        {
            // Invalidate only queues a repaint, so RoiChanged handlers run before the new drawing
            // appears.
            Invalidate();
            RoiChanged?.Invoke(contour, action);
        }

        private void VisionImage_ImageChanged(VisionImage sender)
        {
            // The next OnPaint rebuilds the bitmap from Image. Until then, nothing holds the old
            // pixels.
            bitmap?.Dispose();
            bitmap = null;
            Invalidate();
        }

        private void Overlays_OverlaysChanged(Overlay.Overlay sender)
        {
            // Overlays are drawn fresh on every paint, so a repaint is enough and the cached
            // bitmap stays valid.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Image is null whenever visionImage is null, so this check also protects the use of
            // visionImage further down.
            if (Image == null)
                return;
            if (bitmap == null)
                bitmap = Image.ToBitmap();
            // The scale, interpolation and pixel-offset changes below are undone by the Restore in
            // finally, so later painting of the control is unaffected.
            GraphicsState state = e.Graphics.Save();
            // From here on, everything draws in image coordinates. At zoom 2, an overlay point at
            // (10, 5) lands on screen at (20, 10).
            e.Graphics.ScaleTransform((float)zoomScale, (float)zoomScale);
            // When zoomed in, each image pixel shows as a sharp block instead of being blended
            // with its neighbours.
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            // With nearest-neighbour scaling, the half-pixel offset makes the blocks start on
            // pixel edges instead of shifting the image by half a pixel.
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            // The explicit width and height draw the bitmap at its pixel size, not at the size its
            // DPI would give.
            e.Graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            // The offset is reset before the overlays and contours so that their lines and text
            // are not shifted by half a pixel.
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Default;
            // Overlay and contour drawing reads this property, so it must be set before those
            // calls and cleared afterwards.
            Graphics = e.Graphics;
            try
            {
                // The default overlay is drawn first and the ROI contours last, so contours appear
                // above every overlay.
                visionImage.Overlays.Default.Draw(this);
                foreach (Overlay.Overlay overlay in visionImage.Overlays)
                    overlay.Draw(this);
                foreach (Contour contour in Roi.Items)
                    Roi.Draw(this, contour);
            }
            finally
            {
                // The paint event's Graphics is not valid after the event, so the property must
                // not keep it.
                Graphics = null;
                e.Graphics.Restore(state);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The position is updated for every button, even when the press is otherwise ignored.
            ImagePosition = ToImage(e.Location);
            if (e.Button != MouseButtons.Left || Image == null)
                return;
            // While a shape is being added, no contour is picked for dragging, so the clicks keep
            // going to the new shape.
            int selected = Roi.IsAdding ? -1 : Roi.Items.FindIndex(c => c.IsScope);
            Contour adding = Roi.Items.Find(c => c.IsAdding);
            // The branches are checked in order: drag, end on double click, continue adding, start
            // a new shape. A double click on a polygon first adds a point (Clicks is 1 on the
            // first press), then ends the shape on the second press, where Clicks is 2.
            if (selected >= 0)
            {
                dragIndex = selected;
                // The drag starts from the press point.
                ImagePositionOffset = ImagePosition;
                MouseDownSelection(Roi.Items[selected].Type, selected);
            }
            else if (e.Clicks > 1 && Roi.IsAdding)
                EndAdding();
            else if (Roi.IsAdding && adding != null)
                MouseDown(adding.Type);
            else if (DrawingTool != null)
                MouseDown(DrawingTool.Value);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ImagePosition = ToImage(e.Location);
            if (Image == null)
                return;
            Contour adding = Roi.Items.Find(c => c.IsAdding);
            // A running drag takes every move, even when the mouse has left the contour.
            if (dragIndex >= 0)
                MouseMoveSelection(Roi.Items[dragIndex].Type, dragIndex);
            else if (Roi.IsAdding && adding != null)
                MouseMove(adding.Type);
            else if (!Roi.IsAdding)
            {
                // A shape hovered until now is repainted plain when the mouse has left it
                bool onRefresh = Roi.Items.Exists(c => c.IsScope);
                // The cursor goes back to the default on each move. A cursor set by a CheckEx
                // handler lasts only while a handler sets it again.
                Cursor = Cursors.Default;
                // Every contour is checked in list order, each by the handler for its type, and
                // each may set onRefresh through ref.
                for (int i = 0; i < Roi.Count; i++)
                    CheckEx(Roi.Items[i].Type, i, ImagePosition, ref onRefresh);
                // The box repaints only when a contour was or has become IsScope, which avoids a
                // full redraw on every mouse move.
                if (onRefresh)
                    Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ImagePosition = ToImage(e.Location);
            Contour adding = Roi.Items.Find(c => c.IsAdding);
            // A release after a drag only clears the index, without any MouseUp handler. This does
            // not depend on Image, so a drag still ends if the image was removed during it.
            if (dragIndex >= 0)
                dragIndex = -1;
            else if (Image != null && Roi.IsAdding && adding != null)
                MouseUp(adding.Type);
        }

        private PointF ToImage(Point point)
        {
            // No scroll offset is applied, because the image is drawn at the origin. At zoom 2,
            // screen point (30, 10) maps to image point (15, 5).
            return new PointF((float)(point.X / zoomScale), (float)(point.Y / zoomScale));
        }

        /// <summary>
        /// Ends a shape that each click adds a point to, without the point that followed the mouse
        /// </summary>
        private void EndAdding()
        {
            Contour adding = Roi.Items.Find(c => c.IsAdding);
            // The Roi flag is cleared even when no contour is marked as adding, so the box never
            // stays stuck in adding mode.
            Roi.IsAdding = false;
            if (adding == null)
                return;
            adding.IsAdding = false;
            // The last point is dropped only when more than two points exist. For example, clicks
            // A, B, C with a moving point D leave A, B, C, while A and a moving B keep both
            // points.
            if (adding.Shape is OpenClosedContour shape && shape.Points.Count > 2)
                shape.Points.RemoveAt(shape.Points.Count - 1);
            // Ending a shape is reported as a Change of that contour.
            OnRoiChanged(adding, Contour.ContoursChangedAction.Change);
        }

        private void MouseDown(Contour.ContourType type)
        {
            // Point and FreehandLine are among the types that start on a press; Positioning has no
            // case, so pressing with it does nothing. A new ContourType needs a case in each of
            // these switches where it should react.
            switch (type)
            {
                case Contour.ContourType.Point: PointContour.MouseDown(this); break;
                case Contour.ContourType.Line: LineContour.MouseDown(this); break;
                case Contour.ContourType.Polyline: PolylineContour.MouseDown(this); break;
                case Contour.ContourType.Polygon: PolygonContour.MouseDown(this); break;
                case Contour.ContourType.Curve: CurveContour.MouseDown(this); break;
                case Contour.ContourType.Rectangle: RectangleContour.MouseDown(this); break;
                case Contour.ContourType.RotatedRectangle: RotatedRectangleContour.MouseDown(this); break;
                case Contour.ContourType.Arc: ArcContour.MouseDown(this); break;
                case Contour.ContourType.Arc1: Arc1Contour.MouseDown(this); break;
                case Contour.ContourType.Oval: OvalContour.MouseDown(this); break;
                case Contour.ContourType.Annulus: AnnulusContour.MouseDown(this); break;
                case Contour.ContourType.FreehandRegion: FreehandRegionContour.MouseDown(this); break;
                case Contour.ContourType.FreehandLine: FreehandLineContour.MouseDown(this); break;
            }
        }

        private void MouseMove(Contour.ContourType type)
        {
            // Point and Positioning have no case here: a Point needs no moves while being added.
            switch (type)
            {
                case Contour.ContourType.Line: LineContour.MouseMove(this); break;
                case Contour.ContourType.Polyline: PolylineContour.MouseMove(this); break;
                case Contour.ContourType.Polygon: PolygonContour.MouseMove(this); break;
                case Contour.ContourType.Curve: CurveContour.MouseMove(this); break;
                case Contour.ContourType.Rectangle: RectangleContour.MouseMove(this); break;
                case Contour.ContourType.RotatedRectangle: RotatedRectangleContour.MouseMove(this); break;
                case Contour.ContourType.Arc: ArcContour.MouseMove(this); break;
                case Contour.ContourType.Arc1: Arc1Contour.MouseMove(this); break;
                case Contour.ContourType.Oval: OvalContour.MouseMove(this); break;
                case Contour.ContourType.Annulus: AnnulusContour.MouseMove(this); break;
                case Contour.ContourType.FreehandRegion: FreehandRegionContour.MouseMove(this); break;
                case Contour.ContourType.FreehandLine: FreehandLineContour.MouseMove(this); break;
            }
        }

        private void MouseUp(Contour.ContourType type)
        {
            // Only shapes drawn by dragging are finished on release; point-by-point shapes such as
            // Line, Polyline, Polygon and Curve get no release handler.
            switch (type)
            {
                case Contour.ContourType.Rectangle: RectangleContour.MouseUp(this); break;
                case Contour.ContourType.RotatedRectangle: RotatedRectangleContour.MouseUp(this); break;
                case Contour.ContourType.Arc: ArcContour.MouseUp(this); break;
                case Contour.ContourType.Arc1: Arc1Contour.MouseUp(this); break;
                case Contour.ContourType.Oval: OvalContour.MouseUp(this); break;
                case Contour.ContourType.Annulus: AnnulusContour.MouseUp(this); break;
                case Contour.ContourType.FreehandRegion: FreehandRegionContour.MouseUp(this); break;
                case Contour.ContourType.FreehandLine: FreehandLineContour.MouseUp(this); break;
            }
        }

        private void MouseDownSelection(Contour.ContourType type, int i)
        {
            // Only these types react to a press at the start of a drag. Every other type goes
            // straight to MouseMoveSelection on the following moves.
            switch (type)
            {
                case Contour.ContourType.Rectangle: RectangleContour.MouseDownSelection(this, i); break;
                case Contour.ContourType.RotatedRectangle: RotatedRectangleContour.MouseDownSelection(this, i); break;
                case Contour.ContourType.Arc: ArcContour.MouseDownSelection(this, i); break;
                case Contour.ContourType.Arc1: Arc1Contour.MouseDownSelection(this, i); break;
                case Contour.ContourType.Oval: OvalContour.MouseDownSelection(this, i); break;
                case Contour.ContourType.Annulus: AnnulusContour.MouseDownSelection(this, i); break;
                case Contour.ContourType.FreehandRegion: FreehandRegionContour.MouseDownSelection(this, i); break;
            }
        }

        private void MouseMoveSelection(Contour.ContourType type, int i)
        {
            switch (type)
            {
                // Every contour type, including Positioning, can be dragged.
                case Contour.ContourType.Positioning: PositioningContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Point: PointContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Line: LineContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Polyline: PolylineContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Polygon: PolygonContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Curve: CurveContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Rectangle: RectangleContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.RotatedRectangle: RotatedRectangleContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Arc: ArcContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Arc1: Arc1Contour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Oval: OvalContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.Annulus: AnnulusContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.FreehandRegion: FreehandRegionContour.MouseMoveSelection(this, i); break;
                case Contour.ContourType.FreehandLine: FreehandLineContour.MouseMoveSelection(this, i); break;
            }
        }

        private void CheckEx(Contour.ContourType type, int i, PointF point, ref bool onRefresh)
        {
            // Every type, including Positioning, can be checked under the mouse.
            switch (type)
            {
                case Contour.ContourType.Positioning: PositioningContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Point: PointContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Line: LineContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Polyline: PolylineContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Polygon: PolygonContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Curve: CurveContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Rectangle: RectangleContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.RotatedRectangle: RotatedRectangleContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Arc: ArcContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Arc1: Arc1Contour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Oval: OvalContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.Annulus: AnnulusContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.FreehandRegion: FreehandRegionContour.CheckEx(this, i, point, ref onRefresh); break;
                case Contour.ContourType.FreehandLine: FreehandLineContour.CheckEx(this, i, point, ref onRefresh); break;
            }
        }
    }
}
