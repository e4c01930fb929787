using System;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    #region IaaItemListControl Interface

    /// <summary>
    /// Interface implemented by controls that display a list of aaListItem items, such as
    /// aaComboBox and aaListBox.  The interface allows clients
    /// to update the display with the given list of items.
    /// </summary>
    internal interface IaaItemListControl
    {
        /// <summary>
        /// This method is used to update the display with the given items.
        /// </summary>
        /// <param name="items">
        /// Array of aaListItem instances.
        /// </param>
        void UpdateItems(aaListItem[] items);
    }
    #endregion IaaItemListControl Interface
}
