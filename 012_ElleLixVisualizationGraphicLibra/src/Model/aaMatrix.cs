/*
 * Wraps one GDI+ Matrix for an element's rotation, flip and placement transforms, and works on
 * both PointF and the library's aaPointF. Transforms build up through RotateAt, Scale, Translate
 * and Multiply. Points then map forward through TransformPoints, or backward through a temporary
 * inverse that leaves the stored matrix unchanged. aaPointF arrays are copied into a PointF array,
 * transformed, and written back. A separate static overload maps points between two rectangles
 * without any matrix.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// An affine transform of an element (rotate, flip, location-size). It wraps a GDI+ Matrix and
    /// works on both aaPointF and PointF arrays, so the element code can keep its own point type.
    /// </summary>
    public class aaMatrix : IDisposable
    {
        internal Matrix m_matrix;

        /// <summary>Identity matrix.</summary>
        public aaMatrix()
        {
            m_matrix = new Matrix();
        }

        /// <summary>Matrix from the six elements m11, m12, m21, m22, dx, dy.</summary>
        public aaMatrix(float[] elements)
        {
            // The array needs at least six values; any beyond the sixth are ignored.
            m_matrix = new Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
        }

        public aaMatrix(float m11, float m12, float m21, float m22, float dx, float dy)
        {
            m_matrix = new Matrix(m11, m12, m21, m22, dx, dy);
        }

        public aaMatrix Clone()
        {
            // Copies the six elements, so the clone owns its own GDI+ matrix.
            return new aaMatrix(m_matrix.Elements);
        }

        public float[] Elements
        {
            get { return m_matrix.Elements; }
        }

        /// <summary>A new GDI+ matrix holding the inverse transform (the caller owns it).</summary>
        public Matrix InvertedMatrix
        {
            get
            {
                Matrix inverse = m_matrix.Clone();
                // A singular matrix, such as one scaled by zero, cannot be inverted; the clone is
                // then returned as it is.
                if (inverse.IsInvertible)
                    inverse.Invert();
                return inverse;
            }
        }

        public void Reset() { m_matrix.Reset(); }

        public void Invert()
        {
            // A singular matrix is left as it is.
            if (m_matrix.IsInvertible)
                m_matrix.Invert();
        }

        public void Multiply(aaMatrix other, MatrixOrder order)
        {
            // A null matrix leaves this one unchanged. The order decides whether the other matrix
            // is applied before (Prepend) or after (Append) the existing transform.
            if (other != null)
                m_matrix.Multiply(other.m_matrix, order);
        }

        public void RotateAt(float angle, PointF point, MatrixOrder order) { m_matrix.RotateAt(angle, point, order); }

        /// <summary>
        /// Without an order, GDI+ prepends the rotation, so it applies before the transforms
        /// already held.
        /// </summary>
        public void RotateAt(float angle, PointF point) { m_matrix.RotateAt(angle, point); }

        public void RotateAt(float angle, aaPointF point, MatrixOrder order) { m_matrix.RotateAt(angle, point, order); }

        public void RotateAt(float angle, aaPointF point) { m_matrix.RotateAt(angle, point); }

        public void Scale(float sx, float sy, MatrixOrder order) { m_matrix.Scale(sx, sy, order); }

        public void Translate(float dx, float dy, MatrixOrder order) { m_matrix.Translate(dx, dy, order); }

        public void TransformPoints(PointF[] points)
        {
            if (points != null && points.Length > 0)
                m_matrix.TransformPoints(points);
        }

        public void TransformPoints(aaPointF[] points)
        {
            Apply(m_matrix, points);
        }

        public void InvertTransformPoints(PointF[] points)
        {
            if (points == null || points.Length == 0)
                return;
            // The inverse is computed on each call and disposed afterwards; the stored matrix is
            // not changed.
            using (Matrix inverse = InvertedMatrix)
                inverse.TransformPoints(points);
        }

        public void InvertTransformPoints(aaPointF[] points)
        {
            using (Matrix inverse = InvertedMatrix)
                Apply(inverse, points);
        }

        public void TransformPoint(ref PointF point)
        {
            // GDI+ transforms only arrays, so the point goes through a one-element array.
            PointF[] pts = { point };
            m_matrix.TransformPoints(pts);
            point = pts[0];
        }

        public void TransformPoint(ref aaPointF point)
        {
            // Converts to PointF and back, so the aaPointF overloads reuse the PointF logic.
            PointF p = point;
            TransformPoint(ref p);
            point = new aaPointF(p);
        }

        public void InvertTransformPoint(ref PointF point)
        {
            PointF[] pts = { point };
            InvertTransformPoints(pts);
            point = pts[0];
        }

        public void InvertTransformPoint(ref aaPointF point)
        {
            PointF p = point;
            InvertTransformPoint(ref p);
            point = new aaPointF(p);
        }

        /// <summary>
        /// Maps points given relative to one rectangle onto another: each point keeps its relative
        /// position (offset over size) from the first rectangle in the second.
        /// </summary>
        public static void TransformPoints(ref aaRectangleStruct from, ref aaRectangleStruct to, aaPointF[] points)
        {
            if (points == null)
                return;
            // A zero width or height in the source keeps scale 1 on that axis, so points only
            // shift. For example, mapping from (0,0,100,50) to (10,20,200,100) gives scale 2 both
            // ways and moves (50,25) to (110,70).
            float sx = from.Width != 0 ? to.Width / from.Width : 1f;
            float sy = from.Height != 0 ? to.Height / from.Height : 1f;
            for (int i = 0; i < points.Length; i++)
            {
                points[i].X = to.X + (points[i].X - from.X) * sx;
                points[i].Y = to.Y + (points[i].Y - from.Y) * sy;
            }
        }

        private static void Apply(Matrix matrix, aaPointF[] points)
        {
            if (points == null || points.Length == 0)
                return;
            // The points are copied into a PointF array because Matrix.TransformPoints takes only
            // PointF. The results are then written back into the caller's array in place.
            PointF[] pts = new PointF[points.Length];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = points[i];
            matrix.TransformPoints(pts);
            for (int i = 0; i < pts.Length; i++)
                points[i] = new aaPointF(pts[i]);
        }

        public void Dispose()
        {
            if (m_matrix != null)
            {
                m_matrix.Dispose();
                // Cleared so a second Dispose does nothing.
                m_matrix = null;
            }
        }
    }
}
