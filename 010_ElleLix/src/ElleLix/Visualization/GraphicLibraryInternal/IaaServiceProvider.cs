using System;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Interface defines methods that allow registering and retrieving 
    /// objects that implement or satisify a particular service
    /// </summary>
    public interface IaaServiceProvider
    {
        /// <summary>
        /// Registration is keyed by type, so one service object per type.
        /// </summary>
        void RegisterService(Type serviceType, Object service);
        void UnregisterService(Type serviceType);
        /// <summary>
        /// Lookup uses the same type key given at registration.
        /// </summary>
        Object GetService(Type servicetype);

        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <value>The services.</value>
        IaaServices Services { get;}
    
    }

    /// <summary>
    /// Object that exposes a set of services. This can be held by
    /// classes that does not necessarily need to commit to a particular service provider
    /// implementation. They just need access to services.
    /// </summary>
    public interface IaaServices
    {
        /// <summary>
        /// Both the method and the indexer look up a service by its type.
        /// </summary>
        object GetService(Type servicetype);
        object this[Type servicetype] { get; }
    }
}
