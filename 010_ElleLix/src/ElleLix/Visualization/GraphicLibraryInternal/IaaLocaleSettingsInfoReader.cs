#region Using directives


#endregion

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Holds locale settings as raw bytes and signals when the file behind them changes.
    /// </summary>
    public interface IaaLocaleSettingsInfoReader
    {

        /// <summary>
        /// Gets or sets the data used for locale settings
        /// It can be in xml or whatever the designating object wants it to be
        /// </summary>
        /// <value>The locale data.</value>
        byte[] LocaleData
        {
            // The format of these bytes is decided by the object that supplies them.
            get;
            // Setting replaces the data directly, without reading the file.
            set;
        }

        /// <summary>
        /// Event fired when the file has been changed
        /// that this object is connected to
        /// </summary>
        event LocaleSettingsChangedEventHandler OnFileChanged;

        /// <summary>
        /// will re-read the date from the file
        /// </summary>
        void RefreshData();

    }
}
