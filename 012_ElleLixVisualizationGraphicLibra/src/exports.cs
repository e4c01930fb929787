using System.Collections.Generic;
using ElleLix.Visualization.GraphicLibrary.Common;

namespace ElleLix.Visualization.GraphicLibrary  {

   #region aaRectangleStruct

   /// <summary>
   /// A drawing rectangle. The default value is a rectangle with (0,0, 0, 0). A Rectangle is typically used 
   /// for bounding box calculations and hit testing.
   /// </summary>
   public struct aaRectangleStruct
   {

      /// <summary>
      /// A trivial RectangleF. The
      /// rectangle has no width and no height, so it does not contain anything.
      /// </summary>
      public static readonly aaRectangleStruct Empty = new aaRectangleStruct(0,0,0,0);

      /// <summary>
      /// The X coordinate of the top-left corner.
      /// </summary>
      public float X;

      /// <summary>
      /// The Y coordinate of the top-left corner.
      /// </summary>
      public float Y;

      /// <summary>
      /// The width of the rectangle.
      /// </summary>
      public float Width;

      /// <summary>
      /// The height of the rectangle.
      /// </summary>
      public float Height;

      /// <summary>
      /// Initializes a new rectangle in the specified location and size.
      /// </summary>
      /// <param name="p_X"></param>
      /// <param name="p_Y"></param>
      /// <param name="p_Width"></param>
      /// <param name="p_Height"></param>
      public aaRectangleStruct(float p_X, float p_Y, float p_Width, float p_Height)
      {
         X      = p_X;
         Y      = p_Y;
         Width  = p_Width;
         Height = p_Height;
      }

      /// <summary>
      /// Initializes a new rectangle in the specified location and size.
      /// </summary>
      /// <param name="p_X"></param>
      /// <param name="p_Y"></param>
      /// <param name="p_Width"></param>
      /// <param name="p_Height"></param>
      public aaRectangleStruct(int p_X, int p_Y, int p_Width, int p_Height)
      {
         // Ints convert to float implicitly. Values beyond 16,777,216 may not be represented
         // exactly.
         X      = p_X;
         Y      = p_Y;
         Width  = p_Width;
         Height = p_Height;
      }

      /// <summary>
      /// Initializa a new rectagle structure out of location and size.
      /// </summary>
      /// <param name="p_location"></param>
      /// <param name="p_size"></param>
      public aaRectangleStruct(System.Drawing.Point p_location, System.Drawing.Size p_size)
      {
         X      = p_location.X;
         Y      = p_location.Y;
         Width  = p_size.Width;
         Height = p_size.Height;
      }

      /// <summary>
      /// Initializa a new rectagle structure out of location and size.
      /// </summary>
      /// <param name="p_location"></param>
      /// <param name="p_size"></param>
      public aaRectangleStruct(System.Drawing.PointF p_location, System.Drawing.SizeF p_size)
      {
         X      = p_location.X;
         Y      = p_location.Y;
         Width  = p_size.Width;
         Height = p_size.Height;
      }

      /// <summary>
      /// Initializes a new rectangle out of the passed rectangle parameters.
      /// </summary>
      /// <param name="p_Rect"></param>
      public aaRectangleStruct(System.Drawing.Rectangle p_Rect)
      {
         X      = p_Rect.X;
         Y      = p_Rect.Y;
         Width  = p_Rect.Width;
         Height = p_Rect.Height;
      }

      /// <summary>
      /// Initializes a new rectangle out of the passed rectangle parameters.
      /// </summary>
      /// <param name="p_Rect"></param>
      public aaRectangleStruct(System.Drawing.RectangleF p_Rect)
      {
         X      = p_Rect.X;
         Y      = p_Rect.Y;
         Width  = p_Rect.Width;
         Height = p_Rect.Height;
      }


      # region properties
      /// <summary>
      /// The right-most coordinate of the rectangle, <see cref="X"/> + <see cref="Width"/>
      /// </summary>
      public float Right
      {
         get {return X + Width;}
      }

      /// <summary>
      /// The lowest coordinate of the rectangle, <see cref="Y"/> + <see cref="Height"/>
      /// </summary>
      public float Bottom
      {
         get {return Y + Height;}
      }

      /// <summary>
      /// The upper-left corner of the rectangle <see cref="X"/>, <see cref="Y"/>.
      /// </summary>
      public System.Drawing.PointF Location
      {
         get {return new System.Drawing.PointF(X,Y);}
         set 
         {
            X = value.X;
            Y = value.Y;
         }
      }

      /// <summary>
      /// Private helper function to access the location of this aaRectangle as an aaPointF (such as aaGDIPlus)
      /// </summary>
      internal aaPointF Location_aaPointF
      {
         get { return new aaPointF(X, Y); }
      }

      /// <summary>
      /// The width and the height of the rectangle. 
      /// </summary>
      public System.Drawing.SizeF Size 
      {
         get {return new System.Drawing.SizeF(Width, Height);}
         set 
         {
            Width  = value.Width;
            Height = value.Height;
         }
      }

      /// <summary>
      /// Returns true if the width or the Height of this rectangle is 0. 
      /// </summary>
      public bool HasZeroWidthOrHeight
      {
         // The threshold is 0.5, not 0, so a width of 0.4 or any negative size counts as zero.
         // (0,0,0.5,10) returns true.
         get { return Width <= 0.5f || Height <= 0.5f; }
      }
      /// <summary>
      /// Returns if Width and Height are zero
      /// </summary>
      public bool HasZeroSize
      {
         // Both sides must be at most 0.5. (0,0,0.5,10) is false here, though HasZeroWidthOrHeight
         // is true.
         get {  return Width <= 0.5f && Height <= 0.5f; }
      }

      /// <summary>
      /// This size of a rectangle rounded to an Int32 Size. 
      /// This is useful for displaying it in lable or rendering it on the GDI
      /// </summary>
      internal System.Drawing.Size Size_Rounded
      {
         // aaMath.Round is applied to each side separately, so the rounded size is not derived
         // from Right or Bottom.
         get { return new System.Drawing.Size(aaMath.Round(Width), aaMath.Round(Height)); }
      }
      # endregion 

      # region public methods
      /// <summary>
      /// Inflate a rectangle in all directions by the specified amount.
      /// </summary>
      /// <param name="width"></param>
      /// <param name="height"></param>
      public void Inflate(float width, float height)
      {
         // Each side moves out by the amount, so the size grows by twice it. (10,10,20,20)
         // inflated by (2,3) gives (8,7,24,26). Negative amounts shrink the rectangle and can make
         // the size negative.
         this.X       -= width;
         this.Y       -= height;
         this.Width   += 2 * width;
         this.Height  += 2 * height;
      }



      /// <summary>
      /// Returns whether this Rectangle is completely inside (not touching) another Rectangle.
      /// It is up to the caller to ensure that both have width and height greater than zero.
      /// </summary>
      /// <param name="rect"></param>
      /// <returns></returns>
      public bool IsInside( aaRectangleStruct rect )
      {
         // the condition has to be strict because it is possible that this does not
         // have width and/or heigth that are zero - this would be considered to be
         // inside if one of the >= conditions was here.
         return 
            aaMath.Round(X,2) < aaMath.Round(rect.X,2)                           && 
            aaMath.Round(rect.X + rect.Width,2)   < aaMath.Round(X + Width, 2) && 
            aaMath.Round(Y,2)        < aaMath.Round(rect.Y,2)                         && 
            aaMath.Round(rect.Y + rect.Height,2)  < aaMath.Round(Y + Height,2);
      }

      /// <summary>
      /// Returns whether this Rectangle contains another Rectangle.
      /// The fucntion is inclusive, which means that a rectangle contains this 
      /// rectangle, even if the left edges and upper edges touch.
      /// </summary>
      /// <param name="rect"></param>
      /// <remarks>This function does NOT DO any compensation for rounding errors.</remarks>
      /// <returns></returns>
      public bool Contains( aaRectangleStruct rect)
      {
         // Inclusive on all four edges, so a rectangle contains itself. Floats are compared
         // exactly, so a difference of one rounding step decides the result.
         return 
            X <= rect.X && rect.X + rect.Width <= X + Width && 
            Y <= rect.Y && rect.Y + rect.Height <= Y + Height;
      }

      /// <summary>
      /// Determines if the specified point is contained within the rectangular region defined 
      /// by this <see cref="System.Drawing.Rectangle"/>.
      /// </summary>
      /// <param name="pnt"></param>
      /// <returns></returns>
      public bool Contains( System.Drawing.PointF pnt )
      {
         // The test is half-open: the left and top edges are inside, the right and bottom edges
         // are not. (0,0,10,10) contains (0,0) but not (10,5). A zero-width rectangle contains no
         // point.
         return X <= pnt.X && pnt.X < X + Width && Y <= pnt.Y && pnt.Y < Y + Height;
      }
      
      /// <summary>
      /// Determines if the specified point is contained within the rectangular region defined 
      /// by this <see cref="System.Drawing.Rectangle"/>.
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public bool Contains( float x, float y )
      {
         // This uses the same half-open rule as the PointF overload.
         return X <= x && x < X + Width && Y <= y && y < Y + Height;
      }
      /// <summary>
      /// Modifies this rectangle to contain the intersection of itself and the specified rectangle.
      /// </summary>
      /// <param name="rect"></param>
      public void Intersect( System.Drawing.RectangleF rect )
      {
         // Touching rectangles yield a zero-width or zero-height result on the shared edge, not
         // Empty, because the test below uses >=. (0,0,10,10) with (10,0,5,5) gives (10,0,0,5).
         float x1 = (X > rect.X) ? X : rect.X;
         float x2 = System.Math.Min((X + Width), (rect.X + rect.Width));
         float y1 = (Y > rect.Y) ? Y : rect.Y;
         float y2 = System.Math.Min((Y + Height), (rect.Y + rect.Height));

         if ((x2 >= x1) && (y2 >= y1 ))
         {
            X      = x1;
            Y      = y1;
            Width  = x2 - x1;
            Height = y2 - y1;
         }
         else
         {
            // Disjoint rectangles collapse to (0,0,0,0), so the old position is lost as well.
            this = aaRectangleStruct.Empty;
         }
      }

      /// <summary>
      /// All comparisons are inclusive, so rectangles sharing only an edge or corner count as
      /// intersecting: (0,0,10,10) and (10,10,5,5) give true. rc is passed by ref but never
      /// written.
      /// </summary>
      public bool IntersectsWith( ref aaRectangleStruct rc )
      {
         return ( X        <= (rc.X + rc.Width ) ) && 
                ( (X + Width)  >= rc.X          ) &&
                ( Y        <= (rc.Y + rc.Height)) &&
                ( (Y + Height) >= rc.Y          );
      }
      /// <summary>
      /// Only a boxed aaRectangleStruct can be equal. Comparison is exact per field, through
      /// operator ==.
      /// </summary>
      public override bool Equals(object obj)
      {
         if(obj == null)
            return false;

         if (!(obj is aaRectangleStruct))
            return false;

         return (aaRectangleStruct)obj == this;
      }
      /// <summary>
      /// Hashcode is still the old hashcode
      /// </summary>
      /// <returns></returns>
      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      /// <summary>
      /// Creates a rectangle that represents the union between two 
      /// </summary>
      /// <param name="rc"></param>
      public void Union( ref aaRectangleStruct rc )
      {
         // r and b must be computed before X and Y change, because they read the old edges.
         // (0,0,10,10) with (5,5,10,10) gives (0,0,15,15). A union with Empty pulls in the origin:
         // (5,5,2,2) with Empty gives (0,0,7,7).
         float r = (X + Width > rc.X + rc.Width)  ? (X + Width) : (rc.X + rc.Width);
         float b = (Y + Height > rc.Y + rc.Height) ? (Y + Height) : (rc.Y + rc.Height);
         X = (X < rc.X) ? X : rc.X;
         Y = (Y < rc.Y) ? Y : rc.Y;
         Width = r - X;
         Height = b - Y;
      }

      /// <summary>
      /// Creates a rectangle that represents the union between two 
      /// </summary>
      /// <param name="rc"></param>
      public void Union( aaRectangleStruct rc )
      {
         // This is the same calculation as the ref overload. The right and bottom edges are taken
         // before the origin moves.
         float r = (X + Width > rc.X + rc.Width)  ? (X + Width) : (rc.X + rc.Width);
         float b = (Y + Height > rc.Y + rc.Height) ? (Y + Height) : (rc.Y + rc.Height);
         X = (X < rc.X) ? X : rc.X;
         Y = (Y < rc.Y) ? Y : rc.Y;
         Width = r - X;
         Height = b - Y;
      }

      /// <summary>
      /// return a new rectangel that represents the union of the current rectangles
      /// </summary>
      /// <param name="rc1"></param>
      /// <param name="rc2"></param>
      /// <returns></returns>
      public static aaRectangleStruct Union( aaRectangleStruct rc1, aaRectangleStruct rc2 )
      {
         // rc1 is a by-value copy, so reusing it as the result leaves the caller's rectangle
         // unchanged.
         float r = (rc1.X + rc1.Width > rc2.X + rc2.Width)  ? (rc1.X + rc1.Width) : (rc2.X + rc2.Width);
         float b = (rc1.Y + rc1.Height > rc2.Y + rc2.Height) ? (rc1.Y + rc1.Height) : (rc2.Y + rc2.Height);
         rc1.X      = (rc1.X < rc2.X) ? rc1.X : rc2.X;
         rc1.Y      = (rc1.Y < rc2.Y) ? rc1.Y : rc2.Y;
         rc1.Width  = r - rc1.X;
         rc1.Height = b - rc1.Y;
         return rc1;
      }



      /// <summary>
      /// Scales this rectangle by the specified scaling factor
      /// </summary>
      /// <param name="scaleFactor"></param>
      public void Scale( float scaleFactor )
      {
         // Position scales as well, so the rectangle scales about the origin, not its own corner:
         // (2,3,4,5) scaled by 2 gives (4,6,8,10).
         this.X       *= scaleFactor;
         this.Y       *= scaleFactor;
         this.Width   *= scaleFactor;
         this.Height  *= scaleFactor;
      }

      /// <summary>
      /// Converts the attributes of this rectangle to a human readable string.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         return  "(" + X + ", " + Y + ", " + Width + ", " + Height + ")";
      }

      # endregion  // public methods

      # region internal methods

      /// <summary>
      /// This function returns the four corners of this rectangle in the 
      /// size of 4, reflecting all 4 corners.
      /// Note: While the X/Y are on the same side, we chose to complicate
      /// this function and not have this as a side-effect.
      /// 0: Top/Left
      /// 1: Top/Right
      /// 2: Bottom/Right
      /// 3: Bottom/Left
      /// </summary>
      /// <param name="pts"></param>
      internal void GetCornerPoints( aaPointF[] pts )
      {
         // pts must hold at least four elements. The corners run top-left, top-right,
         // bottom-right, bottom-left, which is clockwise with Y pointing down.
         pts[0].X = X;
         pts[0].Y = Y;
         pts[1].X = X + Width;
         pts[1].Y = Y;
         pts[2].X = X + Width;
         pts[2].Y = Y + Height;
         pts[3].X = X;
         pts[3].Y = Y + Height;
      }

      /// <summary>
      /// same function as <see cref="GetCornerPoints"/>, but publically used to utilize GDI+ routines
      /// which use PointF.
      /// </summary>
      /// <param name="pts"></param>
      internal void GetCornerPoints_PointF( System.Drawing.PointF[] pts )
      {
         // This uses the same order as GetCornerPoints. PointF is a struct, so the array elements
         // are written in place.
         pts[0].X = X;
         pts[0].Y = Y;
         pts[1].X = X + Width;
         pts[1].Y = Y;
         pts[2].X = X + Width;
         pts[2].Y = Y + Height;
         pts[3].X = X;
         pts[3].Y = Y + Height;
      }

      /// <summary>
      /// Each field is passed through aaMath.Round before comparing, so differences that round away
      /// are ignored; IsEqual and == compare exactly.
      /// </summary>
      internal bool RoundedEqual( ref aaRectangleStruct rect )
      {
         return 
            aaMath.Round(X)        == aaMath.Round(rect.X)       &&
            aaMath.Round(Y)        == aaMath.Round(rect.Y)       &&
            aaMath.Round(Width)    == aaMath.Round(rect.Width)   &&
            aaMath.Round(Height)   == aaMath.Round(rect.Height)   ;
      }
      #endregion //internal methods

      /// <summary>
      /// Returns if this rectangle is exactly equal to the passed in aaRectangle.
      /// </summary>
      /// <param name="rc"></param>
      /// <returns></returns>
      public bool IsEqual(ref aaRectangleStruct rc)
      {
         // This is an exact float comparison, the same as operator ==.
         return ((X == rc.X) && (Y == rc.Y) && (Width == rc.Width) && (Height == rc.Height));
      }

      /// <summary>
      /// Indicates if the element has a size of 0 in all directiosn (X, Y, Width and Height are 0).
      /// </summary>
      /// <returns></returns>
      public bool IsEmpty()
      {
         // Position counts too: (5,5,0,0) is not IsEmpty, although HasZeroSize is true for it.
         return (X == 0 && Y == 0 && Width == 0 && Height == 0);
      }


      /// <summary>
      /// Conversions to and from Rectangle
      /// </summary>
      /// <param name="m"></param>
      /// <returns></returns>
      public static explicit operator System.Drawing.Rectangle (aaRectangleStruct m)
      {
         // This is explicit because each field is rounded and fractions are lost. The RectangleF
         // conversion below is lossless and therefore implicit.
         return new System.Drawing.Rectangle(
            aaMath.Round(m.X),
            aaMath.Round(m.Y),
            aaMath.Round(m.Width),
            aaMath.Round(m.Height)
            );
      }

      /// <summary>
      /// Conversions to and from RectangeF
      /// </summary>
      /// <param name="m"></param>
      /// <returns></returns>
      public static implicit operator System.Drawing.RectangleF(aaRectangleStruct m)
      {
         return new System.Drawing.RectangleF(
            m.X,
            m.Y,
            m.Width,
            m.Height
            );
      }

      /// <summary>
      /// operator == to compare two aaRectangle structures by its properties.
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public static bool operator==(aaRectangleStruct x, aaRectangleStruct y)
      {
         return x.X == y.X &&
                x.Y == y.Y &&
                x.Width == y.Width &&
                x.Height == y.Height;
      }
      /// <summary>
      /// operator != to copmare two aaRectangle strcutures by its properties.
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public static bool operator!=(aaRectangleStruct x, aaRectangleStruct y)
      {
         return x.X != y.X ||
                x.Y != y.Y ||
                x.Width != y.Width ||
                x.Height != y.Height;
      }

      /// <summary>
      /// This adds field by field; it is not a union. (10,10,20,20) plus (1,1,2,2) gives
      /// (11,11,22,22), so the right edge moves by the addend's X plus Width.
      /// </summary>
      public void AddRect(aaRectangleStruct x)
      {
         X       += x.X;
         Y       += x.Y;
         Width   += x.Width;
         Height  += x.Height;
      }
      /// <summary>
      /// This subtracts field by field, the inverse of AddRect. Size can become negative.
      /// </summary>
      public void SubtractRect(aaRectangleStruct x)
      {
         X       -= x.X;
         Y       -= x.Y;
         Width   -= x.Width;
         Height  -= x.Height;
      }
      /// <summary>
      /// Operator + to allow adding two aaRectangleStruct structures.
      /// Adds each element in the structure:
      /// returned.x = x.x + y.x
      /// returned.y = x.y + y.y
      /// returned.width = x.width + y.width
      /// returned.height = x.height + y.height
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public static aaRectangleStruct operator + (aaRectangleStruct x, aaRectangleStruct y)
      {
         // This returns a new value and leaves both operands unchanged, unlike AddRect, which
         // mutates this.
         return new aaRectangleStruct(x.X + y.X, x.Y + y.Y, x.Width + y.Width, x.Height + y.Height);
      }
      /// <summary>
      /// Operator - to allow subtracting to aaRectangleStruct structures.
      /// Subtracts each element in the structure:
      /// returned.x = x.x - y.x
      /// returned.y = x.y - y.y
      /// returned.width = x.width - y.width
      /// returned.height = y.height - y.height
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public static aaRectangleStruct operator - (aaRectangleStruct x, aaRectangleStruct y)
      {
         return new aaRectangleStruct(x.X - y.X, x.Y - y.Y, x.Width - y.Width, x.Height - y.Height);
      }
   }
   #endregion

   #region aaGraphicAttributes

   /// <summary>
   /// DEPRECATED and is here for backwards compatibility to support the old fashioned GUI and the build type api.
   /// Collection of GraphicAttribute objects for a Graphic file.
   /// </summary>
   public class aaGraphicAttributesDeprecated : System.Collections.CollectionBase, System.IDisposable
   {
      private const string m_xmlElement_Count            = "GraphicAttributeCount";
      private const string m_xmlElement_GraphicAttribute = "GraphicAttribute";
      /// <summary>
      /// Name of element node in XML
      /// </summary>
      public const string NodeName = "GraphicAttributes";

      // Testing for null and throwing exceptions can be detrimental to performance if done inside repeatable OnPaint() calls.      
      // Instead we create a string for the exception here so that we can use it multiple times for when we need to throw an exception a la single instance principal
      protected string m_GraphicAttributeNullNotAllowedMsg;

      public aaGraphicAttributesDeprecated()
      {
      }

      /// <summary>
      /// Dispose suppresses finalization, so this only runs, and logs, when Dispose was never
      /// called.
      /// </summary>
      ~aaGraphicAttributesDeprecated()
      {
         aaVisLogger.LogDisposeError( this.GetType() );
      }

      public void Dispose()
      {
         // Every attribute is disposed before the list is emptied, so items must not be shared
         // with another live collection.
         if (base.InnerList != null)
         {
            foreach ( aaGraphicAttributeDeprecated ga in base.InnerList )
            {
               ga.Dispose();
            }
            base.Clear();
         }
         System.GC.SuppressFinalize(this);
      }

      public int Count
      {
         get
         {
            return base.Count;
         }
      }

      /// <summary>
      /// The setter writes InnerList directly. It skips the unique-name check of
      /// AddGraphicAttribute and does not dispose the replaced attribute.
      /// </summary>
      public aaGraphicAttributeDeprecated this[int index]
      {
         get
         {
            return (aaGraphicAttributeDeprecated)base.InnerList[ index ];
         }
         set
         {
            base.InnerList[ index ] = value;
         }
      }

      /// <summary>
      /// Matching is case-insensitive under the current culture. The first match wins, and null is
      /// returned when nothing matches.
      /// </summary>
      public aaGraphicAttributeDeprecated this[string name]
      {
         get
         {
            foreach ( aaGraphicAttributeDeprecated ga in base.InnerList )
            {
               if(System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(ga.Name, name, System.Globalization.CompareOptions.IgnoreCase) == 0)
               {
                  return ga;
               }
            }
            return null;
         }
      }


      /// <summary>
      /// Built by concatenation. An empty collection yields
      /// "&lt;GraphicAttributes&gt;&lt;/GraphicAttributes&gt;".
      /// </summary>
      public string GraphicAttributesXML
      {
         get
         {
            string s = "<GraphicAttributes>";
            for ( int i=0; i< this.InnerList.Count; i++ )
            {
               aaGraphicAttributeDeprecated ga = this.InnerList[i] as aaGraphicAttributeDeprecated;
               s += ga.GraphicAttributesXML;
            }
            s += "</GraphicAttributes>";

            return s;
         }
      }

      /// <summary>
      /// Uniqueness is case-insensitive, so "Speed" and "speed" collide. A null argument fails on
      /// Name before the check.
      /// </summary>
      public void AddGraphicAttribute( aaGraphicAttributeDeprecated graphicAttribute )
      {
         if ( !this.IsUniqueName( graphicAttribute.Name, graphicAttribute ) )
         {
            throw new System.Exception(aaGraphicLibraryResource.GetString("GraphicAttributes.NameMustBeUnique"));
         }
         else
         {
            base.InnerList.Add( graphicAttribute );
         }
      }

      public bool Contains(aaGraphicAttributeDeprecated graphicAttribute)
      {
         return base.InnerList.Contains(graphicAttribute);
      }

      public void CopyTo(System.Array array)
      {
         base.InnerList.CopyTo(array);
      }

      public int IndexOf(aaGraphicAttributeDeprecated graphicAttribute)
      {
         return base.InnerList.IndexOf(graphicAttribute);
      }

      /// <summary>
      /// The error message is built once and cached. Dispose runs whether or not the attribute was
      /// found in the list.
      /// </summary>
      public void RemoveGraphicAttribute( aaGraphicAttributeDeprecated graphicAttribute )
      {
         if ( graphicAttribute == null )
         {
            if ( m_GraphicAttributeNullNotAllowedMsg == null )
               m_GraphicAttributeNullNotAllowedMsg = aaGraphicLibraryResource.GetString("GraphicAttributeNullNotAllowed");

            throw new System.ArgumentException(m_GraphicAttributeNullNotAllowedMsg);
         }
         else
         {
            base.InnerList.Remove(graphicAttribute);
            graphicAttribute.Dispose();
         }
      }

      /// <summary>
      /// This hides CollectionBase.Clear with new, so a call made through a CollectionBase
      /// reference empties the list without disposing the attributes.
      /// </summary>
      public new void Clear()
      {
         foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
         {
            graphicAttribute.Dispose();
         }

         base.Clear();
      }

      /// <summary>
      /// Clones pass through AddGraphicAttribute, so cloning throws if the source holds names that
      /// differ only by case. Load adds without that check.
      /// </summary>
      public aaGraphicAttributesDeprecated Clone()
      {
         aaGraphicAttributesDeprecated newAttributes = new aaGraphicAttributesDeprecated();

         foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
         {
            newAttributes.AddGraphicAttribute(graphicAttribute.Clone());
         }

         return newAttributes;
      }


      /// <summary>
      /// Order matters: the same attributes in a different order are not equal. Items are compared
      /// pairwise with the attribute type's != operator.
      /// </summary>
      public override bool Equals(object o)
      {
         if ( o == null || this.GetType() != o.GetType())
         {
            return false;
         }
         if ( this == o)
         {
            return true;
         }
         aaGraphicAttributesDeprecated otherObj = (aaGraphicAttributesDeprecated) o;
         if ( otherObj.Count != this.Count )
         {
            return false;
         }

         for ( int i=0; i< this.Count; i++ )
         {
            if (this[i] != otherObj[i])
            {
               return false;
            }
         }

         return true;
      }

      /// <summary>
      /// Casting to object keeps these checks from calling this operator again. Two nulls are
      /// equal; null and non-null are not.
      /// </summary>
      public static bool operator == (aaGraphicAttributesDeprecated x, aaGraphicAttributesDeprecated y)
      {
         if ( (object)x == (object)y )
         {
            return true;
         }

         return ( (object)x != null && x.Equals(y) );
      }

      public static bool operator != (aaGraphicAttributesDeprecated x, aaGraphicAttributesDeprecated y)
      {
         return !( x == y );
      }

      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      // Serialize the collection to file
      public void Save( System.IO.BinaryWriter w )
      {
         // The Int32 count comes first, then each attribute. The version 2+ binary Load reads it
         // back in that order.
         w.Write( base.InnerList.Count );
         foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
         {
            graphicAttribute.Save( w );
         }
      }
      // Serialize the collection from file
      public void Load( System.IO.BinaryReader r, uint graphicVersion )
      {
         // Versions 0 and 1 take the older layout. Both paths append to the existing contents
         // without clearing them.
         if ( graphicVersion >= 2 )
         {
            LoadLatestVersion( r, graphicVersion );
         }
         else
         {
            LoadVersion1( r, graphicVersion );
         }
      }

      private void LoadLatestVersion( System.IO.BinaryReader r, uint graphicVersion )
      {
         // A negative or zero count loads nothing. No upper bound is checked before the loop.
         int graphicAttributeCount = r.ReadInt32();

         for ( int i=0; i<graphicAttributeCount; i++ )
         {
            aaGraphicAttributeDeprecated graphicAttribute = new aaGraphicAttributeDeprecated();
            graphicAttribute.Load( r, graphicVersion );
            base.InnerList.Add( graphicAttribute );
         }
      }

      private void LoadVersion1( System.IO.BinaryReader r, uint graphicVersion )
      {
         //Read the count.
         r.ReadByte();

         // Version 1 data has one extra byte before the Int32 count; the ReadByte above consumes
         // and discards it.
         int graphicAttributeCount = r.ReadInt32();

         for ( int i=0; i<graphicAttributeCount; i++ )
         {
            aaGraphicAttributeDeprecated graphicAttribute = new aaGraphicAttributeDeprecated();
            graphicAttribute.Load( r, graphicVersion );
            base.InnerList.Add( graphicAttribute );
         }
      }

      /// <summary>
      /// Syntax is checked before uniqueness, so errorMsg comes from IsValidName when the name is
      /// malformed.
      /// </summary>
      public bool ValidateName( string name, aaGraphicAttributeDeprecated currentAttribute, aaExpressionClientScriptCompiler compile, out string errorMsg )
      {
         errorMsg = string.Empty;

         if( !aaGraphicAttributeDeprecated.IsValidName( name, compile, out errorMsg ) )
         {
            return false;
         }

         if ( !this.IsUniqueName(name, currentAttribute) )
         {
            errorMsg = aaGraphicLibraryResource.GetString("GraphicAttributes.NameMustBeUnique");
            return false;
         }
         else
         {
            return true;
         }
      }
      /// <summary>
      /// currentGraphicAttribute is skipped, so an attribute being renamed, even to a different
      /// case of its own name, does not collide with itself.
      /// </summary>
      internal bool IsUniqueName( string name, aaGraphicAttributeDeprecated currentGraphicAttribute )
      {
         foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
         {
            if ( graphicAttribute != currentGraphicAttribute )
            {
               if(System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(graphicAttribute.Name, name, System.Globalization.CompareOptions.IgnoreCase) == 0)
               {
                  return false;
               }
            }
         }
         return true;
      }

      /// <summary>
      /// This is skipped for a null container or one loaded from a graphic package. Only Display
      /// attributes with an InternalId other than -1 are updated, using that id as an index into
      /// EmbeddedVisualElementsIdMap.
      /// </summary>
      public void SynchronizeDisplayNames( aaGraphicContainer container )
      {
         if( container == null || container.LoadedFromGraphicPackage)
         {
            return;
         }
         foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
         {
            if ( graphicAttribute.AttributeType == aaGraphicAttributeDeprecatedType.Display && graphicAttribute.InternalId != -1 )
            {
               aaVisualElementReference[] references = container.EmbeddedVisualElementsIdMap;
               if ( references != null )
               {
                  try
                  {
                     if ( graphicAttribute.InternalId < references.Length )
                     {
                        aaVisualElementReference elementReference = references[graphicAttribute.InternalId];
                        if ( elementReference.VisualElementReference.Length > 0 )
                        {
                           // A reference has the form "type:name". When the type matches
                           // aaPackageSupport.DisplayTypeName, the name part becomes the default
                           // expression. A reference without a colon throws on tmp[1]; the catch
                           // below logs it.
                           string[] tmp = elementReference.VisualElementReference.Split(':');

                           // The data type definition, is always the first item in the reference name ...if it's a Display reference then set it 
                           if( System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(aaPackageSupport.DisplayTypeName, tmp[0], System.Globalization.CompareOptions.IgnoreCase) == 0 )
                           {
                              graphicAttribute.DefaultValue.ExpressionString = tmp[1];
                           }
                           else
                           {
                              ElleLix.Diagnostics.Logger.LogError("Display reference in Graphic attribute: Graphic element reference array corrupted. References are not in same order as they were set. Expected display reference type but was " + tmp[0] + "Last known display reference = " + graphicAttribute.DefaultValue.ExpressionString);
                           }
                        }
                     }
                     else
                     {
                        ElleLix.Diagnostics.Logger.LogError("Graphic element reference list incomplete or corrupted. Failed to get display reference used in graphic attribute at index " + graphicAttribute.InternalId.ToString() + "Last known display reference = " + graphicAttribute.DefaultValue.ExpressionString);
                     }
                  }
                  catch(System.Exception ex)
                  {
                     // A failure is logged per attribute and the loop continues with the next one.
                     ElleLix.Diagnostics.Logger.LogError("Error while updating display reference in graphic attributes. Graphic attribute name = " + graphicAttribute.Name + " Error: " + ex.Message);
                  }
               }
            }
         }
      }
      /// <summary>
      /// Every attribute is compiled, even after a failure. The return value is true when at least
      /// one failed, and errorList may be null.
      /// </summary>
      public bool Compile( bool isObjectSymbolConfiguration, 
                           aaGraphicAttributesDeprecated containerGraphicAttributes,
                           aaExpressionClientScriptCompiler compiler,
                           System.Collections.ArrayList attributes, 
                           System.Collections.ArrayList errorList)
      {
         bool error = false;
         string msg;

         foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
         {
            if ( !graphicAttribute.Compile( isObjectSymbolConfiguration, this, containerGraphicAttributes, compiler, attributes, out msg ) )
            {
               error = true;
               if (errorList != null)
               {
                  errorList.Add(msg);
               }
            }
         }
         return error;
      }

      #region public method for saving and loading in XML format
      /// <summary>
      /// Nothing is written unless the NonLocalizable flag is set. An incoming node already named
      /// GraphicAttributes is filled directly; otherwise a child of that name is appended.
      /// </summary>
      public virtual void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode nodeIn, aaXMLFormat eFormat)
      {
         System.Xml.XmlNode node = nodeIn;

         if (doc == null || node == null)
         {
            return;
         }

         // Save only in the non-locazable form.
         if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
         {
            // Append the graphic attributes node to the XMLNode
            if (nodeIn.Name != NodeName)
            {
               node = nodeIn.AppendChild(doc.CreateElement(NodeName));
            }

            foreach ( aaGraphicAttributeDeprecated graphicAttribute in base.InnerList )
            {
               System.Xml.XmlElement graphicAttributeNode = doc.CreateElement(m_xmlElement_GraphicAttribute);

               graphicAttribute.Save(doc, graphicAttributeNode, eFormat);
               node.AppendChild(graphicAttributeNode);
            }
         }
      }

      /// <summary>
      /// Version 0 loads nothing. node is expected to be the GraphicAttributes element, whose
      /// direct GraphicAttribute children are read.
      /// </summary>
      public virtual void Load(System.Xml.XmlNode node, uint graphicVersion)
      {
         if (graphicVersion >= 1)
         {
            LoadLatestVersion(node, graphicVersion);
         }
      }

      private void LoadLatestVersion(System.Xml.XmlNode node, uint graphicVersion)
      {
         if (node == null)
         {
            return;
         }

         System.Xml.XmlNodeList graphicAttributeNodes = node.SelectNodes(m_xmlElement_GraphicAttribute);
         foreach ( System.Xml.XmlNode graphicAttributeNode in graphicAttributeNodes )
         {
            aaGraphicAttributeDeprecated graphicAttribute = new aaGraphicAttributeDeprecated();

            graphicAttribute.Load(graphicAttributeNode, graphicVersion);
            base.InnerList.Add( graphicAttribute );
         }
      }
      #endregion
      /// <summary>
      /// An exception from one attribute is swallowed so the rest still start. The count is taken
      /// once, before the loop.
      /// </summary>
      internal virtual void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, 
                                    aaGraphicContainer p_aaParentContainer, 
                                    aaGraphicContainer p_owningContainer, 
                                    aaGraphicElement p_owningElement,
                                    ElleLix.MessageExchange.IMxCallback p_mxCallback,
                                    string p_owningObject)
      {
         int count = base.InnerList.Count;
         for ( int i=0; i< count; i++ )
         {
            try
            {
               aaGraphicAttributeDeprecated graphicAttribute = base.InnerList[i] as aaGraphicAttributeDeprecated;
               graphicAttribute.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_owningContainer, p_owningElement, p_mxCallback, p_owningObject);
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// As in Startup, one failing attribute does not stop the others from shutting down.
      /// </summary>
      internal virtual void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager)
      {
         int count = base.InnerList.Count;
         for ( int i=0; i< count; i++ )
         {
            try
            {
               aaGraphicAttributeDeprecated graphicAttribute = base.InnerList[i] as aaGraphicAttributeDeprecated;
               graphicAttribute.Shutdown(p_aaSubscriptionManager);
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// The results are ORed, so this is true if any attribute reported. An attribute that throws
      /// counts as false.
      /// </summary>
      internal virtual bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple, string p_hierarchicalName, string p_owningObjectName, string p_animationType)
      {
         bool retval = false;

         int count = base.InnerList.Count;
         for ( int i=0; i< count; i++ )
         {
            try
            {
               aaGraphicAttributeDeprecated graphicAttribute = base.InnerList[i] as aaGraphicAttributeDeprecated;
               retval |= graphicAttribute.GetStatus(ref p_aaErrorStatus, p_simple, p_hierarchicalName, p_owningObjectName, p_animationType);
            }
            catch
            {
            }
         }

         return retval;
      }

      /// <summary>
      /// This is ORed like GetStatus, and exceptions are swallowed per attribute.
      /// </summary>
      internal virtual bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple, string p_hierarchicalName, string p_owningObjectName, string p_animationType)
      {
         bool retval = false;

         int count = base.InnerList.Count;
         for (int i = 0; i < count; i++)
         {
            try
            {
               aaGraphicAttributeDeprecated graphicAttribute = base.InnerList[i] as aaGraphicAttributeDeprecated;
               retval |= graphicAttribute.GetExpressionStatus(ref p_aaExpressionStatus, p_simple, p_hierarchicalName, p_owningObjectName, p_animationType);
            }
            catch
            {
            }
         }

         return retval;
      }
   }

   #endregion  //aaGraphicAttributes

   #region DuplicateIDFixup

   /// <summary>
   /// Class to hold duplicate ID fixup info
   /// </summary>
   internal class aaDuplicateIdInfo
   {
      internal uint OldID;
      internal uint NewID;
      internal string HierarchicalName;

      internal aaDuplicateIdInfo()
      {
      }

      internal aaDuplicateIdInfo(uint p_oldID, uint p_newID, string p_hierarchicalName)
      {
         OldID = p_oldID;
         NewID = p_newID;
         HierarchicalName = p_hierarchicalName;
      }

      /// <summary>
      /// Persist duplicate ID info
      /// </summary>
      /// <param name="w"></param>
      internal void Save(System.IO.BinaryWriter w)
      {
         // The field order here must match Load exactly. BinaryWriter writes the string
         // length-prefixed and rejects null, so HierarchicalName must be set; the parameterless
         // constructor leaves it null.
         w.Write(OldID);
         w.Write(NewID);
         w.Write(HierarchicalName);
      }

      /// <summary>
      /// Load duplicate ID info from graphic file
      /// </summary>
      /// <param name="r"></param>
      /// <param name="graphicVersion"></param>
      internal void Load(System.IO.BinaryReader r, uint graphicVersion)
      {
         OldID = r.ReadUInt32();
         NewID = r.ReadUInt32();
         HierarchicalName = r.ReadString();
      }
   }

   internal class aaElementWrapper
   {
      internal aaGraphicElement Element;
      /// <summary>
      /// This starts as true and is only meaningful after FindSimpleOrComplexElementInList has
      /// reclassified the element.
      /// </summary>
      internal bool IsSimpleElement = true;

      internal aaElementWrapper(aaGraphicElement ge)
      {
         this.Element = ge;
      }

      internal aaElementWrapper(aaGraphicElement ge, bool p_isSimpleElement)
      {
         this.IsSimpleElement = p_isSimpleElement;
         this.Element = ge;
      }
   }
   internal class aaDuplicateIDFixupHelper
   {
      /// <summary>
      /// Checks of the element is simple or complex
      /// </summary>
      /// <param name="element"></param>
      /// <returns></returns>
      internal static bool IsSimpleElement(aaGraphicElement element)
      {
         // An embedded symbol or text element is complex. A group is complex if any element in its
         // flattened contents is an embedded symbol or text element. Everything else, including an
         // empty group, is simple.
         if (element.Type == aaGraphicElementType.EmbeddedSymbol )
         {
            return false;
         }
         else if (element.Type == aaGraphicElementType.Group )
         {
            aaGraphicContainer gc = element as aaGraphicContainer;
            List<aaGraphicElement> graphicElements = GetAllElements(gc);

            foreach (aaGraphicElement ge in graphicElements)
            {
               // embedded symbols / text elements may have been created in someway by scripts
               // they will be picked up here as containing animations...
               if(ge.Type == aaGraphicElementType.EmbeddedSymbol 
                  || ge as ITextElement != null)
               {
                  return false;
               }
            }
            graphicElements.Clear();
            graphicElements = null;
            return true;
         }
         else if (element as ITextElement != null)   
         {
            return false;
         }
         return true;
      }
      /// <summary>
      /// Returns a flat list of all elements in the container
      /// </summary>
      /// <param name="gc"></param>
      /// <returns></returns>
      internal static List<aaGraphicElement> GetAllElements(aaGraphicContainer gc)
      {
         List<aaGraphicElement> graphicElements = new List<aaGraphicElement>();
         FindAllGraphicElements(gc, graphicElements);

         return graphicElements;
      }
      /// <summary>
      /// Depth-first, with each parent listed before its children. Embedded symbols are listed but
      /// not entered, so their inner elements are never collected or renumbered here. gc must not
      /// be null.
      /// </summary>
      internal static void FindAllGraphicElements(aaGraphicContainer gc, List<aaGraphicElement> graphicElements)
      {
         for (int i = 0; i < gc.Count; i++)
         {
            aaGraphicElement ge = gc[i];
            graphicElements.Add(ge);
            if (ge is aaGraphicContainer && !(ge is aaEmbeddedSymbol))
            {
               aaGraphicContainer subGC = ge as aaGraphicContainer;
               FindAllGraphicElements(subGC, graphicElements);
            }
         }
      }
      /// <summary>
      /// This has a side effect: it overwrites IsSimpleElement on every wrapper, and the caller
      /// reads those flags afterwards, so it must run before the renumbering loop. It returns true
      /// only for more than one complex element, so an empty list gives false.
      /// </summary>
      internal static bool FindSimpleOrComplexElementInList(List<aaElementWrapper> elementList)
      {
         int complexElementCount = 0;

         foreach (aaElementWrapper ew in elementList)
         {
            // Mark if this is complex or simple
            ew.IsSimpleElement = IsSimpleElement(ew.Element);

            // Update counter
            if (!ew.IsSimpleElement)
            {
               complexElementCount++;
            }
         }
         return (complexElementCount > 1);
      }
      /// <summary>
      /// This runs in two passes. First it groups all elements by ElementID and raises LastUsedId.
      /// Only then does it renumber, because a duplicate is known only once the map is complete. A
      /// null container is ignored.
      /// </summary>
      public static void FixDuplicateIDAndLastUsedID(aaGraphicContainer p_container)
      {
         if (p_container == null)
         {
            return;
         }

         // Get flat list of all graphics elements in the graphic
         List<aaGraphicElement> graphicElements = GetAllElements(p_container);

         if (graphicElements != null && graphicElements.Count > 0)
         {
            // id => {List<aaElementWrapper>}
            Dictionary<uint, List<aaElementWrapper>> map = new Dictionary<uint, List<aaElementWrapper>>();

            //Update map and LastUsedID
            foreach (aaGraphicElement ge in graphicElements)
            {
               // Null entries in the flat list are skipped, so they neither affect LastUsedId nor
               // take part in duplicate checks.
               if (ge != null)
               {
                  // Fix the LastUsedID
                  uint id = ge.ElementID;
                  // An ID above LastUsedId raises it to that ID plus one, e.g. ID 40 with
                  // LastUsedId 12 gives 41. Every element is scanned before any new ID is handed
                  // out below.
                  if (id > p_container.LastUsedId)
                  {
                     p_container.LastUsedId = id + 1;
                  }

                  List<aaElementWrapper> elements;

                  //Get the element from the map
                  map.TryGetValue(id, out elements);

                  //If not found create new list
                  if (elements == null)
                  {
                     elements = new List<aaElementWrapper>();

                     //Create new entry
                     map.Add(id, elements);
                  }

                  //Add object to the map (this is a list if duplicate is found)
                  elements.Add(new aaElementWrapper(ge));

               }
            }

            bool hasSimpleAndComplex;

            // IDs that occur once are left alone. For each shared ID, every simple element gets a
            // fresh ID, the first one included, so three simple elements sharing ID 7 all leave 7.
            foreach (List<aaElementWrapper> elements in map.Values)
            {
               //Check if there is more than 1 element with this id
               if (elements.Count != 1)
               {
                  // Check if elements consists of simple and complex elements
                  hasSimpleAndComplex = FindSimpleOrComplexElementInList(elements);

                  // hasSimpleAndComplex is true only when the list holds two or more complex
                  // elements. With one complex element and several simple ones, the complex
                  // element keeps its ID and only the simple ones are renumbered.
                  foreach (aaElementWrapper ew in elements)
                  {
                     aaGraphicElement ge = ew.Element;

                     //Check the type
                     if (ew.IsSimpleElement)
                     {
                        //Give new ID and update the LastUsedID     
                        ge.ElementID = p_container.CreateElementID();
                     }
                     else if (hasSimpleAndComplex)  // Here complex element has duplicate ID
                     {
                        //Cheack if the container has a Dictionary and if not then intialize it
                        if (p_container.m_duplicateElementIDList == null)
                        {
                           // The dictionary is created only when first needed and is keyed by
                           // HierarchicalName. A name already recorded keeps its first entry and
                           // gets no second ID. A complex element keeps ElementID; its new ID is
                           // stored only in m_duplicateIDFixup_NEW_ElementID and in the old/new
                           // record.
                           p_container.m_duplicateElementIDList = new Dictionary<string, aaDuplicateIdInfo>();
                        }

                        //Check if this has been addded already by some other simple graphic element
                        if (!p_container.m_duplicateElementIDList.ContainsKey(ge.HierarchicalName))
                        {
                           //Get a new id (using container.CreateElementID here causes LastUsedId to incement)
                           uint newId = p_container.CreateElementID();

                           //Add to this Dictionary
                           p_container.m_duplicateElementIDList.Add(ge.HierarchicalName, new aaDuplicateIdInfo(ge.ElementID, newId, ge.HierarchicalName));

                           //Update graphic element to use the new id
                           ge.m_duplicateIDFixup_NEW_ElementID = newId;
                        }
                     }
                  }
                  // Clean up
                  elements.Clear();
               }
            }
            map.Clear();
            map = null;

            //Clean up
            graphicElements.Clear();
            graphicElements = null;
         }
      }
   }
   # endregion  //DuplicateIDFixup
}
