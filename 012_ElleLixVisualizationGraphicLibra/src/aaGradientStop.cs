/*
 * Holds one gradient transition point: an offset along the gradient and an aaColor that the stop
 * owns and disposes. The constructor checks both values. The stop is read and written either as
 * binary (offset, then color) or as XML: a GradientStop element with Offset and Color children.
 * Binary loading branches on graphicVersion: version 1 data has an extra leading byte that is
 * skipped. If Dispose is never called, the finalizer logs a dispose error.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    //************************************************************************
    /// <summary>
    /// Type that defines the location and color of a transition point 
    /// (a gradientstop) in the gradient.
    /// </summary>
	//************************************************************************
    public class aaGradientStop : IDisposable
	{
        /// <summary>
        /// Save wraps its output in an element of this name unless it is handed one already, and
        /// XML load ignores any node with a different name.
        /// </summary>
        public const string NodeName = "GradientStop";

        private const string m_xmlElement_Offset = "Offset";
        private const string m_xmlElement_Color = "Color";

        /// <summary>
        /// Only the constructor enforces the 0 to 1 range; binary and XML loads store whatever
        /// value they read.
        /// </summary>
        protected float  m_offset = 0;           // Actual position of gradient stop (specified by user).
        protected aaColor m_color  = null;        // Color at the gradient stop.

        protected string ColorNotNullMsg;
        protected string OffsetValidRangeMsg;

        //=========================================================================
        public aaGradientStop(aaColor color, float offset)
        {
            if (color == null)
            {
                // Finalizers still run on objects whose constructor threw, so suppressing it here
                // keeps a rejected instance from logging a dispose error.
                GC.SuppressFinalize(this);
                if (ColorNotNullMsg == null)
                {
                    ColorNotNullMsg       = aaGraphicLibraryResource.GetString("ColorNotNull");
                }

                throw new ArgumentException(this.ColorNotNullMsg);
            }

            // The color is stored by reference, not copied, so the stop now owns it and Dispose
            // will dispose it.
            m_color = color;

            // For example, 0.5 passes and 1.2 throws; a NaN offset fails both comparisons and is
            // accepted.
            if ((offset < 0) || (offset > 1))
            {
                GC.SuppressFinalize(this);
                if (OffsetValidRangeMsg == null)
                {
                    OffsetValidRangeMsg = aaGraphicLibraryResource.GetString("OffsetValidRange");
                }

                throw new ArgumentOutOfRangeException("offset", offset, this.OffsetValidRangeMsg);
            }

            m_offset = offset;
        }
        //=========================================================================
        public aaGradientStop(BinaryReader r, uint graphicVersion)
        {
            Load(r, graphicVersion);
        }
        //=========================================================================
		~aaGradientStop()
		{
            // Runs only when Dispose was not called, because Dispose suppresses finalization.
            aaVisLogger.LogDisposeError(GetType());
		}
		//=========================================================================
		/// <summary>
		/// Free allocated resources.
		/// </summary>
		//=========================================================================
		public virtual void Dispose()
		{
			if (m_color != null)
			{
				m_color.Dispose();
				m_color = null;
			}

			GC.SuppressFinalize(this);
		}
        //=========================================================================
        /// <summary>
        /// Gradient stop offset calculated from the start of the gradient.
        /// </summary>
        //=========================================================================
        public float Offset
        {
            get
            {
                return m_offset;
            }
        }
        //=========================================================================
        /// <summary>
        /// Color of the gradient stop.
        /// </summary>
        //=========================================================================
        public aaColor Color
        {
            get
            {
                return m_color;
            }
        }
        //=========================================================================
		public aaGradientStop Clone()
		{
            aaGradientStop clone = null;
            try
            {
                // The color is cloned so that the copy owns its own instance. If this throws (for
                // example, after Dispose has nulled m_color), the error is logged and null is
                // returned.
                clone = new aaGradientStop(m_color.Clone(), m_offset);
            }
            catch (Exception exception)
            {
                Logger.LogError(GetType().FullName + "(" + exception.GetType().Name + ")" + ": Failed to clone aaGradientStop");
            }

			return clone;
		}
        //=========================================================================
		public override bool Equals(object o)
		{
			// Comparing exact types means an instance of a derived class never equals a base
			// instance.
			if ((o == null) || (GetType() != o.GetType()))
			{
				return false;
			}

			// Because o is typed as object, this is a reference comparison rather than the
			// overloaded operator, so it does not recurse.
			if (this == o)
			{
				return true;
			}

            aaGradientStop stop = (aaGradientStop)o;

            // Offsets must match exactly as floats; there is no tolerance.
            return m_offset == stop.m_offset && m_color == stop.m_color;
		}
		//=========================================================================
		public static bool operator ==(aaGradientStop x, aaGradientStop y)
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
		public static bool operator !=(aaGradientStop x, aaGradientStop y)
		{
			return !(x == y);
		}
		//=========================================================================
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		//=========================================================================
		public void Save(BinaryWriter w)
		{
			// The layout is a float offset followed by the color, read back in the same order by
			// LoadLatestVersion.
			w.Write(m_offset);
			m_color.Save(w);
		}
		//=========================================================================
		public void Load(BinaryReader r, uint graphicVersion)
        {
            // Version 2 and later have no leading byte; version 1 data carries one byte before the
            // offset, which LoadVersion1 discards.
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
        public void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            m_offset = r.ReadSingle();
            m_color = new aaColor(r, graphicVersion);
        }
		//=========================================================================
		public void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            r.ReadByte(); // not using the value

            m_offset = r.ReadSingle();
            m_color = new aaColor(r, graphicVersion);
        }
        //=========================================================================
        public virtual void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;

            // Nothing is written unless the LocalizableProperties flag is set in eFormat; with
            // that bit clear, nodeIn is left untouched.
            if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
            {
                XmlNode gradientStopNode = nodeIn;

                // A caller that already created the GradientStop element gets the children added
                // to it directly, so no nested duplicate is made.
                if (nodeIn.Name != NodeName)
                {
                    gradientStopNode = nodeIn.AppendChild(doc.CreateElement(NodeName));
                }

                XmlNode childNode = null;

                childNode = doc.CreateElement(m_xmlElement_Offset);
                // Formatted with the invariant culture so the text reads back the same under any
                // culture.
                childNode.InnerText = m_offset.ToString(CultureInfo.InvariantCulture);
                gradientStopNode.AppendChild(childNode);


                childNode = doc.CreateElement(m_xmlElement_Color);
                m_color.Save(doc, childNode, eFormat);
                gradientStopNode.AppendChild(childNode);
            }
        }
        //=========================================================================
        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }
        //=========================================================================
        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            // The node passed in must itself be the GradientStop element, not its parent;
            // otherwise nothing is loaded.
            if (node == null || (node.Name != NodeName))
                return;

            XmlNode childNode = null;

            childNode = node.SelectSingleNode(m_xmlElement_Offset);
            if (childNode != null)
            {
                float offset;
                // The invariant culture is tried first to match Save. Text such as "0,25" fails
                // that parse and falls back to the current culture, which may read it as 0.25 or
                // throw FormatException.
                if (float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out offset))
                {
                    m_offset = offset;
                }
                else
                {
                    m_offset = float.Parse(childNode.InnerText);
                }
            }

            childNode = node.SelectSingleNode(m_xmlElement_Color);
            // If the Offset or Color child is missing, the current value is kept. The color is
            // loaded into the existing aaColor rather than into a new one.
            if (childNode != null)
            {
                m_color.Load(childNode, graphicVersion);
            }
        }
    }
}
