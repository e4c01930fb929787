using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ElleLix.QuickScript;
using ElleLix.Scripting;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// One reference a compiled expression or script reads or writes, in the order the compiler
    /// numbered them: the index is the position in this list.
    /// </summary>
    internal struct aaCompiledReference
    {
        public string Name;
        public aaDataSourceType Type;
    }

    /// <summary>
    /// The reference manager the QuickScript compiler asks while it compiles: it numbers every
    /// reference the text names and gives the types of script parameters. The compiler runs in
    /// the script application domain, so this object is marshalled by reference.
    /// </summary>
    internal class aaScriptReferenceManager : MarshalByRefObject, IReferenceManager
    {
        private readonly List<aaCompiledReference> m_references = new List<aaCompiledReference>();
        private readonly IDictionary<string, Type> m_parameterTypes;
        private readonly IScriptable m_contextGraphic;
        private readonly object m_compileContext;
        private readonly string m_defaultPrefix;

        internal aaScriptReferenceManager(IScriptable contextGraphic, object compileContext, IDictionary<string, Type> parameterTypes, string defaultPrefix)
        {
            m_contextGraphic = contextGraphic;
            m_compileContext = compileContext;
            m_parameterTypes = parameterTypes;
            m_defaultPrefix = defaultPrefix;
        }

        internal List<aaCompiledReference> References
        {
            get { return m_references; }
        }

        /// <summary>
        /// The index of the reference; a name seen before (ignoring case) keeps its index.
        /// Attributes are external references, custom properties are the graphic's own,
        /// .NET members are element properties.
        /// </summary>
        public int Add(string referenceString, ReferenceManagerFlags flags, ReferenceType referenceType)
        {
            string name = referenceString ?? string.Empty;
            if (referenceType == ReferenceType.Attribute && !string.IsNullOrEmpty(m_defaultPrefix) && name.IndexOf(':') < 0)
            {
                name = m_defaultPrefix + name;
            }
            for (int i = 0; i < m_references.Count; i++)
            {
                if (string.Equals(m_references[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            aaCompiledReference reference = new aaCompiledReference();
            reference.Name = name;
            switch (referenceType)
            {
                case ReferenceType.CustomProperty:
                    reference.Type = aaDataSourceType.CustomProperty;
                    break;
                case ReferenceType.DotNetProperty:
                case ReferenceType.DotNetField:
                    reference.Type = aaDataSourceType.ElementProperty;
                    break;
                default:
                    reference.Type = aaDataSourceType.ExternalReference;
                    break;
            }
            m_references.Add(reference);
            return m_references.Count - 1;
        }

        public Type GetParameterType(string name)
        {
            Type type;
            if (m_parameterTypes != null && name != null && m_parameterTypes.TryGetValue(name, out type))
            {
                return type;
            }
            return null;
        }

        public ScriptMemberInfo CreateScriptMemberInfo()
        {
            return m_contextGraphic != null ? new ScriptMemberInfo(m_contextGraphic, m_compileContext) : null;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Compiles the expressions and scripts of a graphic through the QuickScript compiler. Each
    /// compile names the references of the text through an aaScriptReferenceManager; the caller
    /// turns them into its data sources.
    /// </summary>
    public class aaExpressionClientScriptCompiler : IDisposable
    {
        private QuickScriptCompiler m_compiler;

        public aaExpressionClientScriptCompiler()
        {
        }

        /// <summary>
        /// Set for InTouch fail-over expressions: their plain tag names are InTouch tags and get
        /// the "intouch:" prefix that routes them to the InTouch data provider.
        /// </summary>
        public bool CompileIntouchExpression { get; set; }

        private QuickScriptCompiler Compiler
        {
            get
            {
                if (m_compiler == null)
                {
                    m_compiler = new QuickScriptCompiler();
                }
                return m_compiler;
            }
        }

        private aaScriptReferenceManager CreateReferenceManager(aaGraphicElement host, aaCompileContext context, IDictionary<string, Type> parameterTypes)
        {
            return new aaScriptReferenceManager(host, context, parameterTypes, CompileIntouchExpression ? "intouch:" : null);
        }

        /// <summary>Compiles an expression; null with the errors when it does not compile.</summary>
        internal IScriptExpression CompileExpression(string text, aaGraphicElement host, aaCompileContext context,
            out List<aaCompiledReference> references, out Type expressionType, out IList errors)
        {
            aaScriptReferenceManager manager = CreateReferenceManager(host, context, null);
            IList libraries;
            IScriptExpression result = null;
            expressionType = null;
            try
            {
                result = ((IExpressionCompiler)Compiler).Compile(text, manager, out expressionType, out libraries, out errors);
            }
            catch (Exception e)
            {
                errors = new ArrayList();
                errors.Add(e.Message);
            }
            references = manager.References;
            if (errors != null && errors.Count > 0)
            {
                result = null;
            }
            return result;
        }

        /// <summary>Compiles a script; null with the errors when it does not compile.</summary>
        internal IClientScript CompileScript(string text, aaGraphicElement host, aaCompileContext context, IDictionary<string, Type> parameterTypes,
            out List<aaCompiledReference> references, out IList libraries, out IList errors)
        {
            aaScriptReferenceManager manager = CreateReferenceManager(host, context, parameterTypes);
            List<string> assemblyLocations = new List<string>();
            assemblyLocations.Add(typeof(aaExpressionClientScriptCompiler).Assembly.Location);
            IClientScript result = null;
            libraries = null;
            try
            {
                result = ((IClientScriptCompiler)Compiler).Compile(text, assemblyLocations, manager, out libraries, out errors);
            }
            catch (Exception e)
            {
                errors = new ArrayList();
                errors.Add(e.Message);
            }
            references = manager.References;
            if (errors != null && errors.Count > 0)
            {
                result = null;
            }
            return result;
        }

        /// <summary>The compiler's errors as one text, one error a line.</summary>
        internal static string JoinErrors(IList errors)
        {
            if (errors == null || errors.Count == 0)
            {
                return string.Empty;
            }
            List<string> lines = new List<string>();
            foreach (object error in errors)
            {
                lines.Add(error is ErrorInfo ? ((ErrorInfo)error).Message : Convert.ToString(error));
            }
            return string.Join(Environment.NewLine, lines.ToArray());
        }

        public void Dispose()
        {
            if (m_compiler != null)
            {
                m_compiler.Dispose();
                m_compiler = null;
            }
        }
    }

    /// <summary>
    /// What a compile pass collects across a graphic: error texts, the custom properties and
    /// script libraries used, the element ids seen, the show-display/symbol animations whose
    /// targets are resolved afterwards, and the compiled binaries of the symbol.
    /// </summary>
    public class aaCompiledData
    {
        private readonly ArrayList m_errors;
        private readonly ArrayList m_attributes = new ArrayList();
        private readonly ArrayList m_libraries = new ArrayList();
        private readonly Dictionary<uint, aaGraphicElement> m_elementIDs = new Dictionary<uint, aaGraphicElement>();
        private readonly ArrayList m_showDisplayAnimations = new ArrayList();
        private readonly ArrayList m_showSymbolAnimations = new ArrayList();

        /// <summary>
        /// collectErrors: whether errors are gathered here. Without a list, animations keep
        /// their errors on the expressions instead.
        /// </summary>
        public aaCompiledData(bool collectErrors)
        {
            m_errors = collectErrors ? new ArrayList() : null;
        }

        public ArrayList Errors { get { return m_errors; } }
        public ArrayList Attributes { get { return m_attributes; } }
        public ArrayList Libraries { get { return m_libraries; } }
        public Dictionary<uint, aaGraphicElement> ElementIDs { get { return m_elementIDs; } }
        public ArrayList ShowDisplayAnimations { get { return m_showDisplayAnimations; } }
        public ArrayList ShowSymbolAnimations { get { return m_showSymbolAnimations; } }
        public aaCompiledBinaries CompiledBinaries { get; set; }

        public void AddErrorString(string error)
        {
            if (m_errors != null && !string.IsNullOrEmpty(error))
            {
                m_errors.Add(error);
            }
        }

        /// <summary>Libraries the compiler reported, each once.</summary>
        internal void AddLibraries(IList libraries)
        {
            if (libraries == null)
            {
                return;
            }
            foreach (object library in libraries)
            {
                string name = Convert.ToString(library);
                if (!string.IsNullOrEmpty(name) && !m_libraries.Contains(name))
                {
                    m_libraries.Add(name);
                }
            }
        }
    }

    /// <summary>
    /// The compiled forms of a symbol's scripts, stored with the symbol: a numbered list of
    /// binary blocks.
    /// </summary>
    public class aaCompiledBinaries : IDisposable
    {
        private List<byte[]> m_binaries = new List<byte[]>();
        private bool m_runtime;

        public int Count
        {
            get { return m_binaries.Count; }
        }

        /// <summary>True when loaded for a running graphic.</summary>
        public bool IsRuntime
        {
            get { return m_runtime; }
        }

        /// <summary>Adds a block and returns its number.</summary>
        public int Add(byte[] binary)
        {
            m_binaries.Add(binary ?? new byte[0]);
            return m_binaries.Count - 1;
        }

        public byte[] Get(int index)
        {
            return index >= 0 && index < m_binaries.Count ? m_binaries[index] : null;
        }

        public void Save(BinaryWriter w)
        {
            w.Write(m_binaries.Count);
            foreach (byte[] binary in m_binaries)
            {
                w.Write(binary.Length);
                w.Write(binary);
            }
        }

        public void Load(BinaryReader r, uint graphicVersion, bool runtime)
        {
            m_runtime = runtime;
            m_binaries.Clear();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int length = r.ReadInt32();
                m_binaries.Add(r.ReadBytes(length));
            }
        }

        public void Dispose()
        {
            m_binaries.Clear();
        }
    }
}
