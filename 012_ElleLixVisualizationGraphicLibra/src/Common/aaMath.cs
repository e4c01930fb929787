namespace ElleLix.Visualization.GraphicLibrary.Common
{
    using System;

    /// <summary>
    /// Rounding and geometry helpers shared by the graphic elements. Rounding is half away from
    /// zero, as the C++ drawing code did, not the banker's rounding of Math.Round.
    /// </summary>
    public static class aaMath
    {
        public static int Round(float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int Round(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static float Round(float value, int digits)
        {
            return (float)Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        public static double Round(double value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>Rounds .5 upwards (towards positive infinity), also for negative values.</summary>
        public static int RoundHalfUp(float value)
        {
            return (int)Math.Floor(value + 0.5);
        }

        public static aaPointF MidPoint(aaPointF p1, aaPointF p2)
        {
            return new aaPointF((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f);
        }

        /// <summary>The distance between two points.</summary>
        public static double GetLength(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Brings an angle in degrees into the range [0, 360).</summary>
        public static float NormalizeAngle(float angle)
        {
            angle %= 360f;
            if (angle < 0)
                angle += 360f;
            return angle;
        }

        /// <summary>The smallest rectangle that holds all the points.</summary>
        public static aaRectangleStruct GetBounds(aaPointF[] points)
        {
            if (points == null || points.Length == 0)
                return aaRectangleStruct.Empty;
            float minX = points[0].X, minY = points[0].Y, maxX = minX, maxY = minY;
            for (int i = 1; i < points.Length; i++)
            {
                minX = Math.Min(minX, points[i].X);
                minY = Math.Min(minY, points[i].Y);
                maxX = Math.Max(maxX, points[i].X);
                maxY = Math.Max(maxY, points[i].Y);
            }
            return new aaRectangleStruct(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
