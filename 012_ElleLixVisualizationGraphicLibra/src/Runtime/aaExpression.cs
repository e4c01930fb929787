/*
 * Holds one configured expression text and turns it into a value source for animations. Compile
 * classifies the text: literals and scripts without references become constants, a text that is
 * just one reference becomes a Reference, and anything else keeps a compiled script whose
 * references become aaDataSource entries. Three arrays (reference IDs, value status, values) run
 * parallel to that list and are resized by AllocateDataSourceArrays. At run time Startup resets
 * the values, UpdateValue stores each delivered source value and EvaluateExpression recomputes
 * once all have arrived, setting m_expressionValueChanged. The script reads and writes sources
 * through the IReferenceManagerRuntime members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Scripting;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The kind of an expression as compile finds it. Each file names the kinds in its own words;
    /// names that mean one kind share its value. A constant has no data sources and is evaluated
    /// once; a reference is one data source whose value is the expression's value; an expression
    /// computes its value from its data sources. Files test two of the subscribed names in one
    /// switch, so references and expressions keep two values.
    /// </summary>
    public enum aaExpressionType
    {
        /// <summary>
        /// A new expression starts here, and a failed compile returns to it.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Load casts the stored int back, so text saved under any alias of 1 reads back as
        /// Constant, which IsConstant and Save test for.
        /// </summary>
        Constant = 1,
        Value = Constant,
        HardCoded = Constant,
        ActualValue = Constant,
        String = Constant,
        Integer = Constant,
        ScriptExpression = Constant,

        /// <summary>
        /// WriteToReference, IsAttributeReference and IsCustomPropertyReference all require this
        /// kind together with exactly one data source.
        /// </summary>
        Reference = 2,
        DataReference = Reference,
        Ref = Reference,
        TagReference = Reference,
        AttributeReference = Reference,
        TimeBased = Reference,
        ColorAnimation = Reference,
        Client = Reference,

        /// <summary>
        /// NeedsCompile stays true for this kind while no compiled script is held.
        /// </summary>
        Expression = 3,
        ExternalReference = Expression,
        Float = Expression,
        QualifiedRef = Expression,
        ExpressionValue = Expression,
        StaticReferencesOnly = Expression,
        Animation = Expression,
        WatTDExpressionOrReference = Expression,
    }

    /// <summary>
    /// An expression of an animation, a trigger or a custom property. Compile turns its text
    /// into a constant, a single reference or a compiled QuickScript expression and lists the
    /// references as data sources. At run time the subscription manager delivers the data
    /// sources' values (UpdateValue); the expression re-evaluates and flags a changed value.
    /// </summary>
    public class aaExpression : aaDisposable, ISubscriberClient, IExpressionDataChange, IExpression, IReferenceManagerRuntime, ICloneable
    {
        /// <summary>
        /// Matches a dotted name that is not preceded by a word character, a dot, a quote or '$':
        /// an identifier, an optional ":part", then one or more ".part" segments. In
        /// "Obj:Tank.Level &gt; 5" it matches "Obj:Tank.Level"; a bare name such as "Level" or a
        /// number such as "1.5" is not matched.
        /// </summary>
        private static readonly Regex s_referencePattern = new Regex(@"(?<![\w.""$])([A-Za-z_$][\w$]*(?::[\w$]+)?(?:\.[\w$\[\]]+)+)", RegexOptions.Compiled);

        /// <summary>
        /// Kept as typed; Compile works on a trimmed copy.
        /// </summary>
        protected string m_expressionString = string.Empty;
        protected aaExpressionType m_expressionType = aaExpressionType.Undefined;
        private aaExpressionType m_expectedExpressionType = aaExpressionType.Undefined;
        private bool m_expectedExpressionOrReference;
        private bool m_allowEmpty;
        private bool m_arrayExpected;
        private bool m_compiled;
        /// <summary>
        /// -1 until assigned; Clone resets the copy to -1.
        /// </summary>
        private int m_id = -1;
        private aaCompileContext m_compilerContext = aaCompileContext.Unknown;
        private string m_errorString = string.Empty;

        /// <summary>
        /// Data sources in the compiler's reference order; position i here is position i in the
        /// three parallel arrays.
        /// </summary>
        internal ArrayList m_dataSourceList = new ArrayList();
        /// <summary>
        /// A -1 entry means no reference ID has been assigned.
        /// </summary>
        private int[] m_dataSourceReferenceIDs = new int[0];
        /// <summary>
        /// Has at least one slot even when there are no data sources (AllocateDataSourceArrays uses
        /// Math.Max).
        /// </summary>
        private aaDataValueStatus[] m_dataSourceValueStatus = new aaDataValueStatus[1];
        /// <summary>
        /// A null slot means that source has not delivered since the last reset, and evaluation
        /// waits for it.
        /// </summary>
        private aaData[] m_dataSourceValues = new aaData[0];

        /// <summary>
        /// The current value; CurrentValue falls back to the constant while this is null or empty.
        /// </summary>
        public aaData m_expressionValue = new aaData();
        /// <summary>
        /// Holds the literal or once-evaluated value of a constant; for an empty text it is the
        /// default the owner put here.
        /// </summary>
        public aaData m_constantExpressionValue = new aaData();
        /// <summary>
        /// Set by SetConstant, by ResetValues for constants and by EvaluateExpression on a change;
        /// ResetValues clears it for other kinds, and consumers clear it once they have applied the
        /// value.
        /// </summary>
        public bool m_expressionValueChanged;
        internal aaDataType m_expectedDataType = aaDataType.None;
        /// <summary>
        /// Quality of the last script evaluation; stays Good for constants and for single
        /// references copied without a script.
        /// </summary>
        private DataQuality m_evaluatedQuality = DataQuality.Good;

        /// <summary>
        /// Null for literal constants, before compile, after a failed compile and after Load.
        /// </summary>
        internal IScriptExpression m_scriptExpression;
        private aaGraphicElement m_owningElement;
        private aaGraphicContainer m_parentContainer;
        private aaGraphicContainer m_owningContainer;
        private string m_owningObject = string.Empty;
        /// <summary>The animation that named this expression when its references were gathered.</summary>
        private string m_animationName = string.Empty;
        internal aaDataSubscriptionManager m_subscriptionManager;
        /// <summary>
        /// Filled by SubstituteReferenceWithoutCommit and emptied by CommitReferenceSubstitution.
        /// </summary>
        private readonly List<aaReferenceStruct> m_substitutionList = new List<aaReferenceStruct>();

        public aaExpression()
        {
        }

        /// <summary>An expression over given data sources, fed by whoever subscribes it.</summary>
        public aaExpression(ArrayList dataSources)
        {
            // Items that are not aaDataSource are skipped.
            if (dataSources != null)
            {
                foreach (object source in dataSources)
                {
                    if (source is aaDataSource)
                    {
                        m_dataSourceList.Add(source);
                    }
                }
            }
            AllocateDataSourceArrays();
            // One source makes a Reference marked compiled, so Startup does not try to compile its
            // empty text; any other count leaves the kind Undefined and uncompiled.
            if (m_dataSourceList.Count == 1)
            {
                m_expressionType = aaExpressionType.Reference;
                m_compiled = true;
            }
        }

        public aaExpression(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            Load(r, graphicVersion, compiledBinaries);
        }

        #region Configuration
        public string ExpressionString
        {
            get { return m_expressionString; }
            set
            {
                // Null becomes empty. Only a real change drops the compiled form, so assigning the
                // same text keeps the compile result.
                string text = value ?? string.Empty;
                if (text != m_expressionString)
                {
                    m_expressionString = text;
                    m_compiled = false;
                    m_scriptExpression = null;
                }
            }
        }

        public aaExpressionType ExpressionType
        {
            get { return m_expressionType; }
            set { m_expressionType = value; }
        }

        /// <summary>What the owner expects the text to be, such as a reference or a number.</summary>
        public aaExpressionType ExpectedExpressionType
        {
            get { return m_expectedExpressionType; }
            set { m_expectedExpressionType = value; }
        }

        /// <summary>The text may be a whole expression or a single reference.</summary>
        public bool ExpectedExpressionOrReference
        {
            get { return m_expectedExpressionOrReference; }
            set { m_expectedExpressionOrReference = value; }
        }

        /// <summary>An empty text compiles to an empty constant instead of an error.</summary>
        public bool AllowEmpty
        {
            get { return m_allowEmpty; }
            set { m_allowEmpty = value; }
        }

        public bool ArrayExpected
        {
            get { return m_arrayExpected; }
            set { m_arrayExpected = value; }
        }

        /// <summary>The subscription manager's id for this expression; -1 until subscribed.</summary>
        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public aaCompileContext CompilerContext
        {
            get { return m_compilerContext; }
            set { m_compilerContext = value; }
        }

        public string ErrorString
        {
            get { return m_errorString; }
            set { m_errorString = value ?? string.Empty; }
        }

        public bool HasError
        {
            // Any non-empty error text counts, whether it came from compile, evaluation or an
            // assignment.
            get { return m_errorString.Length > 0; }
        }

        public aaGraphicElement OwningElement
        {
            get { return m_owningElement; }
        }

        public string OwningElementName
        {
            get { return m_owningElement != null ? m_owningElement.Name : string.Empty; }
        }

        public bool IsConstant
        {
            get { return m_expressionType == aaExpressionType.Constant; }
        }

        public bool IsExpression
        {
            get { return m_expressionType == aaExpressionType.Expression; }
        }

        public bool HasExternalDataSources
        {
            // Counts every data source, custom properties included.
            get { return m_dataSourceList != null && m_dataSourceList.Count > 0; }
        }

        public int[] DataSourceReferenceIDs
        {
            get { return m_dataSourceReferenceIDs; }
        }

        public aaDataValueStatus[] DataSourceValueStatus
        {
            get { return m_dataSourceValueStatus; }
        }

        public aaData[] DataSourceValues
        {
            get { return m_dataSourceValues; }
        }

        internal aaDataSource[] m_dataSourceArray
        {
            get { return (aaDataSource[])m_dataSourceList.ToArray(typeof(aaDataSource)); }
        }

        public int ExpressionValueAsInt32
        {
            get { return CurrentValue.Integer; }
        }

        public float ExpressionValueAsFloat
        {
            get { return CurrentValue.Float; }
        }

        public string ExpressionValueAsString
        {
            get { return CurrentValue.String; }
        }

        public DateTime ExpressionValueAsDateTime
        {
            get { return CurrentValue.Time; }
        }

        /// <summary>The evaluated value, or the constant before any evaluation.</summary>
        private aaData CurrentValue
        {
            get
            {
                // A constant, or an expression before its first evaluation, returns the constant
                // value; for example before any delivery it returns the default the owner set.
                if (m_expressionType == aaExpressionType.Constant || m_expressionValue == null || m_expressionValue.IsEmpty)
                {
                    return m_constantExpressionValue;
                }
                return m_expressionValue;
            }
        }

        internal void SetOwningElement(aaGraphicElement element)
        {
            m_owningElement = element;
        }

        internal void ResetDataSourceArrays()
        {
            AllocateDataSourceArrays();
        }

        /// <summary>
        /// Rebuilds all three arrays, which drops every value, status and reference ID.
        /// </summary>
        private void AllocateDataSourceArrays()
        {
            int count = m_dataSourceList.Count;
            m_dataSourceReferenceIDs = new int[count];
            // With 0 sources this gives 0 IDs, 1 status slot and 0 values.
            m_dataSourceValueStatus = new aaDataValueStatus[Math.Max(count, 1)];
            m_dataSourceValues = new aaData[count];
            for (int i = 0; i < count; i++)
            {
                // Each ID starts at -1, the unassigned marker.
                m_dataSourceReferenceIDs[i] = -1;
            }
        }
        #endregion

        #region Compile
        /// <summary>
        /// Compiles the text. Literals (numbers, true/false, quoted text, and dates where a
        /// constant is expected) become constants; anything else goes to the QuickScript
        /// compiler, whose references become the data sources. A text that is exactly one
        /// reference is a reference; one without references is evaluated once into a constant.
        /// </summary>
        public virtual bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompileContext context,
            bool ignoreConstants, aaCompiledData compiledData, out string error)
        {
            // Error, script and data sources are reset before anything else, so a failed compile
            // leaves no earlier sources behind.
            error = string.Empty;
            m_compilerContext = context;
            if (hostingElement != null)
            {
                // A null hosting element keeps the owner set earlier.
                m_owningElement = hostingElement;
            }
            m_errorString = string.Empty;
            m_scriptExpression = null;
            m_dataSourceList.Clear();

            string text = m_expressionString.Trim();
            object literal;
            if (text.Length == 0)
            {
                // An empty text keeps the default value its owner set on the constant.
                m_expressionType = aaExpressionType.Constant;
                m_compiled = true;
                // The arrays below are sized to the just-cleared list, so they come out empty.
                m_expressionValue = m_constantExpressionValue.Clone();
                AllocateDataSourceArrays();
                // The expression is still a compiled constant when this fails; only the error is
                // reported.
                if (!m_allowEmpty)
                {
                    error = aaGraphicLibraryResource.GetString("Animation.NoExpression");
                    m_errorString = error;
                    return false;
                }
                return true;
            }
            // Literals are handled without creating or calling a compiler.
            if (TryParseLiteral(text, out literal))
            {
                SetConstant(literal);
                return true;
            }

            // A compiler made here is disposed in finally; one passed in by the caller is left
            // open.
            bool ownCompiler = compiler == null;
            if (ownCompiler)
            {
                compiler = new aaExpressionClientScriptCompiler();
            }
            try
            {
                List<aaCompiledReference> references;
                Type resultType;
                IList errors;
                IScriptExpression compiled = compiler.CompileExpression(text, hostingElement, context, out references, out resultType, out errors);
                if (compiled == null)
                {
                    // The compiler's errors are joined; if they give no text a generic message is
                    // used.
                    error = aaExpressionClientScriptCompiler.JoinErrors(errors);
                    if (error.Length == 0)
                    {
                        error = string.Format("Expression \"{0}\" does not compile.", text);
                    }
                    m_errorString = error;
                    m_compiled = false;
                    // Undefined and uncompiled, so NeedsCompile makes the next full Startup try
                    // again.
                    m_expressionType = aaExpressionType.Undefined;
                    AllocateDataSourceArrays();
                    return false;
                }
                for (int i = 0; i < references.Count; i++)
                {
                    // Source i is references[i], keeping the list and the parallel arrays in the
                    // compiler's order.
                    m_dataSourceList.Add(new aaDataSource(references[i].Name, references[i].Type, i));
                }
                AllocateDataSourceArrays();
                m_scriptExpression = compiled;
                m_compiled = true;
                if (references.Count == 0)
                {
                    // A script without references is run once now, with this object as its
                    // runtime, and kept as a constant; a null result gives an empty constant.
                    ValueAndQuality result = compiled.Evaluate(this);
                    SetConstant(result != null ? result.Value : null);
                }
                else if (references.Count == 1 && IsSameReference(text, references[0].Name))
                {
                    m_expressionType = aaExpressionType.Reference;
                }
                else
                {
                    m_expressionType = aaExpressionType.Expression;
                }
                if (compiledData != null)
                {
                    foreach (aaCompiledReference reference in references)
                    {
                        // Each custom property reference is added to the compiled attributes once.
                        if (reference.Type == aaDataSourceType.CustomProperty && !compiledData.Attributes.Contains(reference.Name))
                        {
                            compiledData.Attributes.Add(reference.Name);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // A compiler exception is reported through error and m_errorString like a compile
                // failure.
                error = e.Message;
                m_errorString = error;
                return false;
            }
            finally
            {
                if (ownCompiler)
                {
                    compiler.Dispose();
                }
            }
        }

        private static bool IsSameReference(string text, string referenceName)
        {
            // The part before ':' is dropped from the compiled name only when the text has no ':'
            // itself, so the text "Tank.Level" matches the name "Obj:Tank.Level"; case and
            // surrounding spaces are ignored.
            string name = referenceName;
            int prefix = name.IndexOf(':');
            if (prefix >= 0 && text.IndexOf(':') < 0)
            {
                name = name.Substring(prefix + 1);
            }
            return string.Equals(text.Trim(), name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Numbers, true/false, quoted text; dates and other text where a constant is expected.</summary>
        private bool TryParseLiteral(string text, out object value)
        {
            double number;
            // Invariant culture, no thousands separators: "42" gives int 42, "3.5" gives double
            // 3.5, "1e3" gives double 1000, and "3000000000" gives a double because it does not
            // fit an int.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                int integer;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                {
                    value = integer;
                }
                else
                {
                    value = number;
                }
                return true;
            }
            // Case is ignored, so "TRUE" gives true.
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
            {
                value = string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
                return true;
            }
            // Only one quoted run counts: "\"abc\"" gives abc, while "\"a\" + \"b\"" has an inner
            // quote and goes to the compiler.
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' && text.IndexOf('"', 1) == text.Length - 1)
            {
                value = text.Substring(1, text.Length - 2);
                return true;
            }
            DateTime date;
            // Dates are accepted only where a constant or a time is expected; they are parsed with
            // the user culture but kept as the original text.
            if ((m_expectedExpressionType == aaExpressionType.Constant || m_expectedDataType == aaDataType.Time) &&
                DateTime.TryParse(text, aaData.UserDefaultCultureInfo, DateTimeStyles.None, out date))
            {
                value = text;
                return true;
            }
            value = null;
            return false;
        }

        private void SetConstant(object value)
        {
            // The evaluated value is a clone, so changes to it leave the constant intact. The
            // changed flag is set so the first Evaluate reports Updated. The arrays are sized to
            // whatever data source list remains.
            m_expressionType = aaExpressionType.Constant;
            m_compiled = true;
            m_constantExpressionValue = new aaData(value);
            m_expressionValue = m_constantExpressionValue.Clone();
            m_expressionValueChanged = true;
            AllocateDataSourceArrays();
        }

        /// <summary>Makes the expression a constant of the given value, without compiling.</summary>
        internal void SetCompiledConstant(object value)
        {
            // Clearing first makes SetConstant allocate empty arrays.
            m_scriptExpression = null;
            m_dataSourceList.Clear();
            SetConstant(value);
            // Set directly rather than through ExpressionString, so the expression stays compiled;
            // 2.5 is stored as "2.5" and null as "".
            m_expressionString = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Makes sure a compiled form exists before the expression is fed: one compiled earlier
        /// is kept, otherwise the text is compiled against the owning element.
        /// </summary>
        internal void SetScriptExpression()
        {
            // Compiles only uncompiled, non-empty text; the result is ignored, and any failure is
            // left in m_errorString by Compile.
            if (!m_compiled && m_expressionString.Length > 0)
            {
                string error;
                Compile(null, m_owningElement, m_compilerContext, false, null, out error);
            }
        }
        #endregion

        #region Runtime
        /// <summary>Starts a free-standing expression whose data sources are set up already.</summary>
        internal void Startup()
        {
            // Records no manager or containers and never compiles; only the values are reset.
            ResetValues();
        }

        internal void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer, aaGraphicContainer p_aaOwningContainer)
        {
            // Passes the current owner, so the owning element is kept.
            Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, m_owningElement, string.Empty);
        }

        internal void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer, aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement)
        {
            Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, string.Empty);
        }

        /// <summary>
        /// Records where the expression runs, compiles it if it was loaded without its compiled
        /// form, and resets the values: a constant holds its value as new, everything else waits
        /// for its data sources.
        /// </summary>
        internal virtual void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            m_subscriptionManager = p_aaSubscriptionManager;
            m_parentContainer = p_aaParentContainer;
            m_owningContainer = p_aaOwningContainer;
            if (p_aaOwningElement != null)
            {
                m_owningElement = p_aaOwningElement;
            }
            // Null becomes empty.
            m_owningObject = p_owningObject ?? string.Empty;
            if (NeedsCompile)
            {
                // Forces the guard in SetScriptExpression to pass, including for an Expression
                // marked compiled that has lost its script.
                m_compiled = false;
                SetScriptExpression();
            }
            // Resets after compiling, so the value arrays match the new data source list.
            ResetValues();
        }

        /// <summary>True while the text has no compiled form to run on.</summary>
        protected virtual bool NeedsCompile
        {
            // A Constant or Reference runs without a script; only an Expression needs one.
            get { return !m_compiled || (m_expressionType == aaExpressionType.Expression && m_scriptExpression == null); }
        }

        private void ResetValues()
        {
            // Reallocated only when the sizes differ; otherwise reference IDs and statuses are
            // kept and only the values are cleared.
            if (m_dataSourceValues == null || m_dataSourceValues.Length != m_dataSourceList.Count)
            {
                AllocateDataSourceArrays();
            }
            for (int i = 0; i < m_dataSourceValues.Length; i++)
            {
                m_dataSourceValues[i] = null;
            }
            // A constant is live and flagged at once; other kinds stay empty and unflagged until
            // every source has delivered.
            if (m_expressionType == aaExpressionType.Constant)
            {
                m_expressionValue = m_constantExpressionValue.Clone();
                m_expressionValueChanged = true;
            }
            else
            {
                m_expressionValue = new aaData();
                m_expressionValueChanged = false;
            }
        }

        /// <summary>
        /// Takes the new value of one data source, when the expression reads it, and evaluates.
        /// Updated: the expression's value changed; UpdatedStatus: only the quality or status
        /// of a source changed; Error: the evaluation failed.
        /// </summary>
        public virtual aaDataValueUpdateStatus UpdateValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality,
            ref aaDataStatus p_mxStatus, ref string p_description)
        {
            bool statusChanged = false;
            bool found = false;
            // Every entry is checked, so if two entries share the ID, both slots are updated.
            for (int i = 0; i < m_dataSourceList.Count; i++)
            {
                aaDataSource source = (aaDataSource)m_dataSourceList[i];
                if (source.m_dataSourceID != p_dataSourceID)
                {
                    continue;
                }
                found = true;
                aaDataValueStatus status = m_dataSourceValueStatus[i];
                if (status == null)
                {
                    status = m_dataSourceValueStatus[i] = new aaDataValueStatus();
                }
                // -1 marks no quality yet, so a source's first delivery counts as a status change;
                // a null incoming quality is taken as good.
                short oldQuality = status.Quality != null ? (short)status.Quality.Quality : (short)-1;
                short newQuality = p_quality != null ? (short)p_quality.Quality : (short)OpcQualityMask.QualityGood;
                if (oldQuality != newQuality || status.Status.Category != p_mxStatus.Category || m_dataSourceValues[i] == null)
                {
                    statusChanged = true;
                }
                status.Quality = new aaQuality(newQuality);
                status.Status = p_mxStatus;
                status.m_extendedErrors = aaDataValueExtendedErrors.None;
                // The value is cloned, so the caller's object can change later without effect
                // here; a null value is stored as an empty aaData and still counts as delivered.
                m_dataSourceValues[i] = p_Value != null ? p_Value.Clone() : new aaData();
            }
            if (!found)
            {
                // An ID this expression does not own causes no evaluation.
                return aaDataValueUpdateStatus.NoChange;
            }
            try
            {
                if (EvaluateExpression())
                {
                    return aaDataValueUpdateStatus.Updated;
                }
            }
            catch (Exception e)
            {
                // The failure is kept in m_errorString, so HasError becomes true.
                m_errorString = e.Message;
                Logger.LogTrace(string.Format("'{0}': evaluating \"{1}\" failed: {2}", GetType().FullName, m_expressionString, e.Message));
                return aaDataValueUpdateStatus.Error;
            }
            // For example, the same value delivered with quality falling from good to uncertain
            // returns UpdatedStatus.
            return statusChanged ? aaDataValueUpdateStatus.UpdatedStatus : aaDataValueUpdateStatus.NoChange;
        }

        /// <summary>
        /// Computes the value from the data sources once all have delivered; true when it
        /// differs from the previous value.
        /// </summary>
        internal bool EvaluateExpression()
        {
            // For "A.x + B.y" with only A.x delivered, no evaluation happens and false is
            // returned.
            for (int i = 0; i < m_dataSourceValues.Length; i++)
            {
                if (m_dataSourceValues[i] == null)
                {
                    return false;
                }
            }
            aaData newValue;
            if (m_expressionType == aaExpressionType.Constant)
            {
                newValue = m_constantExpressionValue.Clone();
            }
            else if (m_scriptExpression != null)
            {
                ValueAndQuality result = m_scriptExpression.Evaluate(this);
                // A missing result counts as Bad quality with an empty value.
                m_evaluatedQuality = result != null ? result.Quality : DataQuality.Bad;
                newValue = new aaData(result != null ? result.Value : null);
            }
            else if (m_dataSourceValues.Length == 1)
            {
                // A single reference without a script, such as one from the one-source constructor
                // or from Load, takes its source value directly.
                newValue = m_dataSourceValues[0].Clone();
            }
            else
            {
                return false;
            }
            // The first value always counts as a change, because the previous value is empty; an
            // equal value leaves the flag as it was instead of clearing it.
            bool changed = m_expressionValue == null || m_expressionValue.IsEmpty || !m_expressionValue.ValueEquals(newValue);
            m_expressionValue = newValue;
            if (changed)
            {
                m_expressionValueChanged = true;
            }
            return changed;
        }

        /// <summary>
        /// True when the value may be used: a constant, or every data source has delivered a
        /// value with usable quality and no manager error.
        /// </summary>
        public bool ValidateDataSources(aaAnimationType animationType, bool logFailure)
        {
            return ValidateDataSources(animationType.ToString(), "Animation", logFailure);
        }

        public bool ValidateDataSources(string ownerName, string ownerKind, bool logFailure)
        {
            // A constant is always usable; an uncompiled expression, or one with no sources, never
            // is.
            if (m_expressionType == aaExpressionType.Constant)
            {
                return true;
            }
            if (!m_compiled || m_dataSourceList.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < m_dataSourceList.Count; i++)
            {
                aaDataValueStatus status = m_dataSourceValueStatus[i];
                // A source also fails this test after a refused write, because
                // WriteValueAndQuality sets WriteError in its extended errors.
                bool usable = m_dataSourceValues[i] != null && status != null &&
                    status.m_extendedErrors == aaDataValueExtendedErrors.None &&
                    status.Quality != null && !status.Quality.IsBad;
                if (!usable)
                {
                    if (logFailure)
                    {
                        Logger.LogTrace(string.Format("{0} '{1}': data source '{2}' has no usable value.", ownerKind, ownerName,
                            ((aaDataSource)m_dataSourceList[i]).m_dataSourceTag));
                    }
                    return false;
                }
            }
            // Only when every source passes does the script's last quality decide.
            return m_evaluatedQuality != DataQuality.Bad && m_evaluatedQuality != DataQuality.NotUsable;
        }

        /// <summary>
        /// The worst quality of the data sources: bad before good, initializing while a source
        /// has not delivered yet.
        /// </summary>
        public void GetQuality(ref aaQuality p_quality)
        {
            if (p_quality == null)
            {
                p_quality = new aaQuality();
            }
            // Starts at good, so an expression without sources reports good quality.
            short worst = (short)OpcQualityMask.QualityGood;
            for (int i = 0; i < m_dataSourceList.Count; i++)
            {
                aaDataValueStatus status = m_dataSourceValueStatus[i];
                short quality;
                if (m_dataSourceValues[i] == null || status == null || status.Quality == null)
                {
                    // A source that has not delivered counts as 0x20, which Rank places at 1
                    // (initializing).
                    quality = 0x20;
                }
                else
                {
                    quality = (short)status.Quality.Quality;
                }
                if (Rank(quality) < Rank(worst))
                {
                    worst = quality;
                }
            }
            p_quality.Quality = (OpcQualityMask)worst;
        }

        /// <summary>Bad 0, initializing 1, uncertain 2, good 3.</summary>
        private static int Rank(short quality)
        {
            // Examples: 0xC0 gives 3; 0x40 gives 2; 0x20, or 0x21 after masking to 0x20, gives 1;
            // 0x00 or 0x80 gives 0.
            int status = quality & 0xC0;
            if (status == 0xC0) return 3;
            if (status == 0x40) return 2;
            if ((quality & 0xFC) == 0x20) return 1;
            return 0;
        }

        internal static DataQuality ToDataQuality(aaQuality quality)
        {
            // A missing quality is read as initializing.
            if (quality == null) return DataQuality.Initializing;
            short q = (short)quality.Quality;
            switch (Rank(q))
            {
                case 3: return DataQuality.Good;
                case 2: return DataQuality.Uncertain;
                case 1: return DataQuality.Initializing;
                default: return DataQuality.Bad;
            }
        }

        internal static aaQuality FromDataQuality(DataQuality quality)
        {
            switch (quality)
            {
                case DataQuality.Good: return new aaQuality(OpcQualityMask.QualityGood);
                case DataQuality.Uncertain: return new aaQuality(OpcQualityMask.QualityUncertain);
                // Initializing becomes 0x20, which Rank puts back at 1.
                case DataQuality.Initializing: return new aaQuality((short)0x20);
                default: return new aaQuality(OpcQualityMask.QualityBad);
            }
        }

        /// <summary>
        /// Writes a value to the single reference this expression is, through the subscription
        /// manager.
        /// </summary>
        internal bool WriteToReference(aaDataSubscriptionManager subscriptionManager, ref Guid userId, aaData value, ref aaQuality quality,
            ref DateTime timestamp, aaGraphicElement element, aaSetDataCallback callback, out bool overrideCompileReferenceString)
        {
            overrideCompileReferenceString = false;
            // Only a Reference with one source that has been assigned a reference ID can be
            // written; any other case returns false without a write.
            if (subscriptionManager == null || m_expressionType != aaExpressionType.Reference || m_dataSourceList.Count != 1)
            {
                return false;
            }
            aaDataSource source = (aaDataSource)m_dataSourceList[0];
            if (source.m_dataSourceID < 0)
            {
                return false;
            }
            bool readOnlyFailed;
            // Writes with element index 0; the read-only flag is discarded.
            return subscriptionManager.WriteData(userId, source.m_dataSourceID, value, ref quality, ref timestamp, element, 0, callback, out readOnlyFailed);
        }

        /// <summary>The data sources are no longer subscribed.</summary>
        internal void DisposeReferences()
        {
            foreach (aaDataSource source in m_dataSourceList)
            {
                // IDs go back to -1, so WriteToReference and BindTo treat the sources as
                // unsubscribed; values are cleared and statuses kept.
                source.m_dataSourceID = -1;
            }
            for (int i = 0; i < m_dataSourceValues.Length; i++)
            {
                m_dataSourceValues[i] = null;
            }
        }

        /// <summary>An expression registered on its own receives its data here.</summary>
        public virtual aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality,
            ref aaDataStatus p_mxStatus, ref string p_description)
        {
            return UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description);
        }

        public virtual aaDataValueUpdateStatus Evaluate()
        {
            // Reports the flag without clearing it.
            return m_expressionValueChanged ? aaDataValueUpdateStatus.Updated : aaDataValueUpdateStatus.NoChange;
        }

        public virtual void Apply()
        {
        }

        void ISubscriberClient.Register(ref aaExpression p_aaExpression)
        {
        }

        void ISubscriberClient.Unregister(ref aaExpression p_aaExpression)
        {
        }
        #endregion

        #region IReferenceManagerRuntime
        /// <summary>The value of data source <paramref name="index"/> for the compiled expression: the whole value, or element <paramref name="elementIndex"/> (1-based) of an array.</summary>
        public virtual ValueAndQuality GetValueAndQuality(int index, int elementIndex)
        {
            // An out-of-range index or an undelivered source gives no value with Initializing
            // quality.
            if (index < 0 || index >= m_dataSourceValues.Length || m_dataSourceValues[index] == null)
            {
                return new ValueAndQuality(null, DataQuality.Initializing);
            }
            aaData data = m_dataSourceValues[index];
            // elementIndex is 1-based: 2 reads element 1 of an array; 0 or less returns the whole
            // value even for an array.
            object value = data.Array != null && elementIndex > 0 ? data.GetArrayElement(elementIndex - 1) : data.Value;
            aaDataValueStatus status = m_dataSourceValueStatus[index];
            // A source with no recorded status counts as Good.
            return new ValueAndQuality(value, status != null ? ToDataQuality(status.Quality) : DataQuality.Good);
        }

        public IScriptable GetContextGraphic()
        {
            return m_owningElement;
        }

        /// <summary>Writes to data source <paramref name="index"/> through the owning element.</summary>
        public virtual void WriteValueAndQuality(int index, int elementIndex, object value, DataQuality quality)
        {
            // An out-of-range index is ignored without recording a write error.
            if (index < 0 || index >= m_dataSourceList.Count)
            {
                return;
            }
            aaDataSource source = (aaDataSource)m_dataSourceList[index];
            aaData data = new aaData(value);
            aaQuality writeQuality = FromDataQuality(quality);
            DateTime time = DateTime.Now;
            bool written = false;
            if (m_owningElement != null)
            {
                // The owning element is preferred; the manager is used, with an empty user, only
                // when there is no owner, and with neither the write counts as refused.
                written = m_owningElement.WriteData(source.m_dataSourceID, data, ref writeQuality, ref time, m_owningElement, elementIndex, null);
            }
            else if (m_subscriptionManager != null)
            {
                bool readOnlyFailed;
                written = m_subscriptionManager.WriteData(Guid.Empty, source.m_dataSourceID, data, ref writeQuality, ref time, null, elementIndex, null, out readOnlyFailed);
            }
            // The script reads a write that was taken back at once; a refused write is a write error.
            if (index < m_dataSourceValues.Length)
            {
                if (m_dataSourceValueStatus[index] == null)
                {
                    m_dataSourceValueStatus[index] = new aaDataValueStatus();
                }
                // On failure the last delivered value stays but WriteError is set, which
                // GetWriteStatus reports; only a successful write replaces the cached value and
                // quality.
                m_dataSourceValueStatus[index].m_extendedErrors = written ? aaDataValueExtendedErrors.None : aaDataValueExtendedErrors.WriteError;
                if (written)
                {
                    m_dataSourceValues[index] = data;
                    m_dataSourceValueStatus[index].Quality = writeQuality;
                }
            }
        }

        public MxStatus GetWriteStatus(int index)
        {
            // Only a recorded WriteError gives an error; an index out of range or with no status
            // reports Ok.
            if (index >= 0 && index < m_dataSourceValueStatus.Length && m_dataSourceValueStatus[index] != null &&
                m_dataSourceValueStatus[index].m_extendedErrors == aaDataValueExtendedErrors.WriteError)
            {
                return MxStatus.MxStatusOperationalError;
            }
            return MxStatus.MxStatusOk;
        }

        /// <summary>Rebinds data source <paramref name="index"/> to another reference at run time.</summary>
        public virtual void BindTo(int index, string referenceString)
        {
            if (index < 0 || index >= m_dataSourceList.Count)
            {
                return;
            }
            aaDataSource source = (aaDataSource)m_dataSourceList[index];
            // The whole expression is unsubscribed, but only when this source was assigned a
            // reference ID.
            if (m_subscriptionManager != null && source.m_dataSourceID >= 0)
            {
                m_subscriptionManager.UnregisterExpression(this);
                m_subscriptionManager.UnsubscribeExpression(this, m_owningElement, this);
            }
            source.m_dataSourceTag = referenceString ?? string.Empty;
            source.isDynamiclyBinded = false;
            // Clearing the value makes evaluation wait for the new reference.
            m_dataSourceValues[index] = null;
            // Resubscribed only with a manager, an owning element and a non-empty tag; an empty
            // tag leaves the expression unsubscribed.
            if (m_subscriptionManager != null && m_owningElement != null && source.m_dataSourceTag.Length > 0)
            {
                m_subscriptionManager.SubscribeExpression(this, m_owningElement, this, this, m_owningObject);
                m_subscriptionManager.RegisterExpression(this);
            }
        }

        public virtual object GetParameterValue(string name)
        {
            // No named parameters are provided; every name gives null.
            return null;
        }

        public object CompileContext
        {
            get { return m_compilerContext; }
        }
        #endregion

        #region References and substitution
        /// <summary>
        /// The references the text names: the compiled data sources, or before compile every
        /// dotted name outside quotes.
        /// </summary>
        internal List<string> GetReferenceNames()
        {
            List<string> names = new List<string>();
            // After compile, the data source tags are returned in list order.
            if (m_compiled && m_dataSourceList.Count > 0)
            {
                foreach (aaDataSource source in m_dataSourceList)
                {
                    names.Add(source.m_dataSourceTag);
                }
                return names;
            }
            // Names are matched in the text with quoted strings blanked out; duplicates, compared
            // case-sensitively, are kept once in first-seen order.
            foreach (Match match in s_referencePattern.Matches(StripStrings(m_expressionString)))
            {
                string name = match.Groups[1].Value;
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        private static string StripStrings(string text)
        {
            // Each quoted run becomes spaces of the same length, so "\"a.b\" + C.d" yields only
            // "C.d".
            return Regex.Replace(text, "\"[^\"]*\"", m => new string(' ', m.Length));
        }

        internal void GetConfiguredReferences(ref aaReferenceList referenceList, RequiredType type, aaGraphicElement owningElement, string animationName)
        {
            if (referenceList == null)
            {
                return;
            }
            // The animation name is kept for the error list when a later substitution fails.
            m_animationName = animationName ?? string.Empty;
            if (owningElement != null)
            {
                m_owningElement = owningElement;
            }
            foreach (string name in GetReferenceNames())
            {
                // Each name is added with this expression as its owner.
                referenceList.Add(name, this, type);
            }
        }

        public int SubstitutionListCount
        {
            get { return m_substitutionList.Count; }
        }

        /// <summary>Stages the replacement of one reference; CommitReferenceSubstitution applies them.</summary>
        internal void SubstituteReferenceWithoutCommit(aaReferenceStruct reference)
        {
            // A null or empty old name is ignored.
            if (!string.IsNullOrEmpty(reference.OldString))
            {
                m_substitutionList.Add(reference);
            }
        }

        /// <summary>
        /// Replaces every staged reference in the text as a whole name (case ignored). A text that
        /// no longer compiles keeps its original and is reported in the error list.
        /// </summary>
        internal bool CommitReferenceSubstitution(aaTagSubstErrorList errorList)
        {
            string text = m_expressionString, original = m_expressionString, originalError = m_errorString, error;
            foreach (aaReferenceStruct reference in m_substitutionList)
            {
                // Whole names only: not after a word character, '.', '$' or ':', and not before a
                // word character or '$'. For old "Tank" in "Tank.Level + Tank2.Level" only the
                // first is replaced; "Obj:Tank.Level" is not touched.
                string pattern = @"(?<![\w.$:])" + Regex.Escape(reference.OldString) + @"(?![\w$])";
                // '$' is doubled so the new name is inserted literally. Substitutions apply in
                // staging order, each to the previous result, so A→B then B→C turns A into C.
                text = Regex.Replace(text, pattern, (reference.NewString ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            // The staged list is emptied whether or not the result compiles.
            m_substitutionList.Clear();
            ExpressionString = text;
            aaScript script = this as aaScript;
            // Recompiles only when the text changed; an aaScript uses its own Compile overload.
            if (text != original && !(script != null ? script.Compile(null, m_owningElement, null, null, out error)
                : Compile(null, m_owningElement, m_compilerContext, false, null, out error)))
            {
                // Restoring through ExpressionString leaves the expression uncompiled, so the next
                // full Startup compiles the original text again.
                ExpressionString = original;
                m_errorString = originalError;
                if (errorList != null)
                {
                    errorList.Add(OwningElementName, m_animationName, new string[] { error });
                }
                return false;
            }
            return true;
        }

        /// <summary>True for a whole-array reference such as "Tags[]".</summary>
        internal bool IsArraySyntax()
        {
            // "Tags[]" gives true and "Tags[1]" gives false; surrounding spaces are ignored.
            return m_expressionString.Trim().EndsWith("[]");
        }

        /// <summary>The reference of an array expression ("Tags[]") without its brackets.</summary>
        internal string GetArrayReference()
        {
            string text = m_expressionString.Trim();
            // "Tags[]" gives "Tags"; any other text is returned trimmed.
            return text.EndsWith("[]") ? text.Substring(0, text.Length - 2) : text;
        }

        internal bool IsAttributeReference()
        {
            // Both tests require a Reference with exactly one source and differ only in the
            // source's type.
            return m_expressionType == aaExpressionType.Reference && m_dataSourceList.Count == 1 &&
                ((aaDataSource)m_dataSourceList[0]).m_dataSourceType == aaDataSourceType.ExternalReference;
        }

        internal bool IsCustomPropertyReference()
        {
            return m_expressionType == aaExpressionType.Reference && m_dataSourceList.Count == 1 &&
                ((aaDataSource)m_dataSourceList[0]).m_dataSourceType == aaDataSourceType.CustomProperty;
        }
        #endregion

        #region Status
        /// <summary>
        /// One descriptor a data source (or one for a compile error); true when any is in error.
        /// </summary>
        internal bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            bool hasError = HasError;
            // In detailed mode a compile error adds one descriptor with the text and the error.
            if (HasError && p_aaErrorStatus != null && !p_simple)
            {
                p_aaErrorStatus.InsertErrorDescription(new aaErrorDescriptor(hierarchicalName, owningObjectName, animationType,
                    m_expressionString, string.Empty, string.Empty, m_errorString, null));
            }
            for (int i = 0; i < m_dataSourceList.Count; i++)
            {
                aaDataSource source = (aaDataSource)m_dataSourceList[i];
                aaDataValueStatus status = m_dataSourceValueStatus[i];
                // Each source with an error status marks the result and the shared status; in
                // simple mode no descriptors are added.
                bool error = status != null && status.IsError;
                hasError |= error;
                if (p_aaErrorStatus != null)
                {
                    p_aaErrorStatus.m_error |= error;
                    if (!p_simple)
                    {
                        string value = m_dataSourceValues[i] != null ? m_dataSourceValues[i].String : string.Empty;
                        // A source without status is described as Initializing with no category.
                        string quality = status != null ? ToDataQuality(status.Quality).ToString() : DataQuality.Initializing.ToString();
                        string category = status != null ? status.Status.Category.ToString() : string.Empty;
                        p_aaErrorStatus.InsertErrorDescription(new aaErrorDescriptor(hierarchicalName, owningObjectName, animationType,
                            source.m_dataSourceTag, value, quality, category, status));
                    }
                }
            }
            return hasError;
        }

        /// <summary>Lowers the state and quality to the worst of this expression's data sources.</summary>
        internal bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref aaQuality p_quality)
        {
            if (m_dataSourceList.Count == 0)
            {
                // With no sources only the compile error counts; state and quality are left as
                // they are.
                return HasError;
            }
            aaQuality quality = new aaQuality();
            GetQuality(ref quality);
            // The shared quality is replaced only by a lower rank, so over many expressions it
            // ends at the worst.
            if (p_quality == null || Rank((short)quality.Quality) < Rank((short)p_quality.Quality))
            {
                p_quality = quality;
            }
            bool hasError = HasError;
            foreach (aaDataValueStatus status in m_dataSourceValueStatus)
            {
                if (status != null && status.IsError)
                {
                    hasError = true;
                }
            }
            // Error overrides any state; Initializing and Uncertain are set only while the state
            // is still None, and bad quality without an error flag leaves it unchanged.
            if (hasError)
            {
                p_aaErrorState = aaErrorState.Error;
            }
            else if (Rank((short)quality.Quality) == 1 && p_aaErrorState == aaErrorState.None)
            {
                p_aaErrorState = aaErrorState.Initializing;
            }
            else if (Rank((short)quality.Quality) == 2 && p_aaErrorState == aaErrorState.None)
            {
                p_aaErrorState = aaErrorState.Uncertain;
            }
            return hasError;
        }

        internal bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, string animationType)
        {
            // Only a compile or evaluation error is reported here.
            if (!HasError)
            {
                return false;
            }
            if (p_aaExpressionStatus != null)
            {
                p_aaExpressionStatus.m_error = true;
                aaExpressionDescriptor descriptor = new aaExpressionDescriptor(animationType, m_expressionString, m_errorString, true);
                // The descriptor is inserted only when the status has a list; the error flag is
                // set either way.
                if (p_aaExpressionStatus.m_statusList != null)
                {
                    p_aaExpressionStatus.InsertExpressionDescription(ref descriptor);
                }
            }
            return true;
        }
        #endregion

        #region Persistence
        /// <summary>
        /// Text, kind, compile context and data sources; a constant also keeps its value as
        /// text.
        /// </summary>
        public virtual void Save(BinaryWriter w)
        {
            // Write order: text, kind, compile context, source count, sources, constant flag, then
            // type and text. Load reads the same order.
            w.Write(m_expressionString);
            w.Write((int)m_expressionType);
            w.Write((int)m_compilerContext);
            w.Write(m_dataSourceList.Count);
            foreach (aaDataSource source in m_dataSourceList)
            {
                source.Save(w);
            }
            // Only a compiled constant stores its value.
            w.Write(m_compiled && m_expressionType == aaExpressionType.Constant);
            if (m_compiled && m_expressionType == aaExpressionType.Constant)
            {
                w.Write((int)m_constantExpressionValue.DataType);
                // Written in invariant culture, so 2.5 becomes "2.5"; an empty constant writes "".
                w.Write(m_constantExpressionValue.IsEmpty ? string.Empty :
                    Convert.ToString(m_constantExpressionValue.Value, CultureInfo.InvariantCulture));
            }
        }

        public virtual void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            m_expressionString = r.ReadString();
            m_expressionType = (aaExpressionType)r.ReadInt32();
            m_compilerContext = (aaCompileContext)r.ReadInt32();
            int count = r.ReadInt32();
            m_dataSourceList.Clear();
            for (int i = 0; i < count; i++)
            {
                m_dataSourceList.Add(aaDataSource.Load(r, i));
            }
            // The arrays are rebuilt, so nothing delivered before the load survives.
            AllocateDataSourceArrays();
            m_scriptExpression = null;
            // Loaded expressions start uncompiled, apart from the two cases below; an Expression
            // compiles again at Startup.
            m_compiled = false;
            if (r.ReadBoolean())
            {
                aaDataType type = (aaDataType)r.ReadInt32();
                string text = r.ReadString();
                // The stored text is converted back by its saved type and becomes a compiled
                // constant.
                SetConstant(ConvertConstant(text, type));
            }
            else if (m_expressionType == aaExpressionType.Reference && count == 1)
            {
                // One-source References run without a script; EvaluateExpression copies their
                // value.
                m_compiled = true;
            }
        }

        private static object ConvertConstant(string text, aaDataType type)
        {
            // Parses the invariant text Save wrote; None gives null, and any other type keeps the
            // text as a string.
            switch (type)
            {
                case aaDataType.None: return null;
                case aaDataType.Boolean:
                case aaDataType.Discrete: return bool.Parse(text);
                case aaDataType.Integer: return int.Parse(text, CultureInfo.InvariantCulture);
                case aaDataType.Float: return float.Parse(text, CultureInfo.InvariantCulture);
                case aaDataType.Double: return double.Parse(text, CultureInfo.InvariantCulture);
                case aaDataType.Time: return DateTime.Parse(text, CultureInfo.InvariantCulture);
                case aaDataType.ElapsedTime: return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }

        /// <summary>In XML only the text is kept; it compiles again when loaded.</summary>
        public virtual void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // Only the text is written, so on load the expression is uncompiled until compiled
            // again.
            if (doc != null && node != null)
            {
                XmlElement element = doc.CreateElement("Expression");
                element.InnerText = m_expressionString;
                node.AppendChild(element);
            }
        }

        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }
            // Accepts an Expression element itself or a node containing one; otherwise the node's
            // own text is used.
            XmlNode element = node.Name == "Expression" ? node : node.SelectSingleNode("Expression");
            ExpressionString = element != null ? element.InnerText : node.InnerText;
        }

        /// <summary>A copy with the same text and compile result, not subscribed.</summary>
        public virtual object Clone()
        {
            // A memberwise copy shares the compiled script, owners and containers; data sources
            // and values are copied, and the reallocated arrays start without delivered values.
            aaExpression copy = (aaExpression)MemberwiseClone();
            copy.m_id = -1;
            copy.m_dataSourceList = new ArrayList();
            foreach (aaDataSource source in m_dataSourceList)
            {
                copy.m_dataSourceList.Add(source.Clone());
            }
            copy.AllocateDataSourceArrays();
            copy.m_expressionValue = m_expressionValue != null ? m_expressionValue.Clone() : new aaData();
            copy.m_constantExpressionValue = m_constantExpressionValue != null ? m_constantExpressionValue.Clone() : new aaData();
            // With no manager and id -1, the copy starts unsubscribed.
            copy.m_subscriptionManager = null;
            return copy;
        }

        public override void Dispose()
        {
            // The script and the manager are dropped before base disposal.
            m_scriptExpression = null;
            m_subscriptionManager = null;
            base.Dispose();
        }

        public override string ToString()
        {
            // Returns the text as typed.
            return m_expressionString;
        }
        #endregion
    }
}
