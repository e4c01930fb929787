/*
 * Declares the settable id, visual element category, reference string and element type that a
 * browser hands back for a chosen graphic.
 */
namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// A graphic the browser returns.
    /// </summary>
    public interface IGraphicItemReference
    {
        int Id { get; set; }
        ElleLix.Configuration.GalaxyGraphics.VisualElementCategory VElementCategory { get; set; }
        string Reference { get; set; }
        string VisualElementType { get; set; }
    }
}
