using System;

namespace ElleLix.Configuration.GraphicHelper
{
    /// <summary>
    /// V2 interface to support thumbnail creation for language specific VisualBase derived objects
    /// </summary>
    public interface IThumbnailCreatorV2 : IThumbnailCreator, IDisposable
    {
        /// <summary>
        /// Returns the generated thumbnail 
        /// </summary>
        /// <param name="LocaleID">The LocaleID we want to create the thumbnail for</param>
        byte[] CreateThumbnail(int LocaleID);

        /// <summary>
        /// Initialize the object
        /// </summary>
        /// <param name="thumbnailMetaData">ElementData for the object(to create visualbase)</param>
        new void Initialize(IThumbnailMetaData[] thumbnailMetaData);
    }
}
