using System;
using ElleLix.Configuration.GraphicHelper;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Makes the thumbnail of a graphic for the configuration helper, which loads this class by
    /// name: the graphic that the first metadata carries is loaded into a symbol container, and
    /// the container's own GetThumbnail draws it.
    /// </summary>
    public class aaThumbnailCreator : IThumbnailCreatorV2
    {
        private IThumbnailMetaData[] m_thumbnailMetaData;

        public void Initialize(IThumbnailMetaData[] thumbnailMetaData)
        {
            m_thumbnailMetaData = thumbnailMetaData;
        }

        /// <summary>
        /// The thumbnail in the locale the graphic was saved in.
        /// </summary>
        public byte[] CreateThumbnail()
        {
            return CreateThumbnail(0);
        }

        /// <summary>
        /// A LocaleID of 0 or less keeps the graphic's own locale; a locale the graphic does not
        /// hold leaves its texts as they are.
        /// </summary>
        public byte[] CreateThumbnail(int LocaleID)
        {
            if (m_thumbnailMetaData == null || m_thumbnailMetaData.Length == 0 || m_thumbnailMetaData[0].VisualElementData == null)
            {
                return null;
            }
            using (aaSymbolGraphicContainer container = new aaSymbolGraphicContainer())
            {
                container.Load(m_thumbnailMetaData[0].VisualElementData);
                if (LocaleID > 0)
                {
                    // No reader: the locales were all read by Load.
                    container.SwitchLocale(null, LocaleID);
                }
                return container.GetThumbnail();
            }
        }

        public void Dispose()
        {
            m_thumbnailMetaData = null;
        }
    }
}
