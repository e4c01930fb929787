/*
 * Declares the calls a script object exposes: startup with an IScriptExchange, scan-state changes,
 * timed execution, expression evaluation and shutdown.
 */
namespace ElleLix.Scripting
{
    public interface IScriptObject
    {
        void Expression( out object value, out int quality );
        void Startup( IScriptExchange scriptExchange );
        void OnScan();
        void Execute( ScriptTimer timer );
        void Shutdown();
        void OffScan();
    }
}
