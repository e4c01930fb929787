using System;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Provides methods for monitoring changes to visual elements.
    /// </summary>
    public interface IaaVisualElementMonitor
    {
        /// <summary>
        /// Adds the visual element listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        /// <param name="pollinterval">The pollinterval.</param>
        /// <returns></returns>
        int AddVisualElementListener(object listener, int pollinterval);

        /// <summary>
        /// Adds the visual element references to be monitored.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="visualElementReferences">The visual element references.</param>
        void AddVisualElementReferencesToBeMonitored(int handle, IaaVisualElementReference[] visualElementReferences);

        /// <summary>
        /// Takes the package manager as object and the logged-on user's GUID; called before
        /// listeners are added.
        /// </summary>
        void Initialize(object pIPackageManagerNet, System.Guid LoggedOnUser);


        /// <summary>
        /// Removes the monitored visual element references.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="visualElementReferences">The visual element references.</param>
        void RemoveMonitoredVisualElementReferences(int handle, IaaVisualElementReference[] visualElementReferences);

        /// <summary>
        /// Removes the visual element listener.
        /// </summary>
        /// <param name="handle">The handle.</param>
        void RemoveVisualElementListener(int handle);

    }
}
