namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Filter of the object browser.
    /// </summary>
    public interface IGObjectCustomFilter
    {
        IObjectFilter ObjectFilter { get; set; }
        object GObjectFilter { get; set; }
        string FilterName { get; set; }
        string TemplateName { get; set; }
    }
}
