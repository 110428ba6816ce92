/*
 * Describes a circular arc by its center, radius, start angle and sweep in degrees, and holds the
 * static mouse handlers an ImageBox uses to draw and edit such arcs in its Roi. MouseDown puts a
 * new arc at the cursor into View.Roi, with radius 0 and a 180° sweep, and flags both the item and
 * the Roi as adding. MouseMove then sets the radius from the cursor distance, and MouseUp ends the
 * addition, dropping the arc if its radius or sweep is still zero. For an existing arc, CheckEx
 * stores the handle code from Roi.CheckDistance in EditObj.PosNum, read as PosType.
 * MouseDownSelection records that handle's position in Roi.InitPoint, and MouseMoveSelection moves
 * the center or turns and resizes an end. Every edit is reported through View.OnRoiChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static Emgu.CV.UI.ROI.Contour;
using System.Xml.Serialization;

namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// This class contains the parameters to create a ring.
    /// </summary>
    [Serializable]
    public sealed class ArcContour : Shape
    {
        /// <summary>
        /// The center of the ring in pixels(image coordinates).
        /// </summary>
        public PointContour Center = new PointContour();

        /// <summary>
        /// The sweep angle of the ring in degrees
        /// </summary>
        public float SweepAngle;

        /// <summary>
        /// The start angle of the ring in degrees
        /// </summary>
        public float StartAngle;

        /// <summary>
        /// The radius of the ring in pixels(image coordinates).
        /// </summary>
        public float Radius;

        /// <summary>
        /// Ring's position type. Used by mouse functions.
        /// </summary>
        public enum PosType
        {
            /// <summary>
            /// None.
            /// </summary>
            None = 0,

            /// <summary>
            /// Ring's center.
            /// </summary>
            Center = 1,

            /// <summary>
            /// Ring's start point.
            /// </summary>
            Start = 2,

            /// <summary>
            /// Ring's end point.
            /// </summary>
            End = 3
        }

        /// <summary>
        /// Return a ring object.
        /// </summary>
        public ArcContour()
        {
            // Gives a degenerate arc with zero radius, zero sweep and zero Length; Center already
            // exists from the field initializer, so only its coordinates are set.
            SweepAngle = 0;
            StartAngle = 0;
            Radius = 0;
            Center.X = 0;
            Center.Y = 0;
        }

        /// <summary>
        /// Return a ring object.
        /// </summary>
        /// <param name="center">The ring's center.</param>
        /// <param name="radius">The radius of the ring.</param>
        /// <param name="startAngle">The start angle of the ring. 
        /// Specifies the beginning of the arc.</param>
        /// <param name="sweepAngle">The sweep angle of the ring. 
        /// Specifies the size of the arc in degrees.</param>
        public ArcContour(PointContour center, float radius, float startAngle, float sweepAngle)
        {
            // The center's coordinates are copied into this arc's own PointContour, so later
            // changes to the caller's point do not move the arc; angles are kept as given, in
            // degrees, without being normalized.
            SweepAngle = sweepAngle;
            StartAngle = startAngle;
            Radius = radius;
            Center.X = center.X;
            Center.Y = center.Y;
        }

        /// <summary>
        /// Return a ring object.
        /// </summary>
        /// <param name="Arc">Copy.</param>
        public ArcContour(ArcContour Arc)
        {
            // Copies every value, the center into a separate PointContour, so an arc made by Clone
            // can be edited without touching the source.
            SweepAngle = Arc.SweepAngle;
            StartAngle = Arc.StartAngle;
            Radius = Arc.Radius;
            Center.X = Arc.Center.X;
            Center.Y = Arc.Center.Y;
        }

        /// <summary>
        /// Gets the circumference in pixels(image coordinates).
        /// </summary>
        public float Length { get { return (float)(this.Radius * 2 * Math.PI * this.SweepAngle / 360.0); } }

        /// <summary>
        /// Translates only the center; radius and angles are kept, so the arc moves rigidly.
        /// Example: center (5,5) with Move(2,-1) becomes (7,4).
        /// </summary>
        public override void Move(float dx, float dy)
        {
            Center.X += dx;
            Center.Y += dy;
        }

        /// <summary>
        /// The arguments are absolute image coordinates, not offsets: the center is placed exactly
        /// at (dx,dy).
        /// </summary>
        public override void MoveTo(float dx, float dy)
        {
            Center.X = dx;
            Center.Y = dy;
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone gets its own Center object.
        /// </summary>
        public override object Clone()
        {
            return new ArcContour(this);
        }

        public override string ToString()
        {
            return "Arc";
        }

        /// <summary>
        /// A new arc starts only when an image is loaded and no shape is being added, so a press
        /// during an unfinished addition is ignored here.
        /// </summary>
        internal static void MouseDown(Emgu.CV.UI.ImageBox View)
        {
            if (View.Image != null)
            {
                if (!View.Roi.IsAdding)
                {
                    // The press position is kept in InitPoint and becomes the center; the arc
                    // begins at radius 0 with start 0° and sweep 180°, a half ring whose size
                    // MouseMove sets.
                    PointF ImagePoint = View.ImagePosition;
                    View.Roi.InitPoint.X = ImagePoint.X;
                    View.Roi.InitPoint.Y = ImagePoint.Y;

                    ArcContour arc = new ArcContour(View.Roi.InitPoint, 0, 0, 180);
                    View.Roi.Add(arc); //add a aiming object to ROI.

                    //Distinguish showing objects.
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                    // Both flags are needed: MouseMove looks for the item whose IsAdding is set,
                    // and MouseUp checks Roi.IsAdding before finishing the last item.
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    View.Roi.IsAdding = true;
                }
            }
        }

        /// <summary>
        /// Stores in InitPoint where the grabbed handle currently lies. A start handle sits at
        /// center + radius·(cos, sin) of StartAngle: center (100,100), radius 50, start 0° gives
        /// (150,100).
        /// </summary>
        internal static void MouseDownSelection(Emgu.CV.UI.ImageBox View, int i)
        {
            ArcContour arc = (ArcContour)View.Roi.Items[i].EditObj.obj;

            switch ((ArcContour.PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case ArcContour.PosType.Start:
                    {
                        PointContour StartPoint = new PointContour()
                        {
                            X = arc.Center.X + arc.Radius * (float)Math.Cos(arc.StartAngle / 180.0 * Math.PI),
                            Y = arc.Center.Y + arc.Radius * (float)Math.Sin(arc.StartAngle / 180.0 * Math.PI)
                        };
                        View.Roi.InitPoint.X = StartPoint.X;
                        View.Roi.InitPoint.Y = StartPoint.Y;
                        break;
                    }
                // The end handle lies at StartAngle + SweepAngle; with start 0° and sweep 90° the
                // same arc gives cos 0, sin 1, so (100,150).
                case ArcContour.PosType.End:
                    {
                        PointContour EndPoint = new PointContour()
                        {
                            X = arc.Center.X + arc.Radius * (float)(Math.Cos((arc.StartAngle + arc.SweepAngle) / 180.0 * Math.PI)),
                            Y = arc.Center.Y + arc.Radius * (float)(Math.Sin((arc.StartAngle + arc.SweepAngle) / 180.0 * Math.PI))
                        };
                        View.Roi.InitPoint.X = EndPoint.X;
                        View.Roi.InitPoint.Y = EndPoint.Y;
                        break;
                    }
                // Center, None and any other code use the center itself.
                default:
                    {
                        View.Roi.InitPoint.X = arc.Center.X;
                        View.Roi.InitPoint.Y = arc.Center.Y;
                        break;
                    }
            }
        }

        /// <summary>
        /// Finishes the arc that MouseDown added as the last Roi item.
        /// </summary>
        internal static void MouseUp(Emgu.CV.UI.ImageBox View)
        {
            if (View.Image != null)
            {
                if (View.Roi.IsAdding)
                {
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
                    ArcContour Arc = (ArcContour)View.Roi.Items[View.Roi.Count - 1].Shape;
                    // A press without a drag leaves the radius at 0 from MouseDown, so such arcs
                    // are removed rather than kept with nothing to draw; a zero sweep is removed
                    // the same way.
                    if (Arc.Radius == 0 || Arc.SweepAngle == 0)
                    {
                        View.Roi.Items.RemoveAt(View.Roi.Count - 1);
                    }
                    // Cleared whether the arc was kept or removed, so the next press starts a new
                    // shape.
                    View.Roi.IsAdding = false;
                }
            }
        }

        /// <summary>
        /// Only the first item flagged as adding is examined; if it is not an arc, the loop stops
        /// with no change.
        /// </summary>
        internal static void MouseMove(Emgu.CV.UI.ImageBox View)
        {
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding)
                {
                    if (View.Roi.Items[i].Type != ContourType.Arc)
                        break;
                    ArcContour arc = (ArcContour)View.Roi.Items[i].EditObj.obj;
                    PointF imagePoint = View.ImagePosition;
                    PointContour ImagePoint = new PointContour(imagePoint.X, imagePoint.Y, PointContour.PointSymbolType.Cross);
                    // Only the radius follows the cursor; the 0° start and 180° sweep from
                    // MouseDown stay, so the drag just grows or shrinks the half ring.
                    arc.Radius = (float)Main.GetDistance(ImagePoint, arc.Center);
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                }
            }
        }

        /// <summary>
        /// Applies a drag to the handle stored in PosNum; None or an unknown code leaves the arc
        /// unchanged and raises no event.
        /// </summary>
        internal static void MouseMoveSelection(Emgu.CV.UI.ImageBox View, int i)
        {


            ArcContour arc = (ArcContour)View.Roi.Items[i].EditObj.obj;

            PointF imagePoint = View.ImagePosition;
            PointContour ImagePoint = new PointContour(imagePoint.X, imagePoint.Y, PointContour.PointSymbolType.Cross);
            ArcContour.PosType pos = (ArcContour.PosType)View.Roi.Items[i].EditObj.PosNum;
            switch (pos)
            {
                // The center is set onto the cursor itself, not shifted by the drag distance, so
                // it jumps to the cursor.
                case ArcContour.PosType.Center:
                    arc.Center.X = ImagePoint.X;
                    arc.Center.Y = ImagePoint.Y;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case ArcContour.PosType.Start:
                    // Dragging the start also sets the radius; the start moves to the cursor's
                    // angle (Main.Angle converted from radians to degrees) while the sweep shrinks
                    // by the same amount, so the end keeps its angle.
                    arc.Radius = (float)Main.GetDistance(arc.Center, ImagePoint);
                    double curangle = Main.Angle(new PointContour() { X = ImagePoint.X - arc.Center.X, Y = ImagePoint.Y - arc.Center.Y }) * 180.0 / Math.PI;
                    // The start's change is taken the short way round: a difference of 180 or more
                    // is moved 360 toward zero. Example: start 10°, sweep 90°, cursor at 30° gives
                    // sweep 70° and the end stays at 100°; start 350°, cursor at 10° gives -340 →
                    // 20, so the sweep drops by 20.
                    if (Math.Abs(curangle - arc.StartAngle) < 180)
                    {
                        arc.SweepAngle -= (float)(curangle - arc.StartAngle);
                    }
                    else
                    {
                        arc.SweepAngle -= (float)(curangle - arc.StartAngle - Math.Sign(curangle - arc.StartAngle) * 360);
                    }
                    // C# % keeps the sign of the left side, so the sweep stays strictly between
                    // -360 and 360 and a negative sweep stays negative.
                    arc.SweepAngle = arc.SweepAngle % 360;
                    // Set only after the sweep update, which needs the old start angle.
                    arc.StartAngle = (float)curangle;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                // Dragging the end keeps the start angle; the sweep changes by the cursor's angle
                // minus the current end angle, (StartAngle + SweepAngle) % 360, and the radius
                // follows the cursor.
                case ArcContour.PosType.End:
                    arc.Radius = (float)Main.GetDistance(arc.Center, ImagePoint);
                    double curpangle = Main.Angle(new PointContour() { X = ImagePoint.X - arc.Center.X, Y = ImagePoint.Y - arc.Center.Y }) * 180.0 / Math.PI;
                    curpangle -= ((arc.StartAngle + arc.SweepAngle) % 360);
                    // Wrapped to the short way too. Example: start 0°, sweep 90°, cursor at 100°
                    // adds 10 → 100°; start 0°, sweep 350°, cursor at 10° gives -340 → +20, so
                    // 370, which % 360 makes 10.
                    if (Math.Abs(curpangle) < 180)
                    {
                        arc.SweepAngle += (float)curpangle;
                    }
                    else if (curpangle > 0)
                    {
                        arc.SweepAngle += (float)(curpangle - 360);
                    }
                    else
                    {
                        arc.SweepAngle += (float)(curpangle + 360);
                    }
                    arc.SweepAngle = arc.SweepAngle % 360;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
            }
        }

        /// <summary>
        /// Hit-tests Point against item i and stores the handle code from Roi.CheckDistance in
        /// PosNum, for MouseDownSelection and MouseMoveSelection to read. The center shows a move
        /// cursor and an end shows a cross, both asking for a refresh; other codes leave the cursor
        /// and OnRefresh alone, and this method only ever sets OnRefresh to true. Returns the
        /// item's IsScope flag.
        /// </summary>
        internal static bool CheckEx(Emgu.CV.UI.ImageBox View, int i, PointF Point, ref bool OnRefresh)
        {
            //Adsorption effect
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            switch ((ArcContour.PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.Center:
                    View.Cursor = Cursors.SizeAll;
                    OnRefresh = true;
                    break;
                case PosType.Start:
                case PosType.End:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
            }
            return View.Roi.Items[i].IsScope;
        }
    }
}
