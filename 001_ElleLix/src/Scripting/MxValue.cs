/*
 * Wraps a native value pointer from ScriptRuntime.dll and releases its one reference on Dispose or
 * finalization. Typed getters call the matching native conversion directly. Value reads the native
 * type tag first and picks a conversion from it. Array elements are reached through
 * GetElementValue, which wraps each element pointer in a short-lived MxValue of its own.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

namespace ElleLix.Scripting
{
  class MxValue : IDisposable
  {
    /// <summary>
    /// Native handle owned by this wrapper; every accessor passes it to ScriptRuntime.dll, and
    /// Dispose sets it to IntPtr.Zero.
    /// </summary>
    private IntPtr RawMxValue;

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern bool MxValueToBoolean(IntPtr RawMxValue);

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern Double MxValueToDouble(IntPtr RawMxValue);

    /// <summary>
    /// The native side returns a BSTR, which the marshaller turns into a managed string.
    /// </summary>
    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.BStr)]
    static extern string MxValueToString(IntPtr RawMxValue);

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern long MxValueToTime(IntPtr RawMxValue);

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern long MxValueToElapsedTime(IntPtr RawMxValue);

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern DataType GetMxValueDataType(IntPtr mxValue);

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern int GetArraySize(IntPtr mxValue);

    [DllImport("ScriptRuntime.dll", CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    static extern IntPtr GetArrayElement(IntPtr mxValue, int index);

    /// <summary>
    /// Takes over the caller's reference without adding one, so the pointer must not be released
    /// again elsewhere once it is wrapped.
    /// </summary>
    public MxValue(IntPtr rawMxValue)
    {
      this.RawMxValue = rawMxValue;
    }

    /// <summary>
    /// Runs only when Dispose was never called, because Dispose suppresses finalization.
    /// </summary>
    ~MxValue()
    {
      Dispose();
    }

    public void Dispose()
    {
      // Releases the one reference this wrapper owns. Zeroing the pointer makes a second
      // Dispose or the finalizer do nothing.
      if (RawMxValue != IntPtr.Zero)
      {
        Marshal.Release(RawMxValue);
        RawMxValue = IntPtr.Zero;
      }

      GC.SuppressFinalize(this);
    }

    public bool GetBoolean()
    {
      return MxValueToBoolean(RawMxValue);
    }

    public double GetDouble()
    {
      return MxValueToDouble(RawMxValue);
    }

    public string GetString()
    {
      return MxValueToString(RawMxValue);
    }

    public DateTime GetTime()
    {
      // The native long is read as a Windows file time, in 100-ns intervals since 1601 UTC, and is
      // converted to local time.
      return DateTime.FromFileTime(MxValueToTime(RawMxValue));
    }

    public TimeSpan GetElapsedTime()
    {
      // The native long is taken as 100-ns ticks, so 10,000,000 becomes one second.
      return new TimeSpan(MxValueToElapsedTime(RawMxValue));
    }

    public object Value
    {
      get
      {
        // Boolean, Integer, Float, Status and DataQuality are all read through the double
        // accessor. The int casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
        switch (GetMxValueDataType(RawMxValue))
        {
          case DataType.Boolean:      return MxValueToDouble(RawMxValue) != 0;
          case DataType.Integer:      return (int)MxValueToDouble(RawMxValue);
          case DataType.Float:        return (float)MxValueToDouble(RawMxValue);
          case DataType.Double:       return MxValueToDouble(RawMxValue);
          case DataType.Time:         return DateTime.FromFileTime(MxValueToTime(RawMxValue));
          case DataType.ElapsedTime:  return new TimeSpan(MxValueToElapsedTime(RawMxValue));
          case DataType.Status:       return (MxStatus)(int)MxValueToDouble(RawMxValue);
          case DataType.DataQuality:  return (DataQuality)(int)MxValueToDouble(RawMxValue);
          // Every other tag, including String, Reference and BigString, comes back as the native
          // string form.
          default:                    return MxValueToString(RawMxValue);
        }
      }
    }

    public int Count
    {
      get { return GetArraySize(RawMxValue); }
    }

    public object GetElementValue(int index)
    {
      // The element gets its own wrapper so its reference is released as soon as its value has
      // been copied into a managed object.
      using (MxValue element = new MxValue(GetArrayElement(RawMxValue, index)))
      {
        return element.Value;
      }
    }
  }
}
