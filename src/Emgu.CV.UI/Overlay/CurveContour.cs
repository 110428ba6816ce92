/*
 * Describes an open curve as an ordered list of PointContour vertices, and holds the static mouse
 * handlers that build and edit it in an ImageBox's Roi. The first MouseDown creates a two-point
 * curve at the cursor, MouseMove drags its last point, and each later MouseDown while adding
 * appends a point, so the curve grows click by click. For an existing curve, CheckEx stores a
 * handle code in EditObj.PosNum: 1 stands for the whole curve and any n ≥ 2 for vertex n - 2,
 * which MouseMoveSelection moves. Changes are reported through View.OnRoiChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// This class contains the parameters to create a Curve.
    /// </summary>
    [Serializable]
    public sealed class CurveContour : OpenContour
    {
        /// <summary>
        /// The CurveContour's position type. Used for mouse functions.
        /// </summary>
        public enum PosType
        {
            /// <summary>
            /// None.
            /// </summary>
            None = 0,
            /// <summary>
            /// Curve's intiail point.
            /// </summary>
            Curve = 1
        }

        /// <summary>
        /// Returns a Curve object.
        /// </summary>
        public CurveContour() : base() { Points.Clear(); }
        /// <summary>
        /// Returns a Curve object.
        /// </summary>
        /// <param name="Points">
        /// A PointContour array that contains the coor of every points that consist of idea curve. 
        /// The order is the same as that of array.</param>
        public CurveContour(PointContour[] Points)
        {
            // An empty array leaves Points as the base constructor set it. Otherwise the list
            // holds the caller's PointContour objects themselves, not copies, so changing them
            // changes the curve; a null array throws on Length.
            if (Points.Length != 0)
            {
                this.Points.Clear();
                this.Points.AddRange(Points);
            }
        }
        /// <summary>
        /// Returns a Curve object.
        /// </summary>
        /// <param name="Curve">Copy</param>
        public CurveContour(CurveContour Curve)
        {
            // Unlike the array constructor, each point is copied with new PointContour(p), so the
            // new curve shares no points with the source.
            Points.Clear();
            Points.AddRange(Curve.Points.ConvertAll(p => new PointContour(p)));
        }

        /// <summary>
        /// Shifts every vertex by the same offset, so the curve's shape is kept.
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
        /// Puts the first vertex at (dx,dy) and keeps every other vertex's offset from it. Example:
        /// (10,10),(20,15) with MoveTo(100,50) becomes (100,50),(110,55).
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
                // The first vertex's old position is saved before the loop, because Points[0] is
                // overwritten at i = 0 and the other offsets must be measured from where it was.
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
            return new CurveContour(this);
        }

        public override string ToString()
        {
            return "Curve";
        }

        /// <summary>
        /// Create curve contour or add points to curve contour.
        /// </summary>
        /// <param name="View">The ImageBox control to get image from.</param>
        internal static void MouseDown(Emgu.CV.UI.ImageBox View)
        {
            // Does nothing without an image.
            if (View.Image != null)
            {
                if (View.Roi.IsAdding) //Add new point to current aiming curve contour.
                {


                    // Appends a point at the cursor to the last Roi item. MouseMove has been
                    // dragging the previous last point, so that point stays where the click was
                    // and the new one becomes the point that follows the mouse.
                    PointF ImagePoint = View.ImagePosition;
                    PointContour TempPoint = new PointContour(ImagePoint.X, ImagePoint.Y, PointContour.PointSymbolType.Cross);
                    ((CurveContour)View.Roi.Items[View.Roi.Count - 1].EditObj.obj).Points.Add(TempPoint);
                }
                else //Create a new curve contour.
                {
                    PointF ImagePoint = View.ImagePosition;

                    // The two points start at the same place: the first stays at the press and the
                    // second is the last point that MouseMove drags, so a segment shows from the
                    // first move.
                    CurveContour TempCurve = new CurveContour(new PointContour[] { new PointContour(ImagePoint.X, ImagePoint.Y, PointContour.PointSymbolType.Cross), new PointContour(ImagePoint.X, ImagePoint.Y, PointContour.PointSymbolType.Cross) });

                    View.Roi.Add(TempCurve); //Add the aiming curve to ROI.
                    //Distinguish showing objects.
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    // IsAdding stays set after this press, so a later press, while it is still
                    // set, appends to this curve instead of starting another.
                    View.Roi.IsAdding = true;
                }
            }
        }

        /// <summary>
        /// Only the first item flagged as adding is examined; if it is not a curve the loop stops.
        /// Only its last vertex follows the cursor.
        /// </summary>
        internal static void MouseMove(Emgu.CV.UI.ImageBox View)
        {
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding)
                {
                    if (View.Roi.Items[i].Type != ROI.Contour.ContourType.Curve)
                        break;
                    CurveContour Curve = (CurveContour)View.Roi.Items[i].EditObj.obj;
                    PointF imagePoint = View.ImagePosition;
                    Curve.Points[Curve.Points.Count - 1].X = imagePoint.X;
                    Curve.Points[Curve.Points.Count - 1].Y = imagePoint.Y;
                    View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
                    break;
                }
            }
        }

        internal static void MouseMoveSelection(Emgu.CV.UI.ImageBox View, int i)
        {
            PointF imagePoint = View.ImagePosition;
            // PosNum 1 drags the whole curve through MoveTo, which lands its first vertex on the
            // cursor; PosNum n ≥ 2 replaces vertex n - 2 with a new Cross point at the cursor,
            // e.g. 4 replaces Points[2]; 0 does nothing.
            if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.Curve)
            {
                View.Roi.Items[i].Shape.MoveTo(imagePoint.X, imagePoint.Y);
                View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
            }
            else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.Curve)
            {
                ((CurveContour)View.Roi.Items[i].EditObj.obj).Points[View.Roi.Items[i].EditObj.PosNum - 2] = new PointContour(imagePoint.X, imagePoint.Y, PointContour.PointSymbolType.Cross);
                View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
            }
        }

        /// <summary>
        /// Stores the handle code from Roi.CheckDistance in PosNum: 1 shows a move cursor, higher
        /// values a cross, and both ask for a refresh. Other codes leave the cursor and OnRefresh
        /// alone, and OnRefresh is only set to true here. Returns the item's IsScope flag.
        /// </summary>
        internal static bool CheckEx(Emgu.CV.UI.ImageBox View, int i, PointF Point, ref bool OnRefresh)
        {
            //Adsorption effect
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.Curve)
            {
                View.Cursor = Cursors.SizeAll;
                OnRefresh = true;
            }
            else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.Curve)
            {
                View.Cursor = Cursors.Cross;
                OnRefresh = true;
            }
            return View.Roi.Items[i].IsScope;
        }
    }
}
