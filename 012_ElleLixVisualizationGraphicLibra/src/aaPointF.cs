namespace ElleLix.Visualization.GraphicLibrary
{
	using System;
	using System.Drawing;
    using ElleLix.Visualization.GraphicLibrary.Common;

	/// <summary>
	/// Represents an ordered pair of float x- and y-coordinates that defines a point in
	/// a two-dimensional plane.  This struct is being used to replace the use of .Net's System.Drawing.PointF
	/// to allow us to have more control over the behavior (ie, the implicit conversion to System.Drawing.Point
	/// should round just like the C++ version).
	/// </summary>
	public struct aaPointF
	{
		public float X;

		public float Y;

		/// <summary>
		/// All zero. IsEmpty is also true for any point constructed at (0, 0).
		/// </summary>
		public static readonly aaPointF Empty;

		static aaPointF()
		{
			// work-around to allow an uninitialized static readonly field
			Empty = new aaPointF();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="aaPointF"/> struct.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		public aaPointF(float x, float y)
		{
			this.X = x;
			this.Y = y;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="aaPointF"/> struct.
		/// </summary>
		/// <param name="pt">The pt.</param>
		public aaPointF(PointF pt)
		{
			this.X = pt.X;
			this.Y = pt.Y;
		}

		public bool IsEmpty
		{
			get { return this.X == 0 && this.Y == 0; }
		}

		/// <summary>
		/// Compares two Point objects. The result specifies whether the values of the Xand Y properties 
		/// of the two Point objects are equal. 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator ==(aaPointF left, aaPointF right)
		{
			// Exact float comparison, so NaN coordinates never compare equal, while 0 equals -0.
			return left.X == right.X && left.Y == right.Y;
		}

		/// <summary>
		/// Compares two Point objects. The result specifies whether the values of the Xor Y properties of 
		/// the two Point objects are unequal. 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator !=(aaPointF left, aaPointF right)
		{
			return left.X != right.X ||
				   left.Y != right.Y;
		}

		/// <summary>
		/// Specifies whether this Point contains the same coordinates as the specified Object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (obj is aaPointF)
			{
				aaPointF pointF = (aaPointF) obj;
				
				if (pointF.X == this.X && pointF.Y == this.Y)
				{
					if (pointF.GetType().Equals(this.GetType()))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Explicit because converting to integer coordinates loses precision.
		/// </summary>
		public static explicit operator Point(aaPointF p)
		{
			return new Point(aaMath.Round(p.X), aaMath.Round(p.Y));
		}

		/// <summary>
		/// Implicit because the float values carry over unchanged.
		/// </summary>
		public static implicit operator PointF(aaPointF p)
		{
			return new PointF(p.X, p.Y);
		}

		/// <summary>
		/// Returns a hash code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Writes out a string representation of the point.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Uses the current culture, so the decimal separator varies. Not suited for storing or
			// parsing.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{{X={0}, Y={1}}}",
								 this.X, this.Y);
		}
	}
}
