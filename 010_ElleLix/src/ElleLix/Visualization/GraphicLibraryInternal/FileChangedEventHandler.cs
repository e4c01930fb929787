/*
 * Declares the delegate type used by IaaQualityStatusInfoReader's OnFileChanged event.
 */
using System;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    public delegate void FileChangedEventHandler(object sender, EventArgs args);
}
