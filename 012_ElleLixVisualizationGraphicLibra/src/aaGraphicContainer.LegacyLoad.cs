using System;
using System.IO;
using ElleLix.MessageExchange;
using ElleLix.Core;

namespace ElleLix.Visualization.GraphicLibrary
{
    abstract public partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback
    {
        /// <summary>
        /// In Tag Binding project, when changing the Galaxy name in Application Objects, the relative references in PopUp
        /// elements MUST also be updated, but the Graphic Editor don't do this.
        /// As an alternative, the Configuration App will be responsible for this.
        /// Without it, popup windows don't work if their graphic has Graph Tag Binding configured.
        /// </summary>
		// This list is the visual elemenet (VE) in this symbol container - this field has no effect on a
		// non-symbol container like a screen (screens can't be templated by another screen).
		// when this symbol is loaded as a template to another container (let's call it the master VE), 
		// templated targets are bound to the master VE.

        #region Graphic Version in 119
        /// <summary>
        /// Each LoadVersionN reads fields in exactly the order that format saved them, so a read
        /// can't be reordered, dropped or added without shifting every later field. Version 119 is
        /// version 117 plus a third list of visual element references at the end.
        /// </summary>
        private void LoadVersion119(BinaryReader r, uint graphicVersion)
        {
            aaContainerType containerType = (aaContainerType)r.ReadByte();
            // Display containers expect the Display type byte and every other container expects
            // Symbol. A mismatch is only logged and loading goes on, because the byte has already
            // been consumed either way.
            aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
            if (containerType != validContainerType)
            {
                string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
                ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
            }

            // When this flag is true the font disposed below is not replaced here, and no font
            // bytes follow in the stream.
            m_useParentFont = r.ReadBoolean();
            if (m_font != null)
            {
                m_font.Dispose();
            }
            if (!m_useParentFont)
            {
                m_font = new aaFont();
                m_font.Load(r, graphicVersion);
            }

            // This Int32 still sits in the saved layout, so it has to be read to keep later fields
            // aligned, even though its value is thrown away.
            r.ReadInt32(); // read this for backwards compatibility.

            m_lastUsedId = r.ReadUInt32();

			m_multiplePopupsAllowed = r.ReadBoolean();

            // The flag must be read before the old manager is disposed, so the stream position is
            // correct whatever the old state was.
            bool loadAttributes = r.ReadBoolean();
            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }
            if (loadAttributes)
            {
                m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                // From version 86 on, the attribute manager also gets the compiled binaries.
                // Versions 77 and older pass null instead.
                m_graphicAttributeManager.Load(r, graphicVersion, GetCompiledBinaries());
                // This runs right after the attributes load, before the child elements, so
                // children load against the new attribute properties.
                UpdateGraphicAttributeProperties();
            }

			// the runtime property manager was popped off this version of the graphic container.
            // keep these read calls in to maintain backward compatibility.
            if (m_runtimePropertyManager != null)
            {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            // The flag and any manager data are still present in the stream, so they are read even
            // though the manager is no longer used by this format.
            bool loadRPM = r.ReadBoolean();
            if (loadRPM)
            {
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

			// Children come after the attribute and property managers in the stream. They must be
			// read before the reference counts that follow them.
			LoadChildElements(r, graphicVersion);
            
			int i;

            // Each list is a count followed by that many strings. A count of zero reads nothing
            // more, and each entry is appended to whatever the list already holds.
            int relRefCount = r.ReadInt32();
            for (i = 0; i < relRefCount; i++)
            {
                m_relativeReferences.Add(r.ReadString());
            }

            // This second list holds relative references used only in popup elements. It exists
            // from version 117 on.
            relRefCount = r.ReadInt32();
            for (i = 0; i < relRefCount; i++)
            {
                m_relativeReferencesUsedInCPOnly.Add(r.ReadString());
            }

            // This third list holds visual element references. It appears only in version 119 and
            // is read last.
            int relRefVisualElementCount = r.ReadInt32();
			for(i=0; i<relRefVisualElementCount; i++)
			{
				m_relativeVisualElementReferences.Add(r.ReadString());
			}

            // Registration happens only after the children and every reference list have loaded.
            // It is skipped when the stream held no attributes.
            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 119

        #region Graphic Version in 117
        /// <summary>
        /// Same layout as version 119, but without the visual element reference list.
        /// </summary>
        private void LoadVersion117(BinaryReader r, uint graphicVersion)
        {
            aaContainerType containerType = (aaContainerType)r.ReadByte();
            aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
            if (containerType != validContainerType)
            {
                string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
                ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
            }

            m_useParentFont = r.ReadBoolean();
            if (m_font != null)
            {
                m_font.Dispose();
            }
            if (!m_useParentFont)
            {
                m_font = new aaFont();
                m_font.Load(r, graphicVersion);
            }

            r.ReadInt32(); // read this for backwards compatibility.

            m_lastUsedId = r.ReadUInt32();

            m_multiplePopupsAllowed = r.ReadBoolean();

            bool loadAttributes = r.ReadBoolean();
            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }
            if (loadAttributes)
            {
                m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, GetCompiledBinaries());
                UpdateGraphicAttributeProperties();
            }

            // the runtime property manager was popped off this version of the graphic container.
            // keep these read calls in to maintain backward compatibility.
            if (m_runtimePropertyManager != null)
            {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            bool loadRPM = r.ReadBoolean();
            if (loadRPM)
            {
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

            LoadChildElements(r, graphicVersion);

            int i;

            int relRefCount = r.ReadInt32();
            for (i = 0; i < relRefCount; i++)
            {
                m_relativeReferences.Add(r.ReadString());
            }

            relRefCount = r.ReadInt32();
            for (i = 0; i < relRefCount; i++)
            {
                m_relativeReferencesUsedInCPOnly.Add(r.ReadString());
            }

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
        }
        #endregion Graphic Version in 117

        #region Graphic Version in 86
        /// <summary>
        /// Same as version 117, but without the popup-only reference list. There is one relative
        /// reference list after the children.
        /// </summary>
        private void LoadVersion86(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			m_useParentFont = r.ReadBoolean();
			if (m_font != null)
			{
				m_font.Dispose();
			}
			if (!m_useParentFont)
			{
				m_font = new aaFont();
				m_font.Load(r, graphicVersion);
			}

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			m_multiplePopupsAllowed = r.ReadBoolean();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, GetCompiledBinaries());
                UpdateGraphicAttributeProperties();
			}

			// the runtime property manager was popped off this version of the graphic container.
			// keep these read calls in to maintain backward compatibility.
            if (m_runtimePropertyManager != null)
            {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
			bool loadRPM = r.ReadBoolean();
			if (loadRPM)
			{
				m_runtimePropertyManager = new aaRuntimePropertyManager(this);
				m_runtimePropertyManager.Load(r, graphicVersion);
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 86

		#region Graphic Version in 77
        /// <summary>
        /// Same shape as version 86, but the attribute manager gets no compiled binaries. Two
        /// anchor ratio floats sit between the runtime property data and the children.
        /// </summary>
        private void LoadVersion77(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			m_useParentFont = r.ReadBoolean();
			if (m_font != null)
			{
				m_font.Dispose();
			}
			if (!m_useParentFont)
			{
				m_font = new aaFont();
				m_font.Load(r, graphicVersion);
			}

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			m_multiplePopupsAllowed = r.ReadBoolean();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
                UpdateGraphicAttributeProperties();
			}

			// the runtime property manager was popped off this version of the graphic container.
			// keep these read calls in to maintain backward compatibility.
			if (m_runtimePropertyManager != null)
			{
				m_runtimePropertyManager.Dispose();
				m_runtimePropertyManager = null;
			}
			bool loadRPM = r.ReadBoolean();
			if (loadRPM)
			{
				m_runtimePropertyManager = new aaRuntimePropertyManager(this);
				m_runtimePropertyManager.Load(r, graphicVersion);
			}

			// Read anchor point ratio which is only inside version 77
			float ratioX = r.ReadSingle();
            // The ratios are read now because of where they sit in the stream. They are applied
            // only after the children load.
            float ratioY = r.ReadSingle();

            LoadChildElements(r, graphicVersion);

            // Only embedded symbols and symbol containers take the ratios. For any other container
            // they are read and ignored.
            if (this is aaEmbeddedSymbol)
            {
                aaEmbeddedSymbol es = this as aaEmbeddedSymbol;
                if (es != null)
                {
                    // It MUST be a float type instead of a double.
                    es.LoadAnchorPointRatioForVersion77(ratioX, ratioY);
                }
            }
            else if (this is aaSymbolGraphicContainer)
            {
                aaSymbolGraphicContainer symbolContainer = this as aaSymbolGraphicContainer;
                if (symbolContainer != null)
                {
                    // It MUST be a float type instead of a double.
                    symbolContainer.LoadAnchorPointRatioForVersion77(ratioX, ratioY);
                }
            }
		
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 77
            
		#region Graphic Version in 65
        /// <summary>
        /// Same as version 77, but without the anchor point ratios.
        /// </summary>
        private void LoadVersion65(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			m_useParentFont = r.ReadBoolean();
			if (m_font != null)
			{
				m_font.Dispose();
			}
			if (!m_useParentFont)
			{
				m_font = new aaFont();
				m_font.Load(r, graphicVersion);
			}

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			m_multiplePopupsAllowed = r.ReadBoolean();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
                UpdateGraphicAttributeProperties();
			}

			// the runtime property manager was popped off this version of the graphic container.
			// keep these read calls in to maintain backward compatibility.
			if (m_runtimePropertyManager != null)
			{
				m_runtimePropertyManager.Dispose();
				m_runtimePropertyManager = null;
			}
			bool loadRPM = r.ReadBoolean();
			if (loadRPM)
			{
				m_runtimePropertyManager = new aaRuntimePropertyManager(this);
				m_runtimePropertyManager.Load(r, graphicVersion);
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 65

        #region Graphic Version in 35
        /// <summary>
        /// Same as version 65, but with an unused background color ahead of the font-inheritance
        /// flag.
        /// </summary>
        private void LoadVersion35(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			// The color is loaded only to move the stream past its bytes, then disposed.
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			m_useParentFont = r.ReadBoolean();
			if (m_font != null)
			{
				m_font.Dispose();
			}
			if (!m_useParentFont)
			{
				m_font = new aaFont();
				m_font.Load(r, graphicVersion);
			}

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			m_multiplePopupsAllowed = r.ReadBoolean();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
                UpdateGraphicAttributeProperties();
			}

			// the runtime property manager was popped off this version of the graphic container.
			// keep these read calls in to maintain backward compatibility.
			if (m_runtimePropertyManager != null)
			{
				m_runtimePropertyManager.Dispose();
				m_runtimePropertyManager = null;
			}
			bool loadRPM = r.ReadBoolean();
			if (loadRPM)
			{
				m_runtimePropertyManager = new aaRuntimePropertyManager(this);
				m_runtimePropertyManager.Load(r, graphicVersion);
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 35

        #region Graphic Version in 23
        /// <summary>
        /// In this format the font is always stored, and there is no use-parent-font flag.
        /// </summary>
        private void LoadVersion23(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			if (m_font != null)
			{
				m_font.Dispose();
			}
			// The use-parent-font flag is left as it was, because this format carries no value for
			// it.
			m_font = new aaFont();
			m_font.Load(r, graphicVersion);

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			m_multiplePopupsAllowed = r.ReadBoolean();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
                UpdateGraphicAttributeProperties();
			}

			// the runtime property manager was popped off this version of the graphic container.
			// keep these read calls in to maintain backward compatibility.
			if (m_runtimePropertyManager != null)
			{
				m_runtimePropertyManager.Dispose();
				m_runtimePropertyManager = null;
			}
			bool loadRPM = r.ReadBoolean();
			if (loadRPM)
			{
				m_runtimePropertyManager = new aaRuntimePropertyManager(this);
				m_runtimePropertyManager.Load(r, graphicVersion);
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 23

		#region Graphic Version in 19
        /// <summary>
        /// Same as version 23, but without the multiple-popups flag. That field keeps whatever
        /// value it had before.
        /// </summary>
        private void LoadVersion19(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			if (m_font != null)
			{
				m_font.Dispose();
			}
			m_font = new aaFont();
			m_font.Load(r, graphicVersion);

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
                UpdateGraphicAttributeProperties();
			}

			// Unlike the later versions, an existing runtime property manager is not disposed
			// first. It is replaced only when the flag is true.
			bool loadRPM = r.ReadBoolean();
			if (loadRPM)
			{
				m_runtimePropertyManager = new aaRuntimePropertyManager(this);
				m_runtimePropertyManager.Load(r, graphicVersion);
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 19

		#region Graphic Version in 18
        /// <summary>
        /// Same as version 19, but with no runtime property manager data in the stream at all.
        /// </summary>
        private void LoadVersion18(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			if (m_font != null)
			{
				m_font.Dispose();
			}
			m_font = new aaFont();
			m_font.Load(r, graphicVersion);

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
                UpdateGraphicAttributeProperties();
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 18
		
		#region Graphic Version in 4
        /// <summary>
        /// Same as version 18, except that UpdateGraphicAttributeProperties is not called after the
        /// attributes load.
        /// </summary>
        private void LoadVersion4(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			if (m_font != null)
			{
				m_font.Dispose();
			}
			m_font = new aaFont();
			m_font.Load(r, graphicVersion);

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			bool loadAttributes = r.ReadBoolean();
			if (m_graphicAttributeManager != null)
			{
				m_graphicAttributeManager.Dispose();
				m_graphicAttributeManager = null;
			}
			if (loadAttributes)
			{
				m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                m_graphicAttributeManager.ScopeContainer = this;
                m_graphicAttributeManager.Load(r, graphicVersion, null);
			}

			LoadChildElements(r, graphicVersion);
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
		}
		#endregion Graphic Version in 4

		#region Graphic Version in 3
        /// <summary>
        /// From here down, attributes use the deprecated format and the children are read inline
        /// instead of through LoadChildElements. Graphic attributes are never registered.
        /// </summary>
        private void LoadVersion3(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			if (m_font != null)
			{
				m_font.Dispose();
			}
			m_font = new aaFont();
			m_font.Load(r, graphicVersion);

			r.ReadInt32(); // read this for backwards compatibility.

			m_lastUsedId = r.ReadUInt32();
			
			bool loadAttributes = r.ReadBoolean();
			if (loadAttributes)
			{
				// Deprecated attributes are read only to skip over their bytes, then disposed.
				aaGraphicAttributesDeprecated attributes = new aaGraphicAttributesDeprecated();
				attributes.Load(r, graphicVersion);

				attributes.Dispose();
				attributes = null;
			}

			// Each child record is: type byte, name, four bound Int32s, a UInt32 size, then the
			// element's own data.
			int childCount = r.ReadInt32();

			for (int i = 0; i < childCount; i++) 
			{
				aaGraphicElement curElem = null;

				aaGraphicElementType curType = (aaGraphicElementType)r.ReadByte();
				string curGraphicName = r.ReadString();
				
				int curBounds_X = r.ReadInt32();
				int curBounds_Y = r.ReadInt32();
				int curBounds_Width = r.ReadInt32();
				int curBounds_Height = r.ReadInt32();
				// The bounds are used only in the error message. The element reads its own bounds
				// in Load.
				System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(curBounds_X, curBounds_Y, curBounds_Width, curBounds_Height);

				// The position is taken before the size field, so the size counts its own 4 bytes.
				// For example, savedPos 100 and dataSize 40 give nextPos 140.
				long savedPos = r.BaseStream.Position;
				uint dataSize = r.ReadUInt32();
				
				long nextPos = savedPos + dataSize;

				curElem = this.CreateGraphicElement(curType);

				try
				{
				curElem.Load(r, graphicVersion);

				// Check position after reading the element.  
				// If unknown types are read, we could read past the buffered data, but only FS 1.1 will do that... 
				// The data from unknown types will still be read as their own type, but will log an error when that happens.properties could be 
				// read meaning the graphic doesn't recognize those properties, but will still read the data and log 
				// an error only if the amount of data read would not fit in the buffer.  
				// This will throw an exception but the element will be disposed before handing the exception.
				if (r.BaseStream.Position != nextPos)
				{
					// An embedded symbol that stopped because of a circular reference is expected
					// to read a different amount, so no warning is logged for it.
					if (curElem is aaEmbeddedSymbol)
					{
						aaEmbeddedSymbol embeddedSymbol = curElem as aaEmbeddedSymbol;

						if(embeddedSymbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.SymbolHasCircularReference)
						{
							ElleLix.Diagnostics.Logger.LogWarning(string.Format(ReadTooFewOrTooManyBytesErrorMsg, curGraphicName));
						}
					}
					else
					{
						ElleLix.Diagnostics.Logger.LogWarning(string.Format(ReadTooFewOrTooManyBytesErrorMsg, curGraphicName));
					}
					// Jumping to the recorded end keeps the next child record aligned, whether
					// this element read too little or too much.
					r.BaseStream.Position = nextPos;
				}

				// Only elements that loaded without throwing are added. A failed element is
				// disposed, and loading moves on to the next child.
				this.AddGraphicElement(curElem, true);
				}
				catch (System.Exception ex)
				{
					string errMsg = string.Format(GeneralReadErrorMsg, curGraphicName, bounds.ToString(), ex.Message);
					ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);

					if (curElem != null)
					{
						curElem.Dispose();
						curElem = null;
					}
				}
			}
			
			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}
		}
		#endregion Graphic Version in 3

		#region Graphic Version in 2
        /// <summary>
        /// Same as version 3, but without the last-used id.
        /// </summary>
        private void LoadVersion2(BinaryReader r, uint graphicVersion)
		{
			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			if (containerType != validContainerType) 
			{ 
				string errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			if (m_font != null)
			{
				m_font.Dispose();
			}
			m_font = new aaFont();
			m_font.Load(r, graphicVersion);

			r.ReadInt32(); // read this for backwards compatibility.

			bool loadAttributes = r.ReadBoolean();
			if (loadAttributes)
			{
				aaGraphicAttributesDeprecated attributes = new aaGraphicAttributesDeprecated();
				attributes.Load(r, graphicVersion);

				attributes.Dispose();
				attributes = null;
			}

			int childCount = r.ReadInt32();

			for (int i = 0; i < childCount; i++) 
			{
				aaGraphicElement curElem = null;

				aaGraphicElementType curType = (aaGraphicElementType)r.ReadByte();
				string curGraphicName = r.ReadString();
				
				int curBounds_X = r.ReadInt32();
				int curBounds_Y = r.ReadInt32();
				int curBounds_Width = r.ReadInt32();
				int curBounds_Height = r.ReadInt32();
				System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(curBounds_X, curBounds_Y, curBounds_Width, curBounds_Height);

				long savedPos = r.BaseStream.Position;
				uint dataSize = r.ReadUInt32();
				
				long nextPos = savedPos + dataSize;

					curElem = this.CreateGraphicElement(curType);

				try
				{
					curElem.Load(r, graphicVersion);

					// Check position after reading the element.  
					// If unknown types are read, we could read past the buffered data, but only FS 1.1 will do that... 
					// The data from unknown types will still be read as their own type, but will log an error when that happens.properties could be 
					// read meaning the graphic doesn't recognize those properties, but will still read the data and log 
					// an error only if the amount of data read would not fit in the buffer.  
					// This will throw an exception but the element will be disposed before handing the exception.
					if (r.BaseStream.Position != nextPos)
					{
						if (curElem is aaEmbeddedSymbol)
						{
							aaEmbeddedSymbol embeddedSymbol = curElem as aaEmbeddedSymbol;

							if(embeddedSymbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.SymbolHasCircularReference)
							{
								ElleLix.Diagnostics.Logger.LogWarning(string.Format(ReadTooFewOrTooManyBytesErrorMsg, curGraphicName));
							}
						}
						else
						{
							ElleLix.Diagnostics.Logger.LogWarning(string.Format(ReadTooFewOrTooManyBytesErrorMsg, curGraphicName));
						}

						r.BaseStream.Position = nextPos;
					}
					
					this.AddGraphicElement(curElem, true);
				}
				catch (System.Exception ex)
				{
					string errMsg = string.Format(GeneralReadErrorMsg, curGraphicName, bounds.ToString(), ex.Message);
					ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);

					if (curElem != null)
					{
						curElem.Dispose();
						curElem = null;
					}
				}
			}

			int relRefCount = r.ReadInt32();
			for (int i = 0; i < relRefCount; i++)
			{
				m_relativeReferences.Add(r.ReadString());
			}
		}
		#endregion Graphic Version in 2

		#region Graphic Version in 1
        /// <summary>
        /// Version 1 starts with the container's own element header, ahead of the container type
        /// byte.
        /// </summary>
        private void LoadVersion1(BinaryReader r, uint graphicVersion)
		{
			r.ReadByte(); // zOrder byte, no longer used in graphic.
			r.ReadByte(); // resizable byte, no longer used in graphic.

			int boundRectX = r.ReadInt32();
			int boundRectY = r.ReadInt32();
			int boundRectWidth = r.ReadInt32();
			int boundRectHeight = r.ReadInt32();

			// The values read here are discarded. They are read only to keep the stream aligned.
			r.ReadBoolean();  // HasTransform
			r.ReadBoolean();  // IsOwned
			r.ReadString();
			r.ReadBoolean();  // IsSizeConstrained
			r.ReadInt32();
			r.ReadBoolean();
			r.ReadInt32();

			// m_boundingRect contains stale information temporarily, because we read in this
			// graphic blob before setting the embedded symbol's bounding rectangle in 
			// aaEmbeddedSymbol::Load(BinaryReader &, uint).  The embedded symbol's containing graphic
			// element (if there is one) decides its position.
			if (!(this is aaEmbeddedSymbol))
			{
				// An embedded symbol keeps its current rectangle, because its owner sets the
				// position later.
				m_boundingRect = new aaRectangleStruct(boundRectX, boundRectY, boundRectWidth, boundRectHeight);
			}

			aaContainerType containerType = (aaContainerType)r.ReadByte();
			aaContainerType validContainerType = (this is aaDisplayGraphicContainer ? aaContainerType.Display : aaContainerType.Symbol);
			string errMsg;
			if (containerType != validContainerType) 
			{ 
				errMsg = string.Format(InvalidGraphicFormatErrorMsg, validContainerType.ToString(), containerType.ToString());
				ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);
			}

			// unused background color
			aaColor bg = new aaColor();
			bg.Load(r, graphicVersion);

			bg.Dispose();
			bg = null;

			// This format has no font-inheritance flag, so the existing font object is loaded in
			// place instead of being recreated.
			m_font.Load(r, graphicVersion);
			
			// Exactly 11 bytes must be skipped here. Any other count misaligns every field after
			// it.
			r.ReadBytes(11); // Read 11 bytes that used to be enumerations for data display (Version 0 - Version 1 transition).

			bool loadAttributes = r.ReadBoolean();
			if (loadAttributes)
			{
				aaGraphicAttributesDeprecated attributes = new aaGraphicAttributesDeprecated();
				attributes.Load(r, graphicVersion);

				attributes.Dispose();
				attributes = null;
			}

			int childCount = r.ReadInt32();

			for (int i = 0; i < childCount; i++) 
			{
				aaGraphicElement curElem = null;

				aaGraphicElementType curType = (aaGraphicElementType)r.ReadByte();
				string curGraphicName = r.ReadString();
				
				int curBounds_X = r.ReadInt32();
				int curBounds_Y = r.ReadInt32();
				int curBounds_Width = r.ReadInt32();
                int curBounds_Height = r.ReadInt32();
				System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(curBounds_X, curBounds_Y, curBounds_Width, curBounds_Height);

				long savedPos = r.BaseStream.Position;
				uint dataSize = r.ReadUInt32();
				
				long nextPos = savedPos + dataSize;

					curElem = this.CreateGraphicElement(curType);

				try
				{
					curElem.Load(r, graphicVersion);

					// Check position after reading the element.  
					// If unknown types are read, we could read past the buffered data, but only FS 1.1 will do that... 
					// The data from unknown types will still be read as their own type, but will log an error when that happens.properties could be 
					// read meaning the graphic doesn't recognize those properties, but will still read the data and log 
					// an error only if the amount of data read would not fit in the buffer.  
					// This will throw an exception but the element will be disposed before handing the exception.
					if (r.BaseStream.Position != nextPos)
					{
						if (curElem is aaEmbeddedSymbol)
						{
							aaEmbeddedSymbol embeddedSymbol = curElem as aaEmbeddedSymbol;

							if(embeddedSymbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.SymbolHasCircularReference)
							{
								ElleLix.Diagnostics.Logger.LogWarning(string.Format(ReadTooFewOrTooManyBytesErrorMsg, curGraphicName));
							}
						}
						else
						{
							ElleLix.Diagnostics.Logger.LogWarning(string.Format(ReadTooFewOrTooManyBytesErrorMsg, curGraphicName));
						}

						r.BaseStream.Position = nextPos;
					}
					
					this.AddGraphicElement(curElem, true);
				}
				catch (System.Exception ex)
				{
					errMsg = string.Format(GeneralReadErrorMsg, curGraphicName, bounds.ToString(), ex.Message);
					ElleLix.Diagnostics.Logger.LogError(GetType().FullName + " (Common Graphic Container): " + errMsg);

					if (curElem != null)
					{
						curElem.Dispose();
						curElem = null;
					}
				}
			}

            int relRefCount = r.ReadInt32();
            for (int i = 0; i < relRefCount; i++)
            {
                m_relativeReferences.Add(r.ReadString());
            }
		}
		#endregion Graphic Version in 1

        /// <summary>
        /// Export the localized strings in a Symbol/Screen graphic into the specific XML file with all the attributes.
        /// </summary>
        /// <param name="strFileName">The full path of the XML file.</param>
        /// <param name="LCID">The Locale ID. 0 means the default.</param>
        /// <param name="bDeltaStrings">True means only export the differences between the strings in the graphic and the strings in the XML file.
        /// False means export all the localized strings in the graphic.</param>
        /// <param name="strGalaxyName">the graphic's Galaxy Name. Default is an empty string.</param>
        /// <param name="visualElementName">the graphic's associated visual element name. Default is an empty string.</param>
        /// <param name="visualElementId">the graphic's associated visual element Id.</param>
        /// <param name="strInternalVisualElementName">the graphic's internal visual element name. Default is an empty string.</param>
        /// <param name="nInternalVisualElementId">the graphic's internal visual element id.</param>
        /// <returns>number of strings that are exported.</returns>
        public virtual int ExportLocalizedXML(string strFileName, int LCID, bool bDeltaStrings, string strGalaxyName, 
            string visualElementName, int visualElementId, string strInternalVisualElementName, int nInternalVisualElementId)
        {
            // An empty name exports nothing and returns 0, without touching the locale manager.
            if (strFileName == string.Empty)
            {
                return 0;
            }

            aaLocaleManager localeManager = LocaleManager;
            if (localeManager == null)
            {
                return 0;
            }

            // An LCID of 0 is replaced with the locale manager's current LCID.
            int l = LCID;
            if (l == 0)
            {
                l = localeManager.CurrentLCID;
            }

            // Push locales from graphic element to localeManager
            localeManager.ElementsToTranslations();

            // ElementsToTranslations must run before this call, otherwise the XML would not
            // reflect the current element text.
            return localeManager.ExportLocalizedXML(strFileName, l, bDeltaStrings, strGalaxyName, visualElementName,
                visualElementId, strInternalVisualElementName, nInternalVisualElementId);
        }

        /// <summary>
        /// Import the localized strings from the specific XML file into the Symbol/Screen graphic.
        /// </summary>
        /// <param name="strFileName">The full path of the XML file.</param>
        /// <returns>number of strings that are imported.</returns>
        public virtual int ImportLocalizedXML(string strFileName)
        {
            aaLocaleManager localeManager = LocaleManager;
            if (localeManager == null)
            {
                return 0;
            }

            // Imported strings go only into the locale manager. They reach the elements through
            // the call below.
            int count = localeManager.ImportLocalizedXML(strFileName);
            // Elements are updated only when at least one string was imported, and only for the
            // current LCID. Other locales stay in the manager until applied.
            if (count > 0)
            {
                localeManager.TranslationsToElements(localeManager.CurrentLCID);
            }
            return count;
        }

        /// <summary>
        /// Does nothing here; derived containers may override it.
        /// </summary>
        public virtual void ExportXML(string strFileName)
        {
        }

        /// <summary>
        /// Does nothing here; derived containers may override it.
        /// </summary>
        public virtual void ImportXML(string strFileName)
        {
        }
	}
}
