/*
 * Serves as a minimal script host for the QuickScript tests. Tags live in a table whose index is
 * the position of the name in Names. Writes are stored and also logged as text, and event
 * parameters are kept by name. The compile helpers build expressions or client scripts against
 * this host, and most other members answer with null, an empty value or nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ElleLix.QuickScript;
using ElleLix.Scripting;

namespace Tests.QuickScript
{
    /// <summary>A script host: a tag table by index, recording writes, and the script's control.</summary>
    public class Host : MarshalByRefObject, IReferenceManager, IReferenceManagerRuntime, IScriptable
    {
        /// <summary>
        /// A tag's index is its position here; Add never inserts a name twice, so indexes stay
        /// stable once assigned.
        /// </summary>
        public readonly List<string> Names = new List<string>();
        /// <summary>
        /// Tag lookups ignore case, so Tank.Level and tank.level share one value.
        /// </summary>
        public readonly Dictionary<string, ValueAndQuality> Tags = new Dictionary<string, ValueAndQuality>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Each write is logged as name=value followed by the quality as an integer, e.g.
        /// Tank.Level=20 0.
        /// </summary>
        public readonly List<string> Writes = new List<string>();
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        /// <summary>
        /// Returns the existing index for a known name, otherwise appends it; flags and type are
        /// ignored.
        /// </summary>
        public int Add(string name, ReferenceManagerFlags flags, ReferenceType type)
        {
            if (!Names.Contains(name)) Names.Add(name);
            return Names.IndexOf(name);
        }
        /// <summary>
        /// Known parameters are typed as object; unknown names give null.
        /// </summary>
        public Type GetParameterType(string name) { return Parameters.ContainsKey(name) ? typeof(object) : null; }
        public ScriptMemberInfo CreateScriptMemberInfo() { return new ScriptMemberInfo(this, null); }
        /// <summary>
        /// The element argument is ignored; a tag never written gives null.
        /// </summary>
        public ValueAndQuality GetValueAndQuality(int index, int element)
        {
            ValueAndQuality vq;
            return Tags.TryGetValue(Names[index], out vq) ? vq : null;
        }
        public IScriptable GetContextGraphic() { return this; }
        /// <summary>
        /// Stores the value for later reads and appends a log line; the element argument is
        /// ignored.
        /// </summary>
        public void WriteValueAndQuality(int index, int element, object value, DataQuality quality)
        {
            Tags[Names[index]] = new ValueAndQuality(value, quality);
            Writes.Add(Names[index] + "=" + value + " " + (int)quality);
        }
        public MxStatus GetWriteStatus(int index) { return default(MxStatus); }
        public void BindTo(int index, string name) { }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a name never added to Parameters.
        /// </summary>
        public object GetParameterValue(string name) { return Parameters[name]; }
        public object CompileContext { get { return null; } }
        public bool IsScriptable(MemberInfo mi, IScriptable contextObject) { return true; }
        public object InnerControl { get { return null; } }
        public IScriptable GetEmbeddedGraphic(string name, object compileContext) { return null; }
        public Type GetCustomPropertyType(string name, IScriptable contextObject, object compileContext) { return null; }
        public ValueAndQuality GetCustomProperty(string name) { return null; }
        public void SetCustomProperty(string name, ValueAndQuality vq) { }
        public Type InnerControlType { get { return null; } }
        public string HierarchicalNameRelativeToGraphic { get { return ""; } }

        /// <summary>
        /// Compiles an expression against the given reference manager, discarding the result type
        /// and library list and passing back the errors.
        /// </summary>
        public static IScriptExpression Expression(string text, IReferenceManager rm, out IList errors)
        {
            Type type;
            IList libraries;
            return ((IExpressionCompiler)new QuickScriptCompiler()).Compile(text, rm, out type, out libraries, out errors);
        }

        /// <summary>
        /// Compiles a client script against this host with an empty list as the second argument,
        /// and throws with the first error's message so a bad script fails the test at once.
        /// </summary>
        public IClientScript Script(string text)
        {
            IList libraries, errors;
            IClientScript script = ((IClientScriptCompiler)new QuickScriptCompiler()).Compile(text, new List<string>(), this, out libraries, out errors);
            if (errors.Count > 0) throw new Exception(((ErrorInfo)errors[0]).Message);
            return script;
        }
    }
}
