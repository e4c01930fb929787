using System;
using System.IO;
using System.Reflection;

namespace ElleLix.Scripting
{
	/// <summary>
	/// ReferenceManagerFlags.
	/// </summary>
	public enum ReferenceManagerFlags
	{
		/// <summary>
		/// Read is 0, so the enum has no bit-flag semantics despite its name. Values are distinct,
		/// not combinable.
		/// </summary>
		Read = 0,
		Write = 1,
		WriteStatus = 2
	};

	/// <summary>
	/// ReferenceType.
	/// </summary>
	public enum ReferenceType
	{
		Attribute = 0,
		CustomProperty = 1,
		DotNetProperty = 2,
		DotNetField = 3
	};

	/// <summary>
	/// Provides script access to symbol data.
	/// </summary>
	public interface IReferenceManager
	{
		/// <summary>
		/// Creates a new entry or retrieves an existing entry index.
		/// </summary>
		/// <remarks>
		/// The referenceString is the graphic hierarchical name, and it is
		/// not a full data reference.
		/// </remarks>
		int Add( string referenceString, ReferenceManagerFlags flags, ReferenceType referenceType);
		
		/// <summary>
		/// Gets the Type of the indicated variable.
		/// </summary>
		Type GetParameterType(string name);

		/// <summary>
		/// Creates a new ScriptMemberInfo object. 
		/// </summary>
		/// <returns>An object that keeps track of scriptable member information.</returns>
		/// <remarks>This ScriptMemberInfo is Context
		/// information, and an instance of one should be created when the script is checked.</remarks>
		ScriptMemberInfo CreateScriptMemberInfo();
	}
	
	/// <summary>
	/// Provides script access to symbol data.
	/// </summary>
	public interface IReferenceManager2 : IReferenceManager
	{
        /// <summary>
        /// Fixes badly formed references.
        /// </summary>
        /// <param name="memberInfo">Dependency information.</param>
        /// <returns>Member information.</returns>
		MemberInfo FixupMember(MemberInfo memberInfo);
     }

	/// <summary>
	/// Provides runtime access to script data.
	/// </summary>
	public interface IReferenceManagerRuntime
	{
		/// <summary>
		/// Retrieves the ValueAndQuality for a reference.
		/// </summary>
		/// <param name="index">Reference index.</param>
		/// <returns>The ValueAndQuality for the indexed reference.</returns>
		/// <remarks>If the reference is bound to an array, <paramref name="elementIndex"/> specifies the array element.</remarks>
		ValueAndQuality GetValueAndQuality(int index, int elementIndex);

        /// <summary>
        /// Returns the graphic the running script belongs to.
        /// </summary>
        IScriptable GetContextGraphic();
        
		/// <summary>
		/// Writes the ValueAndQuality for a reference.
		/// </summary>
		/// <param name="index">Reference index.</param>
		/// <param name="elementIndex">For array references, the instance to write to.</param>
		/// <param name="value">Value to write to the reference.</param>
		/// <param name="quality">Quality of the value to write to the reference.</param>
		/// <remarks>If the reference is bound to an array, <paramref name="elementIndex"/> specifies the array element.</remarks>
		void WriteValueAndQuality(int index, int elementIndex, object value, DataQuality quality);
	
		/// <summary>
		/// Retrieves the write status of a reference.
		/// </summary>
		/// <param name="index">Reference index.</param>
		/// <returns>Write status of the reference.</returns>
		MxStatus GetWriteStatus(int index);
		
		/// <summary>
		/// Binds a String reference to the manager runtime.
		/// </summary>
		/// <param name="index">Reference index.</param>
		/// <param name="referenceString">The reference string.</param>
		/// <remarks>Typically, the reference string hierarchical name followed by the attribute name.</remarks>
		void BindTo(int index, string referenceString );

		/// <summary>
		/// Gets the value of a custom or script parameter.
		/// </summary>
		object GetParameterValue(String name);
		
		/// <summary>
		/// Gets the compile context object.
		/// </summary>
		object CompileContext { get; }
	}

	/// <summary>
	/// Provides runtime access to script data.
	/// </summary>
	public interface IReferenceManagerRuntime2 : IReferenceManagerRuntime
	{
		/// <summary>
		/// Assign an explicit timestamp when writing a reference.
		/// </summary>
		/// <param name="index">Reference index.</param>
		/// <param name="elementIndex">For array reference, index to write to.</param>
		/// <param name="value">Value to write.</param>
		/// <param name="timestamp">Timestamp to apply.</param>
		/// <param name="quality">Quality to apply to the value.</param>
		/// <remarks>If the reference is bound to an array, <paramref name="elementIndex"/> specifies the array element.</remarks>
		void WriteValueAndTimeAndQuality(int index, int elementIndex, object value, DateTime timestamp, DataQuality quality);
	}

	/// <summary>
	/// Represents a top level executable script expression.
	/// </summary>
	public interface IScriptExpression
	{
        /// <summary>
        /// Gets the simple reference flag for target.
        /// </summary>
        bool IsSimpleReference { get; }

        /// <summary>
        /// Evaluates the expression.
        /// </summary>
        /// <param name="referenceManagerRuntime">Run-time context for expression evaluation.</param>
        /// <returns>The results of the evaluation.</returns>
        /// <exception cref="QuickScript.Runtime.QuickException"></exception>
        ValueAndQuality Evaluate(IReferenceManagerRuntime referenceManagerRuntime);

        /// <summary>Gets whether this is a constant expression.</summary>
        /// <returns>True if this is a constant expression.</returns>
        bool IsConstant { get; }

		/// <summary>
		/// Saves the compiled expression to a BinaryWriter.
		/// </summary>
		/// <param name="binaryWriter">BinaryWriter to use to write the compiled expression.</param>
		void Save( BinaryWriter binaryWriter );
	}

	/// <summary>Represents a script.</summary>
	public interface IClientScript {
        /// <summary>
        /// Track state.
        /// </summary>
        /// <param name="referenceManagerRuntime">Reference manager runtime.</param>
        /// <param name="timeOutMilliseconds">Change state transition time.</param>
        void Run( IReferenceManagerRuntime referenceManagerRuntime, int timeOutMilliseconds );

		/// <summary>Saves the compiled script to a BinaryWriter.</summary>
		/// <param name="binaryWriter">BinaryWriter to use to write the compiled script.</param>
		/// <returns>This method does not return a value.</returns>
		void Save( BinaryWriter binaryWriter );
	}

	/// <summary>Represents a script statement.</summary>
	internal interface IScriptStatement
	{
		/// <summary>
		/// Statements run against the shared runtime context and are persisted through the same
		/// BinaryWriter as the script that holds them.
		/// </summary>
		void Run( ElleLix.QuickScript.RuntimeContext context );
		void Save( BinaryWriter binaryWriter );
	}
}
