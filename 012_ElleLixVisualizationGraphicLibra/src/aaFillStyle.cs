using System;
using System.Drawing;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    //************************************************************************
    /// <summary>
    /// An aaFillStyle class defines the fill style for a graphic element.
    /// 
    /// aaFillStyle defines the way an aaGraphicElement instance is colored. 
    /// It uses specific aaFillTypes: Solid, Gradient, Pattern, Texture and None.  Using
    /// an aaFillStyle (of a specific fillType, e.g. Solid) defines specific properties
    /// to be used when defining the final rendering of the graphic element.
    /// 
    /// The fill style of a graphic element defines the appearance of the closed region
    /// bounded by an aaGraphicElement instance.  The appropriate
    /// style is described in the property name comments, below.
    /// </summary>
	//************************************************************************
    public class aaFillStyle : IDisposable, ICustomTypeDescriptor
	{
        #region Member Declarations

        //
        // fillType determines what type of fill is active.
        //
        protected internal aaFillType m_fillType = aaFillType.Undefined;  // The current fill type
        /// <summary>
        /// Only the member matching m_fillType is expected to be set; the others stay null. NoFill
        /// and Undefined use none of them.
        /// </summary>
        protected internal aaSolidFill m_solidFill = null;	    // Solid fill definition
        protected internal aaGradientFill m_gradientFill = null;  // Gradient fill definition
        protected internal aaTextureFill m_textureFill = null;	// Texture fill definition
        protected internal aaPatternFill m_patternFill = null;	// Pattern fill definition

        /// <summary>
        /// Hold the values from just before the last setter call, read back through GetOldColor and
        /// GetOldTransparency.
        /// </summary>
        internal System.Drawing.Color m_oldColor1;
        internal System.Drawing.Color m_oldColor2;
        internal System.Drawing.Color m_oldColor3;
        internal int m_oldTransparency;

        private PropertyDescriptorCollection m_propertyDescriptors = null;
        private bool m_readOnly = false;
        /// <summary>
        /// Set by every color and transparency setter; nothing in this class clears it.
        /// </summary>
        internal bool ColorChanged = false;

        #endregion

        #region Constructors
        //=========================================================================
        /// <summary>
        /// Creates a Solid aaFillStyle.
        /// </summary>
        //=========================================================================
        public  aaFillStyle()
		{
			m_fillType = aaFillType.Solid;
            m_solidFill = new aaSolidFill();
		}
        //=========================================================================
        /// <summary>
        /// Creates an aaFillStyle based on the fill type specified.  If NoFill is provided,
        /// the module will be created with no color or pattern associated with it. 
        /// For any other fill type a Solid fill style is created.
        /// </summary>
        /// <param name="fillType">fill type of the fill style</param>
        //=========================================================================
        public  aaFillStyle(aaFillType fillType)
		{
            // Every type other than NoFill, including Gradient, Pattern and Texture, produces a
            // default Solid fill.
            if (fillType == aaFillType.NoFill)
            {
                m_fillType = fillType;
            }
            else
            {
                m_fillType = aaFillType.Solid;
                m_solidFill = new aaSolidFill();
            }


		}
        //=========================================================================
        /// <summary>
        /// aaFillStyle constructor taking an aaColor parameter, with no transparency.
        /// </summary>
        /// <param name="color">Color of the new fill style</param>
        //=========================================================================
        public aaFillStyle(aaColor color) : this(color, 0)
        {
        }
        //=========================================================================
        /// <summary>
        /// Constructor taking a aaColor and int.
        /// 
        ///  The Transparency parameter ranges from 0-100.  
        /// </summary>
        /// <param name="color">Color of the new fill style</param>
        /// <param name="transparency">Transparency of the fill (0-100)</param>
        //=========================================================================
        public  aaFillStyle(aaColor color, int transparency)
		{
            m_fillType = aaFillType.Solid;
            // Transparency is expected in 0..100, as in the Transparency property.
            m_solidFill = new aaSolidFill(color, transparency);
        }
        //=========================================================================
        /// <summary>
        /// Constructor taking an aaSolidFill object.
        /// </summary>
        /// <param name="solidFill">fill parameters for the solid fill style</param>
        //=========================================================================
		public aaFillStyle(aaSolidFill solidFill)
		{
            m_fillType = aaFillType.Solid;
            // The argument is cloned, so the caller keeps ownership of it and remains responsible
            // for disposing it.
            m_solidFill = solidFill.Clone();
        }
        //=========================================================================
        /// <summary>
        /// Constructor taking an aaGradientFill object.
        /// </summary>
        /// <param name="gradientFill">fill parameters for the gradient fill style</param>
        //=========================================================================
		public aaFillStyle(aaGradientFill gradientFill)
		{
            m_fillType = aaFillType.Gradient;
            m_gradientFill = gradientFill.Clone();
        }
        //=========================================================================
        /// <summary>
        /// Constructor taking an aaPatternFill object.
        /// </summary>
        /// <param name="patternFill">fill parameters for the pattern fill style</param>
        //=========================================================================
  		public aaFillStyle(aaPatternFill patternFill)
		{
            m_fillType = aaFillType.Pattern;
            m_patternFill = patternFill.Clone();
        }
        //=========================================================================
        /// <summary>
        /// Constructor taking an aaTextureFill object.
        /// </summary>
        /// <param name="textureFill">fill parameters for the texture fill style</param>
        //=========================================================================
 		public aaFillStyle(aaTextureFill textureFill)
        {
            m_fillType = aaFillType.Texture;
            m_textureFill = textureFill.Clone();
        }
        //=========================================================================
        /// <summary>
        /// Constructor taking a BinaryReader and graphic version number.
        /// </summary>
        /// <param name="reader">BinaryReader used for loading the aaFillStyle from a binary stream</param>
        /// <param name="graphicVersion">The version number of the aaFillStyle</param>
        //=========================================================================
		public aaFillStyle(BinaryReader reader, uint graphicVersion)
        {
            Load(reader, graphicVersion);
        }
        //=========================================================================
        /// <summary>
        /// aaFillStyle copy constructor.
        /// </summary>
        /// <param name="fillStyle">aaFillStyle Object to copy</param>
        //=========================================================================
        protected aaFillStyle(aaFillStyle fillStyle)
        {
            // Copies only the active member. A missing active member is replaced by a default one,
            // so the copy of a Solid, Gradient, Texture or Pattern style always has its member
            // set. NoFill and Undefined copy the type only.
            m_fillType = fillStyle.m_fillType;

            if (m_fillType == aaFillType.Solid)
            {
                if (fillStyle.m_solidFill != null)
                {
                    m_solidFill = fillStyle.m_solidFill.Clone();
                }
                else
                {
                    m_solidFill = new aaSolidFill();
                }
            }
            else if (m_fillType == aaFillType.Gradient)
            {
                if (fillStyle.m_gradientFill != null)
                {
                    m_gradientFill = fillStyle.m_gradientFill.Clone();
                }
                else
                {
                    m_gradientFill = new aaGradientFill();
                }
            }
            else if (m_fillType == aaFillType.Texture)
            {
                if (fillStyle.m_textureFill != null)
                {
                    m_textureFill = fillStyle.m_textureFill.Clone();
                }
                else
                {
                    m_textureFill = new aaTextureFill();
                }
            }
            else if (m_fillType == aaFillType.Pattern)
            {
                if (fillStyle.m_patternFill != null)
                {
                    m_patternFill = fillStyle.m_patternFill.Clone();
                }
                else
                {
                    m_patternFill = new aaPatternFill();
                }
            }
        }
        #endregion

        //=========================================================================
		~aaFillStyle()
		{
            // Reached only when Dispose was never called; it logs the omission.
            aaVisLogger.LogDisposeError(GetType());
		}
		//=========================================================================
		/// <summary>
		/// Disposes allocated resources.
		/// </summary>
		//=========================================================================
		public virtual void Dispose()
        {
            // Leaves the type Undefined, so a later Save only logs an error and writes no fill
            // data.
            DisposeFillStyles();

            if (m_propertyDescriptors != null)
            {
                m_propertyDescriptors.Clear();
                m_propertyDescriptors = null;
            }

			GC.SuppressFinalize(this);
		}
        //=========================================================================
        // PRIVATE Methods
        //=========================================================================
        private void DisposeFillStyles()
        {
            // Undefined marks the style as disposed; the Save and Load paths log that state.
            m_fillType = aaFillType.Undefined;
 
            if (m_solidFill != null)
            {
                m_solidFill.Dispose();
                m_solidFill = null;
            }
		    if (m_gradientFill != null)
		    {
			    m_gradientFill.Dispose();
                m_gradientFill = null;
            }
            if (m_textureFill != null)
            {
                m_textureFill.Dispose();
                m_textureFill = null;
            }
            if (m_patternFill != null)
            {
                m_patternFill.Dispose();
                m_patternFill = null;
            }
        }

        #region Property Definitions

        //=========================================================================
        /// <summary>
        /// Specifies whether this is a read only fill style.
        /// </summary>
        //=========================================================================
        [Browsable(false)]
        internal bool ReadOnly
        {
            get
            {
                return m_readOnly;
            }
            set
            {
                m_readOnly = value;
            }
        }
        //=========================================================================
        /// <summary>
        /// Currently active fill type for the fill style.
        /// </summary>
        //=========================================================================
        [Browsable(false)]
        public aaFillType FillType
        {
            get
            {
                return m_fillType;
            }
        }
        //=========================================================================
        /// <summary>
        /// Access SolidFill Object
        /// </summary>
        //=========================================================================
        [Browsable(false)]
        public aaSolidFill SolidFill
        {
            get
            {
                return m_solidFill;
            }
        }
        //=========================================================================
        /// <summary>
        /// Access GradientFill Object
        /// </summary>
        //=========================================================================
        [Browsable(false)]
        public aaGradientFill GradientFill
        {
            get
            {
                return m_gradientFill;
            }
        }

        //=========================================================================
        /// <summary>
        /// Color1 represents the main color for the fill.  For Solid fills, 
        /// this is the only color.  For gradient fills, this refers to 
        /// the Gradient Color1, and for Pattern fills, this represents 
        /// the ForeColor of the pattern.
        /// </summary>
        //=========================================================================
        [aaLocalizedDescription("FillStyle.Color1"),Browsable(true), TypeConverter(
        "ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeConverter, ElleLix.Visualization.GraphicEditor"), Editor(
        "ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeEditor, ElleLix.Visualization.GraphicEditor",
        typeof(System.Drawing.Design.UITypeEditor))]
        public Color Color1
        {
            get
            {
                // Empty is returned for Texture, NoFill, Undefined, or when the active member is
                // null.
                Color color = Color.Empty;
                switch (m_fillType)
                {
                    case aaFillType.Solid :
                        {
                            if (m_solidFill != null)
                            {
                                // For Solid, the fill's transparency is folded into the alpha
                                // channel of the returned color.
                                color = m_solidFill.Color.GetColorWithTransparency((int)m_solidFill.Transparency);
                            }
                            break;
                        }
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                color = m_gradientFill.Color1;
                            }
                            break;
                        }
                    case aaFillType.Pattern :
                        {
                            if (m_patternFill != null)
                            {
                                color = m_patternFill.ForeColor.RGBAColor;
                            }
                            break;
                        }
                }
                return color;
            }
            set
            {
                // The old value is recorded even when the active type has no Color1 and nothing
                // changes.
                m_oldColor1 = this.Color1;
                switch (m_fillType)
                {
                    case aaFillType.Solid :
                        {
                            if (m_solidFill != null)
                            {
                                // Alpha is stripped from the stored color and turned into a 0..100
                                // transparency instead. For example, A=255 gives 0, A=0 gives 100,
                                // and A=128 gives round(49.8) = 50.
                                Color color = Color.FromArgb(value.R, value.G, value.B);

                                aaColor newColor = new aaColor(color);
                                m_solidFill.Transparency = aaMath.Round((255 - value.A)/255.0 * 100);
                                m_solidFill.Color = newColor;
                                // The temporary aaColor is disposed right after the assignment.
                                newColor.Dispose();

                                ColorChanged = true;
                            }
                            break;
                        }
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                m_gradientFill.Color1 = value;
                                ColorChanged = true;
                            }
                            break;
                        }
                    case aaFillType.Pattern :
                        {
                            if (m_patternFill != null)
                            {
                                // For Pattern the value is passed to aaColor with its alpha,
                                // unlike the Solid branch.
                                aaColor newColor = new aaColor(value);
                                m_patternFill.ForeColor = newColor;
                                newColor.Dispose();

                                ColorChanged = true;
                            }
                            break;
                        }
                }
            }
		}
        //=========================================================================
        /// <summary>
        /// Color2 represents the color for the background of a pattern, 
        /// and the second color for a gradient fill.
        /// </summary>
        //=========================================================================
        [Browsable(true), aaLocalizedDescription("FillStyle.Color2"), TypeConverter(
        "ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeConverter, ElleLix.Visualization.GraphicEditor"), Editor(
        "ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeEditor, ElleLix.Visualization.GraphicEditor",
        typeof(System.Drawing.Design.UITypeEditor))]
        public Color Color2
        {
            get
            {
                Color color = Color.Empty;
                switch (m_fillType)
                {
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                color = m_gradientFill.Color2;
                            }
                            break;
                        }
                    case aaFillType.Pattern :
                        {
                            if (m_patternFill != null)
                            {
                                color = m_patternFill.BackColor.RGBAColor;
                            }
                            break;
                        }
                }
                return color;
            }
            set
            {
                m_oldColor2 = this.Color2;
                switch (m_fillType)
                {
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                // Only a real change of Color2 turns off the one-color option;
                                // assigning the same color leaves it as it is.
                                if (value != m_gradientFill.Color2)
                                {
                                    m_gradientFill.OneColorOption = false;
                                }
                                m_gradientFill.Color2 = value;
                                ColorChanged = true;
                            }
                            break;
                        }
                    case aaFillType.Pattern :
                        {
                            if (m_patternFill != null)
                            {
                                aaColor newColor = new aaColor(value);
                                m_patternFill.BackColor = newColor;
                                newColor.Dispose();

                                ColorChanged = true;
                            }
                            break;
                        }
                }
            }
        }
        //=========================================================================
        /// <summary>
        /// Color3 is the middle color, or 3rd gradation for a gradient fill.
        /// </summary>
        //=========================================================================
        [aaLocalizedDescription("FillStyle.Color3"), Browsable(true), TypeConverter(
        "ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeConverter, ElleLix.Visualization.GraphicEditor"), Editor(
        "ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeEditor, ElleLix.Visualization.GraphicEditor",
        typeof(System.Drawing.Design.UITypeEditor))]
        public Color Color3
        {
            get
            {
                Color color = Color.Empty;
                switch (m_fillType)
                {
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                color = m_gradientFill.Color3;
                            }
                            break;
                        }
                }
                return color;
            }
            set
            {
                m_oldColor3 = this.Color3;
                switch (m_fillType)
                {
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                m_gradientFill.Color3 = value;
                                ColorChanged = true;
                            }
                            break;
                        }
                }
            }
        }
        //=========================================================================
        /// <summary>
        /// Access TextureFill Object
        /// </summary>
        //=========================================================================
		[Browsable(false)]
		public aaTextureFill TextureFill
		{
			get
			{
                return m_textureFill;
			}
		}
        //=========================================================================
        /// <summary>
        /// Access PatternFill Object
        /// </summary>
        //=========================================================================
        [Browsable(false)]
        public aaPatternFill PatternFill
        {
            get
            {
                return m_patternFill;
            }
        }
        //=========================================================================
        /// <summary>
        /// Percent value from 0  - 100 which defines how transparent the interior 
        /// of a graphic element should be.
        /// </summary>
        //=========================================================================
        [aaLocalizedDescription("FillStyle.Transparency"), Browsable(true), DefaultValue(0)]
        public int Transparency
        {
            get
            {
                // Valid values are 0..100, so a byte is enough.
                byte transparency = 0;

                switch (m_fillType)
                {
                    case aaFillType.Solid :
                        {
                            if (m_solidFill != null)
                            {
                                transparency = (byte)m_solidFill.Transparency;
                            }
                            break;
                        }
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                transparency = m_gradientFill.Transparency;
                            }
                            break;
                        }
                    case aaFillType.Texture :
                        {
                            if (m_textureFill != null)
                            {
                                transparency = m_textureFill.Transparency;
                            }
                            break;
                        }
                    case aaFillType.Pattern :
                        {
                            if (m_patternFill != null)
                            {
                                transparency = (byte)m_patternFill.Transparency;
                            }
                            break;
                        }
                    default:
                        {
                            transparency = 0;
                            break;
                        }
                }
                return transparency;
            }
            set
            {
                // Checked before the switch, so out-of-range values throw even for NoFill or
                // Undefined styles.
                if (value < 0 || value > 100)
                {
                    // The method name is "set_Transparency"; Substring(4) yields the parameter
                    // name "Transparency".
                    throw new ArgumentOutOfRangeException( MethodBase.GetCurrentMethod().Name.Substring(4), value, aaGraphicLibraryResource.GetString("TransparencyValidRange"));
                }
                // Captured before any change, for GetOldTransparency.
                m_oldTransparency = Transparency;

                switch (m_fillType)
                {
                    case aaFillType.Solid :
                        {
                            if (m_solidFill != null)
                            {
                                m_solidFill.Transparency = value;
                            }
                            break;
                        }
                    case aaFillType.Gradient :
                        {
                            if (m_gradientFill != null)
                            {
                                // Convert.ToByte cannot overflow because the range was checked
                                // above.
                                m_gradientFill.Transparency = Convert.ToByte(value);
                            }
                            break;
                        }
                    case aaFillType.Texture :
                        {
                            if (m_textureFill != null)
                            {
                                m_textureFill.Transparency = Convert.ToByte(value);
                            }
                            break;
                        }
                    case aaFillType.Pattern :
                        {
                            if (m_patternFill != null)
                            {
                                m_patternFill.Transparency = value;
                            }
                            break;
                        }
                }

                // Set even when no member was updated, for example for NoFill.
                ColorChanged = true;
            }
        }

        #endregion
   
        #region Standard Methods
        //=========================================================================
        /// <summary>
        /// Creates a new aaFillStyle that is a copy of the current instance.
        /// </summary>
        /// <returns>A new aaFillStyle that is a copy of this instance.</returns>
        //=========================================================================
        public aaFillStyle Clone()
        {
            aaFillStyle clone = null;
            try
            {
                // Goes through the copy constructor. On failure the error is logged and null is
                // returned.
                clone = new aaFillStyle(this);
            }
            catch (Exception exception)
            {
                Logger.LogError(GetType().FullName + "(" + exception.GetType().Name + ")" + ": Failed to clone aaFillStyle");
            }

            return clone;
        }
        //=========================================================================
		public override bool Equals(object o)
		{
			// Uses an is test, so a subclass can equal a base instance, unlike
			// aaGradientStop.Equals.
			if ((o == null) || (!(o is aaFillStyle)))
			{
				return false;
			}
			// Reference comparison, since o is typed object.
			if (this == o)
			{
				return true;
			}

			aaFillStyle Fs = (aaFillStyle) o;

			if (m_fillType != Fs.m_fillType)
				return false;

			// Only the active member is compared; inactive members never affect equality.
			if (m_fillType == aaFillType.Solid)
			{
				return m_solidFill == Fs.m_solidFill;
			}
			else if (m_fillType == aaFillType.Gradient)
			{
				return m_gradientFill == Fs.m_gradientFill;
			}
			else if (m_fillType == aaFillType.Texture)
			{
				return m_textureFill == Fs.m_textureFill;
			}
			else if (m_fillType == aaFillType.Pattern)
			{
				return m_patternFill == Fs.m_patternFill;
			}
			else if (m_fillType == aaFillType.NoFill)
			{
				// Two NoFill styles always compare equal.
				return true;
			}
			else
			{
				// Undefined (disposed) styles are equal only when they are the same reference,
				// which is caught earlier.
				return false;
			}
		}
        //=========================================================================
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
        //=========================================================================
        internal int GetOldTransparency()
        {
            return m_oldTransparency;
        }
        //=========================================================================
        internal Color GetColor(int index)
        {
            // Any index other than 2 or 3 maps to Color1, including 0 and negative values.
            if (index == 1)
            {
                return Color1;
            }
            else if (index == 2)
            {
                return Color2;
            }
            else if (index == 3)
            {
                return Color3;
            }
            else
            {
                return Color1;
            }
        }
        //=========================================================================
        internal Color GetOldColor(int index)
        {
            // Same index mapping as GetColor.
            if (index == 1)
            {
                return m_oldColor1;
            }
            else if (index == 2)
            {
                return m_oldColor2;
            }
            else if (index == 3)
            {
                return m_oldColor3;
            }
            else
            {
                return m_oldColor1;
            }
        }
        //=========================================================================
        internal void SetColor(int index, Color col)
        {
            // Same index mapping as GetColor; each branch goes through the setter, so the old
            // values are recorded too.
            if (index == 1)
            {
                Color1 = col;
            }
            else if (index == 2)
            {
                Color2 = col;
            }
            else if (index == 3)
            {
                Color3 = col;
            }
            else
            {
                Color1 = col;
            }
        }
        //=========================================================================
        // Converts the fill style to a solid color fill.
        //=========================================================================
        internal void ConvertToSolidColor()
        {
            // Black is kept for Texture and NoFill, or when the active member is null.
            Color color = Color.Black;
            if (m_fillType == aaFillType.Gradient)
            {
                if (m_gradientFill != null)
                {
                    color = m_gradientFill.Color1;
                    m_gradientFill.Dispose();
                    m_gradientFill = null;
                }
            }
            else if (m_fillType == aaFillType.Pattern)
            {
                if (m_patternFill != null)
                {
                    // The pattern's foreground is taken through RGBColor here, while the Color1
                    // getter uses RGBAColor.
                    color = m_patternFill.ForeColor.RGBColor;

                    m_patternFill.Dispose();
                    m_patternFill = null;
                }
            }
            else if ((m_fillType == aaFillType.Texture) || (m_fillType == aaFillType.NoFill))
            {
                if (m_textureFill != null)
                {
                    m_textureFill.Dispose();
                    m_textureFill = null;
                }
            }

            // Afterwards the style is always Solid with a new solid member.
            m_fillType = aaFillType.Solid;
            m_solidFill = new aaSolidFill(color);
        }
        //=========================================================================
        /// <summary>
        /// Comparison operator.
        /// </summary>
        //=========================================================================
        public static bool operator ==(aaFillStyle x, aaFillStyle y)
        {
            // Check if both x and y point to the same object.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null))
            {
                return false;
            }
            return (x.Equals(y));
        }
        //=========================================================================
        /// <summary>
        /// Comparison operator.
        /// </summary>
        //=========================================================================
        public static bool operator !=(aaFillStyle x, aaFillStyle y)
        {
            return !(x == y);
        }
        //=========================================================================
        // Check if a fillstyle is capable of supporting transparency based on 
        // the graphic element that it's assigned to and alter the color 
        // correspondingly.
        //=========================================================================
        internal static bool ConvertToSolidFill(ref aaFillStyle fillstyle, aaGraphicElement graphicelement)
        {
            if (fillstyle == null)
            {
                return false;
            }

            // Empty means Texture, NoFill, Undefined or a null member; the style is then left
            // untouched and false is returned.
            Color color = fillstyle.Color1;
            if (color == Color.Empty)
            {
                return false;
            }
            // The caller's instance is disposed and the ref is replaced. Any other reference to
            // the old style now points at a disposed object.
            fillstyle.Dispose();
            fillstyle = null;

            if (graphicelement != null)
            {
                if (graphicelement.SupportsTransparency == false)
                {
                    // Forces full opacity, for example ARGB(128,10,20,30) becomes
                    // ARGB(255,10,20,30).
                    color = Color.FromArgb(255, color.R, color.G, color.B);
                }
            }
            aaColor Col = new aaColor(color);
            // The new style is built from the temporary color, which is disposed immediately
            // afterwards.
            fillstyle = new aaFillStyle(Col);
            Col.Dispose();
            return true;
        }

        #endregion
	
        #region Serialization
        //=========================================================================
        /// <summary>
        /// Serialize aaFillStyle to a BinaryWriter.
        /// </summary>
        /// <param name="w">The BinaryWriter to write to.</param>
        //=========================================================================
		public virtual void Save(BinaryWriter w)
        {
            // Layout is an Int32 type tag followed by the active member's payload. Both Load paths
            // read the tag the same way.
            w.Write((Int32)m_fillType);

            switch (m_fillType)
            {
                case aaFillType.Solid:
                    {
                        m_solidFill.Save(w);
                        break;
                    }
                case aaFillType.Texture:
                    {
                        m_textureFill.Save(w);
                        break;
                    }
                case aaFillType.Gradient:
                    {
                        m_gradientFill.Save(w);
                        break;
                    }
                case aaFillType.Pattern:
                    {
                        m_patternFill.Save(w);
                        break;
                    }
                // NoFill writes only the tag, with no payload.
                case aaFillType.Undefined:
                    {
                        Logger.LogError(GetType().FullName + ": Serializing a disposed aaFillStyle.");
                        break;
                    }
            }
        }
        //=========================================================================
        /// <summary>
        /// DeSerialize an aaFillStyle from a BinaryReader.
        /// </summary>
        /// <param name="graphicVersion">The object version number.</param>
        /// <param name="r">The BinaryReader to read from.</param>
        //=========================================================================
		public virtual void Load(BinaryReader r, uint graphicVersion)
        {
            // Graphic versions 0 and 1 both take the version-1 layout.
            if (graphicVersion >= 2)
            {
                LoadLatestVersion(r, graphicVersion);
            }
            else
            {
                LoadVersion1(r, graphicVersion);
            }
        }
        //=========================================================================
        /// <summary>
        /// DeSerialize the latest version of aaFillStyle from a BinaryReader.
        /// </summary>
        /// <param name="graphicVersion">The object version number.</param>
        /// <param name="r">The BinaryReader to read from.</param>
        //=========================================================================
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            // Existing members are released first so that a reload does not leave a stale member
            // beside the new one.
            if (m_solidFill != null)
            {
                m_solidFill.Dispose();
                m_solidFill = null;
            }
            if (m_gradientFill != null)
            {
                m_gradientFill.Dispose();
                m_gradientFill = null;
            }
            if (m_textureFill != null)
            {
                m_textureFill.Dispose();
                m_textureFill = null;
            }
            if (m_patternFill != null)
            {
                m_patternFill.Dispose();
                m_patternFill = null;
            }

            // A NoFill or unrecognized tag leaves every member null, with that value as the fill
            // type.
            m_fillType = (aaFillType)r.ReadInt32();

            switch (m_fillType)
            {
                case aaFillType.Solid:
                    {
                        m_solidFill = new aaSolidFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Texture:
                    {
                        m_textureFill = new aaTextureFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Gradient:
                    {
                        m_gradientFill = new aaGradientFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Pattern:
                    {
                        m_patternFill = new aaPatternFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Undefined:
                    {
                        Logger.LogError(GetType().FullName + ": Serializing a disposed aaFillStyle.");
                        break;
                    }
            }
        }
        //=========================================================================
        /// <summary>
        /// DeSerialize version 1 of aaFillStyle from a BinaryReader.
        /// </summary>
        /// <param name="graphicVersion">The object version number.</param>
        /// <param name="r">The BinaryReader to read from.</param>
        //=========================================================================
        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // The version-1 layout has an extra Int32 before the type tag; it must be consumed to
            // keep the stream aligned.
            r.ReadInt32(); // not using the value

            // Also resets the type to Undefined until the tag below is read.
            DisposeFillStyles();

            m_fillType = (aaFillType)r.ReadInt32();

            switch (m_fillType)
            {
                case aaFillType.Solid:
                    {
                        m_solidFill = new aaSolidFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Texture:
                    {
                        m_textureFill = new aaTextureFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Gradient:
                    {
                        m_gradientFill = new aaGradientFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Pattern:
                    {
                        m_patternFill = new aaPatternFill(r, graphicVersion);
                        break;
                    }
                case aaFillType.Undefined:
                    {
                        Logger.LogError(GetType().FullName + ": Serializing a disposed aaFillStyle.");
                        break;
                    }
            }
        }
        //=========================================================================
        public virtual void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode node, aaXMLFormat eFormat)
        {
            if(doc == null || node == null)
                return;

            // NoFill writes nothing to XML; loading a node with no fill element gives NoFill.
            switch(m_fillType)
            {
                case aaFillType.Solid:
                    {
                        m_solidFill.Save(doc, node, eFormat);
                        break;
                    }
                case aaFillType.Texture:
                    {
                        m_textureFill.Save(doc, node, eFormat);
                        break;
                    }
                case aaFillType.Gradient:
                    {
                        m_gradientFill.Save(doc, node, eFormat);
                        break;
                    }
                case aaFillType.Pattern:
                    {
                        m_patternFill.Save(doc, node, eFormat);
                        break;
                    }
                case aaFillType.Undefined:
                    {
                        Logger.LogError(GetType().FullName + ": Serializing a disposed aaFillStyle.");
                        break;
                    }
            }
        }
        //=========================================================================
        public virtual void Load(System.Xml.XmlNode node, uint graphicVersion)
        {
            // Version 0 loads nothing and leaves the current fill as it is.
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }
        //=========================================================================
        private void LoadLatestVersion(System.Xml.XmlNode node, uint graphicVersion)
        {
            if(node == null)
                return;

            XmlNode childNode = null;

            // If no recognized child element is found, the style becomes NoFill with no members.
            DisposeFillStyles();

            // Checked in this precedence: the first matching child wins, and any later fill
            // elements are ignored.
            childNode = node.SelectSingleNode("SolidFill");
            if (childNode != null)
            {
                m_fillType = aaFillType.Solid;
                m_solidFill = new aaSolidFill();
                m_solidFill.Load(childNode, graphicVersion);
                return;
            }
            
            childNode = node.SelectSingleNode("TextureFill");
            if (childNode != null)
            {
                m_fillType = aaFillType.Texture;
                m_textureFill = new aaTextureFill();
                m_textureFill.Load(childNode, graphicVersion);
                return;
            }

            childNode = node.SelectSingleNode("GradientFill");
            if (childNode != null)
            {
                m_fillType = aaFillType.Gradient;
                m_gradientFill = new aaGradientFill();
                m_gradientFill.Load(childNode, graphicVersion);
                return;
            }

            childNode = node.SelectSingleNode("PatternFill");
            if (childNode != null)
            {
                m_fillType = aaFillType.Pattern;
                m_patternFill = new aaPatternFill();
                m_patternFill.Load(childNode, graphicVersion);
                return;
            }

            m_fillType = aaFillType.NoFill;
        }

        #endregion
 
        #region ICustomTypeDescriptor Members
        //=========================================================================
        /// <summary>
        /// Returns a type converter for this object including any child properties. 
        /// </summary>
        /// <returns>A System.ComponentModel.TypeConverter for the class of this object or 
        /// null if this object does not support this function.</returns>
        //=========================================================================
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the event descriptors with the specified attributes.
        /// </summary>
        /// <param name="attributes">An array of type System.Attribute that is used as 
        /// a filter.</param>
        /// <returns>An System.ComponentModel.EventDescriptorCollection that represents 
        /// the filtered set of events or System.ComponentModel.EventDescriptorCollection.Empty 
        /// if the object does not support events.</returns>
        //=========================================================================
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the event descriptors for the instance using the default attributes.
        /// </summary>
        /// <returns>An System.ComponentModel.EventDescriptorCollection with the events 
        /// for this object or System.ComponentModel.EventDescriptorCollection.Empty if 
        /// the object does not support events.</returns>
        //=========================================================================
        EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the name of the class for this object.
        /// </summary>
        /// <returns>The name of the class for this object. </returns>
        //=========================================================================
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns an object that contains the property described by the 
        /// specified property descriptor.
        /// </summary>
        /// <param name="pd">The System.ComponentModel.PropertyDescriptor that
        /// represents the property whose owner is to be found. </param>
        /// <returns>An System.Object that represents the owner of the specified property.
        /// </returns>
        //=========================================================================
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        //=========================================================================
        /// <summary>
        /// Returns a collection of attributes for this instance of a type.
        /// </summary>
        /// <returns>An System.ComponentModel.AttributeCollection with the attributes
        /// for this object.</returns>
        //=========================================================================
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the properties for this instance of a type.
        /// </summary>
        /// <param name="attributes">An array of type System.Attribute that is used as 
        /// a filter.</param>
        /// <returns> A System.ComponentModel.PropertyDescriptorCollection with the properties 
        /// that are exposed for this component, using the attributes as a filter, or 
        /// System.ComponentModel.PropertyDescriptorCollection.Empty if the component does 
        /// not have properties.</returns>
        //=========================================================================
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Built once and cached, so a ReadOnly change made after the first call is not
            // reflected.
            if (m_propertyDescriptors == null)
            {
                PopulatePropertyDescriptors();
            }
            return m_propertyDescriptors;
        }
        //=========================================================================
        /// <summary>
        /// Returns the properties for this instance of a type.
        /// </summary>
        /// <returns> A System.ComponentModel.PropertyDescriptorCollection with the properties 
        /// that are exposed for this component, using the attributes as a filter, or 
        /// System.ComponentModel.PropertyDescriptorCollection.Empty if the component does 
        /// not have properties.</returns>
        //=========================================================================
        PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
        {
            // An empty filter array; the cached collection ignores filters anyway.
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
        }
        //=========================================================================
        /// <summary>
        /// Returns an editor of the specified type for this object.
        /// </summary>
        /// <param name="editorBaseType">A System.Type that represents the editor for this object.</param>
        /// <returns>An System.Object of the specified type that is the editor for this object, or 
        /// null if the editor cannot be found. </returns>
        //=========================================================================
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the default property for this instance of a type.
        /// </summary>
        /// <returns>The default System.ComponentModel.PropertyDescriptor for the instance of
        /// the type.</returns>
        //=========================================================================
        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the default event for this instance of a type.
        /// </summary>
        /// <returns>The default System.ComponentModel.EventDescriptor for the object.</returns>
        //=========================================================================
        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Returns the class name of this instance of a type.
        /// </summary>
        /// <returns>The class name of the object.</returns>
        //=========================================================================
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }
        //=========================================================================
        /// <summary>
        /// Populate the property descriptors for this aafillstyle.
        /// </summary>
        //=========================================================================
        private void PopulatePropertyDescriptors()
        {
            m_propertyDescriptors = new PropertyDescriptorCollection(null);

            // The true argument skips this custom descriptor, avoiding recursion back into
            // GetProperties.
            PropertyDescriptorCollection baseDescriptors = TypeDescriptor.GetProperties(this, true);

            aaCustomPropertyDescriptor colorDescriptor1 = null;
            aaCustomPropertyDescriptor colorDescriptor2 = null;
            aaCustomPropertyDescriptor colorDescriptor3 = null;
            aaCustomPropertyDescriptor transparencyDescriptor = null;

            // Only these four properties are exposed to the property grid; all other properties
            // are dropped.
            foreach (PropertyDescriptor baseDescriptor in baseDescriptors)
            {
                if (baseDescriptor.Name == "Color1")
                {
                    // The color properties are never read-only, whatever ReadOnly is set to.
                    colorDescriptor1 = new aaCustomPropertyDescriptor(baseDescriptor, false);
                }
                else if (baseDescriptor.Name == "Color2")
                {
                    colorDescriptor2 = new aaCustomPropertyDescriptor(baseDescriptor, false);
                }
                else if (baseDescriptor.Name == "Color3")
                {
                    colorDescriptor3 = new aaCustomPropertyDescriptor(baseDescriptor, false);
                }
                else if (baseDescriptor.Name == "Transparency")
                {
                    // Only transparency follows the ReadOnly flag.
                    transparencyDescriptor = new aaCustomPropertyDescriptor(baseDescriptor, m_readOnly);
                }
            }

            m_propertyDescriptors.Add(colorDescriptor1);
            m_propertyDescriptors.Add(colorDescriptor2);
            m_propertyDescriptors.Add(colorDescriptor3);
            m_propertyDescriptors.Add(transparencyDescriptor);
        }
        #endregion 
    }
}
