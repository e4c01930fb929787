using ElleLix.Core; 

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Provides methods for getting the information about the galaxy graphics that are being stored as visual elements. 
    /// </summary>
    public interface IaaGalaxyGraphics
    {
        /// <summary>
        /// Creates the visual element reference.
        /// </summary>
        /// <returns></returns> 
        IaaVisualElementReference CreateVisualElementReference();

        /// <summary>
        /// Gets the visual element data.
        /// </summary>
        /// <param name="visualElementReferences">The visual element references.</param>
        /// <param name="includeDependencies">if set to <c>true</c> [include dependencies].</param>
        /// <param name="includeOnlyEmbeddableDependencies">if set to <c>true</c> [include only embeddable dependencies].</param>
        /// <param name="preferCheckedOutVersion">if set to <c>true</c> [prefer checked out version].</param>
        /// <param name="status">The status.</param>
        /// <param name="statusMessage">The status message.</param>
        /// <returns></returns>
        IaaVisualElementData[] GetVisualElementData(IaaVisualElementReference[] visualElementReferences, bool includeDependencies, bool includeOnlyEmbeddableDependencies, bool preferCheckedOutVersion, out ElleLix.Core.ERRORCODE status, out string statusMessage);

        /// <summary>
        /// Gets the visual element description.
        /// </summary>
        /// <param name="visualElementReference">The visual element reference.</param>
        /// <param name="preferCheckedOutVersion">if set to <c>true</c> [prefer checked out version].</param>
        /// <param name="status">The status.</param>
        /// <param name="statusMessage">The status message.</param>
        /// <returns></returns>
        IaaVisualElementDescription GetVisualElementDescription(IaaVisualElementReference visualElementReference, bool preferCheckedOutVersion, out ElleLix.Core.ERRORCODE status, out string statusMessage);

        /// <summary>
        /// Wills the embed cause circular reference.
        /// </summary>
        /// <param name="visualElementWhereToEmbed">The visual element where to embed.</param>
        /// <param name="visualElementToBeEmbed">The visual element to be embed.</param>
        /// <param name="message">The message.</param>
        /// <param name="status">The status.</param>
        /// <param name="statusMessage">The status message.</param>
        /// <returns></returns>
        bool WillEmbedCauseCircularReference(IaaVisualElementReference visualElementWhereToEmbed, IaaVisualElementReference visualElementToBeEmbed, out string message, out ElleLix.Core.ERRORCODE status, out string statusMessage);

    }
}
