/*
 * Describes a freehand region as an ordered list of PointContour points recorded while the mouse
 * is dragged, and holds the static mouse handlers that draw and edit it in an ImageBox's Roi.
 * MouseDown starts a one-point region, MouseMove appends the cursor position on every move event
 * with no thinning, and MouseUp ends the addition. For an existing region, CheckEx stores a handle
 * code in EditObj.PosNum, which MouseMoveSelection uses to drag the whole region (1) or one point
 * (n ≥ 2, point n - 2). MouseDownSelection leaves everything as it is, and changes are reported
 * through View.OnRoiChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static Emgu.CV.UI.ROI.Contour;
using System.Xml.Serialization;


namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// This class contains the parameters to create a freehand region.
    /// </summary>
    [Serializable]
    public sealed class FreehandRegionContour : ClosedContour
    {
        /// <summary>
        /// FreehandRegion's position type. Used by mouse functions.
        /// </summary>
        public enum PosType
        {
            /// <summary>
            /// None.
            /// </summary>
            None = 0,
            /// <summary>
            /// FreehandRegion's intiail point.
            /// </summary>
            FreehandRegion = 1
        }

        /// <summary>
        /// Return a freehand region object.
        /// </summary>
        public FreehandRegionContour() : base() { Points.Clear(); }
        /// <summary>
        /// Return a freehand region object.
        /// </summary>
        /// <param name="Points">A PointContour array that contains the coor of every points that consist of the FreehandRegion. The order is the same as that of array.</param>
        public FreehandRegionContour(PointContour[] Points)
        {
            // An empty array leaves Points as the base constructor set it. Otherwise the caller's
            // PointContour objects are stored, not copied, so changing them changes the region; a
            // null array throws on Length.
            if (Points.Length != 0)
            {
                this.Points.Clear();
                this.Points.AddRange(Points);
            }
        }
        /// <summary>
        /// Return a FreehandRegion object.
        /// </summary>
        /// <param name="FreehandRegion">Copy.</param>
        public FreehandRegionContour(FreehandRegionContour FreehandRegion)
        {
            // Copies each point with new PointContour(p), so the new region shares no points with
            // the source.
            Points.Clear();
            Points.AddRange(FreehandRegion.Points.ConvertAll(p => new PointContour(p)));
        }

        /// <summary>
        /// Shifts every point by the same offset, keeping the region's outline.
        /// </summary>
        public override void Move(float dx, float dy)
        {
            if (Points.Count > 0)
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i].X += dx; Points[i].Y += dy;
                }
            }
        }

        /// <summary>
        /// Puts the first point at (dx,dy) and keeps the other points' offsets from it. Example:
        /// (2,2),(6,2),(4,5) with MoveTo(0,0) becomes (0,0),(4,0),(2,3).
        /// </summary>
        public override void MoveTo(float dx, float dy)
        {
            int n = Points.Count;
            if (n == 0)
                return;
            else if (n == 1)
            {
                Points[0].X = dx; Points[0].Y = dy;
            }
            else
            {
                // The first point's old position is saved because it is overwritten at i = 0 while
                // the later offsets are measured from where it was.
                float xe = Points[0].X;
                float ye = Points[0].Y;
                for (int i = 0; i < Points.Count; i++)
                {
                    if (i == 0)
                    {
                        Points[i].X = dx; Points[i].Y = dy;
                    }
                    else
                    {
                        Points[i].X = dx + (Points[i].X - xe);
                        Points[i].Y = dy + (Points[i].Y - ye);
                    }
                }
            }
        }

        /// <summary>
        /// A deep copy through the copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new FreehandRegionContour(this);
        }

        public override string ToString()
        {
            return "FreehandRegion";
        }

        /// <summary>
        /// A region starts only with an image loaded and no addition running; the press position
        /// becomes its first point.
        /// </summary>
        internal static void MouseDown(Emgu.CV.UI.ImageBox View)
        {
            if (View.Image != null)
            {
                if (!View.Roi.IsAdding)
                {
                    PointF ImagePoint = View.ImagePosition;
                    //The first point is added.
                    PointContour TempPoint = new PointContour(ImagePoint.X, ImagePoint.Y, PointContour.PointSymbolType.Cross);
                    FreehandRegionContour FreehandRegion = new FreehandRegionContour();
                    FreehandRegion.Points.Add(TempPoint);
                    View.Roi.Add(FreehandRegion); //Add the freehand region to ROI.
                    //Distinguish showing objects.
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    View.Roi.IsAdding = true;
                }
            }
        }

        /// <summary>
        /// Records nothing, not even InitPoint, so MouseMoveSelection works from the cursor alone.
        /// </summary>
        internal static void MouseDownSelection(Emgu.CV.UI.ImageBox View, int i)
        {
        }

        /// <summary>
        /// Clears both adding flags; the region keeps every point recorded so far.
        /// </summary>
        internal static void MouseUp(Emgu.CV.UI.ImageBox View)
        {
            if (View.Roi.IsAdding)
            {
                View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
                View.Roi.IsAdding = false;
            }
        }

        /// <summary>
        /// Only the first item flagged as adding is examined; if it is not a freehand region the
        /// loop stops.
        /// </summary>
        internal static void MouseMove(Emgu.CV.UI.ImageBox View)
        {
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding)
                {
                    if (View.Roi.Items[i].Type != ContourType.FreehandRegion)
                        break;
                    FreehandRegionContour FreehandRegion = (FreehandRegionContour)View.Roi.Items[i].EditObj.obj;
                    PointF imagePoint = View.ImagePosition;
                    PointContour ImagePoint = new PointContour(imagePoint.X, imagePoint.Y, PointContour.PointSymbolType.Cross);
                    // A point is added on every move event, so a drag of 200 moves adds 200
                    // points, unlike FreehandLineContour, which keeps one move in ten.
                    FreehandRegion.Points.Add(ImagePoint);
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                }
            }
        }

        /// <summary>
        /// PosNum 1 drags the whole region through MoveTo, its first point landing on the cursor;
        /// PosNum n ≥ 2 replaces point n - 2 with a new Cross point at the cursor; 0 does nothing.
        /// </summary>
        internal static void MouseMoveSelection(Emgu.CV.UI.ImageBox View, int i)
        {
            if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.FreehandRegion)
            {
                PointF imagePoint = View.ImagePosition;
                View.Roi.Items[i].Shape.MoveTo(imagePoint.X, imagePoint.Y);
                View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
            }
            else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.FreehandRegion)
            {
                FreehandRegionContour FreehandRegion = (FreehandRegionContour)View.Roi.Items[i].EditObj.obj;
                PointF imagePoint = View.ImagePosition;
                FreehandRegion.Points[View.Roi.Items[i].EditObj.PosNum - 2] = new PointContour(imagePoint.X, imagePoint.Y, PointContour.PointSymbolType.Cross);
                View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
            }
        }

        /// <summary>
        /// Stores the handle code from Roi.CheckDistance in PosNum: 1 shows a move cursor, higher
        /// values a cross, and both ask for a refresh. Other codes leave the cursor and OnRefresh
        /// alone. Returns the item's IsScope flag.
        /// </summary>
        internal static bool CheckEx(Emgu.CV.UI.ImageBox View, int i, PointF Point, ref bool OnRefresh)
        {
            //Adsorption effect
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);

            if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.FreehandRegion)
            {
                View.Cursor = Cursors.SizeAll;
                OnRefresh = true;
            }
            else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.FreehandRegion)
            {
                View.Cursor = Cursors.Cross;
                OnRefresh = true;
            }
            return View.Roi.Items[i].IsScope;
        }
    }
}
