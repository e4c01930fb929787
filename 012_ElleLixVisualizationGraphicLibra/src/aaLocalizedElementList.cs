/*
 * A list of localized elements whose Dispose disposes each element it holds and then empties the
 * list.
 */
using System;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
   public class aaLocalizedElementList : List<aaLocalizedElement>, IDisposable
    {
        public aaLocalizedElementList():base()
        {
        }
        ~aaLocalizedElementList()
        {
            ElleLix.Visualization.GraphicLibrary.aaVisLogger.LogDisposeError(this.GetType());
        }
        public  void Dispose()
        {
            foreach (aaLocalizedElement le in this)
            {
                le.Dispose();
            }

            Clear();
            // Suppressing finalization means the finalizer logs its dispose error only for lists
            // that were never disposed.
            GC.SuppressFinalize(this);
        }
    }
}
