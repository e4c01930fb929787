using System;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// This base class of objects used in the Graphic Library.  
    /// It checks for IDispose being calling and logs an error if not.
    /// </summary>
    public abstract class aaDisposable : IDisposable
    {
        internal aaDisposable() { }

        public virtual void Dispose()
        {
            // Suppressing finalization here keeps the destructor from logging a dispose error for
            // objects that were disposed properly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose was never called, so every derived type must call base.Dispose.
        /// </summary>
        ~aaDisposable()
        {
            aaVisLogger.LogDisposeError(GetType());
        }
    }
}
