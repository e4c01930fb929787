namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Filter of the graphic browser.
    /// </summary>
    public interface IGraphicCustomFilter
    {
        object GraphicFilter { get; set; }
        IObjectFilter ObjectFilter { get; set; }
        IVisualElementFilters VEFilters { get; set; }
        string FilterName { get; set; }
    }
}
