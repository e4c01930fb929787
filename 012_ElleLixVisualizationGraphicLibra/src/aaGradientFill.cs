/*
 * Holds a gradient fill as an ordered list of color stops plus settings for a linear or radial
 * gradient, and turns the stops into a GDI+ ColorBlend on demand. Property setters that change the
 * stops, variant or transparency set a dirty flag, and the ColorBlend getter rebuilds colors and
 * positions only while that flag is set. Setting the variant moves the peak position, and with
 * three or more stops the peak position rewrites the offset of stop 1, so the order of these
 * assignments matters in the constructor, Clone and the XML loader. The fill is written to and
 * read from a binary stream, whose layout depends on a graphic version, and to and from an XML
 * element named GradientFill. Dispose releases every stop, and the finalizer logs the type only
 * when Dispose was never called.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Reflection;

using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
   /// <summary>
   /// This class defines the gradient fill shape gradient direction and the list of
   /// colors along the gradient line.  The color can be set from the object list.
   /// </summary>
   public class aaGradientFill : IDisposable
   {
      /// <summary>
      /// Element name that Save(XmlDocument, ...) creates or reuses, and that the XML loader
      /// requires before it reads anything.
      /// </summary>
      public const string NodeName                           = "GradientFill";
      /// <summary>
      /// Decides which binary and XML fields follow: Horizontal, Vertical and Custom store a
      /// direction angle, and every other type stores a center point.
      /// </summary>
      protected internal aaGradientType m_gradientType;
      protected bool m_oneColorOption;
      /// <summary>
      /// Ordered list of aaGradientStop objects. Index 0 is the first stop, and index 1 is the stop
      /// that PeakPosition moves when the list holds more than two. It is null after Dispose, and
      /// also after a binary load of zero stops on a fresh instance.
      /// </summary>
      protected ArrayList m_gradientStops;
      /// <summary>
      /// Angle in degrees, kept in the range 0 to 359 when set through Direction, but assigned
      /// unchanged by the binary loaders.
      /// </summary>
      protected UInt16 m_direction;
      /// <summary>
      /// Fill transparency from 0 to 100, checked only in the Transparency setter.
      /// </summary>
      protected byte   m_transparency;
      /// <summary>
      /// Cached result of the ColorBlend getter. It is reused until a change sets
      /// m_recalculateColorBlend, and ClearGradientStops and Dispose set it back to null.
      /// </summary>
      protected ColorBlend m_colorBlend;
      /// <summary>
      /// Dirty flag for m_colorBlend. It is set by every change the ColorBlend getter depends on:
      /// the stops, the variant, Transparency and BlendedTransparency.
      /// </summary>
      protected bool m_recalculateColorBlend;
      /// <summary>
      /// Offset given to stop 1 by the PeakPosition setter. Each variant gives it a default: 0, 1
      /// or 0.5.
      /// </summary>
      protected float m_peakPosition;
      protected bool m_gammaCorrection;
      protected PointF m_focusScale = PointF.Empty;
      protected PointF m_centerPoint = PointF.Empty;
      protected float m_fallOffRate = 1f;
      protected aaGradientShape m_gradientShape;
      protected aaGradientVariant m_variant;
      /// <summary>
      /// Transparency mixed into every stop color in the ColorBlend getter. The Transparency setter
      /// and the binary loaders from version 18 on copy m_transparency into it, and the internal
      /// BlendedTransparency property can later set it to a different value.
      /// </summary>
      protected byte m_blendedTransparency;
      protected bool m_lockFocusWidthHeight;
      internal Matrix m_initialTransform;
      #region XML node and attribute strings

      /// <summary>
      /// Names of the XML elements and attributes that Save(XmlDocument, ...) writes and
      /// LoadLatestVersion(XmlNode, ...) reads. Changing one makes documents saved before the
      /// change load with defaults for that field.
      /// </summary>
      private const string m_xmlElement_GradientFillType     = "GradientType";
      private const string m_xmlElement_GradientDirection    = "Direction";
      private const string m_xmlElement_GradientCenter       = "Center";
      private const string m_xmlAttr_GradientCenter_X        = "X";
      private const string m_xmlAttr_GradientCenter_Y        = "Y";
      private const string m_xmlElement_Transparency         = "Transparency";
      private const string m_xmlAttr_OneColorOption          = "OneColorOption";
      private const string m_xmlAttr_GammaCorrection         = "GammaCorrection";
      private const string m_xmlNode_PeakPosition            = "PeakPosition";
      private const string m_xmlNode_FallOffRate             = "FallOffRate";
      private const string m_xmlElement_FocusScale           = "FocusScale";
      private const string m_xmlAttr_FocusScale_Width        = "Width";
      private const string m_xmlAttr_FocusScale_Height       = "Height";
      private const string m_xmlElement_GradientShape        = "GradientShape";
      private const string m_xmlElement_GradientVariant      = "GradientVariant";
      #endregion XML node and attribute strings

      #region Constructors and destructor
      /// <summary>
      /// A parameterless default constructor, you will need to set gradientFill's
      /// members when using this constructor
      /// </summary>
      public aaGradientFill()
      {
         // create a new list of gradient stops (aaGradientStop) for the gradient
         m_gradientStops = new ArrayList();
      }


      /// <summary>
      /// Construct a new gradientFill with specified colors and gradient type
      /// </summary>
      /// <param name="c1">Starting color for the gradient.
      /// A color represents a "true color", that is, a 32-bit ARGB color. An ARGB color consists of four 8-bit channels: alpha, red, green, and blue. Each channel has 256 possible values, from 0 to 255. Because each pixel is represented by 32 bits, each pixel can have 2[32](4,294,967,296) possible values. Colors of course do not map directly to physical devices; therefore, full color comparisons between color values may not be successful. </param>
      /// <param name="c2">Ending color for the gradient.
      /// A color represents a "true color", that is, a 32-bit ARGB color. An ARGB color consists of four 8-bit channels: alpha, red, green, and blue. Each channel has 256 possible values, from 0 to 255. Because each pixel is represented by 32 bits, each pixel can have 2[32](4,294,967,296) possible values. Colors of course do not map directly to physical devices; therefore, full color comparisons between color values may not be successful.</param>
      /// <param name="gradientType">Gradient type</param>
      /// <param name="gradientVariant">Gradient variant such as center to edge, edge to center</param>
      public aaGradientFill( Color c1, Color c2, aaGradientType gradientType, aaGradientVariant gradientVariant )
      {
         // create a new list of gradient stops (aaGradientStop) for the gradient
         m_gradientStops = new ArrayList();

         // add the first gradient stop with specified color c1 at offset 0(the 
         // beginning)
         m_gradientStops.Add(new aaGradientStop( new aaColor(c1), 0f ));

         // add the second gradient stop with specified color c2 at offset
         // 1 (the end)
         m_gradientStops.Add(new aaGradientStop( new aaColor(c2), 1f ));

         // set gradient type
         this.GradientType = gradientType;
         // clear direction, 0 is default, pointing right.
         this.Direction = 0;

         // Vertical starts at 90 degrees, and every other type keeps the 0 set just above.
         if (m_gradientType == aaGradientType.Vertical)
            this.Direction = 90;

         // Set after the two stops exist. With only two stops, the PeakPosition that this setter
         // assigns is only stored and does not move any stop.
         this.GradientVariant = gradientVariant;
      }

      /// <summary>
      /// Construct a gradient fill from a reader
      /// </summary>
      /// <param name="r">Binary reader, not null</param>
      /// <param name="graphicVersion">Version of the graphic to load from.</param>
      public aaGradientFill( BinaryReader r, uint graphicVersion)
      {
         // The stop list is not created here. The loaders call ClearGradientStops, which skips a
         // null list, and AddGradientStop creates the list on the first stop. A stream with zero
         // stops therefore leaves m_gradientStops null.
         this.Load(r, graphicVersion);
      }

      /// <summary>
      /// Runs only when Dispose was never called, because Dispose suppresses finalization. It only
      /// logs the type and frees nothing.
      /// </summary>
      ~aaGradientFill()
      {
         aaVisLogger.LogDisposeError(this.GetType());
      }

      /// <summary>
      /// Disposes every stop and drops the list, so afterwards GradientStops returns null and the
      /// ColorX getters return Color.Empty.
      /// </summary>
      public virtual void Dispose()
      {
         if (m_gradientStops != null)
         {
            foreach (aaGradientStop g in m_gradientStops)
                g.Dispose();
            m_gradientStops.Clear();
            m_gradientStops = null;
         }
         m_colorBlend = null;
         // Called last, so the finalizer's dispose-error log is skipped once cleanup has run.
         GC.SuppressFinalize(this);
      }

      #endregion Constructors and destructor

      /// <summary>
      /// Access the gradient fill type, see <see cref="ElleLix.Visualization.GraphicLibrary.aaGradientType"/>.
      /// </summary>
      [Browsable(false)]
      public aaGradientType GradientType
      {
         get
         {
            return m_gradientType;
         }
         set
         {
            // Only stores the type. Direction is not adjusted here, unlike in the two-color
            // constructor.
            m_gradientType = value;
         }
      }
    
      /// <summary>
      /// Access the gradient fill variant, see <see cref="ElleLix.Visualization.GraphicLibrary.aaGradientVariant"/>.
      /// </summary>
      [Browsable(false)]
      public aaGradientVariant GradientVariant
      {
         get
         {
            return m_variant;
         }
         // Besides storing the variant, this resets PeakPosition to the variant's default, which
         // moves stop 1 when there are three or more stops. Callers that want their own peak must
         // set PeakPosition after this.
         set
         {
            m_variant = value;
            switch (m_variant)
            {
               // LeftToRight puts the peak at 0, RightToLeft at 1, and both center variants at
               // 0.5. Any other value leaves the peak unchanged.
               case aaGradientVariant.LeftToRight:
                  {
                     this.PeakPosition = 0;
                     break;
                  }
               case aaGradientVariant.RightToLeft:
                  {
                     this.PeakPosition = 1;
                     break;
                  }
               case aaGradientVariant.CenterToEdge:
                  {
                     this.PeakPosition = .5f;
                     break;
                  }
               case aaGradientVariant.EdgeToCenter:
                  {
                     this.PeakPosition = .5f;
                     break;
                  }
            }
            // Set even for an unchanged variant, because the ColorBlend getter swaps the end
            // colors for RightToLeft.
            m_recalculateColorBlend = true;
         }
      }
      /// <summary>
      /// Get the array of gradient stops
      /// </summary>
      [Browsable(false)]
      public aaGradientStop[] GradientStops
      {
         // Returns a new array on every call, so adding or removing array entries does not change
         // the fill. The stop objects themselves are shared with the list. It returns null when
         // there is no list.
         get 
         {
            aaGradientStop[] gs = null; 
         
            if( m_gradientStops != null )
            {
               gs = new aaGradientStop[m_gradientStops.Count];
               m_gradientStops.CopyTo( gs );
            }

            return gs; 
         }
      }

      /// <summary>
      /// Direction angle of the gradient line, valid only if gradient type is 
      /// horizontal or vertical, see <see cref="ElleLix.Visualization.GraphicLibrary.aaGradientType"/>.
      /// </summary>
      [Browsable(false)]
      public UInt16 Direction
      {
         get
         {
            return m_direction;
         }
         set
         {
            // Wraps the angle into 0 to 359, for example 450 becomes 90 and 360 becomes 0.
            m_direction = NormalizeAngle( value );
         }
      }

      /// <summary>
      /// This property allows a user to choose between a mulicolor and one color option,
      /// in which case the color<N> properties such as color1, color2, and color3 will all have the same 
      /// color
      /// </summary>
      [Browsable(false)]
      public bool OneColorOption
      {
         get
         {
            return m_oneColorOption;
         }
         set
         {
            m_oneColorOption = value;
         }
      }

      /// <summary>
      /// Lock all focus width and height
      /// </summary>
      [Browsable(false)]
      public bool LockFocusWidthHeight
      {
         get
         {
            return m_lockFocusWidthHeight;
         }
         set
         {
            m_lockFocusWidthHeight = value;
         }
      }


      /// <summary>
      /// Transparency value of the color of the fill
      /// </summary>
      [Browsable(false)]
      public byte Transparency
      {
         get
         {
            return m_transparency;
         }
         // The check runs before anything is stored, so an out-of-range value throws
         // ArgumentOutOfRangeException and leaves the fill unchanged. The parameter name comes
         // from the current method's name minus its first four characters.
         set
         {
            if (value < 0 || value > 100)
            {
               // A localized message is used when the resource lookup returns one, and otherwise
               // the English text below.
               string sMsg = aaGraphicLibraryResource.GetString("TransparencyValidRange");
               if (sMsg != null)
               {

                  throw new ArgumentOutOfRangeException(
                          MethodBase.GetCurrentMethod().Name.Substring(4),
                          m_transparency, sMsg);
               }
               else
               {
                  throw new ArgumentOutOfRangeException(
                     MethodBase.GetCurrentMethod().Name.Substring(4),
                     m_transparency, "Transparency value must be between 0 and 100" );
               }

            }
            // Resetting the blended value here overrides any value set earlier through
            // BlendedTransparency.
            m_transparency = value;
            m_blendedTransparency = m_transparency;
            m_recalculateColorBlend = true;
         }
      }

      /// <summary>
      /// Color of the first color stop
      /// </summary>
      [Browsable(false)]
      public Color Color1
      {
         get
         {
            if( m_gradientStops != null && m_gradientStops.Count > 0 )
               return (m_gradientStops[0] as aaGradientStop).Color.RGBAColor;

            return Color.Empty;
         }
         // Replaces stop 0 with a new stop that keeps the old offset, and disposes the old one.
         // With no stops, the assignment is ignored without an error.
         set
         {
            if( m_gradientStops != null && m_gradientStops.Count > 0)
            {
               aaGradientStop g = m_gradientStops[0] as aaGradientStop;
               float offset = g.Offset;
      
               g.Dispose();
               m_gradientStops[0] = new aaGradientStop( new aaColor( value ), offset );
               m_recalculateColorBlend = true;
            }
         }
      }

      /// <summary>
      /// Color of the second color stop
      /// </summary>
      [Browsable(false)]
      public Color Color2
      {
         get
         {
            if( m_gradientStops != null && m_gradientStops.Count > 1 )
               return (m_gradientStops[1] as aaGradientStop).Color.RGBAColor;
            
            return Color.Empty;
         }
         // Same replacement as Color1 for stop 1. With fewer than two stops the value is ignored.
         set
         {
            if (m_gradientStops != null && m_gradientStops.Count > 1)
            {
               aaGradientStop g = m_gradientStops[1] as aaGradientStop;
               float offset = g.Offset;
               g.Dispose();
               m_gradientStops[1] = new aaGradientStop( new aaColor( value ), offset );
               m_recalculateColorBlend = true;
            }
         }
      }

      ///<summary>
      ///Color of the third color stop
      /// </summary>
      [Browsable(false)] 
      public Color Color3
      {
         get
         {
            if( m_gradientStops != null && m_gradientStops.Count > 2 )
               return (m_gradientStops[2] as aaGradientStop).Color.RGBAColor;
            
            return Color.Empty;
         }
         // Same replacement for stop 2. With fewer than three stops the value is ignored.
         set
         {
            if (m_gradientStops != null && m_gradientStops.Count > 2)
            {
               aaGradientStop g = m_gradientStops[2] as aaGradientStop;
               float offset = g.Offset;
      
               g.Dispose();
               m_gradientStops[2] = new aaGradientStop( new aaColor(value) , offset );
               m_recalculateColorBlend = true;
            }
         }
      }

      /// <summary>
      /// Internal way to change the transparency mixed into the blend without changing the saved
      /// Transparency. The blend is marked for rebuild only when the value actually changes.
      /// </summary>
      internal byte BlendedTransparency
      {
         get
         {
            return m_blendedTransparency;
         }
         set
         {
            if (m_blendedTransparency != value)
            {
               m_blendedTransparency = value;
               m_recalculateColorBlend = true;
            }
         }
      }

      /// <summary>
      /// Get the gdi+ ColorBlend object to be used by <see cref="System.Drawing.Drawing2D.LinearGradientBrush"/>.
      /// </summary>
      [Browsable(false)]
      public ColorBlend ColorBlend
      {
         // The blend object is created lazily and reused, and its arrays are rebuilt only while
         // m_recalculateColorBlend is set.
         get
         {
            if (m_colorBlend == null)
               m_colorBlend = new ColorBlend();

            if( m_recalculateColorBlend )
            {
               // The finally block clears the dirty flag even if the rebuild throws, so a failed
               // rebuild is not retried until another change sets the flag.
               try
               {

                  //Copy aaGradientStop Colors & Offsets to ColorBlend
                  Color[] colors = new Color[m_gradientStops.Count];
                  float[] offsets = new float[m_gradientStops.Count];


                  aaGradientStop gs;
                  int cnt = m_gradientStops.Count;
                  int i;

                  for( i = 0; i < cnt; i++ )
                  {
                     gs = m_gradientStops[i] as aaGradientStop;

                     // Converts the stop's alpha into a 0 to 100 transparency. Alpha 255 gives 0,
                     // alpha 0 gives 100, and alpha 128 gives (127 / 255) * 100 = 49.8, truncated
                     // to 49.
                     int gsTrans = (int)(((double)(255 - gs.Color.RGBAColor.A) / (double)255) * ((double)100));
                     // Mixes the fill's blended transparency with the stop's own: blended + (1 -
                     // blended / 100) * stop. For example, blended 50 and stop 49 give 50 + 24.5,
                     // truncated to 24, for 74. Blended 100 always gives 100, and blended 0 keeps
                     // the stop value.
                     int calcTrans = (int)m_blendedTransparency + (int)((1f - (m_blendedTransparency / 100f)) * gsTrans);

                     // The combined transparency is turned into an alpha by
                     // aaColor.TransparencyToAlphaTransparency and applied to the stop's RGB
                     // color. Offsets are copied unchanged.
                     colors[i] = Color.FromArgb(aaColor.TransparencyToAlphaTransparency(((int)calcTrans)), gs.Color.RGBColor);
                     offsets[i] = gs.Offset;
                  }

                  // RightToLeft swaps only the first and last colors and leaves the positions
                  // alone, so the gradient runs in reverse without changing the stop list.
                  if (this.m_variant == aaGradientVariant.RightToLeft && cnt >= 2)
                  {
                     Color temp = colors[0];
                     colors[0] = colors[cnt - 1];
                     colors[cnt - 1] = temp;
                  }


                  // The arrays are assigned only after the loop finishes, so an exception inside
                  // the loop leaves the previous colors and positions in place.
                  m_colorBlend.Colors = colors;
                  m_colorBlend.Positions = offsets;
               }
               finally
               {
                  m_recalculateColorBlend = false;
               }
            }
            return m_colorBlend;
         }
      }


      /// <summary>
      /// Enable/disable gamma correction on the gradient
      /// </summary>
      [Browsable(false)]
      public bool GammaCorrection
      {
         get
         {
            return m_gammaCorrection;
         }
         // Only stored. The ColorBlend getter does not read it, so no rebuild is flagged.
         set
         {
            m_gammaCorrection = value;
         }
      }

      /// <summary>
      /// Peak position between 0 to 1 relative to midpoint of the gradient swath, 
      /// valid only if the gradient type is radial and the aaGradientStop collection 
      /// contains at least three color stops.  Light model simulation, the light appears to be
      /// 0.5 behind the light source, which is at 1
      /// </summary>
      [Browsable(false)]
      public float PeakPosition
      {
         get
         {
            return m_peakPosition;
         }
         // The value is always stored. With more than two stops, stop 1 is replaced by a stop with
         // a cloned color at the new offset. For example, stops at 0, 0.3 and 1 with peak 0.5
         // become 0, 0.5 and 1. The value is not range-checked.
         set
         {

            m_peakPosition = value;

            if( m_gradientStops != null && m_gradientStops.Count > 2 )
            {

               aaGradientStop g = m_gradientStops[1] as aaGradientStop;
               // The color is cloned before the old stop is disposed, because the new stop needs a
               // color that outlives the disposed one.
               aaColor gradientStopColor = g.Color.Clone();
               g.Dispose();
               g = null;

               m_gradientStops[1] = new aaGradientStop( gradientStopColor, m_peakPosition );
               m_recalculateColorBlend = true;
            }
         }
      }

      /// <summary>
      /// Fall off rate of the gradient swath, valid only if gradient type is radial
      /// </summary>
      [Browsable(false)]
      public float FallOffRate
      {
         get
         {
            return m_fallOffRate;
         }
         // FallOffRate, FocusScale, CenterPoint and GradientShape are stored and serialized, but
         // the ColorBlend getter does not read them, so their setters flag no rebuild.
         set
         {
            m_fallOffRate = value;
         }
      }

      /// <summary>
      /// Focus point relative to center,  PointF(0.5, 0.5)  = center, valid only if 
      /// gradient type is radial.
      /// </summary>
      [Browsable(false)]
      public PointF FocusScale
      {
         get
         {
            return m_focusScale;
         }
         set
         {
            m_focusScale = value;
         }
      }

      /// <summary>
      /// Center of the gradient, valid only if gradient type is radial
      /// </summary>
      [Browsable(false)]
      public PointF CenterPoint
      {
         get
         {
            return m_centerPoint;
         }
         set
         {
            m_centerPoint = value;
         }
      }

      /// <summary>
      /// Gradient shape
      /// </summary>
      [Browsable(false)]
      public aaGradientShape GradientShape
      {
         get
         {
            return m_gradientShape;
         }
         set
         {
            m_gradientShape = value;
         }
      }

      protected UInt16 NormalizeAngle( UInt16 value )
      {
         // The modulo alone keeps the result in the range 0 to 359, because the value is unsigned.
         UInt16 normalized = (UInt16)(value % 360);

         if (normalized < 0)
             normalized += 360;

         return normalized;
      }

      /// <summary> 
      /// Get the string representation of a gradient fill
      /// </summary>
      public override string ToString()
      {
            return string.Empty;
      }

      /// <summary>
      /// Deep clone of an aaGradientFill object
      /// </summary>
      public aaGradientFill Clone()
      {
         // The copy starts from the parameterless constructor, so it gets an empty stop list to
         // which clones of the stops are added.
         aaGradientFill gf = null;
      
         try
         {
            gf = new aaGradientFill();
            if( gf != null )
            {
               if (m_gradientStops != null)
               {
                  foreach(aaGradientStop g in m_gradientStops)
                  {
                     // Null entries are skipped, so the copy can hold fewer stops than the source.
                     if (g != null)
                        gf.AddGradientStop(g.Clone());
                  }
               }
            
               gf.Direction = m_direction;
               gf.GradientType = m_gradientType;
               // Going through the setter also sets the copy's blended transparency to this
               // transparency, so a different BlendedTransparency on the source is not copied.
               gf.Transparency = m_transparency;
               gf.OneColorOption = m_oneColorOption;
               gf.CenterPoint = m_centerPoint;
               gf.FallOffRate = m_fallOffRate;
               gf.FocusScale = m_focusScale;
               gf.GammaCorrection = m_gammaCorrection;
               gf.GradientShape = m_gradientShape;
               // The variant must be set before the peak: the variant setter resets the peak to
               // its default, and the next line restores the source's peak and moves stop 1 of the
               // copy back to it.
               gf.GradientVariant = m_variant;
               gf.PeakPosition = m_peakPosition;
               gf.LockFocusWidthHeight = m_lockFocusWidthHeight;
            }
         }
         catch( Exception e )
         {
            // On failure the error is logged and the partly filled copy is returned. The result is
            // null only if the constructor itself failed.
            Logger.LogError(this.GetType().FullName + "(" + e.GetType().Name + "): " + "Failed to clone aaGradientFill");
         }

         return gf;
      }

      /// <summary>
      /// Compare this object against another tested object.
      /// </summary> 
      /// <returns>
      /// Return true if first object and this object are the same type.
      /// return false if types are different.
      /// </returns>
      public override bool Equals( Object o )
      {
         // Requires the exact same runtime type, so a derived instance never equals a base
         // instance.
         if( (o == null) || (this.GetType() != o.GetType()) )
            return false;
         
         if( (object)this == o )
            return true;

         aaGradientFill testO = (aaGradientFill)o;
         bool same = true;

         // Stops are compared pairwise in order with aaGradientStop's != operator, and any
         // difference in count makes the fills unequal. Two missing lists count as equal, and one
         // missing list does not.
         if( m_gradientStops != null && testO.m_gradientStops != null )
         {
            int gradientStopsThisCnt  = m_gradientStops.Count;
            int gradientStopsTestOCnt = testO.m_gradientStops.Count;
            if( gradientStopsThisCnt == gradientStopsTestOCnt )
            {
               for( int i = 0; i < gradientStopsThisCnt; i++ )
               {
                  // Stops comparing at the first mismatch, so the rest of the pairs are not
                  // checked.
                  if( !same )
                     break;   
                  
                  aaGradientStop thisStop = (m_gradientStops[i] as aaGradientStop);
                  aaGradientStop testStop = (testO.m_gradientStops[i] as aaGradientStop);
      
                  if (thisStop != testStop)
                     same = false;
               
                  thisStop = (aaGradientStop)null;
                  testStop  = (aaGradientStop)null;
               }
            }
            else
               same = false;
         }
         else if( m_gradientStops == null && testO.m_gradientStops == null )
            same = true;
         else
            same = false;

         // The cached color blend and the blended transparency are not compared. Only stored
         // settings and the stops decide equality.
         bool ret = m_gradientType       == testO.m_gradientType       &&
                    m_gradientShape      == testO.m_gradientShape      &&
                    m_gammaCorrection    == testO.m_gammaCorrection    &&
                    m_focusScale         == testO.m_focusScale         &&
                    m_oneColorOption     == testO.m_oneColorOption     &&
                    m_fallOffRate        == testO.m_fallOffRate        &&
                    m_peakPosition       == testO.m_peakPosition       &&
                    m_centerPoint        == testO.m_centerPoint        &&
                    m_direction          == testO.m_direction          &&
                    m_transparency       == testO.m_transparency       &&
                    m_variant            == testO.GradientVariant      &&
                    m_lockFocusWidthHeight == testO.LockFocusWidthHeight &&
                    same == true;
         testO = (aaGradientFill)null;

         return ret;
      }

      /// <summary>
      /// Implement the == operator
      /// </summary>
      public static bool operator ==( aaGradientFill x, aaGradientFill y )
      {
         // Handles two references to the same object, including both null.
         if( (object)x == (object)y )
            return true;
      
         // A null left side with a non-null right side is unequal. A null right side is handled by
         // Equals, which returns false.
         if ((object)x == null)
            return false;

         return x.Equals(y);
      }

      /// <summary>
      /// Implement the != operator
      /// </summary>
      public static bool operator !=( aaGradientFill x, aaGradientFill y )
      {
         return !( x == y );
      }

      /// <summary>
      /// Returns the hashcode for this object
      /// </summary>
      public override int GetHashCode( )
      {
         return base.GetHashCode( );
      }

      /// <summary>
      /// Clear all color stops
      /// </summary>
      public void ClearGradientStops()
      {
         // Each stop is disposed before the list is emptied. The list object is kept, so later
         // AddGradientStop calls reuse it.
         if (m_gradientStops != null)
         {
            foreach (aaGradientStop g in m_gradientStops)
               g.Dispose();

            m_gradientStops.Clear();
         }
         // Dropping the cached blend makes the next ColorBlend read create a new object. The dirty
         // flag is only set when a blend existed, because the getter rebuilds whenever it creates
         // the object anyway.
         if (m_colorBlend != null)
         {
            m_colorBlend = null;
            m_recalculateColorBlend = true;
         }
      }

      /// <summary>
      /// Add a color stop to the list or color stops.
      /// </summary>
      /// <param name="gradientStop"><see cref="ElleLix.Visualization.GraphicLibrary.aaGradientStop"/> to add.</param>
      public void AddGradientStop( aaGradientStop gradientStop )
      {
         // Creates the list on demand, which the binary constructor relies on, and after Dispose
         // as well. The stop is appended at the end, with no check for null or for a duplicate.
         if( m_gradientStops == null )
            m_gradientStops = new ArrayList();
      
         if( m_gradientStops != null )
         {
            m_gradientStops.Add( gradientStop );
            m_recalculateColorBlend = true;
         }
      }

      /// <summary>
      /// Save gradient fill to the writer
      /// </summary>
      public void Save( BinaryWriter w)
      {
         // Binary layout: transparency byte, type byte, Int32 stop count and each stop, then a
         // UInt16 direction or two float center coordinates depending on the type. After that come
         // one-color and gamma booleans, peak and falloff floats, the focus X and Y floats, shape
         // and variant bytes, and the lock boolean. LoadLatestVersion reads exactly this order.
         w.Write( m_transparency );
         w.Write((byte)m_gradientType);
         //gradient stops
         if( m_gradientStops != null )
         {
            w.Write( m_gradientStops.Count );
            foreach (aaGradientStop g in m_gradientStops)
               g.Save(w);
         }
         else
         {
            // Writes a count of zero, so a fill with no stop list reloads as a fill with no stops.
            w.Write( (int)0 );
         }

         //gradient direction
         if( m_gradientType == aaGradientType.Horizontal ||
             m_gradientType == aaGradientType.Vertical ||
             m_gradientType == aaGradientType.Custom )
            w.Write( this.m_direction );
         else
         {
            w.Write( m_centerPoint.X );
            w.Write( m_centerPoint.Y );
         }

         w.Write( m_oneColorOption );
         w.Write( m_gammaCorrection );
         w.Write( m_peakPosition );
         w.Write( m_fallOffRate );
         w.Write( m_focusScale.X );
         w.Write( m_focusScale.Y );
         w.Write((byte)m_gradientShape);
         w.Write((byte)m_variant);
         w.Write(m_lockFocusWidthHeight);
      }

      /// <summary>
      /// Loads the raw data that is related to this fill.
      /// </summary>
      /// <param name="r">Calling binary reader.</param>
      /// <param name="graphicVersion">The version of the graphic that is being loaded</param>
      public virtual void Load( BinaryReader r, uint graphicVersion )
      {
         // Versions 95 and later read the full layout, 42 to 94 lack the trailing lock flag, 18 to
         // 41 use the older layout with a trailing one-color flag, 2 to 17 use the same layout
         // without that flag, and 0 or 1 read an extra leading byte.
         if (graphicVersion >= 95)
         { // Latest and greatest
            LoadLatestVersion(r, graphicVersion);
         }
         else if (graphicVersion >= 42)
         {
            LoadVersion42(r, graphicVersion);
         }
         else if (graphicVersion >= 18)
         {
            LoadVersion37(r, graphicVersion);
         }
         else if (graphicVersion >= 2)
         {
            LoadVersion2(r, graphicVersion);
         }
         else
         {
            LoadVersion1(r, graphicVersion);
         }
      }
      
      /// <summary>
      /// Reads the exact layout written by Save(BinaryWriter). Fields are assigned directly instead
      /// of through setters, so the direction is not wrapped and the peak does not move stop 1.
      /// </summary>
      public void LoadLatestVersion(BinaryReader r, uint graphicVersion)
      {
         //transparency
         ClearGradientStops();

         m_transparency = r.ReadByte();
         this.m_blendedTransparency = this.m_transparency;
         m_gradientType = (aaGradientType)r.ReadByte();

         //gradient stops
         int gradientStopsCnt = r.ReadInt32();
         // A zero or negative count reads no stops and leaves the list cleared, or null on a fresh
         // instance.
         if( gradientStopsCnt > 0 )
         {
            if( m_gradientStops == null )
               m_gradientStops = new ArrayList();
            
            for( int i = 0; i < gradientStopsCnt; i++ )
            {
               aaGradientStop g = new aaGradientStop( r, graphicVersion );
               this.AddGradientStop( g );
            }
         }

         //gradient direction
         float x = 0;
         float y = 0;

         // The same type test as in Save decides whether a direction or a center point follows. A
         // mismatch would shift every later field in the stream.
         if( m_gradientType == aaGradientType.Horizontal ||
             m_gradientType == aaGradientType.Vertical ||
             m_gradientType == aaGradientType.Custom )
         {
            m_direction = r.ReadUInt16();
         }
         else
         {
            x = r.ReadSingle();
            y = r.ReadSingle();
            m_centerPoint = new PointF(x,y);
         }

         m_oneColorOption = r.ReadBoolean();
         m_gammaCorrection = r.ReadBoolean();
         m_peakPosition = r.ReadSingle();
         m_fallOffRate = r.ReadSingle();
         x = r.ReadSingle();
         y = r.ReadSingle();
         m_focusScale = new PointF(x,y);
         m_gradientShape = (aaGradientShape)r.ReadByte();
         m_variant = (aaGradientVariant)r.ReadByte();
         m_lockFocusWidthHeight = r.ReadBoolean();
      }
      
      /// <summary>
      /// Same as the latest layout but stops after the variant byte. The lock flag is not read and
      /// keeps its previous value, false on a fresh instance.
      /// </summary>
      public void LoadVersion42(BinaryReader r, uint graphicVersion)
      {
         //transparency
         ClearGradientStops();

         m_transparency = r.ReadByte();
         this.m_blendedTransparency = this.m_transparency;
         m_gradientType = (aaGradientType)r.ReadByte();

         //gradient stops
         int gradientStopsCnt = r.ReadInt32();
         if( gradientStopsCnt > 0 )
         {
            if( m_gradientStops == null )
               m_gradientStops = new ArrayList();
            
            for( int i = 0; i < gradientStopsCnt; i++ )
            {
               aaGradientStop g = new aaGradientStop( r, graphicVersion );
               this.AddGradientStop( g );
            }
         }

         //gradient direction
         float x = 0;
         float y = 0;

         if( m_gradientType == aaGradientType.Horizontal ||
             m_gradientType == aaGradientType.Vertical ||
             m_gradientType == aaGradientType.Custom )
         {
            m_direction = r.ReadUInt16();
         }
         else
         {
            x = r.ReadSingle();
            y = r.ReadSingle();
            m_centerPoint = new PointF(x,y);
         }

         m_oneColorOption = r.ReadBoolean();
         m_gammaCorrection = r.ReadBoolean();
         m_peakPosition = r.ReadSingle();
         m_fallOffRate = r.ReadSingle();
         x = r.ReadSingle();
         y = r.ReadSingle();
         m_focusScale = new PointF(x,y);

         m_gradientShape = (aaGradientShape)r.ReadByte();
         m_variant = (aaGradientVariant)r.ReadByte();
      }


      /// <summary>
      /// Reads the older layout and converts it into the current type, variant and peak model.
      /// Stops are loaded first, and then the variant is derived from the stop count and the
      /// direction.
      /// </summary>
      public void LoadVersion37(BinaryReader r, uint graphicVersion)
      {
         //transparency
         ClearGradientStops();

         m_transparency = r.ReadByte();
         this.m_blendedTransparency = this.m_transparency;
         m_gradientType = (aaGradientType)r.ReadByte();
         // Vertical in this layout is converted to Radial.
         if (m_gradientType == aaGradientType.Vertical)
            m_gradientType = aaGradientType.Radial;

         //gradient stops
         int gradientStopsCnt = r.ReadInt32();
         if( gradientStopsCnt > 0 )
         {
            if( m_gradientStops == null )
               m_gradientStops = new ArrayList();
            
            for( int i = 0; i < gradientStopsCnt; i++ )
            {
               aaGradientStop g = new aaGradientStop( r, graphicVersion );
               this.AddGradientStop( g );
            }
         }

         //gradient direction
         if( m_gradientType == aaGradientType.Horizontal )
         {
            m_direction = r.ReadUInt16();
         }
         else
         {
            // center x
            r.ReadInt32();
            // center y
            r.ReadInt32();
         }

         // Three stops: the last stop is dropped. At 0 or 90 degrees the result is EdgeToCenter.
         // At any other angle the middle stop is moved to the front and the result is
         // CenterToEdge.
         if (gradientStopsCnt == 3)
         {
            aaGradientStop g = m_gradientStops[2] as aaGradientStop;
            m_gradientStops.RemoveAt(2);
            if (g != null)
            {
               g.Dispose();
               g = null;
            }
            if (m_direction == 0 || m_direction == 90)
            {
               m_variant = aaGradientVariant.EdgeToCenter;
            }
            else
            {
               m_variant = aaGradientVariant.CenterToEdge;
               g = m_gradientStops[1] as aaGradientStop;
               m_gradientStops.RemoveAt(1);
               m_gradientStops.Insert(0, g);
            }
         }
         else if (gradientStopsCnt == 2)
         {
            if (m_direction == 0 || m_direction == 90)
               m_variant = (m_gradientType == aaGradientType.Radial ? aaGradientVariant.EdgeToCenter : aaGradientVariant.LeftToRight);
            else
            {
               if (m_gradientType == aaGradientType.Radial)
               {
                  aaGradientStop g = m_gradientStops[1] as aaGradientStop;
                  m_gradientStops.RemoveAt(1);
                  m_gradientStops.Insert(0, g);
                  m_variant = aaGradientVariant.CenterToEdge;
               }
               else
               {
                  m_variant = aaGradientVariant.RightToLeft;
               }
            }
         }

         // Radial variants are remapped once more. For example, a radial fill with two stops at
         // angle 0 first becomes EdgeToCenter, is remapped here to RightToLeft, and gets peak 1
         // below.
         if (m_gradientType == aaGradientType.Radial)
         {
            if (m_variant == aaGradientVariant.RightToLeft)
            {
               m_variant = aaGradientVariant.LeftToRight;
            }
            else if (m_variant == aaGradientVariant.EdgeToCenter)
            { 
               m_variant = aaGradientVariant.RightToLeft;
            }
         }

         // The peak follows the same defaults as the GradientVariant setter, but is assigned
         // directly, so no stop offsets move.
         switch (m_variant)
         {
            case aaGradientVariant.LeftToRight:
               {
                  m_peakPosition = 0;
                  break;
               }
            case aaGradientVariant.RightToLeft:
               {
                  m_peakPosition = 1;
                  break;
               }
            case aaGradientVariant.CenterToEdge:
               {
                  m_peakPosition = .5f;
                  break;
               }
            case aaGradientVariant.EdgeToCenter:
               {
                  m_peakPosition = .5f;
                  break;
               }
         }
         // The one-color flag is the last field in this layout.
         m_oneColorOption = r.ReadBoolean();
      }
      /// <summary>
      /// Same conversion as LoadVersion37 without the trailing one-color flag. The blended
      /// transparency is not copied from the transparency here, so it keeps its previous value.
      /// </summary>
      public void LoadVersion2(BinaryReader r, uint graphicVersion)
      {
         //transparency
         ClearGradientStops();

         m_transparency = r.ReadByte();
         m_gradientType = (aaGradientType)r.ReadByte();
         if (m_gradientType == aaGradientType.Vertical)
            m_gradientType = aaGradientType.Radial;

         //gradient stops
         int gradientStopsCnt = r.ReadInt32();
         if (gradientStopsCnt > 0)
         {
            if (m_gradientStops == null)
               m_gradientStops = new ArrayList();

            for (int i = 0; i < gradientStopsCnt; i++)
            {
               aaGradientStop g = new aaGradientStop(r, graphicVersion);
               this.AddGradientStop(g);
            }
         }

         //gradient direction
         if (m_gradientType == aaGradientType.Horizontal)
         {
            m_direction = r.ReadUInt16();
         }
         else
         {
            // center x
            r.ReadInt32();
            // center y
            r.ReadInt32();
         }

         // Same handling of three and two stops as LoadVersion37.
         if (gradientStopsCnt == 3)
         {
            aaGradientStop g = m_gradientStops[2] as aaGradientStop;
            m_gradientStops.RemoveAt(2);
            if (g != null)
            {
               g.Dispose();
               g = null;
            }
            if (m_direction == 0 || m_direction == 90)
            {
               m_variant = aaGradientVariant.EdgeToCenter;
            }
            else
            {
               m_variant = aaGradientVariant.CenterToEdge;
               g = m_gradientStops[1] as aaGradientStop;
               m_gradientStops.RemoveAt(1);
               m_gradientStops.Insert(0, g);
            }
         }
         else if (gradientStopsCnt == 2)
         {
            if (m_direction == 0 || m_direction == 90)
               m_variant = (m_gradientType == aaGradientType.Radial ? aaGradientVariant.EdgeToCenter : aaGradientVariant.LeftToRight);
            else
            {
               if (m_gradientType == aaGradientType.Radial)
               {
                  aaGradientStop g = m_gradientStops[1] as aaGradientStop;
                  m_gradientStops.RemoveAt(1);
                  m_gradientStops.Insert(0, g);
                  m_variant = aaGradientVariant.CenterToEdge;
               }
               else
               {
                  m_variant = aaGradientVariant.RightToLeft;
               }
            }
         }

         // Same radial remapping and peak defaults as LoadVersion37.
         if (m_gradientType == aaGradientType.Radial)
         {
            if (m_variant == aaGradientVariant.RightToLeft)
            {
               m_variant = aaGradientVariant.LeftToRight;
            }
            else if (m_variant == aaGradientVariant.EdgeToCenter)
            {
               m_variant = aaGradientVariant.RightToLeft;
            }
         }

         switch (m_variant)
         {
            case aaGradientVariant.LeftToRight:
               {
                  m_peakPosition = 0;
                  break;
               }
            case aaGradientVariant.RightToLeft:
               {
                  m_peakPosition = 1;
                  break;
               }
            case aaGradientVariant.CenterToEdge:
               {
                  m_peakPosition = .5f;
                  break;
               }
            case aaGradientVariant.EdgeToCenter:
               {
                  m_peakPosition = .5f;
                  break;
               }
         }
      }
      /// <summary>
      /// Same conversion as LoadVersion2, except that one leading byte is read before the
      /// transparency.
      /// </summary>
      public void LoadVersion1(BinaryReader r, uint graphicVersion)
      {
         //transparency
         ClearGradientStops();

         byte pad = r.ReadByte();
         m_transparency = r.ReadByte();
         m_gradientType = (aaGradientType)r.ReadByte();
         if (m_gradientType == aaGradientType.Vertical)
            m_gradientType = aaGradientType.Radial;

         //gradient stops
         int gradientStopsCnt = r.ReadInt32();
         if (gradientStopsCnt > 0)
         {
            if (m_gradientStops == null)
               m_gradientStops = new ArrayList();

            for (int i = 0; i < gradientStopsCnt; i++)
            {
               aaGradientStop g = new aaGradientStop(r, graphicVersion);
               this.AddGradientStop(g);
            }
         }

         //gradient direction
         if (m_gradientType == aaGradientType.Horizontal)
         {
            m_direction = r.ReadUInt16();
         }
         else
         {
            // center x
            r.ReadInt32();
            // center y
            r.ReadInt32();
         }

         // Same handling of three and two stops as LoadVersion37.
         if (gradientStopsCnt == 3)
         {
            aaGradientStop g = m_gradientStops[2] as aaGradientStop;
            m_gradientStops.RemoveAt(2);
            if (g != null)
            {
               g.Dispose();
               g = null;
            }
            if (m_direction == 0 || m_direction == 90)
            {
               m_variant = aaGradientVariant.EdgeToCenter;
            }
            else
            {
               m_variant = aaGradientVariant.CenterToEdge;
               g = m_gradientStops[1] as aaGradientStop;
               m_gradientStops.RemoveAt(1);
               m_gradientStops.Insert(0, g);
            }
         }
         else if (gradientStopsCnt == 2)
         {
            if (m_direction == 0 || m_direction == 90)
               m_variant = (m_gradientType == aaGradientType.Radial ? aaGradientVariant.EdgeToCenter : aaGradientVariant.LeftToRight);
            else
            {
               if (m_gradientType == aaGradientType.Radial)
               {
                  aaGradientStop g = m_gradientStops[1] as aaGradientStop;
                  m_gradientStops.RemoveAt(1);
                  m_gradientStops.Insert(0, g);
                  m_variant = aaGradientVariant.CenterToEdge;
               }
               else
               {
                  m_variant = aaGradientVariant.RightToLeft;
               }
            }
         }

         // Same radial remapping and peak defaults as LoadVersion37.
         if (m_gradientType == aaGradientType.Radial)
         {
            if (m_variant == aaGradientVariant.RightToLeft)
            {
               m_variant = aaGradientVariant.LeftToRight;
            }
            else if (m_variant == aaGradientVariant.EdgeToCenter)
            {
               m_variant = aaGradientVariant.RightToLeft;
            }
         }

         switch (m_variant)
         {
            case aaGradientVariant.LeftToRight:
               {
                  m_peakPosition = 0;
                  break;
               }
            case aaGradientVariant.RightToLeft:
               {
                  m_peakPosition = 1;
                  break;
               }
            case aaGradientVariant.CenterToEdge:
               {
                  m_peakPosition = .5f;
                  break;
               }
            case aaGradientVariant.EdgeToCenter:
               {
                  m_peakPosition = .5f;
                  break;
               }
         }
      }

      /// <summary>
      /// Save gradient fill to a node.
      /// </summary>
      /// <param name="doc">XML document that nodeIn is a member of.</param>
      /// <param name="nodeIn">XML node to save properties to.</param>
      /// <param name="eFormat"><see cref="ElleLix.Visualization.GraphicLibrary.aaXMLFormat"/> indicating
      /// what's to be saved.</param>
      public virtual void Save( XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat )
      {
         if( doc == null || nodeIn == null )
            return;

         // Writes nothing unless the format includes LocalizableProperties.
         if( (eFormat & aaXMLFormat.LocalizableProperties) != 0 ) //localizable properties
         {
            XmlNode gradientFillNode = nodeIn;

            // When given the GradientFill element itself, the fields are written into it. Any
            // other node gets a new GradientFill child, which LoadLatestVersion(XmlNode, ...)
            // later requires.
            if( nodeIn.Name != aaGradientFill.NodeName )
               gradientFillNode = nodeIn.AppendChild( doc.CreateElement( aaGradientFill.NodeName ) );

            XmlNode n = null;
            n = doc.CreateElement( m_xmlElement_GradientFillType );
            // Enums are written by name and read back with a case-insensitive Enum.Parse.
            n.InnerText = GradientType.ToString();
            gradientFillNode.AppendChild( n );

            // The same type test as the binary format decides between a Direction element and a
            // Center element with X and Y attributes.
            if( m_gradientType == aaGradientType.Horizontal ||
                m_gradientType == aaGradientType.Vertical ||
                m_gradientType == aaGradientType.Custom )
            {
               n = doc.CreateElement( m_xmlElement_GradientDirection );
               n.InnerText = Direction.ToString();
               gradientFillNode.AppendChild( n );
            }
            else
            {
               n = doc.CreateElement( m_xmlElement_GradientCenter );
               XmlAttribute a = doc.CreateAttribute(m_xmlAttr_GradientCenter_X);
               // Floats are written and parsed with the invariant culture.
               a.Value = CenterPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
               n.Attributes.SetNamedItem(a);
               a = doc.CreateAttribute(m_xmlAttr_GradientCenter_Y);
               a.Value = CenterPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
               n.Attributes.SetNamedItem(a);
               gradientFillNode.AppendChild( n );
            }

            n = doc.CreateElement( m_xmlElement_Transparency );
            n.InnerText = Transparency.ToString(System.Globalization.CultureInfo.InvariantCulture);
            gradientFillNode.AppendChild(n);

            // Each stop is written to its own GradientStop child in list order, which is the order
            // the loader adds them back.
            foreach(aaGradientStop gs in m_gradientStops)
            {
               n = doc.CreateElement("GradientStop");

               gs.Save(doc, n, eFormat);

               gradientFillNode.AppendChild(n);
            }
            n = doc.CreateElement( m_xmlNode_PeakPosition );
            n.InnerText = PeakPosition.ToString(System.Globalization.CultureInfo.InvariantCulture);
            gradientFillNode.AppendChild( n );
            n = doc.CreateElement( m_xmlNode_FallOffRate );
            n.InnerText = FallOffRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            gradientFillNode.AppendChild( n );
            // The one-color and gamma flags are written as attributes of the GradientFill element
            // as "True" or "False", which bool.Parse accepts.
            XmlAttribute attr = doc.CreateAttribute(m_xmlAttr_OneColorOption);
            attr.Value = OneColorOption.ToString();
            gradientFillNode.Attributes.SetNamedItem(attr);
            attr = doc.CreateAttribute(m_xmlAttr_GammaCorrection);
            attr.Value = GammaCorrection.ToString();
            gradientFillNode.Attributes.SetNamedItem(attr);
            n = doc.CreateElement(m_xmlElement_GradientShape);
            n.InnerText = GradientShape.ToString();
            gradientFillNode.AppendChild(n);
            n = doc.CreateElement(m_xmlElement_GradientVariant);
            n.InnerText = GradientVariant.ToString();
            gradientFillNode.AppendChild(n);
            n = doc.CreateElement( m_xmlElement_FocusScale );
            attr = doc.CreateAttribute( m_xmlAttr_FocusScale_Width );
            attr.Value = this.FocusScale.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
            n.Attributes.SetNamedItem(attr);
            attr = doc.CreateAttribute( m_xmlAttr_FocusScale_Height );
            attr.Value = this.FocusScale.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            n.Attributes.SetNamedItem(attr);
            gradientFillNode.AppendChild(n);
         }
      }

      /// <summary>
      /// Load from the xml node with the specified version of the graphic
      /// </summary>
      /// <param name="node">XML node to load properties from.</param>
      /// <param name="graphicVersion">The version of the graphic that is being loaded</param>
      public virtual void Load( XmlNode node, uint graphicVersion )
      {
         // Version 0 loads nothing, and every later version uses the same XML reader.
         if (graphicVersion >= 1)
            LoadLatestVersion(node, graphicVersion);
      }

      private void LoadLatestVersion(XmlNode node, uint graphicVersion)
      {
         // Anything other than a GradientFill element is ignored without changing the fill.
         if (node == null || node.Name != aaGradientFill.NodeName)
            return;

         //remove all current gradient stops
         ClearGradientStops();
         XmlNode n = null;

         //GradientType
         float x = 0;
         float y = 0;
         n = node.SelectSingleNode(m_xmlElement_GradientFillType);
         if (n != null)
         {
            // Set through the property before the direction or center is read, because the type
            // decides which of the two is looked up.
            this.GradientType = (aaGradientType)Enum.Parse(typeof(aaGradientType), n.InnerText, true);
         }
         //Gradient direction if gradient type is horizontal or vertical
         if (m_gradientType == aaGradientType.Horizontal ||
               m_gradientType == aaGradientType.Vertical ||
               m_gradientType == aaGradientType.Custom)
         {
            n = node.SelectSingleNode(m_xmlElement_GradientDirection);
            if (n != null)
            {
               // Goes through the Direction setter, so a stored 450 loads as 90.
               this.Direction = UInt16.Parse(n.InnerText);
            }
         }
         else // Gradient center if gradient type is radial
         {
            XmlNode attribNode = null;
            n = node.SelectSingleNode(m_xmlElement_GradientCenter);
            if (n != null)
            {
               attribNode = n.Attributes.GetNamedItem(m_xmlAttr_GradientCenter_X);
               if (attribNode != null)
                  x = float.Parse(attribNode.Value, System.Globalization.CultureInfo.InvariantCulture);
               attribNode = n.Attributes.GetNamedItem(m_xmlAttr_GradientCenter_Y);
               if (attribNode != null)
                  y = float.Parse(attribNode.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            // The center is always assigned. A missing Center element or attribute gives 0 for
            // that coordinate.
            this.CenterPoint = new PointF(x,y);
         }

         //transparency
         n = node.SelectSingleNode(m_xmlElement_Transparency);
         if (n != null)
            this.Transparency = Byte.Parse(n.InnerText);

         //gradient stops
         XmlNodeList gsList = node.SelectNodes("GradientStop");
         foreach (XmlNode gsNode in gsList)
         {
            // Each stop starts with a default color at offset 0 and takes its real values from its
            // GradientStop node before it is appended.
            aaGradientStop g = new aaGradientStop(
               new aaColor(),
               (float)0);
            g.Load(gsNode, graphicVersion);
            AddGradientStop(g);
         }

         //peak position
         n = node.SelectSingleNode(m_xmlNode_PeakPosition);
         // Applied once the stops exist, so with three or more stops stop 1 moves to the stored
         // peak here.
         if (n != null)
            PeakPosition = float.Parse(n.InnerText, System.Globalization.CultureInfo.InvariantCulture);
         //falloff rate
         n = node.SelectSingleNode(m_xmlNode_FallOffRate);
         if (n != null)
            FallOffRate = float.Parse(n.InnerText, System.Globalization.CultureInfo.InvariantCulture);

         XmlNode a = null;
         //one color option
         a = node.Attributes.GetNamedItem(m_xmlAttr_OneColorOption);
         // Flags are assigned to the fields directly. A missing attribute keeps the current value.
         if (a != null)
            m_oneColorOption = bool.Parse(a.Value);
         a = node.Attributes.GetNamedItem(m_xmlAttr_GammaCorrection);
         if (a != null)
            m_gammaCorrection = bool.Parse(a.Value);
         n = node.SelectSingleNode(m_xmlElement_GradientShape);
         if (n != null)
            GradientShape = (aaGradientShape)Enum.Parse(typeof(aaGradientShape), n.InnerText, true);
         n = node.SelectSingleNode(m_xmlElement_GradientVariant);
         if (n != null)
            GradientVariant = (aaGradientVariant)Enum.Parse(typeof(aaGradientVariant), n.InnerText, true);
         // GradientVariant resets the peak to its default, so the stored peak is applied again.
         n = node.SelectSingleNode(m_xmlNode_PeakPosition);
         if (n != null)
            PeakPosition = float.Parse(n.InnerText, System.Globalization.CultureInfo.InvariantCulture);
         // Reset so that focus values missing from the FocusScale element come out as 0 rather
         // than as the center coordinates read earlier.
         x = 0; 
         y = 0;
         n = node.SelectSingleNode(m_xmlElement_FocusScale);
         if (n != null)
         {
            a = n.Attributes.GetNamedItem( m_xmlAttr_FocusScale_Width );
            if (a != null)
               x = float.Parse( a.Value , System.Globalization.CultureInfo.InvariantCulture);
            a = n.Attributes.GetNamedItem( m_xmlAttr_FocusScale_Height );
            if (a != null)
               y = float.Parse( a.Value , System.Globalization.CultureInfo.InvariantCulture);
         }
         // The focus scale is always assigned, so a document without a FocusScale element loads as
         // (0, 0).
         this.FocusScale = new PointF( x, y );
      }
   }
}
