using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace ElleLix.Scripting
{
    /// <summary>
    /// Enables a script host to expose a construct for debugging.
    /// </summary>
    public interface IScriptable
    {
        /// <summary>
        /// Determines if member is safe to invoke.
        /// </summary>
        /// <param name="mi">Script member to evaluate.</param>
        /// <param name="contextObject">Graphic containing the member.</param>
        bool IsScriptable(MemberInfo mi, IScriptable contextObject);

        /// <summary>
        /// Exposes inner control for debugging.
        /// </summary>
        object InnerControl { get; }

        /// <summary>
        /// Retrieves a reference to a graphic embedded in a container.
        /// </summary>
        /// <param name="name">Name of the embedded symbol.</param>
        /// <returns>Reference to embedded symbol.</returns>
        IScriptable GetEmbeddedGraphic( string name, object compileContext);

        /// <summary>Retrieves the type for a custom property.</summary>
        /// <param name="name">Name of the custom property.</param>
        /// <param name="contextObject">Graphic containing the custom property.</param>
        /// <returns>The custom property type.</returns>
        System.Type GetCustomPropertyType( string name, IScriptable contextObject, object compileContext );

        /// <summary>Retrieves the value of a custom property.</summary>
        /// <param name="name">Name of the custom property.</param>
        /// <returns>ValueAndQuality of the custom property.</returns>
        ValueAndQuality GetCustomProperty( string name );

        /// <summary>Sets the value of the custom property.</summary>
        /// <param name="name">Name of the custom property.</param>
        /// <param name="vq">New ValueAndQuality.</param>
        void SetCustomProperty( string name, ValueAndQuality vq );

        /// <summary>
        /// Type of the inner control. ScriptMemberInfo uses its assembly location for the
        /// compiler's references.
        /// </summary>
        System.Type InnerControlType { get; }
        /// <summary>
        /// The name of this graphic relative to its containing graphic.
        /// </summary>
        string HierarchicalNameRelativeToGraphic { get; }
    }

    /// <summary>
    /// Enables a script host to expose a construct for debugging.
    /// </summary>
    public interface IScriptable2 : IScriptable
    {
        /// <summary>
        /// Custom property access accepts a callerContext object.
        /// </summary>
        /// <param name="name">Name of the custom property.</param>
        ValueAndQuality GetCustomProperty(string name, object callerContext);

        /// <summary>
        /// Custom property access accepts a callerContext object.
        /// </summary>
        /// <param name="name">Name of the custom property.</param>
        /// <param name="vq">The new ValueAndQuality.</param>
        /// <param name="callerContex">Calling context.</param>
        void SetCustomProperty(string name, ValueAndQuality vq, object callerContex);

        /// <summary>
        /// Updates a custom property with a specific value and FileTime
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        /// <param name="time">Timestamp.</param>
        void SetCustomPropertyValueAndTime(string name, object value, DateTime time);

        /// <summary>
        /// Lets the host run a method call itself. The compile context is passed through so the
        /// call can be resolved against the right graphic.
        /// </summary>
        object InvokeMethod(MethodInfo methodInfo, object[] parameters, object compileContext);
    }

    /// <summary>
    /// Executes static analysis on binary script. Returns a Script interface to run the script.
    /// </summary>
    public interface IClientScriptCompiler
    {
        /// <summary>Compiles script.</summary>
        /// <param name="scriptText">Text of the script.</param>
        /// <param name="referenceManager">Provides a mapping from name to index.</param>
        /// <returns>The compiled script.</returns>
        IClientScript Compile( string scriptText, List<string> graphicAssemblyLocations, 
            IReferenceManager referenceManager, out IList libraries , out IList errors);
    }

    /// <summary>Executes static analysis on binary expression. Returns a Script interface to run the expression.</summary>
    public interface IExpressionCompiler
    {
        /// <summary>Compile expression</summary>
        /// <param name="expressionText">Expression text.</param>
        /// <param name="referenceManager">Expression reference manager.</param>
        /// <param name="expressionType">Return type of <see cref="IScriptExpression"/>.</param>
        /// <param name="libraries">Supported user libraries.</param>
        /// <param name="errors">Compiler errors.</param>
        IScriptExpression Compile( string expressionText, IReferenceManager referenceManager, out Type expressionType, out IList libraries, out IList errors );
    }
}
