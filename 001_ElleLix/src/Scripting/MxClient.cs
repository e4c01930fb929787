/*
 * Exposes a native scripting runtime, reached through P/Invoke into ScriptRuntime.dll, as an
 * object tied to one client id that reads, writes, binds and unbinds attributes addressed by
 * integer index. The generic readers GetValue and GetValueElement first ask the runtime for the
 * data type and then call the matching typed getter. On the way back they convert FILETIME longs
 * to local DateTime values and tick counts to TimeSpan. Writers dispatch on the runtime type of a
 * boxed value to a typed native setter, with a parallel family ending in VT that also passes a
 * timestamp. Every DateTime sent to native code goes through ToFileTime first, and every call
 * carries the ClientId fixed in the constructor, which is the only instance state.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;

namespace ElleLix.Scripting
{
	/// <summary>
	/// MxClient
	/// </summary>
	public class MxClient : IScriptExchange
	{
		/// <summary>
		/// Passed as the first argument of every native call, so one instance addresses exactly one
		/// client; it is readonly and set only in the constructor.
		/// </summary>
		private readonly int ClientId;

		/// <summary>
		/// Closest .Net framework equivalent of FILETIME::HighDateTime
		/// </summary>
		private static readonly DateTime MinFileTime = DateTime.FromFileTime(0);

		/// <summary>
		/// Converts a DateTime to a FILETIME count of 100-nanosecond intervals and maps anything at
		/// or below MinFileTime to 0. DateTime.ToFileTime throws ArgumentOutOfRangeException for
		/// times before the FILETIME epoch, so the clamp lets default(DateTime) be sent as 0
		/// instead of throwing. The comparison is on raw ticks and ignores DateTimeKind, while
		/// ToFileTime treats Unspecified and Local values as local time.
		/// </summary>
		private static long ToFileTime(DateTime time)
		{
			return (time > MinFileTime) ? time.ToFileTime() : 0;
		}

		#region Overloaded functions

		/// <summary>
		/// The second int is a source attribute index, not a value: destination and source indices
		/// go to the native SetAttribute. Because this overload takes exactly two ints, Set(i, 5)
		/// binds here rather than to a value setter, since those all require a DataQuality
		/// argument.
		/// </summary>
		public void Set(int index, int source) { SetAttribute(ClientId, index, source); }

		/// <summary>
		/// Works like the two-int overload but goes through SetAttributeVT with the timestamp
		/// clamped by ToFileTime, so default(DateTime) arrives as 0.
		/// </summary>
		public void Set(int index, int source, DateTime timestamp)
		{
			SetAttributeVT(ClientId, index, source, ToFileTime(timestamp));
		}
		#endregion

		/// <summary>
		/// Only stores the id; no native call happens until one of the methods is used.
		/// </summary>
		public MxClient(int clientId)
		{
			ClientId = clientId;
		}

		#region Get Data  

		/////////////////////////////////////////////////////////////////////////////
		// Returns: MxValue (variant may contain array)
		public object GetValue(int attributeIndex)
		{
			// The native type decides both which getter runs and the boxed CLR type of the result,
			// so this query must come first; it costs one extra native call per read.
			DataType dataType = GetDataType(ClientId, attributeIndex);
			switch (dataType)
			{
				// NoData maps to null, so callers must be ready for a null object rather than a
				// default number.
				case DataType.NoData:
					return null;

				// return a bool value
				case DataType.Boolean: return GetBoolean(attributeIndex);
				// Return a string
				case DataType.String:
				// Reference and InternationalizedString values are read through the same string
				// getter as plain strings.
				case DataType.Reference:
				case DataType.InternationalizedString: return GetString(attributeIndex);
				// Return a time
				case DataType.Time: return GetTime(attributeIndex);
				// Return an elapsed time
				case DataType.ElapsedTime: return GetElapsedTime(attributeIndex);
				case DataType.QualifiedEnum:
					{
						// QualifiedEnum reads the attribute twice, once as a number and once as
						// text, and pairs them; the number is truncated to int, e.g. 4.0 becomes
						// 4.
						var enumValue = (int)GetDouble(attributeIndex);
						var stringValue = GetString(attributeIndex);

						return new ElleLix.QuickScript.Runtime.CustomEnum(enumValue, stringValue);
					}
			}

			// Return a numeric value
			double numericValue = GetDouble(attributeIndex);

			// Integers, enums and any DataType not handled above arrive here already read as a
			// double; this switch only narrows the boxed type.
			switch (dataType)
			{
				// resulting precision is double, float or int...conversions done here should be lossless
				case DataType.Double: return numericValue;
				// Float results are narrowed from the double the runtime returned and boxed as
				// float.
				case DataType.Float: return (float)numericValue;
				// The cast truncates toward zero, so 3.9 would become 3 and -3.9 would become -3;
				// the result is boxed as int.
				default: return (int)numericValue; // Ints and Enums
			}
		}

		/// <summary>
		/// Per-element counterpart of GetValue, except that Boolean is not read through a boolean
		/// getter but derived from the element's double value below.
		/// </summary>
		public object GetValueElement(int attributeIndex, int elementIndex)
		{
			// The type is asked per element rather than taken from the attribute, so each element
			// is boxed according to its own reported type.
			DataType dataType = GetDataTypeElement(ClientId, attributeIndex, elementIndex);

			switch (dataType)
			{
				case DataType.NoData:
					return null;

				// return text value
				case DataType.String:
				case DataType.Reference:
				case DataType.InternationalizedString: return GetStringElement(attributeIndex, elementIndex);
				// return a Time in native script time format
				case DataType.Time: return GetTimeElement(attributeIndex, elementIndex);
				// return elapsed time
				case DataType.ElapsedTime: return GetElapsedTimeElement(attributeIndex, elementIndex);
				case DataType.QualifiedEnum:
					{
						var enumValue = (int)GetDoubleElement(attributeIndex, elementIndex);
						var stringValue = GetStringElement(attributeIndex, elementIndex);
						return new ElleLix.QuickScript.Runtime.CustomEnum(enumValue, stringValue);
					}
			}

			// Return a numeric value
			// Boolean interpretation: any non-zero, including NaN is true
			double numericValue = GetDoubleElement(attributeIndex, elementIndex);

			switch (dataType)
			{
				// resulting precision is double, float or int...conversions done here should be lossless
				case DataType.Boolean: return numericValue != 0;
				case DataType.Double: return numericValue;
				case DataType.Float: return (float)numericValue;
				// As in GetValue, values boxed as int are truncated toward zero.
				default: return (int)numericValue; // Ints and Enums
					
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		// Returns true or false
		public bool GetBoolean(int attributeIndex) { return GetBoolean(ClientId, attributeIndex); }

		// Returns a 64-bit float
		public double GetDouble(int attributeIndex) { return GetDouble(ClientId, attributeIndex); }

		// Returns a string
		public String GetString(int attributeIndex) { return GetString(ClientId, attributeIndex); }

		// Returns a DateTime
		public DateTime GetTime(int attributeIndex) { return DateTime.FromFileTime(GetTime(ClientId, attributeIndex)); }

		// Returns a TimeSpan
		public TimeSpan GetElapsedTime(int attributeIndex) { return new TimeSpan(GetElapsedTime(ClientId, attributeIndex)); }

		/// <summary>
		/// Get an enumerator. The enumerator is disposable.
		/// </summary>
		public IEnumerator GetEnumerator(int attributeIndex)
		{
			// Each call fetches a fresh attribute pointer from the runtime and wraps it in a new
			// enumerator; the pointer is not stored in this class, so only the enumerator holds
			// it.
			return new MxValueEnumerator(GetAttribute(ClientId, attributeIndex));
		}
		#endregion

		#region Set Data

		/// <summary>
		/// Dispatches on the runtime type of value, scalars before arrays, and the first match
		/// wins. A null value matches no is test and reaches value.ToString(), which throws
		/// NullReferenceException. Types with no branch, such as a float scalar, long or decimal,
		/// are written as their ToString text.
		/// </summary>
		public void Set(int attributeIndex, object value, DataQuality dataQuality)
		{
			if (value is double)
				SetDouble(ClientId, attributeIndex, (double)value, dataQuality);
			else if (value is int)
				SetInteger(ClientId, attributeIndex, (int)value, dataQuality);
			else if (value is bool)
				SetBoolean(ClientId, attributeIndex, (bool)value, dataQuality);
			else if (value is string)
				SetString(ClientId, attributeIndex, (string)value, dataQuality);
			else if (value is DateTime)
				SetTime(ClientId, attributeIndex, ToFileTime((DateTime)value), dataQuality);
			else if (value is TimeSpan)
				SetElapsedTime(ClientId, attributeIndex, ((TimeSpan)value).Ticks, dataQuality);
			else if (value is bool[])
			{
				bool[] array = value as bool[];
				// Arrays go out with their full Length as the count, so an empty array sends count
				// 0 and a partial write needs a shorter array.
				SetBooleanArray(ClientId, attributeIndex, array, array.Length, dataQuality);
			}
			else if (value is int[])
			{
				int[] array = value as int[];
				SetIntArray(ClientId, attributeIndex, array, array.Length, dataQuality);
			}
			else if (value is float[])
			{
				float[] array = value as float[];
				SetFloatArray(ClientId, attributeIndex, array, array.Length, dataQuality);
			}
			else if (value is double[])
			{
				double[] array = value as double[];
				SetDoubleArray(ClientId, attributeIndex, array, array.Length, dataQuality);
			}
			else if (value is string[])
			{
				string[] array = value as string[];
				SetStringArray(ClientId, attributeIndex, array, array.Length, dataQuality);
			}
			else if (value is DateTime[])
			{
				DateTime[] array = value as DateTime[];
				// DateTime[] is converted element by element through ToFileTime into a new long
				// array, so the clamp applies per element: a default(DateTime) element goes out as
				// 0 while its neighbours keep their real times.
				long[] times = new long[array.Length];
				for (int index = 0; index < array.Length; ++index)
					times[index] = ToFileTime(array[index]);
				SetTimeArray(ClientId, attributeIndex, times, times.Length, dataQuality);
			}
			else if (value is TimeSpan[])
			{
				TimeSpan[] array = value as TimeSpan[];
				// TimeSpan[] becomes raw tick counts in 100-nanosecond units, the same unit the
				// getters use when rebuilding TimeSpan values from native longs.
				long[] times = new long[array.Length];
				for (int index = 0; index < array.Length; ++index)
					times[index] = array[index].Ticks;
				SetElapsedTimeArray(ClientId, attributeIndex, times, times.Length, dataQuality);
			}
			else
				SetString(ClientId, attributeIndex, value.ToString(), dataQuality);
		}

		/// <summary>
		/// Uses the same dispatch order and fallbacks as the overload without a timestamp, but
		/// every branch calls the VT variant with ToFileTime(timestamp), so a timestamp at or
		/// before MinFileTime goes out as 0. A null value throws here too.
		/// </summary>
		public void Set(int attributeIndex, object value, DateTime timestamp, DataQuality dataQuality)
		{
			if (value is double)
				SetDoubleVT(ClientId, attributeIndex, (double)value, ToFileTime(timestamp), dataQuality);
			else if (value is int)
				SetIntegerVT(ClientId, attributeIndex, (int)value, ToFileTime(timestamp), dataQuality);
			else if (value is bool)
				SetBooleanVT(ClientId, attributeIndex, (bool)value, ToFileTime(timestamp), dataQuality);
			else if (value is string)
				SetStringVT(ClientId, attributeIndex, (string)value, ToFileTime(timestamp), dataQuality);
			else if (value is DateTime)
				SetTimeVT(ClientId, attributeIndex, ToFileTime((DateTime)value), ToFileTime(timestamp), dataQuality);
			else if (value is TimeSpan)
				SetElapsedTimeVT(ClientId, attributeIndex, ((TimeSpan)value).Ticks, ToFileTime(timestamp), dataQuality);
			else if (value is bool[])
			{
				bool[] array = value as bool[];
				SetBooleanArrayVT(ClientId, attributeIndex, array, array.Length, ToFileTime(timestamp), dataQuality);
			}
			else if (value is int[])
			{
				int[] array = value as int[];
				SetIntArrayVT(ClientId, attributeIndex, array, array.Length, ToFileTime(timestamp), dataQuality);
			}
			else if (value is float[])
			{
				float[] array = value as float[];
				SetFloatArrayVT(ClientId, attributeIndex, array, array.Length, ToFileTime(timestamp), dataQuality);
			}
			else if (value is double[])
			{
				double[] array = value as double[];
				SetDoubleArrayVT(ClientId, attributeIndex, array, array.Length, ToFileTime(timestamp), dataQuality);
			}
			else if (value is string[])
			{
				string[] array = value as string[];
				SetStringArrayVT(ClientId, attributeIndex, array, array.Length, ToFileTime(timestamp), dataQuality);
			}
			else if (value is DateTime[])
			{
				DateTime[] array = value as DateTime[];
				long[] times = new long[array.Length];
				for (int index = 0; index < array.Length; ++index)
					times[index] = ToFileTime(array[index]);
				SetTimeArrayVT(ClientId, attributeIndex, times, times.Length, ToFileTime(timestamp), dataQuality);
			}
			else if (value is TimeSpan[])
			{
				TimeSpan[] array = value as TimeSpan[];
				long[] times = new long[array.Length];
				for (int index = 0; index < array.Length; ++index)
					times[index] = array[index].Ticks;
				SetElapsedTimeArrayVT(ClientId, attributeIndex, times, times.Length, ToFileTime(timestamp), dataQuality);
			}
			else
				SetStringVT(ClientId, attributeIndex, value.ToString(), ToFileTime(timestamp), dataQuality);
		}
		#endregion

		#region Get Array Data

		public int[] GetIntArray(int attributeIndex) { return GetIntArray(ClientId, attributeIndex); }
		public double[] GetDoubleArray(int attributeIndex) { return GetDoubleArray(ClientId, attributeIndex); }
		public float[] GetFloatArray(int attributeIndex) { return GetFloatArray(ClientId, attributeIndex); }
		public bool[] GetBooleanArray(int attributeIndex) { return GetBooleanArray(ClientId, attributeIndex); }
		public string[] GetStringArray(int attributeIndex) { return GetStringArray(ClientId, attributeIndex); }
		/// <summary>
		/// DateTime.FromFileTime returns local time and throws ArgumentOutOfRangeException for a
		/// negative count. As a result, a default(DateTime) written through ToFileTime as 0 reads
		/// back as MinFileTime, the epoch in local time, not as DateTime.MinValue.
		/// </summary>
		public DateTime[] GetTimeArray(int attributeIndex)
		{
			long[] array = GetTimeArray(ClientId, attributeIndex);
			DateTime[] resultArray = new DateTime[array.Length];
			for (int row = 0; row < array.Length; ++row)
				resultArray[row] = DateTime.FromFileTime(array[row]);
			return resultArray;
		}
		/// <summary>
		/// Tick counts map one to one onto TimeSpan, e.g. 10,000,000 ticks is one second.
		/// </summary>
		public TimeSpan[] GetElapsedTimeArray(int attributeIndex)
		{
			long[] array = GetElapsedTimeArray(ClientId, attributeIndex);
			TimeSpan[] resultArray = new TimeSpan[array.Length];
			for (int row = 0; row < array.Length; ++row)
				resultArray[row] = new TimeSpan(array[row]);
			return resultArray;
		}
		#endregion

		#region Get Element's Data

		public bool GetBooleanElement(int attributeIndex, int elementIndex) { return GetBooleanElement(ClientId, attributeIndex, elementIndex); }
		public double GetDoubleElement(int attributeIndex, int elementIndex) { return GetDoubleElement(ClientId, attributeIndex, elementIndex); }
		public string GetStringElement(int attributeIndex, int elementIndex) { return GetStringElement(ClientId, attributeIndex, elementIndex); }
		/// <summary>
		/// Single-element form of the FILETIME conversion, with the same local-time result and the
		/// same round trip of 0 to MinFileTime.
		/// </summary>
		public DateTime GetTimeElement(int attributeIndex, int elementIndex) { return DateTime.FromFileTime(GetTimeElement(ClientId, attributeIndex, elementIndex)); }
		public TimeSpan GetElapsedTimeElement(int attributeIndex, int elementIndex) { return new TimeSpan(GetElapsedTimeElement(ClientId, attributeIndex, elementIndex)); }

		/// <summary>
		/// This and the other scalar element setters call the matching native element setter
		/// directly, with no type query, unlike GetValueElement.
		/// </summary>
		public void SetElement(int attributeIndex, int elementIndex, double value)
		{
			SetElementDouble(ClientId, attributeIndex, elementIndex, value);
		}

		public void SetElement(int attributeIndex, int elementIndex, bool value)
		{
			SetElementBoolean(ClientId, attributeIndex, elementIndex, value);
		}

		public void SetElement(int attributeIndex, int elementIndex, string value)
		{
			SetElementString(ClientId, attributeIndex, elementIndex, value);
		}

		/// <summary>
		/// DateTime is clamped by ToFileTime before the call, exactly as in Set.
		/// </summary>
		public void SetElement(int attributeIndex, int elementIndex, DateTime value)
		{
			SetElementTime(ClientId, attributeIndex, elementIndex, ToFileTime(value));
		}

		public void SetElement(int attributeIndex, int elementIndex, TimeSpan value)
		{
			SetElementElapsedTime(ClientId, attributeIndex, elementIndex, value.Ticks);
		}

		/// <summary>
		/// The array overloads write value[k] into element elementIndex + k, one native call each.
		/// </summary>
		public void SetElement(int attributeIndex, int elementIndex, int[] value)
		{
			// Example: elementIndex 2 with a three-item array writes elements 2, 3 and 4 in three
			// separate native calls; an empty array makes no call at all.
			for (int k = 0; k < value.Length; ++k)
				SetElementInteger(ClientId, attributeIndex, elementIndex + k, value[k]);
		}

		public void SetElement(int attributeIndex, int elementIndex, double[] value)
		{
			for (int k = 0; k < value.Length; ++k)
				SetElementDouble(ClientId, attributeIndex, elementIndex + k, value[k]);
		}

		public void SetElement(int attributeIndex, int elementIndex, float[] value)
		{
			// Floats are widened to double and sent through SetElementDouble, as this class
			// imports no float element setter.
			for (int k = 0; k < value.Length; ++k)
				SetElementDouble(ClientId, attributeIndex, elementIndex + k, value[k]);
		}

		public void SetElement(int attributeIndex, int elementIndex, bool[] value)
		{
			for (int k = 0; k < value.Length; ++k)
				SetElementBoolean(ClientId, attributeIndex, elementIndex + k, value[k]);
		}

		public void SetElement(int attributeIndex, int elementIndex, string[] value)
		{
			for (int k = 0; k < value.Length; ++k)
				SetElementString(ClientId, attributeIndex, elementIndex + k, value[k]);
		}

		/// <summary>
		/// Passes the source attribute index unchanged to the native SetElementAttribute.
		/// </summary>
		public void SetElementAttribute(int attributeIndex, int elementIndex, int attributeIndexSource)
		{
			SetElementAttribute(ClientId, attributeIndex, elementIndex, attributeIndexSource);
		}

		/// <summary>
		/// Types are tried in order, and strings, DateTime[] and TimeSpan[] arrays and any other
		/// unmatched type end in the ToString fallback, which writes a string as itself. A null
		/// value throws NullReferenceException at value.ToString().
		/// </summary>
		public void SetElement(int attributeIndex, int elementIndex, object value)
		{
			// A boxed int calls the native SetElementInteger directly, because
			// SetElement(attributeIndex, elementIndex, (int)value) would bind to the int overload
			// that treats its third int as a source attribute index.
			if (value is double)
				SetElement(attributeIndex, elementIndex, (double)value);
			else if (value is int)
				SetElementInteger(ClientId, attributeIndex, elementIndex, (int)value);
			else if (value is bool)
				SetElement(attributeIndex, elementIndex, (bool)value);
			else if (value is DateTime)
				SetElement(attributeIndex, elementIndex, (DateTime)value);
			else if (value is TimeSpan)
				SetElement(attributeIndex, elementIndex, (TimeSpan)value);
			else if (value is int[])
				SetElement(attributeIndex, elementIndex, (int[])value);
			else if (value is double[])
				SetElement(attributeIndex, elementIndex, (double[])value);
			else if (value is float[])
				SetElement(attributeIndex, elementIndex, (float[])value);
			else if (value is bool[])
				SetElement(attributeIndex, elementIndex, (bool[])value);
			else if (value is string[])
				SetElement(attributeIndex, elementIndex, (string[])value);
			else
				SetElement(attributeIndex, elementIndex, value.ToString());
		}

		/// <summary>
		/// With an int argument, overload resolution prefers this exact match over the object and
		/// double overloads, so SetElement(a, e, 5) passes 5 as a source attribute index to
		/// SetElementAttribute instead of writing the number 5. To store an int, pass it boxed as
		/// object.
		/// </summary>
		public void SetElement(int attributeIndex, int elementIndex, int sourceIndex) { SetElementAttribute(ClientId, attributeIndex, elementIndex, sourceIndex); }
		#endregion
		#region Advanced Get/Set

		public DataQuality GetQuality(int attributeIndex) { return GetQuality(ClientId, attributeIndex); }
		public void SetQuality(int attributeIndex, DataQuality dataQuality) { SetQuality(ClientId, attributeIndex, dataQuality); }
		public MxStatus GetWriteStatus(int attributeIndex) { return GetWriteStatus(ClientId, attributeIndex); }
		private DataType GetDataType(int attributeIndex) { return GetDataType(ClientId, attributeIndex); }

		#endregion

		/// <summary>
		/// A null reference unbinds the attribute and returns -1 without any bind call; any other
		/// string, including an empty one, goes to the native BindTo and its result is returned
		/// unchanged.
		/// </summary>
		public int BindTo(int attributeIndex, string referenceString)
		{
			if (referenceString == null)
			{
				Unbind(ClientId, attributeIndex);
				return -1;
			}
			else
				return BindTo(ClientId, attributeIndex, referenceString);
		}

		public void Unbind(int attributeIndex)
		{
			Unbind(ClientId, attributeIndex);
		}

		#region ScriptEngine Imports
		/// <summary>
		/// CharSet.Unicode marshals referenceString as UTF-16; SuppressUnmanagedCodeSecurity, on
		/// every import here, skips the unmanaged-code permission stack walk on each call.
		/// </summary>
		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern int BindTo(int clientId, int attributeIndex, string referenceString);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void Unbind(int clientId, int attributeIndex);

		/// <summary>
		/// A bool return uses the default 4-byte Win32 BOOL marshaling, so any non-zero native
		/// result becomes true.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern bool GetBoolean(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern double GetDouble(int clientId, int attributeIndex);

		/// <summary>
		/// BStr return marshaling copies the native BSTR into a managed string and then frees it,
		/// so the runtime must hand back a BSTR allocation.
		/// </summary>
		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string GetString(int clientId, int attributeIndex);

		/// <summary>
		/// Returns a FILETIME count that GetTime converts with DateTime.FromFileTime.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern long GetTime(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern long GetElapsedTime(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern bool GetBooleanElement(int clientId, int attributeIndex, int elementIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern double GetDoubleElement(int clientId, int attributeIndex, int elementIndex);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string GetStringElement(int clientId, int attributeIndex, int elementIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern long GetTimeElement(int clientId, int attributeIndex, int elementIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern long GetElapsedTimeElement(int clientId, int attributeIndex, int elementIndex);

		/// <summary>
		/// The raw pointer returned here is used only by GetEnumerator, which passes it to
		/// MxValueEnumerator.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern IntPtr GetAttribute(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetDouble(int clientId, int attributeIndex, double value, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetInteger(int clientId, int attributeIndex, int value, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetBoolean(int clientId, int attributeIndex, bool value, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetString(int clientId, int attributeIndex, string value, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetTime(int clientId, int attributeIndex,
			long value, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElapsedTime(int clientId, int attributeIndex,
			long value, DataQuality dataQuality);

		/// <summary>
		/// Takes the destination index, then the source index, the order in which Set(int, int)
		/// passes them.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetAttribute(int clientId, int attributeIndexDestination, int attributeIndexSource);

		/// <summary>
		/// VT setters take the value, then a FILETIME timestamp as long, then the quality; on the
		/// managed side the timestamp always comes from ToFileTime.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetDoubleVT(int clientId, int attributeIndex, double value,
			long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetIntegerVT(int clientId, int attributeIndex, int value,
			long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetBooleanVT(int clientId, int attributeIndex, bool value,
			long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetStringVT(int clientId, int attributeIndex, string value,
			long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetTimeVT(int clientId, int attributeIndex,
			long value, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElapsedTimeVT(int clientId, int attributeIndex,
			long value, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetAttributeVT(int clientId, int attributeIndexDestination, int attributeIndexSource, long timestamp);

		/// <summary>
		/// SafeArray return marshaling converts the native SAFEARRAY into a new managed array of
		/// the declared element type.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern int[] GetIntArray(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern double[] GetDoubleArray(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern float[] GetFloatArray(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern bool[] GetBooleanArray(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern string[] GetStringArray(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern long[] GetTimeArray(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.SafeArray)]
		private static extern long[] GetElapsedTimeArray(int clientId, int attributeIndex);


		/// <summary>
		/// Array setters receive the managed array plus an explicit count, and every caller here
		/// passes the array's full Length.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetIntArray(int clientId, int attributeIndex, int[] value,
			int count, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetFloatArray(int clientId, int attributeIndex, float[] value,
		    int count, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetDoubleArray(int clientId, int attributeIndex, double[] value,
			int count, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetBooleanArray(int clientId, int attributeIndex, bool[] value,
			int count, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetStringArray(int clientId, int attributeIndex, string[] value,
			int count, DataQuality dataQuality);

		/// <summary>
		/// The array holds FILETIME counts already converted by the caller; CharSet only affects
		/// string marshaling, so it has no effect on this long[].
		/// </summary>
		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetTimeArray(int clientId, int attributeIndex, long[] value,
			int count, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElapsedTimeArray(int clientId, int attributeIndex, long[] value,
			int count, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetIntArrayVT(int clientId, int attributeIndex, int[] value,
			int count, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetFloatArrayVT(int clientId, int attributeIndex, float[] value,
			int count, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetDoubleArrayVT(int clientId, int attributeIndex, double[] value,
			int count, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetBooleanArrayVT(int clientId, int attributeIndex, bool[] value,
			int count, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetStringArrayVT(int clientId, int attributeIndex, string[] value,
			int count, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetTimeArrayVT(int clientId, int attributeIndex, long[] value,
			int count, long timestamp, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElapsedTimeArrayVT(int clientId, int attributeIndex, long[] value,
			int count, long timestamp, DataQuality dataQuality);


		/// <summary>
		/// Element setters take the element index after the attribute index; there is no float or
		/// array variant, so the managed array overloads loop over single-element calls.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementDouble(int clientId, int attributeIndex, int elementIndex, double value);

		/// <summary>
		/// Called only from the int[] loop and from the boxed-int branch of SetElement(object).
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementInteger(int clientId, int attributeIndex, int elementIndex, int value);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementBoolean(int clientId, int attributeIndex, int elementIndex, bool value);

		[DllImport("ScriptRuntime.dll", CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementString(int clientId, int attributeIndex, int elementIndex, string value);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementTime(int clientId, int attributeIndex, int elementIndex, long value);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementElapsedTime(int clientId, int attributeIndex, int elementIndex, long value);

		/// <summary>
		/// Called both by SetElementAttribute and by the three-int SetElement overload.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetElementAttribute(int clientId, int attributeIndex, int elementIndex, int attributeIndexSource);


		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern DataQuality GetQuality(int clientId, int attributeIndex);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern void SetQuality(int clientId, int attributeIndex, DataQuality dataQuality);

		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern MxStatus GetWriteStatus(int clientId, int attributeIndex);

		/// <summary>
		/// GetValue queries this before choosing a getter.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern DataType GetDataType(int clientId, int attributeIndex);

		/// <summary>
		/// Per-element type query that GetValueElement uses before choosing an element getter.
		/// </summary>
		[DllImport("ScriptRuntime.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern DataType GetDataTypeElement(int clientId, int attributeIndex, int elementIndex);
		#endregion

	}       // End of MxClient Class
}
