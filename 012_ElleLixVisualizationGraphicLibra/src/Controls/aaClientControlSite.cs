using System;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Where client controls hosted in a running graphic find its data: the data subscription
    /// manager that started last and has not shut down. One site serves the process (CLInstance);
    /// disposing it drops it, and the next CLInstance makes a new one.
    /// </summary>
    public class aaClientControlSite : IDisposable
    {
        private static aaClientControlSite s_instance;
        private static readonly object s_lock = new object();

        private aaDataSubscriptionManager m_subscriptionManager;

        private aaClientControlSite()
        {
        }

        public static aaClientControlSite CLInstance
        {
            get
            {
                lock (s_lock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new aaClientControlSite();
                    }
                    return s_instance;
                }
            }
        }

        /// <summary>
        /// The data of the running graphic, or null when none runs.
        /// </summary>
        internal aaDataSubscriptionManager SubscriptionManager
        {
            get { return m_subscriptionManager; }
        }

        internal void Startup(aaDataSubscriptionManager subscriptionManager)
        {
            m_subscriptionManager = subscriptionManager;
        }

        internal void Shutdown(aaDataSubscriptionManager subscriptionManager)
        {
            if (ReferenceEquals(m_subscriptionManager, subscriptionManager))
            {
                m_subscriptionManager = null;
            }
        }

        public void Dispose()
        {
            lock (s_lock)
            {
                // Another manager may still run; the site is dropped only once nothing uses it.
                if (m_subscriptionManager == null && ReferenceEquals(s_instance, this))
                {
                    s_instance = null;
                }
            }
        }
    }
}
