namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Gets the description of the visual element.
    /// </summary>
    public interface IaaVisualElementDescription
    {
        /// <summary>
        /// Gets the defining visual element id of the provided visual element.
        /// </summary>
        /// <returns></returns>
        int GetDefiningVisualElementId();
        /// <summary>
        /// Gets the description of the visual element.
        /// </summary>
        /// <returns></returns>
        string GetDescription();
        /// <summary>
        /// Gets the G object id.
        /// </summary>
        /// <returns></returns>
        int GetGObjectId();
        /// <summary>
        /// Gets the G object tagname.
        /// </summary>
        /// <returns></returns>
        string GetGObjectTagname();
        /// <summary>
        /// Gets the name of the visual element
        /// </summary>
        /// <returns></returns>
        string GetName();
        /// <summary>
        /// Gets the primitive name of the visual element.
        /// </summary>
        /// <returns></returns>
        string GetPrimitiveName();
        /// <summary>
        /// Gets the timestamp
        /// </summary>
        /// <returns></returns>
        long GetTimestamp();
        /// <summary>
        /// Gets the visual element id.
        /// </summary>
        /// <returns></returns>
        int GetVisualElementId();
        /// <summary>
        /// Gets the visual element GR reference or XML explicit reference.
        /// </summary>
        /// <returns></returns>
        string GetVisualElementType();
        /// <summary>
        /// Determines whether the specified visual element is defining visual element.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified visual element is defining visual element; otherwise, <c>false</c>.
        /// </returns>
        bool IsDefiningVisualElement();
        /// <summary>
        /// Determines whether the visual element is hidden.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the visual element is hidden; otherwise, <c>false</c> if visual element is not hidden.
        /// </returns>
        bool IsHidden();
        /// <summary>
        /// Determines whether the visual element is library visual element.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the visual element is library visual element; otherwise, <c>false</c> if not a library visual element.
        /// </returns>
        bool IsLibraryVisualElement();
    }
}
