/*
 * Builds an editable annular sector overlay: a ring between an inner and an outer radius around a
 * center point, limited to a span between a start and an end angle in degrees. ImageBox drives the
 * static handlers in a fixed order. MouseDown creates a zero-size ring and marks it as being
 * added, MouseMove grows it from the cursor distance, and MouseUp ends the add and drops the ring
 * if its outer radius is still zero. For existing rings, CheckEx hit-tests a handle into
 * EditObj.PosNum, MouseDownSelection records an anchor for that handle, and MouseMoveSelection
 * reshapes or moves the ring. All of them share state through View.Roi and raise OnRoiChanged
 * after a change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using static Emgu.CV.UI.ROI.Contour;

namespace Emgu.CV.UI.Overlay
{
    [Serializable]
    public sealed class AnnulusContour : Shape
    {
        /// <summary>
        /// Handle identifiers. CheckEx and the selection handlers cast the integer EditObj.PosNum
        /// from Roi.CheckDistance to this enum, so the member order, with None as zero, must match
        /// the numbering that hit test returns.
        /// </summary>
        public enum PosType
        {
            None,
            Center,
            StartLine,
            EndLine,
            InnerStart,
            InnerEnd,
            OuterStart,
            OuterEnd,
            Inner,
            Outer,
            Mid
        }
        /// <summary>
        /// The ring center, used by Move, MoveTo and every radius and angle calculation.
        /// Constructors wrap the given point in a new PointContour instead of storing the argument
        /// itself.
        /// </summary>
        public PointContour Center;
        private float _InnerRadius;
        private float _OuterRadius;
        private float _StartAngle;
        /// <summary>
        /// Angles are in degrees. The default span of 0 to 360 is a full ring.
        /// </summary>
        private float _EndAngle = 360f;
        /// <summary>
        /// Step angle. Its property accepts only positive values, and only the copy constructor
        /// carries it over; the other constructors keep 10.
        /// </summary>
        public float _IntervalAngle = 10f;
        public float InnerRadius
        {
            get
            {
                return this._InnerRadius;
            }
            // Accepts a new inner radius only when it stays more than 5 below the current outer
            // radius; otherwise the value is silently ignored. Because the rule reads OuterRadius,
            // assignment order matters. With inner 50 and outer 100, setting inner to 120 is
            // dropped, so the outer radius must be raised first.
            set
            {
                if (this._InnerRadius != value)
                {
                    if (value < this.OuterRadius - 5f)
                    {
                        this._InnerRadius = value;
                    }
                }
            }
        }
        public float OuterRadius
        {
            get
            {
                return this._OuterRadius;
            }
            // Mirror rule: a new outer radius is kept only if it exceeds the current inner radius
            // by more than 5. With inner 50, an outer of 55 is ignored but 55.1 is accepted.
            set
            {
                if (this._OuterRadius != value)
                {
                    if (value > this.InnerRadius + 5f)
                    {
                        this._OuterRadius = value;
                    }
                }
            }
        }
        public float StartAngle
        {
            get
            {
                return this._StartAngle;
            }
            // No range check: any float is stored, including negatives and values above 360, and
            // the start may exceed the end.
            set
            {
                if (this._StartAngle != value)
                {
                    this._StartAngle = value;
                }
            }
        }
        public float EndAngle
        {
            get
            {
                return this._EndAngle;
            }
            set
            {
                if (this._EndAngle != value)
                {
                    this._EndAngle = value;
                }
            }
        }
        public float IntervalAngle
        {
            get
            {
                return this._IntervalAngle;
            }
            // Zero and negative steps are ignored, leaving the previous value in place.
            set
            {
                if (value > 0f)
                {
                    this._IntervalAngle = value;
                }
            }
        }
        /// <summary>
        /// The radius fields are written directly so the 5-unit gap rule in the setters cannot
        /// reject the starting values. MouseDown relies on this through the other constructor to
        /// build a ring with both radii at zero.
        /// </summary>
        public AnnulusContour()
        {
            this.Center = new PointContour();
            this._InnerRadius = 50f;
            this._OuterRadius = 100f;
            this.StartAngle = 0f;
            this.EndAngle = 360f;
        }
        public AnnulusContour(PointContour center, float innerRadius, float outerRadius, float startAngle, float endAngle)
        {
            this.Center = new PointContour(center);
            this._InnerRadius = innerRadius;
            this._OuterRadius = outerRadius;
            this.StartAngle = startAngle;
            this.EndAngle = endAngle;
        }
        public AnnulusContour(PointContour center, float innerRadius, float outerRadius)
        {
            this.Center = new PointContour(center);
            this._InnerRadius = innerRadius;
            this._OuterRadius = outerRadius;
            this.StartAngle = 0f;
            this.EndAngle = 360f;
        }
        /// <summary>
        /// Copy constructor used by Clone. Radii go straight to the backing fields, so they are
        /// reproduced even when they break the setter gap rule.
        /// </summary>
        public AnnulusContour(AnnulusContour Annulus)
        {
            this.Center = new PointContour(Annulus.Center);
            this._InnerRadius = Annulus.InnerRadius;
            this._OuterRadius = Annulus.OuterRadius;
            this.StartAngle = Annulus.StartAngle;
            this.EndAngle = Annulus.EndAngle;
            this._IntervalAngle = Annulus.IntervalAngle;
        }
        /// <summary>
        /// Translates only the center. Radii and angles are relative to it, so the whole ring
        /// follows.
        /// </summary>
        public override void Move(float dx, float dy)
        {
            this.Center.X += dx;
            this.Center.Y += dy;
        }
        /// <summary>
        /// Despite the parameter names, dx and dy are absolute coordinates that become the new
        /// center.
        /// </summary>
        public override void MoveTo(float dx, float dy)
        {
            this.Center.X = dx;
            this.Center.Y = dy;
        }
        public override object Clone()
        {
            return new AnnulusContour(this);
        }
        public override string ToString()
        {
            return "Annulus";
        }
        /// <summary>
        /// Radial segment at StartAngle, running from the inner circle to the outer circle.
        /// Dividing degrees by 57.29577951308232 converts them to radians for Math.Cos and
        /// Math.Sin. Example: center (100,100), inner 50, outer 100 and start 90 give a segment
        /// from (100,150) to (100,200). A new LineContour is built on each read, so writing to the
        /// result leaves the ring unchanged.
        /// </summary>
        public LineContour StartLine
        {
            get
            {
                LineContour result = new LineContour();
                result.Start.X = (float)(this.Center.X + this.InnerRadius * Math.Cos(this.StartAngle / 57.29577951308232));
                result.Start.Y = (float)(this.Center.Y + this.InnerRadius * Math.Sin(this.StartAngle / 57.29577951308232));
                result.End.X = (float)(this.Center.X + this.OuterRadius * Math.Cos(this.StartAngle / 57.29577951308232));
                result.End.Y = (float)(this.Center.Y + this.OuterRadius * Math.Sin(this.StartAngle / 57.29577951308232));
                return result;
            }
        }
        /// <summary>
        /// Same construction as StartLine but at EndAngle. With start 0 and end 360, this segment
        /// lies on top of the start line.
        /// </summary>
        public LineContour EndLine
        {
            get
            {
                LineContour result = new LineContour();
                result.Start.X = (float)(this.Center.X + this.InnerRadius * Math.Cos(this.EndAngle / 57.29577951308232));
                result.Start.Y = (float)(this.Center.Y + this.InnerRadius * Math.Sin(this.EndAngle / 57.29577951308232));
                result.End.X = (float)(this.Center.X + this.OuterRadius * Math.Cos(this.EndAngle / 57.29577951308232));
                result.End.Y = (float)(this.Center.Y + this.OuterRadius * Math.Sin(this.EndAngle / 57.29577951308232));
                return result;
            }
        }
        /// <summary>
        /// Starts drawing a new ring at the cursor when an image is loaded and no add is in
        /// progress. Both radii begin at zero, which MouseUp uses to drop a click without a drag.
        /// The new item is then addressed as the last entry of Roi.Items, so Roi.Add must append
        /// it.
        /// </summary>
        internal static void MouseDown(ImageBox View)
        {
            if (null != View.Image)
            {
                if (!View.Roi.IsAdding)
                {
                    PointF imagePosition = View.ImagePosition;
                    View.Roi.InitPoint.X = imagePosition.X;
                    View.Roi.InitPoint.Y = imagePosition.Y;
                    AnnulusContour shape = new AnnulusContour(View.Roi.InitPoint, 0f, 0f);
                    View.Roi.Add(shape);
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    View.Roi.IsAdding = true;
                }
            }
        }
        /// <summary>
        /// Records the anchor for the handle chosen in CheckEx. A corner handle stores the point
        /// where that radius meets that angle, and the body handles store the center. The two
        /// radial edges store the Clone of that edge line in InitLine.
        /// </summary>
        internal static void MouseDownSelection(ImageBox View, int i)
        {
            AnnulusContour annulusContour = (AnnulusContour)View.Roi.Items[i].EditObj.obj;
            AnnulusContour.PosType posNum = (AnnulusContour.PosType)View.Roi.Items[i].EditObj.PosNum;
            switch (posNum)
            {
                case AnnulusContour.PosType.InnerStart:
                    {
                        View.Roi.InitPoint.X = annulusContour.Center.X + annulusContour.InnerRadius * (float)Math.Cos(annulusContour.StartAngle / 57.29577951308232);
                        View.Roi.InitPoint.Y = annulusContour.Center.Y + annulusContour.InnerRadius * (float)Math.Sin(annulusContour.StartAngle / 57.29577951308232);
                        break;
                    }
                case AnnulusContour.PosType.InnerEnd:
                    {
                        View.Roi.InitPoint.X = annulusContour.Center.X + annulusContour.InnerRadius * (float)Math.Cos(annulusContour.EndAngle / 57.29577951308232);
                        View.Roi.InitPoint.Y = annulusContour.Center.Y + annulusContour.InnerRadius * (float)Math.Sin(annulusContour.EndAngle / 57.29577951308232);
                        break;
                    }
                case AnnulusContour.PosType.OuterStart:
                    {
                        View.Roi.InitPoint.X = annulusContour.Center.X + annulusContour.OuterRadius * (float)Math.Cos(annulusContour.StartAngle / 57.29577951308232);
                        View.Roi.InitPoint.Y = annulusContour.Center.Y + annulusContour.OuterRadius * (float)Math.Sin(annulusContour.StartAngle / 57.29577951308232);
                        break;
                    }
                case AnnulusContour.PosType.OuterEnd:
                    {
                        View.Roi.InitPoint.X = annulusContour.Center.X + annulusContour.OuterRadius * (float)Math.Cos(annulusContour.EndAngle / 57.29577951308232);
                        View.Roi.InitPoint.Y = annulusContour.Center.Y + annulusContour.OuterRadius * (float)Math.Sin(annulusContour.EndAngle / 57.29577951308232);
                        break;
                    }
                case AnnulusContour.PosType.Center:
                case AnnulusContour.PosType.Inner:
                case AnnulusContour.PosType.Outer:
                case AnnulusContour.PosType.Mid:
                    View.Roi.InitPoint.X = annulusContour.Center.X;
                    View.Roi.InitPoint.Y = annulusContour.Center.Y;
                    break;
                case AnnulusContour.PosType.StartLine:
                    {
                        View.Roi.InitLine = (LineContour)annulusContour.StartLine.Clone();
                        break;
                    }
                case AnnulusContour.PosType.EndLine:
                    {
                        View.Roi.InitLine = (LineContour)annulusContour.EndLine.Clone();
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Ends an add started by MouseDown. An outer radius of exactly zero means MouseMove never
        /// produced a distance above the 5-unit gap, so the item is removed. The item's adding flag
        /// and the Roi flag are cleared in both cases.
        /// </summary>
        internal static void MouseUp(ImageBox View)
        {
            if (null != View.Image)
            {
                if (View.Roi.IsAdding)
                {
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
                    if (((AnnulusContour)View.Roi.Items[View.Roi.Count - 1].Shape).OuterRadius == 0f)
                    {
                        View.Roi.Items.RemoveAt(View.Roi.Count - 1);
                    }
                    View.Roi.IsAdding = false;
                }
            }
        }
        /// <summary>
        /// Grows the ring being added from the cursor distance. Only the first Annulus item flagged
        /// as adding is handled.
        /// </summary>
        internal static void MouseMove(ImageBox View)
        {
            for (int i = 0; i <= View.Roi.Count - 1; i++)
            {
                if (View.Roi.Items[i].IsAdding && View.Roi.Items[i].Type == ContourType.Annulus)
                {
                    AnnulusContour annulusContour = View.Roi.Items[i].EditObj.obj as AnnulusContour;
                    if (annulusContour != null)
                    {
                        // Resetting the inner field first lets the OuterRadius setter accept any
                        // distance above 5; the inner radius is then set to a third of it.
                        // Example: a cursor 30 from the center gives outer 30 and inner 10. At
                        // distance 6 the outer becomes 6, but inner 2 is rejected because it is
                        // not below 6 - 5, so inner stays 0.
                        annulusContour._InnerRadius = 0f;
                        annulusContour.OuterRadius = (float)Main.GetDistance(annulusContour.Center, View.ImagePosition);
                        annulusContour.InnerRadius = annulusContour.OuterRadius / 3f;
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Applies a drag of the handle stored in EditObj.PosNum, using the current cursor position
        /// in image coordinates.
        /// </summary>
        internal static void MouseMoveSelection(ImageBox View, int i)
        {
            AnnulusContour annulusContour = (AnnulusContour)View.Roi.Items[i].EditObj.obj;
            PointF imagePosition = View.ImagePosition;
            PointF imagePositionOffset = View.ImagePositionOffset;
            PointContour pointContour = new PointContour(imagePosition.X, imagePosition.Y, PointContour.PointSymbolType.Cross);
            AnnulusContour.PosType posNum = (AnnulusContour.PosType)View.Roi.Items[i].EditObj.PosNum;
            switch (posNum)
            {
                case AnnulusContour.PosType.Center:
                case AnnulusContour.PosType.Mid:
                    {
                        // Moves by the cursor delta since the last event, then stores the cursor
                        // as the new offset so each event applies only the increment. Example:
                        // offset (100,100) and cursor (105,98) shift the ring by (5,-2) and leave
                        // the offset at (105,98).
                        annulusContour.Move(imagePosition.X - imagePositionOffset.X, imagePosition.Y - imagePositionOffset.Y);
                        imagePositionOffset.X = imagePosition.X;
                        imagePositionOffset.Y = imagePosition.Y;
                        View.ImagePositionOffset = imagePositionOffset;
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                case AnnulusContour.PosType.InnerStart:
                    {
                        // The result of Main.Angle is treated as radians and converted to degrees.
                        // The inner radius follows the cursor distance under the setter's gap
                        // rule. A drag to within 5 of the outer radius, or past it, leaves the
                        // inner radius where it was.
                        annulusContour.StartAngle = (float)(Main.Angle(annulusContour.Center, pointContour) * 57.29577951308232);
                        annulusContour.InnerRadius = (float)Main.GetDistance(pointContour, annulusContour.Center);
                        if (annulusContour.InnerRadius > annulusContour.OuterRadius)
                        {
                            annulusContour.OuterRadius = annulusContour.InnerRadius;
                        }
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                case AnnulusContour.PosType.InnerEnd:
                    {
                        // Same as InnerStart, but the cursor angle becomes the end angle.
                        annulusContour.EndAngle = (float)(Main.Angle(annulusContour.Center, pointContour) * 57.29577951308232);
                        annulusContour.InnerRadius = (float)Main.GetDistance(pointContour, annulusContour.Center);
                        if (annulusContour.InnerRadius > annulusContour.OuterRadius)
                        {
                            annulusContour.OuterRadius = annulusContour.InnerRadius;
                        }
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                case AnnulusContour.PosType.OuterStart:
                    {
                        // Outer corner drag: sets the start angle and the outer radius. The setter
                        // keeps the radius only while it exceeds the inner radius by more than 5.
                        annulusContour.StartAngle = (float)(Main.Angle(annulusContour.Center, pointContour) * 57.29577951308232);
                        annulusContour.OuterRadius = (float)Main.GetDistance(pointContour, annulusContour.Center);
                        if (annulusContour.OuterRadius < annulusContour.InnerRadius)
                        {
                            annulusContour.InnerRadius = annulusContour.OuterRadius;
                        }
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                case AnnulusContour.PosType.OuterEnd:
                    {
                        annulusContour.EndAngle = (float)(Main.Angle(annulusContour.Center, pointContour) * 57.29577951308232);
                        annulusContour.OuterRadius = (float)Main.GetDistance(pointContour, annulusContour.Center);
                        if (annulusContour.OuterRadius < annulusContour.InnerRadius)
                        {
                            annulusContour.InnerRadius = annulusContour.OuterRadius;
                        }
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                // Radius-only drags leave both angles unchanged.
                case AnnulusContour.PosType.Inner:
                    {
                        annulusContour.InnerRadius = (float)Main.GetDistance(pointContour, annulusContour.Center);
                        if (annulusContour.InnerRadius > annulusContour.OuterRadius)
                        {
                            annulusContour.OuterRadius = annulusContour.InnerRadius;
                        }
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                case AnnulusContour.PosType.Outer:
                    {
                        annulusContour.OuterRadius = (float)Main.GetDistance(pointContour, annulusContour.Center);
                        if (annulusContour.OuterRadius < annulusContour.InnerRadius)
                        {
                            annulusContour.InnerRadius = annulusContour.OuterRadius;
                        }
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                // Dragging a radial edge rotates only that angle; both radii stay fixed.
                case AnnulusContour.PosType.StartLine:
                    {
                        annulusContour.StartAngle = (float)(Main.Angle(annulusContour.Center, pointContour) * 57.29577951308232);
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                case AnnulusContour.PosType.EndLine:
                    {
                        annulusContour.EndAngle = (float)(Main.Angle(annulusContour.Center, pointContour) * 57.29577951308232);
                        View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Hit-tests Point against item i and stores the handle number for the later
        /// MouseDownSelection and MouseMoveSelection calls. It shows SizeAll for handles that move
        /// the whole ring and Cross for those that reshape it. OnRefresh is only ever set to true
        /// here. The return value is the item's IsScope flag, not whether a handle was hit.
        /// </summary>
        internal static bool CheckEx(ImageBox View, int i, System.Drawing.PointF Point, ref bool OnRefresh)
        {
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            AnnulusContour.PosType posNum = (AnnulusContour.PosType)View.Roi.Items[i].EditObj.PosNum;
            switch (posNum)
            {
                case AnnulusContour.PosType.Center:
                case AnnulusContour.PosType.Mid:
                    {
                        View.Cursor = Cursors.SizeAll;
                        OnRefresh = true;
                        break;
                    }
                case AnnulusContour.PosType.StartLine:
                case AnnulusContour.PosType.EndLine:
                case AnnulusContour.PosType.InnerStart:
                case AnnulusContour.PosType.InnerEnd:
                case AnnulusContour.PosType.OuterStart:
                case AnnulusContour.PosType.OuterEnd:
                case AnnulusContour.PosType.Inner:
                case AnnulusContour.PosType.Outer:
                    {
                        View.Cursor = Cursors.Cross;
                        OnRefresh = true;
                        break;
                    }
                default:
                    break;
            }
            return View.Roi.Items[i].IsScope;
        }
    }
}
