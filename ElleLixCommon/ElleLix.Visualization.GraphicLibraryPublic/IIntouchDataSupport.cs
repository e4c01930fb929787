/*
 * Setup calls on the tag-server provider. Each access-name call takes the access name as its key
 * and answers with a bool, and IOSetAccessName also takes node, application and topic.
 */
namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>The tag-server provider's access-name and failover services.</summary>
    public interface IIntouchDataSupport
    {
        void SetTerminalServiceMode(bool mode);
        void SetIntouchFailOverExpressionMgr(IIntouchFailoverExpressionMgr mgr);
        bool IOSetAccessName(string strAccessname, string strNode, string strApp, string strTopic);
        bool IOForceFailover(string strAccessname);
        bool IODisableFailover(string strAccessname, bool bOption);
    }
}
