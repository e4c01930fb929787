namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Provides mechanisms of getting the notifications of visual elements changes. Clients can register to 
    /// be a listener and register visual elements of interest in the listener. 
    /// </summary>
    public interface IaaVisualElementListener
    {
        /// <summary>
        /// Receives all changes found in one pass as a single array.
        /// </summary>
        void VisualElementsChanged(IaaVisualElementChangeNotification[] changeNotifications);
    }
}
