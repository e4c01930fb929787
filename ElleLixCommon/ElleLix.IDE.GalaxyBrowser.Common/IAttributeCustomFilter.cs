namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Filter of the attribute browser.
    /// </summary>
    public interface IAttributeCustomFilter
    {
        object AttrFilter { get; set; }
        IObjectFilter ObjectFilter { get; set; }
        string FilterName { get; set; }
    }
}
