/*
 * Describes one browser extension by GUID, filter, start-up parameter and external assembly, and
 * creates its attribute and graphic filter and start-up settings objects. Each Create method
 * reports its outcome through an ERRORCODE and a message.
 */
namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// One Galaxy Browser extension with its filter and start-up settings.
    /// </summary>
    public interface IBrowserExtensionInfo
    {
        IAttributeCustomFilter CreateAttributeCustomFilter(out ElleLix.Core.ERRORCODE status, out string strMsg);
        IAttributeInitializeParams CreateAttributeInitializeParams(out ElleLix.Core.ERRORCODE status, out string strMsg);
        IGraphicCustomFilter CreateGraphicCustomFilter(out ElleLix.Core.ERRORCODE status, out string strMsg);
        IGraphicInitializeParams CreateGraphicInitializeParams(out ElleLix.Core.ERRORCODE status, out string strMsg);
        object Filter { get; set; }
        string ExternalAssembly { get; set; }
        object InitializeParam { get; set; }
        System.Guid ExtensionGuid { get; set; }
    }
}
