using System;
using System.Drawing;
using Emgu.CV.UI.Overlay;

namespace Emgu.CV.UI
{
    /// <summary>
    /// The geometry that the shapes, the ROI and the image work with; angles in radians unless said
    /// </summary>
    public static class Main
    {
        public static double GetDistance(PointContour p1, PointContour p2)
        {
            return GetDistance(p1, new PointF(p2.X, p2.Y));
        }

        public static double GetDistance(PointContour p1, PointF p2)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Direction from the first point to the second
        /// </summary>
        public static double Angle(PointContour from, PointContour to)
        {
            return Math.Atan2(to.Y - from.Y, to.X - from.X);
        }

        /// <summary>
        /// Direction of the vector from the origin
        /// </summary>
        public static double Angle(PointContour v)
        {
            return Math.Atan2(v.Y, v.X);
        }

        /// <summary>
        /// The circle through three points, start, middle and end; false when they are on one line.
        /// Angles in degrees; clockwise (on screen, y down) is the direction of growing angles.
        /// </summary>
        public static bool GetCenter(PointContour p1, PointContour p2, PointContour p3, ref ArcPass pass)
        {
            double turn = (p2.X - p1.X) * (p3.Y - p2.Y) - (p2.Y - p1.Y) * (p3.X - p2.X);
            if (Math.Abs(turn) < 1e-6)
                return false;
            double s1 = p1.X * p1.X + p1.Y * p1.Y, s2 = p2.X * p2.X + p2.Y * p2.Y, s3 = p3.X * p3.X + p3.Y * p3.Y;
            double d = 2 * (p1.X * (p2.Y - p3.Y) + p2.X * (p3.Y - p1.Y) + p3.X * (p1.Y - p2.Y));
            pass.Center = new PointContour(
                (float)((s1 * (p2.Y - p3.Y) + s2 * (p3.Y - p1.Y) + s3 * (p1.Y - p2.Y)) / d),
                (float)((s1 * (p3.X - p2.X) + s2 * (p1.X - p3.X) + s3 * (p2.X - p1.X)) / d));
            pass.R = (float)GetDistance(pass.Center, p1);
            pass.StartAngle = (float)(Angle(pass.Center, p1) * 57.29577951308232);
            pass.EndAngle = (float)(Angle(pass.Center, p3) * 57.29577951308232);
            pass.Arc_Dir = turn > 0 ? Arc_Dir.顺时针 : Arc_Dir.逆时针;
            float sweep = pass.Arc_Dir == Arc_Dir.顺时针 ? pass.EndAngle - pass.StartAngle : pass.StartAngle - pass.EndAngle;
            pass.CenterAngle = sweep <= 0 ? sweep + 360 : sweep;
            pass.ArcLength = (float)(pass.R * pass.CenterAngle / 57.29577951308232);
            return true;
        }

        /// <summary>
        /// The point at the angle (degrees) on the ellipse inscribed in the rectangle
        /// </summary>
        public static PointContour GetArcPoint(RectangleContour rectangle, float angle)
        {
            return new PointContour(
                (float)(rectangle.Center.X + rectangle.Width / 2 * Math.Cos(angle / 57.29577951308232)),
                (float)(rectangle.Center.Y + rectangle.Height / 2 * Math.Sin(angle / 57.29577951308232)));
        }

        /// <summary>
        /// Distance from the point to the line through the line's two points
        /// </summary>
        public static double GetVerticalDistance(PointContour point, LineContour line)
        {
            return Math.Abs(SideArea(point, line)) / GetDistance(line.Start, line.End);
        }

        /// <summary>
        /// The foot of the perpendicular from the point to the line
        /// </summary>
        public static PointContour GetVerticalPoint(PointContour point, LineContour line)
        {
            double dx = line.End.X - line.Start.X, dy = line.End.Y - line.Start.Y;
            double t = ((point.X - line.Start.X) * dx + (point.Y - line.Start.Y) * dy) / (dx * dx + dy * dy);
            return new PointContour((float)(line.Start.X + t * dx), (float)(line.Start.Y + t * dy));
        }

        /// <summary>
        /// Which side of the line, from its start to its end, the point lies on: 1, -1, or 0 on the line
        /// </summary>
        public static double SideForPointToLine(PointContour point, LineContour line)
        {
            return Math.Sign(SideArea(point, line));
        }

        private static double SideArea(PointContour point, LineContour line)
        {
            return (point.X - line.Start.X) * (line.End.Y - line.Start.Y) - (point.Y - line.Start.Y) * (line.End.X - line.Start.X);
        }
    }
}
