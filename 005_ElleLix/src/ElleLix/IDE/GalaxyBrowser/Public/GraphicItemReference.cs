using System;

using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class GraphicItemReference
    /// </summary>
    public class GraphicItemReference : IGraphicItemReference
    {
        #region Private Members (4) 
        
        // Graphic Id for GraphicItemReference
        private int m_iGraphicId = 0;

        // VisualElementCategory of the GraphicReference
        private VisualElementCategory m_eVECategory;
        // reference string for GraphicItemReference
        private string m_strGraphicReference = string.Empty;
        // VisualElementType of the GraphicReference
        private string m_strVEType = string.Empty;
        #endregion Private Members 
        
        #region Constructors (1) 
        /// <summary>
        /// Id starts at 0, strings empty, and the category at its enum default.
        /// </summary>
        public GraphicItemReference()
        {
        }
        #endregion Constructors 
        
        #region Public Methods (4) 
        // gets or sets the graphic Id
        public int Id
        {
            get
            {
                return m_iGraphicId;
            }
            set
            {
                m_iGraphicId = value;
            }
        }
        // gets or sets the Visual Element category
        public VisualElementCategory VElementCategory
        {
            get
            {
                return m_eVECategory;
            }
            // Category and VisualElementType are separate values; setting one does not update the
            // other.
            set
            {
                m_eVECategory = value;
            }
        }
        
        // gets or sets the graphic reference string
        public string Reference
        {
            get
            {
                return m_strGraphicReference;
            }
            // Setting null replaces the empty-string default.
            set
            {
                m_strGraphicReference = value;
            }
        }
        // gets or sets the Type of the Visual category
        public string VisualElementType
        {
            get
            {
                return m_strVEType;
            }
            set
            {
                m_strVEType = value;
            }
        }
        #endregion Public Methods 
    }
}
