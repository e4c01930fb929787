/*
 * Defines the kinds of change a visual-element notification can report and the read-only shape of
 * a notification that IaaVisualElementListener receives in arrays; each enum member has a fixed
 * integer, so changing one alters what integer comparisons elsewhere see.
 */
using System;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Valid Visual Element Change Notification Type
    /// </summary>
    public enum EGraphicChangeNotificationType
    {
        GraphicContentChange = 0,
        GraphicSizeChange = 1,
        GraphicDeleted = 2,
        GraphicAdded = 3,
        GraphicRenamed = 4
    }

    public interface IaaVisualElementChangeNotification
    {
        #region Public Members

        EGraphicChangeNotificationType ChangeType { get; }
        string OldVisualElementName { get; }
        int VisualElementId { get; }
        string visualElementName { get; }
        string VisualElementType { get; }

        #endregion

    }

   
}
