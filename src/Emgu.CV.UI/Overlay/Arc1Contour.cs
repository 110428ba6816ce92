/*
 * Builds an editable arc overlay stored as three points: start, mid and end. The circle, radius,
 * start angle, sweep and arc length are derived on demand through Info. Info calls
 * CalculateCircleProperties, which uses GetCenterOfCircle and ArePointsCollinear for the circle,
 * AngleBetweenVectors and CalculateAngle for the angles, and IsPointsArcDirectionClockwise for the
 * direction. The mouse handlers follow the overlay sequence: MouseDown adds a degenerate arc,
 * MouseMove drags its end, and MouseUp drops it if the end never left the start. CheckEx and the
 * selection handlers edit one point or move the whole arc through View.Roi.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Emgu.CV.Structure;
using Math = System.Math;
using System.Numerics;
using System.Windows.Media.Media3D;
using static Emgu.CV.UI.ROI.Contour;
using Quaternion = System.Numerics.Quaternion;

namespace Emgu.CV.UI.Overlay
{
    [Serializable]
    public sealed class Arc1Contour : Shape
    {
        /// <summary>
        /// Kind tag set by the constructors and copied by the copy constructor. None of the
        /// geometry below reads it.
        /// </summary>
        public enum ArcType
        {
            Three,
            Center
        }

        /// <summary>
        /// Handle numbers cast from EditObj.PosNum, so this order must match what Roi.CheckDistance
        /// returns for an arc, with None as zero.
        /// </summary>
        public enum PosType
        {
            None,
            Start,
            Mid,
            End,
            Center,
        }

        public ArcType Type;
        public PointContour StartPoint = new PointContour();
        public PointContour EndPoint = new PointContour();
        public PointContour MidPoint = new PointContour();
        public int Circle;

        /// <summary>
        /// Direction given at construction. It is stored apart from the IsClockwise value that Info
        /// derives from the points, and nothing here keeps the two in step.
        /// </summary>
        public Arc_Dir ArcDir;

        public Arc1Contour()
        {
        }

        /// <summary>
        /// Copies coordinates into the arc's own points instead of keeping the arguments. Several
        /// arguments may therefore be the same PointContour, as in MouseDown with InitPoint,
        /// without the arc's points sharing one object.
        /// </summary>
        public Arc1Contour(PointContour StartPoint, PointContour MidPoint, PointContour EndPoint, ArcType Type, Arc_Dir ArcDir = Arc_Dir.顺时针)
        {
            this.Type = Type;
            this.StartPoint.X = StartPoint.X;
            this.StartPoint.Y = StartPoint.Y;
            this.MidPoint.X = MidPoint.X;
            this.MidPoint.Y = MidPoint.Y;
            this.EndPoint.X = EndPoint.X;
            this.EndPoint.Y = EndPoint.Y;
            this.ArcDir = ArcDir;
        }
        public Arc1Contour(Arc1Contour Arc)
        {
            this.Type = Arc.Type;
            this.StartPoint.X = Arc.StartPoint.X;
            this.StartPoint.Y = Arc.StartPoint.Y;
            this.MidPoint.X = Arc.MidPoint.X;
            this.MidPoint.Y = Arc.MidPoint.Y;
            this.EndPoint.X = Arc.EndPoint.X;
            this.EndPoint.Y = Arc.EndPoint.Y;
            this.Circle = Arc.Circle;
            this.ArcDir = Arc.ArcDir;
        }

        /// <summary>
        /// Recomputed on every read. When the three points are collinear, which includes any two
        /// coinciding, it returns a default ArcInfo with a null center and zero radius, length and
        /// angles.
        /// </summary>
        public ArcInfo Info
        {
            get
            {
                PointContour center;
                float radius, arcLength, startAng, sweepAngle;
                bool IsClockwise;
                if (CalculateCircleProperties(this.StartPoint, this.MidPoint, this.EndPoint, out center, out radius, out arcLength, out startAng, out sweepAngle,out IsClockwise))
                {
                    return new ArcInfo(center, radius, arcLength , startAng, sweepAngle,IsClockwise);
                }
                return new ArcInfo();
            }
        }

        /// <summary>
        /// Arc length in image units, or 0 for collinear points. Each read recomputes the whole
        /// circle.
        /// </summary>
        public float Length
        {
            get
            { 
                return this.Info.arcLength;
            }
        }

        /// <summary>
        /// Shifts all three points by the same offset, so the derived center moves with them while
        /// radius and angles stay the same.
        /// </summary>
        public override void Move(float dx, float dy)
        {
            this.StartPoint.X += dx;
            this.StartPoint.Y += dy;
            this.MidPoint.X += dx;
            this.MidPoint.Y += dy;
            this.EndPoint.X += dx;
            this.EndPoint.Y += dy;
        }

        /// <summary>
        /// Translates all three points so StartPoint lands on (dx, dy) and the others keep their
        /// offsets from it. Example: start (10,10) and mid (20,0) with MoveTo(50,50) shift by
        /// (40,40), putting mid at (60,40).
        /// </summary>
        public override void MoveTo(float dx, float dy)
        {
            float x = dx - this.StartPoint.X;
            float y = dy - this.StartPoint.Y;
            this.StartPoint.X += x;
            this.StartPoint.Y += y;
            this.MidPoint.X += x;
            this.MidPoint.Y += y;
            this.EndPoint.X += x;
            this.EndPoint.Y += y;
        }
        public override object Clone()
        {
            return new Arc1Contour(this);
        }
        public override string ToString()
        {
            return "Arc1";
        }


        /// <summary>
        /// Begins an arc at the cursor with all three points equal, ArcType.Center and Arc_Dir.逆时针.
        /// The new item is then addressed as the last entry of Roi.Items.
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
                    var shape = new Arc1Contour(View.Roi.InitPoint,
                        View.Roi.InitPoint, View.Roi.InitPoint,
                        ArcType.Center, Arc_Dir.逆时针);

                    View.Roi.Add(shape);
                    View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
                    View.Roi.IsAdding = true;
                }
            }
        }

        /// <summary>
        /// Records the grabbed point in InitPoint. The Center handle records StartPoint because
        /// MoveTo anchors the arc on its start point.
        /// </summary>
        internal static void MouseDownSelection(ImageBox View, int i)
        {
            Arc1Contour arc = (Arc1Contour)View.Roi.Items[i].EditObj.obj;
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.Start:
                    View.Roi.InitPoint.X = arc.StartPoint.X;
                    View.Roi.InitPoint.Y = arc.StartPoint.Y;
                    break;
                case PosType.Mid:
                    View.Roi.InitPoint.X = arc.MidPoint.X;
                    View.Roi.InitPoint.Y = arc.MidPoint.Y;
                    break;
                case PosType.End:
                    View.Roi.InitPoint.X = arc.EndPoint.X;
                    View.Roi.InitPoint.Y = arc.EndPoint.Y;
                    break;
                case PosType.Center:
                    View.Roi.InitPoint.X = arc.StartPoint.X;
                    View.Roi.InitPoint.Y = arc.StartPoint.Y;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Finishes an add. An end point exactly equal to the start, as after a click without a
        /// drag, removes the item. Any other end point keeps it, even though its points are
        /// collinear at that moment.
        /// </summary>
        internal static void MouseUp(ImageBox View)
        {
            if (null != View.Image)
            {
                if (View.Roi.IsAdding)
                {
                    View.Roi.Items[View.Roi.Count - 1].IsAdding = false;
                    Arc1Contour arc = (Arc1Contour)View.Roi.Items[View.Roi.Count - 1].Shape;
                    if (arc.StartPoint.X == arc.EndPoint.X && arc.StartPoint.Y == arc.EndPoint.Y)
                    {
                        View.Roi.Items.RemoveAt(View.Roi.Count - 1);
                    }
                    View.Roi.IsAdding = false;
                }
            }
        }

        /// <summary>
        /// Only the first item flagged as adding is considered; if it is not an Arc1, the scan
        /// stops without changes.
        /// </summary>
        internal static void MouseMove(ImageBox View)
        {
            for (int i = 0; i < View.Roi.Count; i++)
            {
                if (View.Roi.Items[i].IsAdding)
                {
                    if (View.Roi.Items[i].Type != ContourType.Arc1)
                        break;
                    Arc1Contour arc = (Arc1Contour)View.Roi.Items[i].EditObj.obj;
                    PointF imagePosition = View.ImagePosition;
                    arc.EndPoint.X = imagePosition.X;
                    arc.EndPoint.Y = imagePosition.Y;
                    
                    // While drawing, the mid point sits at the midpoint of the straight start-end
                    // segment. The three points therefore stay collinear, and Info returns the
                    // empty result until the mid handle is dragged.
                    arc.MidPoint.X = (arc.EndPoint.X + arc.StartPoint.X) / 2;
                    arc.MidPoint.Y = (arc.EndPoint.Y + arc.StartPoint.Y) / 2;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                }
            }
        }

        /// <summary>
        /// Start, Mid and End drags place that point under the cursor. The Center drag calls
        /// MoveTo, so the start point jumps to the cursor and the mid and end points follow at
        /// their offsets.
        /// </summary>
        internal static void MouseMoveSelection(ImageBox View, int i)
        {
            Arc1Contour arc = (Arc1Contour)View.Roi.Items[i].EditObj.obj;
            PointF imagePosition = View.ImagePosition;
            PointContour tmpPoint = new PointContour(imagePosition.X, imagePosition.Y, PointContour.PointSymbolType.Cross);
            switch ((PosType)View.Roi.Items[i].EditObj.PosNum)
            {
                case PosType.Start:
                    arc.StartPoint.X = tmpPoint.X;
                    arc.StartPoint.Y = tmpPoint.Y;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case PosType.Mid:
                    arc.MidPoint.X = tmpPoint.X;
                    arc.MidPoint.Y = tmpPoint.Y;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case PosType.End:
                    arc.EndPoint.X = tmpPoint.X;
                    arc.EndPoint.Y = tmpPoint.Y;
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                case PosType.Center:
                    View.Roi.Items[i].Shape.MoveTo(tmpPoint.X, tmpPoint.Y);
                    View.OnRoiChanged(View.Roi.Items[i], ContoursChangedAction.Change);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Stores the handle number from Roi.CheckDistance and shows Cross for single-point handles
        /// or SizeAll for whole-arc moves. It returns the item's IsScope flag, not whether a handle
        /// was hit.
        /// </summary>
        internal static bool CheckEx(ImageBox View, int i, System.Drawing.PointF Point, ref bool OnRefresh)
        {
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
            Arc1Contour.PosType posNum = (Arc1Contour.PosType)View.Roi.Items[i].EditObj.PosNum;
            switch (posNum)
            {
                case Arc1Contour.PosType.Start:
                case Arc1Contour.PosType.Mid:
                case Arc1Contour.PosType.End:
                    View.Cursor = Cursors.Cross;
                    OnRefresh = true;
                    break;
                case Arc1Contour.PosType.Center:
                    View.Cursor = Cursors.SizeAll;
                    OnRefresh = true;
                    break;
                default:
                    break;
            }
            return View.Roi.Items[i].IsScope;
        }




        /// <summary>
        /// Result of CalculateCircleProperties. startAng is in degrees in [0, 360) from the +X
        /// axis, sweepAngle is in degrees between 0 and 360, and arcLength uses the same units as
        /// radius.
        /// </summary>
        public struct ArcInfo
        {
            public PointContour center;
            public float radius;
            public float arcLength;
            public float startAng;
            public float sweepAngle;

            public bool IsClockwise;

            public ArcInfo(PointContour center, float radius, float arcLength, float startAng, float sweepAngle,bool IsClockwise)
            {
                this.center = center;
                this.radius = radius;
                this.arcLength = arcLength;
                this.startAng = startAng;
                this.sweepAngle = sweepAngle;
                this.IsClockwise = IsClockwise;
            }

        }



        /// <summary>
        /// Returns the point reached by travelling pointDistance along the circle from startPoint;
        /// the turn in radians is pointDistance / radius. The unit vector from center to start is
        /// rotated by a quaternion about an axis built from a cross product with the X or Y axis.
        /// For points in the XY plane, that axis is always ±Z, and the sign checks make the turn
        /// +angle about +Z when IsClockwise is true. Example: center (100,100), start (110,100),
        /// radius 10, distance 15.708, clockwise gives (100,110).
        /// </summary>
        public static PointContour CalculatePointOnArc(PointContour startPoint, PointContour centerPoint, float radius, bool IsClockwise, float pointDistance)
        {
            // 计算起始点到中心点的方向向量
            Vector3 direction = (startPoint - centerPoint).ToVector3;

            // 归一化方向向量
            direction = Vector3.Normalize(direction);
            Vector3 rotationAxis;
            // A start equal to the center normalizes a zero vector, and a zero radius divides by
            // zero. In both cases the returned coordinates are not finite.
            if (Math.Abs(direction.X) > Math.Abs(direction.Y))
            {
                // 如果方向向量的 X 分量大于 Y 分量，选择 Y 轴作为旋转轴
                if (direction.X < 0.0f)
                {
                    rotationAxis = Vector3.Cross(-Vector3.UnitY, direction);
                }else
                { 
                    rotationAxis = Vector3.Cross(Vector3.UnitY, direction);
                }
            }
            else
            {
                if (direction.Y < 0.0f)
                {
                    rotationAxis = Vector3.Cross(-Vector3.UnitX, direction);
                }
                else
                {
                    rotationAxis = Vector3.Cross(Vector3.UnitX, direction);
                }
            }

            // 如果旋转轴的长度接近 0，使用 Z 轴作为旋转轴
            if (rotationAxis.LengthSquared() < 1e-7f)
            {
                rotationAxis = Vector3.Cross(Vector3.UnitZ, direction);
            }
            // 归一化旋转轴
            rotationAxis = Vector3.Normalize(rotationAxis);

            // 计算旋转角度（弧度）
            double rotationAngle = pointDistance / radius;

            // 判断旋转轴的方向
            if (Math.Abs(rotationAxis.X) > 0.9f)
            {
                // Flips the angle when the chosen axis points negative, so the turn does not
                // depend on which way the axis faces. For planar input, only the Z branch applies.
                if (rotationAxis.X < 0.0f)
                {
                    rotationAngle = -rotationAngle;
                }
            }else if (Math.Abs(rotationAxis.Y) > 0.9f)
            {
                if (rotationAxis.Y < 0.0f)
                {
                    rotationAngle = -rotationAngle;
                }
            }else if (Math.Abs(rotationAxis.Z) > 0.9f)
            {
                if (rotationAxis.Z < 0.0f)
                {
                    rotationAngle = -rotationAngle;
                }
            }
            
            // IsClockwise false reverses the turn.
            if (!IsClockwise)
            {
                rotationAngle = -rotationAngle;
            }
            

            // 创建旋转四元数
            Quaternion rotationQuat = Quaternion.CreateFromAxisAngle(rotationAxis, (float)rotationAngle);

            // 将方向向量应用旋转
            Vector3 rotationDirection = Vector3.Transform(direction, rotationQuat);
            // 计算目标点
            Vector3 targetPoint = centerPoint.ToVector3 + rotationDirection * radius;
            return new PointContour(targetPoint.X, targetPoint.Y, PointContour.PointSymbolType.Cross);
        }
        /// <summary>
        /// 根据起点，终点，中间点确定圆弧
        /// </summary>
        /// <param name="A">起点</param>
        /// <param name="B">中点</param>
        /// <param name="C">终点</param>
        /// <param name="center">圆弧中心</param>
        /// <param name="radius">半径</param>
        /// <param name="arcLength">弧长</param>
        /// <param name="startAng">起始角度</param>
        /// <param name="sweepAngle">扫角度数</param>
        public static bool CalculateCircleProperties(PointContour A, PointContour B, PointContour C, out PointContour center, out float radius, out float arcLength, out float startAng, out float sweepAngle,out bool IsClockwise)
        {
            // Example: A (10,0), B (0,10) and C (-10,0) give center (0,0) and radius 10. Each half
            // spans π/2, so the sweep is 180 degrees, arcLength is about 31.42 and startAng is 0.
            if (GetCenterOfCircle(A, B, C, out radius, out center))
            {
                // 计算向量
                float angle1 = AngleBetweenVectors(A - center, B - center);
                float angle2 = AngleBetweenVectors(B - center, C - center);

                // 圆弧角度和弧长
                float sweepingAngle = angle1 + angle2;
                // Converts the radian sweep to degrees. Each half comes from an unsigned acos in
                // [0, π], so the sweep lies between 0 and 360.
                sweepAngle = sweepingAngle * 57.29578f;
                arcLength = sweepingAngle * radius;
                startAng = CalculateAngle(A - center);
                IsClockwise = IsPointsArcDirectionClockwise(A, B, C);
                return true;
            }
            else
            {
                // On failure, GetCenterOfCircle has already set center to null and radius to 0, so
                // callers must check the return value before using center.
                arcLength = 0.0f;
                startAng = 0.0f;
                sweepAngle = 0.0f;
                IsClockwise = false;
                return false;
            }

        }
        /// <summary>
        /// 计算角度
        /// </summary>
        public static float CalculateAngle(PointContour point)
        {
            // 计算点与x轴之间的角度
            var angle = Math.Atan2(point.Y, point.X) * (180 / Math.PI);

            // 将角度转换为正数，Atan2 返回的值在 -180 到 180 之间
            if (angle < 0)
            {
                // Example: (0,-5) gives -90 from Atan2, which is shifted to 270. Results lie in
                // [0, 360).
                angle += 360;
            }

            return (float)angle;
        }
        /// <summary>
        /// 用三点计算圆心
        /// </summary>
        public static bool GetCenterOfCircle(PointContour A, PointContour B, PointContour C, out float radius,out PointContour center)
        {
            // Only exactly collinear points are rejected (tolerance 0). Nearly collinear points
            // pass and produce a very distant center and a large radius.
            if (!ArePointsCollinear(A, B, C, 0.0))
            {
                // These are the coefficients of a three-point solver in 3D with every z set to 0.
                // Then a, b, d, i and m vanish, and x and y reduce to Cramer's rule on the
                // perpendicular-bisector equations g·x + h·y + j = 0 and k·x + l·y + n = 0.
                float x1 = A.X, y1 = A.Y, z1 = 0.0f;
                float x2 = B.X, y2 = B.Y, z2 = 0.0f;
                float x3 = C.X, y3 = C.Y, z3 = 0.0f;
                float a = (y1 * z2) - (y2 * z1) - (y1 * z3) + (y3 * z1) + (y2 * z3) - (y3 * z2);
                float b = -((x1 * z2) - (x2 * z1) - (x1 * z3) + (x3 * z1) + (x2 * z3) - (x3 * z2));
                float c = (x1 * y2) - (x2 * y1) - (x1 * y3) + (x3 * y1) + (x2 * y3) - (x3 * y2);
                float d = -((x1 * y2 * z3) - (x1 * y3 * z2) - (x2 * y1 * z3) + (x2 * y3 * z1) + (x3 * y1 * z2) - (x3 * y2 * z1));
                // Set up our simultaneous equations 
                float g = 2 * (x2 - x1);
                float h = 2 * (y2 - y1);
                float i = 2 * (z2 - z1);
                float j = (x1 * x1) + (y1 * y1) + (z1 * z1) - (x2 * x2) - (y2 * y2) - (z2 * z2);
                float k = 2 * (x3 - x1);
                float l = 2 * (y3 - y1);
                float m = 2 * (z3 - z1);
                float n = (x1 * x1) + (y1 * y1) + (z1 * z1) - (x3 * x3) - (y3 * y3) - (z3 * z3);
                // Calculate our position. We assume that none of the coefficient
                // matrices have determinants of zero
                float x = -((b * i * n) - (b * m * j) - (h * c * n) + (h * m * d) + (l * c * j) - (l * i * d))
                          /
                          ((a * h * m) - (a * l * i) - (g * b * m) + (g * l * c) + (k * b * i) - (k * h * c));
                // Example: A (10,0), B (0,10), C (-10,0) give g = -20, h = 20, k = -40, l = 0 and
                // j = n = 0. Both numerators are 0, the denominator holds c = 200, and the center
                // is (0,0).
                float y = ((a * i * n) - (a * m * j) - (g * c * n) + (g * m * d) + (k * c * j) - (k * i * d))
                          /
                          ((a * h * m) - (a * l * i) - (g * b * m) + (g * l * c) + (k * b * i) - (k * h * c));
                center = new PointContour(x, y, PointContour.PointSymbolType.Cross);
                // The radius is the distance from A to the computed center.
                radius = (float)(A - center).ToVector3D.Length;
                return true;
            }
            else
            {
                radius = 0.0f;
                center = null;
                return false;
            }
        }
        /// <summary>
        /// 判断共线，交叉积为0
        /// </summary>
        public static bool ArePointsCollinear(PointContour A, PointContour B, PointContour C,double MinCross)
        {
            // The cross product length is twice the triangle's area. A MinCross of 0 or less
            // demands an exact zero, while a positive MinCross accepts any area below half of it.
            // Coinciding points always count as collinear.
            var v1 = B - A;
            var v2 = C - A;
            Vector3D cross = Vector3D.CrossProduct(v1.ToVector3D, v2.ToVector3D);
            if (MinCross <= 0.0)
            {
                return cross.Length == 0;
            }
            else
            {
                return cross.Length < MinCross;
            }
            
        }




        /// <summary>
        /// 计算连个向量的角度
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float AngleBetweenVectors(PointContour v1, PointContour v2)
        {
            // Returns the unsigned angle in radians, from 0 to π. A zero-length vector makes the
            // quotient 0/0, so the result is NaN.
            double dotProduct = v1.X * v2.X + v1.Y * v2.Y;
            double v1Magnitude = Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y);
            double v2Magnitude = Math.Sqrt(v2.X * v2.X + v2.Y * v2.Y);
            return (float)Math.Acos(dotProduct / (v1Magnitude * v2Magnitude));

        }
        //判断圆弧的方向是否为顺时针，False 为逆时针，True 为顺时针
        public static bool IsPointsArcDirectionClockwise(PointContour A, PointContour B, PointContour C)
        {
            // Both cross products need a positive Z component, which depends only on the X and Y
            // parts. Collinear or repeated points give zero and return false. Example: A (10,0), B
            // (0,10), C (-10,0) give Z components of 200 and 200, so the result is true.
            var cross1 =  Vector3D.CrossProduct((B - A).ToVector3D, (C - B).ToVector3D);
            var cross2 = Vector3D.CrossProduct((C - B).ToVector3D, (A - C).ToVector3D);
          return  cross1.Z > 0.0 && cross2.Z > 0.0;
            
        }



    }
}
