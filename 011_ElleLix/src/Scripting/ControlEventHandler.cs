using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace ElleLix.Scripting
{
  public class ControlEventHandler : IReferenceManagerRuntime2
  {
    public ControlEventHandler(object control, string eventName, IEnumerable<string> eventParamNames, IReferenceManagerRuntime rmr, IClientScript cs, int timeOutMilliseconds)
    {
      EventName = eventName;
      TimeoutMilliseconds = timeOutMilliseconds;
      ReferenceManagerRuntime = rmr;
      ClientScript = cs;

      // eventName must name a public event on the control's type, or eventInfo is null and
      // construction throws.
      EventInfo eventInfo = control.GetType().GetEvent(eventName);
      MethodInfo eventHandlerInfo = eventInfo.EventHandlerType.GetMethod("Invoke");

      // Construct the parameter types list. This list includes the object that serves as the 
      // first parameter to AddEventParameter, followed by the types of the parameters specified
      // in the event handler.
      List<Type> parameterTypes = new List<Type>();
      // CreateDelegate binds parameter 0 to this instance, so the event's own arguments start at
      // index 1.
      parameterTypes.Add(typeof(ControlEventHandler));
      foreach (ParameterInfo parameterInfo in eventHandlerInfo.GetParameters()) parameterTypes.Add(parameterInfo.ParameterType);

      // Create a dynamic method. The return type is void. The types of the parameters are
      // the object that serves as the first parameter to AddEventParameter, followed by the 
      // types of the parameters specified in the event handler.
      DynamicMethod m = new DynamicMethod("", typeof(void), parameterTypes.ToArray(), typeof(ControlEventHandler));
      // The method is owned by ControlEventHandler so the emitted IL can call the private
      // AddEventParameter and Run.
      ILGenerator IL = m.GetILGenerator();

      // Create a call to the AddEventParameter method for each event parameter
      int i = 0;
      foreach(string paramName in eventParamNames)
      {
        IL.Emit(OpCodes.Ldarg_0);
        IL.Emit(OpCodes.Ldstr, paramName);
        // Names pair with the event's parameters by position: the i-th name takes argument i, so
        // names must not outnumber parameters.
        IL.Emit(OpCodes.Ldarg, ++i);
        // AddEventParameter takes object, so value-type arguments are boxed first.
        if (parameterTypes[i].IsValueType) IL.Emit(OpCodes.Box, parameterTypes[i]);
        IL.Emit(OpCodes.Call, AddEventParameterMethod);
      }

      // Create a call to the Run method
      IL.Emit(OpCodes.Ldarg_0);
      IL.Emit(OpCodes.Call, RunMethod);

      // Create a return statement
      IL.Emit(OpCodes.Ret);

      // Complete the construction of the method and add it as a handler for the event
      Delegate eventHandler = m.CreateDelegate(eventInfo.EventHandlerType, this);
      MethodInfo AddEventHandler = eventInfo.GetAddMethod();
      Object[] args = new Object[] { eventHandler };
      AddEventHandler.Invoke(control, args);
    }

    /// <summary>
    /// Both are found by name as private instance methods; renaming either makes construction fail
    /// when the call is emitted.
    /// </summary>
    private static readonly MethodInfo AddEventParameterMethod = typeof(ControlEventHandler).GetMethod("AddEventParameter", BindingFlags.NonPublic | BindingFlags.Instance);
    private static readonly MethodInfo RunMethod = typeof(ControlEventHandler).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance);

    #region Private methods

    private void AddEventParameter(string name, object value)
    {
      // Keys are lowered, so lookups ignore case; a repeated name keeps the last value.
      EventParameters[name.ToLower()] = value;
    }

    /// <summary>
    /// Script timeouts and failures are logged here rather than thrown back into the code raising
    /// the event.
    /// </summary>
    private void Run()
    {
      try
      {
        ClientScript.Run(this, TimeoutMilliseconds);
      }
      catch (ScriptTimeoutException)
      {
        SetLoggerIdentity();
        Logger.LogWarning(EventName + " event script timed out.");
      }
      catch (Exception exception)
      {
        SetLoggerIdentity();
        Logger.LogError(EventName + " event script threw an exception: " + exception.Message);
      }
    }

    private void SetLoggerIdentity()
    {
      string moduleName = System.IO.Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
      Logger.LogSetIdentityName(moduleName);
    }

    #endregion

    #region IReferenceManagerRuntime interface
    public ValueAndQuality GetValueAndQuality(int index, int elementIndex)
    {
      return ReferenceManagerRuntime.GetValueAndQuality(index, elementIndex);
    }

    /// <summary>
    /// Only this write needs rmr to also implement IReferenceManagerRuntime2; otherwise the cast
    /// yields null and the call throws.
    /// </summary>
    public void WriteValueAndTimeAndQuality(int index, int elementIndex, object value, DateTime timestamp, DataQuality quality)
    {
      (ReferenceManagerRuntime as IReferenceManagerRuntime2).WriteValueAndTimeAndQuality(index, elementIndex, value, timestamp, quality);
    }

    public void WriteValueAndQuality(int index, int elementIndex, object value, DataQuality quality)
    {
      ReferenceManagerRuntime.WriteValueAndQuality(index, elementIndex, value, quality);
    }

    public MxStatus GetWriteStatus(int index)
    {
      return ReferenceManagerRuntime.GetWriteStatus(index);
    }

    public void BindTo(int index, string referenceString)
    {
      ReferenceManagerRuntime.BindTo(index, referenceString);
    }

    public IScriptable GetContextGraphic()
    {
      return ReferenceManagerRuntime.GetContextGraphic();
    }

    public object GetParameterValue(string name)
    {
      object value;
      // An unknown name returns null.
      EventParameters.TryGetValue(name.ToLower(), out value);
      return value;
    }

    public object CompileContext
    {
      get { return ReferenceManagerRuntime.CompileContext; }
    }

    #endregion

    #region Private instance variables

    private Dictionary<string, object> EventParameters = new Dictionary<string, object>();

    private IReferenceManagerRuntime ReferenceManagerRuntime;

    private IClientScript ClientScript;

    private string EventName;

    private int TimeoutMilliseconds;
    #endregion
  }
}
