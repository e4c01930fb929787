using System;
using System.IO;
using System.Drawing;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Defines how the edge of a shape will look, especially the line pattern
    /// and the color of the edge.
    /// </summary>
    public class aaLineStyle : IDisposable
    {
        public const string NodeName = "LineStyle";
        private const string m_xmlAttr_Weight = "Weight";
        private const string m_xmlAttr_LinePattern = "LinePattern";
        private const string m_xmlNode_FillStyle = "FillStyle";

        protected aaFillStyle m_lineColor = null;
        internal int m_weight = 0;
        protected aaLinePattern m_linePattern = aaLinePattern.Undefined;

        /// <summary>
        /// Constructor
        /// </summary>
        public aaLineStyle()
        {
            m_linePattern = aaLinePattern.Solid;
            m_weight = 1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="r"></param>
        /// <param name="graphicVersion"></param>
        internal aaLineStyle(BinaryReader r, uint graphicVersion)
        {
            Load(r, graphicVersion);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        public aaLineStyle(aaLinePattern linePattern)
        {
            InitializeOnConstruct(linePattern, 1);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.
        /// </param>
        public aaLineStyle(aaLinePattern linePattern, int weight)
        {
            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="color">Specifies the color used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaColor color)
        {
            // The fill style is assigned before validation so that, when validation throws, the
            // Dispose inside InitializeOnConstruct also releases it.
            m_lineColor = new aaFillStyle(color);

            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="color">Specifies the color used to draw the shape's edge.</param>
        /// <param name="transparency">Specifies the transparency used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaColor color,
                           int transparency)
        {
            m_lineColor = new aaFillStyle(color, transparency);

            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="solidFill">Specifies the solid fill style used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaSolidFill solidFill)
        {
            m_lineColor = new aaFillStyle(solidFill);

            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="gradientFill">Specifies the gradient fill style used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaGradientFill gradientFill)
        {
            m_lineColor = new aaFillStyle(gradientFill);

            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="textureFill">Specifies the texture fill style used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaTextureFill textureFill)
        {
            m_lineColor = new aaFillStyle(textureFill);

            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="patternFill">Specifies the pattern fill style used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaPatternFill patternFill)
        {
            m_lineColor =new aaFillStyle(patternFill);

            InitializeOnConstruct(linePattern,
                                  weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linePattern">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="weight">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        /// <param name="fillStyle">Specifies the fill style used to draw the shape's edge.</param>
        public aaLineStyle(aaLinePattern linePattern,
                           int weight,
                           aaFillStyle fillStyle)
        {
            if (null != fillStyle)
            {
                // The caller's fill style is cloned rather than shared, so disposing this line
                // style never disposes the caller's object. A null argument yields a default fill
                // style instead of leaving the field empty.
                m_lineColor = fillStyle.Clone();
            }
            else
            {
                m_lineColor = new aaFillStyle();
            }

            InitializeOnConstruct(linePattern,
                                 weight);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lineStyle"></param>
        protected aaLineStyle(aaLineStyle lineStyle)
        {
            // A null source leaves the pattern Undefined and the weight 0, because the field
            // initializers are the only values set.
            if (null != m_lineColor)
            {
                m_lineColor.Dispose();
                m_lineColor = null;
            }

            if (null == lineStyle)
            {
                return;
            }

            // The source's fill style is cloned so the copy and the original can be disposed
            // independently.
            if (null != lineStyle.m_lineColor)
            {
                m_lineColor = lineStyle.m_lineColor.Clone();
            }

            m_linePattern = lineStyle.m_linePattern;
            m_weight = lineStyle.m_weight;
        }

        /// <summary>
        /// Initialize line style during construcstion
        /// </summary>
        /// <param name="linePattern"></param>
        /// <param name="lineWeight"></param>
        private void InitializeOnConstruct(aaLinePattern linePattern,
                                           int lineWeight)
        {
            // Weight must lie in 0 to 255 inclusive. Both 0 and 255 are accepted, while -1 and 256
            // throw.
            if (lineWeight < 0 || lineWeight > 255)
            {
                // Disposing before the throw suppresses finalization. Without it, the half-built
                // object would later reach the finalizer and be logged as a dispose error.
                this.Dispose();
                throw new ArgumentOutOfRangeException(m_xmlAttr_Weight, 
                                                      lineWeight, 
                                                      aaGraphicLibraryResource.GetString("WeightValidRange"));
            }

            // Undefined is the field's initial value and marks "no pattern". A constructor must
            // never leave an object in that state.
            if (linePattern == aaLinePattern.Undefined)
            {
                this.Dispose();
                throw new ArgumentOutOfRangeException(m_xmlAttr_LinePattern, 
                                                      aaLinePattern.Undefined,
                                                      aaGraphicLibraryResource.GetString("InvalidLinePattern"));
            }

            this.m_linePattern = linePattern;
            this.m_weight = lineWeight;
        }

        /// <summary>
        /// Destructor: logs that the object was not disposed
        /// </summary>
        ~aaLineStyle()
        {
            // This runs only for instances whose Dispose was never called, because Dispose
            // suppresses finalization. Every aaLineStyle is expected to be disposed by its owner.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// Dispose 
        /// </summary>
        public void Dispose()
        {
            // Release graphics object
            if (null != m_lineColor)
            {
                m_lineColor.Dispose();
                m_lineColor = null;
            }

            // Suppress finalization, since we implement IDisposable
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get or set the fill style for the line color, i.e. solid, gradient, texture and pattern.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaFillStyle LineColor
        {
            get
            {
                // A missing fill style is created on first access, so this getter never returns
                // null. The same lazy creation is repeated in the other fill accessors below.
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor;
            }
            internal set
            {
                // The previous fill style is disposed because this object owns it. The new value
                // is taken over without cloning, so the caller must not dispose it afterwards.
                if (null != m_lineColor)
                {
                    m_lineColor.Dispose();
                    m_lineColor = null;
                }
                m_lineColor = value;
            }
        }

        /// <summary>
        /// Weight of the line.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int Weight
        {
            get
            {
                return m_weight;
            }
            // The internal setters skip the range and pattern checks that the public constructors
            // enforce.
            internal set
            {
                m_weight = value;
            }
        }

        /// <summary>
        /// Line pattern
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaLinePattern LinePattern
        {
            get
            {
                return m_linePattern;
            }
            internal set
            {
                m_linePattern = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        internal bool ColorChanged
        {
            get
            {
                // ColorChanged and ReadOnly live on the fill style, so one is created if needed
                // before either flag is read or set.
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor.ColorChanged;
            }
            set
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }

                m_lineColor.ColorChanged = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        internal bool ReadOnly
        {
            get
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor.ReadOnly;
            }
            set
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }

                m_lineColor.ReadOnly = value;
            }
        }
        
        /// <summary>
        /// Gets the FillType.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaFillType FillType
        {
            get
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                // These getters return the inner fill objects themselves, not copies. Changes made
                // through them alter this line style directly.
                return m_lineColor.m_fillType;
            }
        }
        /// <summary>
        /// Gets the Solid Fill.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaSolidFill SolidFill
        {
            get
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor.m_solidFill;
            }
        }

        /// <summary>
        /// Gets the Gradient Fill.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaGradientFill GradientFill
        {
            get
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor.m_gradientFill;
            }
        }


        /// <summary>
        /// Gets the Texture Fill.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaTextureFill TextureFill
        {
            get
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor.m_textureFill;
            }
        }

        /// <summary>
        /// Gets the Pattern Fill.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public aaPatternFill PatternFill
        {
            get
            {
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                return m_lineColor.m_patternFill;
            }
        }

        /// <summary>
        /// Clone function
        /// </summary>
        /// <returns></returns>
        public aaLineStyle Clone()
        {
            // Null is returned, not thrown, when cloning fails, and the failure is logged. Callers
            // must check the result.
            aaLineStyle newObj = null;
            try
            {
                newObj = new aaLineStyle(this);
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(this.GetType().FullName
                                                      + "(" + ex.GetType().Name + "): "
                                                      + "Failed to clone aaLineStyle");
            }
            return newObj;
        }

        /// <summary>
        /// Compares equality
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals(object o)
        {
            aaLineStyle ls = o as aaLineStyle;

            if (ls == null) // Not the right type
            {
                return false;
            }

            // Two line styles whose fill styles are both null count as equal on that part. When
            // only one is null, they are unequal.
            if (m_lineColor != null || ls.m_lineColor != null)
            {
                if (m_lineColor != null && ls.m_lineColor != null)
                {
                    if (m_lineColor != ls.m_lineColor)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            if (m_linePattern != ls.m_linePattern)
            {
                return false;
            }
            if (m_weight != ls.m_weight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the line pattern and the weight, so two styles that compare
            // equal always hash the same.
            return (((int)m_linePattern) * 397) ^ m_weight;
        }

        /// <summary>
        /// Creates a custom dashed Pen based upon 
        /// the given line style and line width.
        /// </summary>
        /// <param name="style">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="penColor">Specifies the Color to use for drawing the pen.</param>
        /// <param name="width">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        public static Pen CreateLinePatternPen(aaLinePattern    style,
                                               Color            penColor,
                                               float            width)
        {
            // The width is passed through unchanged. The 0 to 255 rule is enforced only by the
            // constructors, not here.
            Pen pen = new Pen(penColor , width);

            switch (style)
            {
                case (aaLinePattern.Solid):
                    break;
                case (aaLinePattern.LongDash):
                    //  5 pixels drawn, then a 1 pixel space, repeated.
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

                    // The custom dash lengths are multiples of the pen width. With width 2 this
                    // draws 10 units, then leaves a 2 unit gap.
                    pen.DashPattern = new Single[] { 5 , 1 };
                    break;
                case (aaLinePattern.ShortDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case (aaLinePattern.Dots):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case (aaLinePattern.DashDotDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case (aaLinePattern.DashDotDotDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
                // Undefined and any value not listed fall back to the pen's default solid style.
                default:
                    break;
            }

            return pen;
        }


        /// <summary>
        /// Creates a custom dashed Pen based upon 
        /// the given line style and line width.
        /// </summary>
        /// <param name="style">Specifies the line pattern of a shape, e.g. solid line.</param>
        /// <param name="brush">Specifies the Brush to use for drawing the pen.</param>
        /// <param name="width">Specifies the line weight (width) that should be used for drawing 
        /// the shape's edge, e.g. the width of the line. The range of the line weight is 0 to 255.</param>
        public static Pen CreateLinePatternPen(aaLinePattern          style,
                                               System.Drawing.Brush   brush,
                                               float                  width)
        {
            // This overload matches the Color overload case for case, so gradient, texture and
            // pattern brushes get the same dashes as a plain color.
            Pen pen = new Pen(brush , width);

            switch (style)
            {
                case (aaLinePattern.Solid):
                    break;
                case (aaLinePattern.LongDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

                    //  5 pixels drawn, then a 1 pixel space, repeated.
                    pen.DashPattern = new Single[] { 5 , 1 };
                    break;
                case (aaLinePattern.ShortDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case (aaLinePattern.Dots):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case (aaLinePattern.DashDotDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case (aaLinePattern.DashDotDotDash):
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
                default:
                    break;
            }

            return pen;
        }

        /// <summary>
        /// Save the line style.
        /// </summary>
        /// <param name="w">A BinaryWriter object.</param>
        public virtual void Save( BinaryWriter w )
        {
            if (null == m_lineColor)
            {
                m_lineColor = new aaFillStyle();
            }
            // The fill style is written first, then weight and pattern as two 32-bit ints.
            // LoadLatestVersion reads them back in exactly this order, so both methods must change
            // together.
            m_lineColor.Save(w);

            w.Write(m_weight);
            w.Write((int)m_linePattern);
        }

        /// <summary>
        /// Load a previously saved line style.
        /// </summary>
        /// <param name="r">Binary reader.</param>
        /// <param name="graphicVersion">The file version of the graphic being loaded</param>
        /// <remarks>
        ///    <para>graphicVersion: The file version of the graphic being loaded<br></br>
        ///    0 and 1... Older layout: a skipped value, weight, pattern, then the fill style<br></br>
        ///    2 and later... Fill style, then weight and pattern
        ///    </para>
        /// </remarks>
        public virtual void Load(BinaryReader r, uint graphicVersion)
        {
            // Versions 0 and 1 store weight and pattern before the fill style, while later
            // versions store the fill style first. Picking the wrong reader would misalign every
            // field after this one.
            if (graphicVersion <= 1)
            {
                LoadVersion1(r, graphicVersion);
            }
            else
            {
                LoadLatestVersion(r, graphicVersion);                
            }
        }

        /// <summary>
        /// Load a previously saved line style.
        /// </summary>
        /// <param name="r">Binary reader.</param>
        /// <param name="graphicVersion">The file version of the graphic being loaded</param>
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            if (null == m_lineColor)
            {
                m_lineColor = new aaFillStyle(r, graphicVersion);
            }  
            else
            {
                m_lineColor.Load(r, graphicVersion);
            }

            // Weight and pattern are read without the 0 to 255 and non-Undefined checks the
            // constructors apply, so a stored value outside those rules is kept as it is.
            m_weight = r.ReadInt32();
            m_linePattern = (aaLinePattern)r.ReadInt32();

        }

        /// <summary>
        /// Load a previously saved line style in the older layout
        /// </summary>
        /// <param name="r">Binary reader.</param>
        /// <param name="graphicVersion">The file version of the graphic being loaded</param>
        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // Files of version 0 and 1 store a value here that is read and discarded so the stream
            // stays aligned for the weight, pattern and fill style that follow.
            r.ReadInt32(); // ReadOnly
            m_weight = r.ReadInt32();
            m_linePattern = (aaLinePattern)r.ReadInt32();
            if (null == m_lineColor)
            {
                m_lineColor = new aaFillStyle();
            }
            m_lineColor.Load(r, graphicVersion);
        }

        /// <summary>
        /// Save the object based on the input format flags.  Typically, performs an 
        /// AppendChild to the XmlNode.
        /// </summary>
        public virtual void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if ((null == doc) || (null == nodeIn))
            {
                return;
            }
            // Nothing is written unless the format includes LocalizableProperties.
            if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
            {
                XmlNode nodeLineStyle = nodeIn;
                XmlElement xmlElement = null;
                // When the caller already passes a LineStyle node, the attributes go on that node.
                // Otherwise a new LineStyle child is appended so that node is never duplicated.
                if (nodeIn.Name != aaLineStyle.NodeName)
                {
                    XmlNode node = doc.CreateElement(aaLineStyle.NodeName);
                    nodeLineStyle = nodeIn.AppendChild(node);
                }
                XmlAttribute attribute = null;
                attribute = doc.CreateAttribute(m_xmlAttr_Weight);
                if (null != attribute)
                {
                    attribute.Value = m_weight.ToString();
                    nodeLineStyle.Attributes.SetNamedItem(attribute);
                }
                attribute = null;
                attribute = doc.CreateAttribute(m_xmlAttr_LinePattern);
                if (null != attribute)
                {
                    // The pattern is written by enum name, which the XML loader reads back through
                    // a case-insensitive Enum.Parse.
                    attribute.Value = m_linePattern.ToString();
                    nodeLineStyle.Attributes.SetNamedItem(attribute);
                }
                if (null == m_lineColor)
                {
                    m_lineColor = new aaFillStyle();
                }
                // The fill style is saved into its own FillStyle child element, which the XML
                // loader looks for under LineStyle.
                xmlElement = doc.CreateElement(m_xmlNode_FillStyle);
                m_lineColor.Save(doc, xmlElement, eFormat);
                nodeLineStyle.AppendChild(xmlElement);
            }
        }

        /// <summary>
        /// Load the object based on persist data.
        /// </summary>
        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            // Graphic version 0 has no XML layout, so loading leaves the object unchanged.
            if (0 != graphicVersion)
            {
                LoadLatestVersion(node, graphicVersion);                
            }
        }

        /// <summary>
        /// Load the object based on persist data.
        /// </summary>
        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            if (null == node)
            {
                return;
            }

            XmlElement nodeLineStyle = null;
            // The LineStyle element is looked up as a child of the given node. A node that is
            // itself LineStyle is not matched here, unlike in Save.
            nodeLineStyle = node.SelectSingleNode(aaLineStyle.NodeName) as XmlElement;
            if (null != nodeLineStyle)
            {
                if (nodeLineStyle.Name != aaLineStyle.NodeName)
                {
                    return;
                }

                XmlNode attributeNode = null;
                attributeNode = nodeLineStyle.Attributes.GetNamedItem(m_xmlAttr_Weight);
                if (null != attributeNode)
                {
                    // Int32.Parse throws on text that is not a number. A missing attribute keeps
                    // the current weight.
                    m_weight = Int32.Parse(attributeNode.Value);
                }
                attributeNode = null;
                attributeNode = nodeLineStyle.Attributes.GetNamedItem(m_xmlAttr_LinePattern);
                if (null != attributeNode)
                {
                    // A missing attribute keeps the current pattern. Unknown names make Enum.Parse
                    // throw, and letter case is ignored.
                    m_linePattern = (aaLinePattern)Enum.Parse(typeof(aaLinePattern), attributeNode.Value, true);
                }
                nodeLineStyle = nodeLineStyle.SelectSingleNode(m_xmlNode_FillStyle) as XmlElement;
                if (null != nodeLineStyle)
                {
                    // The fill style is created only when a FillStyle element exists. Without that
                    // element, any current fill style is left as it is.
                    if (null == m_lineColor)
                    {
                        m_lineColor = new aaFillStyle();
                    }
                    m_lineColor.Load(nodeLineStyle, graphicVersion);
                }
            }
        }

    }

}
