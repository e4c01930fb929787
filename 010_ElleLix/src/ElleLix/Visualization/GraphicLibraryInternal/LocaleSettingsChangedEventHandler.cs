/*
 * Declares the delegate type used by IaaLocaleSettingsInfoReader's OnFileChanged event.
 */
#region Using directives

using System;

#endregion

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    public delegate void LocaleSettingsChangedEventHandler(object sender, EventArgs args);
}
