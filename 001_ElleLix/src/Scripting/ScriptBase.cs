namespace ElleLix.Scripting {
  using System.Runtime.InteropServices;

  /// <summary>
  /// The ScriptBase class is implemented by script authors to define
  /// the behavior of the object's details view in the IDE, and the behavior
  /// of the associated script instance.
  /// </summary>
  public class ScriptBase : IScriptObject {

    #region "Public fields"

    /// <summary>
    /// Instance of IScriptExchange provided by ScriptFactoryBase.Getinterface
    /// method.
    /// </summary>
    public IScriptExchange ScriptExchange;

    /// <summary>
    /// The instance name provided by ScriptFactoryBase.GetInterface method.
    /// </summary>
    public string TagName;

    #endregion "Public fields"

    #region "Default interface implementations"

    /// <summary>
    /// Called to return the current value and quality of the object.
    /// </summary>
    virtual public void Expression(out object value, out int quality) {
      // The chained assignment sets quality to 0 and value to the int 0 boxed as object, so the
      // default reports zero for both.
      value = quality = 0;
    }

    /// <summary>
    /// Called by ScriptFactoryBase.GetInterface method. Initializes the script
    /// access to ElleLix services.
    /// The parameter scriptExchange must be stored for service layer access.
    /// </summary>
    virtual public void Startup(IScriptExchange scriptExchange) {
      // Overrides should call this base method or assign ScriptExchange themselves; otherwise the
      // field stays null.
      this.ScriptExchange = scriptExchange;
    }

    /// <summary>
    /// Called just before switching from idle to operational mode. All 
    /// connections and subscriptions should be done in here.
    /// </summary>
    virtual public void OnScan() { }

    /// <summary>
    /// Called at the end of a Scan that was triggered by a Timer event.
    /// </summary>
    virtual public void Execute(ScriptTimer timer) {
      // The default fails every timer callback with a COMException carrying the HRESULT shown, so
      // scripts that use ScriptTimer must override Execute.
      throw new COMException("Not implemented", unchecked((int) 0x80040201L));
    }

    /// <summary>
    /// Called just before releasing the script instance. After this method
    /// is called no IScriptExchange functions should be called anymore until
    /// after a call to OnScan is done.
    /// </summary>
    virtual public void Shutdown() { }

    /// <summary>
    /// Called after terminating operational mode and before switching to
    /// idle. No call should be made to IScriptExchange functions after this
    /// call.
    /// </summary>
    virtual public void OffScan() { }

    #endregion "Default interface implementations"
  }
}
