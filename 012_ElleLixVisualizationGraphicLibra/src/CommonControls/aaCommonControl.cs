/*
 * Serves as the abstract base for common controls that keep their own settings as a
 * length-prefixed byte block after the base element data. Save asks the subclass to write its
 * properties into a memory stream through UpdateConfigData, caches the bytes in m_bytesConfigData,
 * then writes their length and content. LoadControl picks a path by graphic version; above 99 it
 * reads the block back and ApplyConfigData replays it through LoadControlProperties. Subclasses
 * supply SaveControlProperties and LoadControlProperties, which must read back exactly what they
 * write, and may override LoadControlVersion99 for the older inline format.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;

using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibrary.CommonControls;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    public abstract class aaCommonControl : aaControlBase
    {


        #region Fields
        /// <summary>
        /// Last saved or loaded settings block; when no control exists, Save writes this cached
        /// copy back unchanged, so loaded settings survive a save without a control.
        /// </summary>
        byte[] m_bytesConfigData;
        #endregion Fields

        #region Events

        [aaRuntimePropertyAttribute(true)]
        [Browsable(false)]
        [aaLocalizedDescription("GraphicElement.CommonControl.ValueDescription")]
        public abstract object Value
        {
            get;
            set;
        }

        //Event that fires up when the control's value chagnes
        internal abstract event EventHandler ValueChanged;

        #endregion Events

        #region Methods
        /// <summary>
        /// Loads the control proeprties. This properties could also be anything
        /// that the Ellelix Graphic editor exposes like HMI Tags etc. 
        /// We will also need to read a version of this object because the user
        /// could apply updates while leaving the graphic element still in the same state.
        /// </summary>
        /// <param name="r">BinaryReader obj.</param>
        /// <param name="graphicVersion">The graphic version.</param>
        protected abstract void LoadControlProperties(System.IO.BinaryReader r, uint graphicVersion) ;

        protected abstract void SaveControlProperties(System.IO.BinaryWriter w);

        // The XML form of the control keeps the same settings block.
        protected override void SaveControlSettings(BinaryWriter w)
        {
            SaveControlProperties(w);
        }

        protected override void LoadControlSettings(BinaryReader r, uint graphicVersion)
        {
            LoadControlProperties(r, graphicVersion);
        }

        /// <summary>
        /// Versions 99 and below have no length-prefixed block; here only the base element data is
        /// read, and overrides read their settings inline from the same stream right after it.
        /// </summary>
        protected virtual void LoadControlVersion99(BinaryReader binReader, uint graphicVersion)
        {
            base.LoadControl(binReader, graphicVersion);
            
        }

        /// <summary>
        /// Initialize the control.
        /// </summary>
        /// <param name="p_parentContainer">Parent Graphic container.</param>
        /// <param name="p_owningContainer">Owning Graphic container.</param>
        /// <param name="p_sharedAmbientData">Shared ambient data.</param>
        /// 
        public override bool Initialize(
            aaGraphicContainer p_parentContainer,
            aaGraphicContainer p_owningContainer,
            aaSharedAmbientData p_sharedAmbientData,
            bool p_UILess)
        {
            if (!base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess))
            {
                return false;
            }

            // The WinForms control is created here only when the base initialization did not
            // already supply one.
            if (m_control == null)
            {
                return InitializeControl(false);
            }

            return true;
        }

        public override PropertyDescriptorCollection GetSupportedProperties()
        {
            if (m_control != null)
            {
                return base.GetSupportedProperties();
            }          

            // Without a live control, the properties come from the static type description of
            // aaCommonControl rather than from the instance.
            return System.ComponentModel.TypeDescriptor.GetProperties(typeof(aaCommonControl));
        }

        internal override bool CheckLocalizedContent(aaLocalizedElementLocale localizedLocale)
        {
            if (Animations != null && Animations.Count > 0)
            {
                // Only the animation matching RequiredAnimation decides; with no animations, or
                // without that one, the content is reported as not localized.
                aaAnimation animation = Animations[RequiredAnimation];

                if (animation != null)
                {
                    return animation.CheckLocalizedContent(localizedLocale);
                }
            }

            return false;
        }

        #region Load and Save Graphic
        /// <summary>
        /// Saves the specified w.
        /// </summary>
        /// <param name="w">W.</param>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);

            // Refreshes the cached bytes from the live control before writing; if serializing
            // fails the cache becomes null and is written as an empty block.
            UpdateConfigData();

            if (m_bytesConfigData == null)
                m_bytesConfigData = new byte[0];
            
            // Written as an Int32 length followed by the raw bytes, so a 10-byte settings block
            // adds 4 + 10 bytes; LoadControlLatest reads them back in the same order.
            w.Write(m_bytesConfigData.Length);             
            w.Write(m_bytesConfigData);
        }

        /// <summary>
        /// Updates the config data.
        /// </summary>
        private void UpdateConfigData()
        {
            if (m_control != null)
            {
                try
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        using (System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(ms))
                        {
                            // Properties go into a private memory stream first so their length is
                            // known before anything reaches the outer writer.
                            SaveControlProperties(binWriter);

                            m_bytesConfigData = new byte[ms.Length];
                            ms.Seek(0, System.IO.SeekOrigin.Begin);
                            ms.Read(m_bytesConfigData, 0, (int)ms.Length);
                        }
                    }
                }
                catch(Exception ex)
                {
                    ElleLix.Diagnostics.Logger.LogError("Unable to save properties of control " + this.Name + "-" + ex.ToString());
                    // Discards a partial block; Save then writes length 0, so the next load skips
                    // the settings.
                    m_bytesConfigData = null;
                }
            }
        }

        protected override void LoadControl(BinaryReader binReader, uint graphicVersion)
        {
            // Graphic versions 0 to 99 use the inline format; anything newer expects the
            // length-prefixed block.
            if (graphicVersion <= 99)
            {
                LoadControlVersion99(binReader, graphicVersion);
                return;
            }

            LoadControlLatest(binReader, graphicVersion);
        }

        void LoadControlLatest(BinaryReader binReader, uint graphicVersion)
        {
            base.LoadControl(binReader, graphicVersion);

            int configDataLength = binReader.ReadInt32();
            // A zero or negative length reads nothing more and leaves the cached bytes and the
            // control settings as they were.
            if (configDataLength > 0)
            {
                m_bytesConfigData = new byte[configDataLength];

                binReader.Read(m_bytesConfigData, 0, configDataLength);
            
                // Settings are parsed from the copied bytes, not from binReader, so a subclass
                // that reads too much or too little cannot shift the outer stream past the block.
                ApplyConfigData(binReader, graphicVersion);
            }
        }

        void ApplyConfigData(BinaryReader binReader, uint graphicVersion)
        {
            if (m_bytesConfigData != null)
            {
                try
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream(m_bytesConfigData))
                    {
                        using (System.IO.BinaryReader bR = new System.IO.BinaryReader(ms))
                        {
                            LoadControlProperties(bR, graphicVersion);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Load failures are logged and swallowed; the element still loads, keeping
                    // whatever properties were set before the failure.
                    ElleLix.Diagnostics.Logger.LogError("Unable to load properties of control " + this.Name + "-" + ex.ToString());
                }
            }
        }
        #endregion Load and Save Graphic

        #endregion Methods

    }
}
