using ElleLix.Core; 

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    ///  Provides access to the data that comprises a Visual Element
    /// </summary>
    public interface IaaVisualElementData
    {
        /// <summary>
        /// Gets the attribute references.
        /// </summary>
        /// <param name="attributeReferences">The attribute references.</param>
        void GetAttributeReferences(IMxValue attributeReferences);
        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <returns></returns>
        byte[] GetThumbnail();
        /// <summary>
        /// Gets the visual element definition.
        /// </summary>
        /// <returns></returns>
        byte[] GetVisualElementDefinition();
        /// <summary>
        /// Gets the visual element description.
        /// </summary>
        /// <returns></returns>
        IaaVisualElementDescription GetVisualElementDescription();
        /// <summary>
        /// Gets the visual element references.
        /// </summary>
        /// <returns></returns>
        IaaVisualElementReference[] GetVisualElementReferences();
    }
}
