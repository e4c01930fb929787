namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// IaaQualityStatusInfoReader
    /// This class provides methods to Read Quality status information.
    /// </summary>
    public interface IaaQualityStatusInfoReader
    {
        /// <summary>
        /// This is used to set the Quality status xaml
        /// </summary>
       string QualityStatusXML
        {
            // Write-only; the string is read back through StatusInfo, not through this property.
            set;
        }
       
        /// <summary>
        /// This is used get the Quality status xaml.
        /// </summary>
        /// <returns></returns>
        string StatusInfo
        {
            // Read-only view of the quality status data currently held.
            get;
        }
  
        /// <summary>
        /// Method to read the status data from the underlying datafile
        /// </summary>
        void RefreshData();

        /// <summary>
        /// Event Handler to handle any changes in the data
        /// </summary>
        event FileChangedEventHandler OnFileChanged;


    }
}
