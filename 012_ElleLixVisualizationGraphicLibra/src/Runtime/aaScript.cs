/*
 * Holds one script of an element or graphic (its text, type, trigger period, data timeout and
 * optional wait list of references) and turns it into a runnable client script. Compile clears the
 * previous result, asks the compiler for an IClientScript, and rebuilds the data-source list:
 * compiled references come first, then wait-list references not already present. Startup compiles
 * on demand if the text changed or was loaded, then subscribes the data sources. UpdateValue only
 * stores incoming values, and the script runs only when execute is called. Binary and XML
 * persistence both drop the compiled script, so the next Startup compiles again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Scripting;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A QuickScript script of an element or graphic (action, named, window or event script).
    /// Compile turns its text into a client script whose references are this expression's data
    /// sources; Startup subscribes them, and execute runs the script against their values, with
    /// the script's writes going back through the element.
    /// </summary>
    public class aaScript : aaExpression, IReferenceManagerRuntime2
    {
        /// <summary>
        /// Element and attribute names of the XML form; Save and Load must use the same names for a
        /// saved script to load back.
        /// </summary>
        private const string m_xmlElement_Script = "Script";
        private const string m_xmlAttribute_Type = "Type";
        private const string m_xmlAttribute_TriggerPeriod = "TriggerPeriod";
        private const string m_xmlAttribute_DataTimeout = "DataTimeout";
        private const string m_xmlElement_Reference = "Reference";

        /// <summary>Default time a script may run before it is stopped, in milliseconds.</summary>
        internal const int DefaultTimeout = 5000;

        /// <summary>
        /// Period of a while-script and wait timeout of a startup script, both in milliseconds;
        /// both persist but neither is read while compiling or running here.
        /// </summary>
        private aaScriptType m_scriptType;
        private int m_triggerPeriod;
        private int m_dataTimeout;
        /// <summary>
        /// Wait list of aaDataSource entries; null when there are none, and Load sets it back to
        /// null for a count of zero.
        /// </summary>
        private ArrayList m_referenceDataList;
        /// <summary>
        /// Compiled form of ScriptText; null means not compiled yet, or the last compile failed.
        /// </summary>
        internal IClientScript m_ClientScript;

        public aaScript(aaScriptType scriptType)
        {
            m_scriptType = scriptType;
        }

        public aaScriptType ScriptType
        {
            get { return m_scriptType; }
            set { m_scriptType = value; }
        }

        public string ScriptText
        {
            get { return ExpressionString; }
            set
            {
                ExpressionString = value;
                // Dropping the compiled script makes Startup compile the new text, since it
                // compiles only while m_ClientScript is null.
                m_ClientScript = null;
            }
        }

        /// <summary>Period of a while-script, in milliseconds.</summary>
        public int TriggerPeriod
        {
            get { return m_triggerPeriod; }
            set { m_triggerPeriod = value; }
        }

        /// <summary>How long an on-startup script waits for its references, in milliseconds.</summary>
        public int DataTimeout
        {
            get { return m_dataTimeout; }
            set { m_dataTimeout = value; }
        }

        public bool IsScriptConfigured
        {
            // Whitespace-only text counts as no script, so Compile takes its empty path for it.
            get { return ScriptText.Trim().Length > 0; }
        }

        /// <summary>References whose data the script waits for before it first runs.</summary>
        public ArrayList ReferenceDataList
        {
            get { return m_referenceDataList; }
        }

        public bool IsDelayedDataBinding
        {
            // Delayed when a data timeout is set or the wait list has entries; for example timeout
            // 0 with a one-entry list is still delayed.
            get { return m_dataTimeout > 0 || (m_referenceDataList != null && m_referenceDataList.Count > 0); }
        }

        /// <summary>
        /// Stores the list itself, not a copy, and its entries join the data sources only at the
        /// next Compile.
        /// </summary>
        internal void SetReferenceList(ArrayList dataSources)
        {
            m_referenceDataList = dataSources;
        }

        #region Compile
        /// <summary>
        /// Passing a null compiler makes Compile create and dispose one of its own; the error text
        /// is dropped, but it stays in ErrorString.
        /// </summary>
        public bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompiledData compiledData)
        {
            string error;
            return Compile(compiler, hostingElement, compiledData, null, out error);
        }

        /// <summary>
        /// Compiles the script text; an empty script compiles to nothing and is no error.
        /// parameterTypes names the parameters an event script receives.
        /// </summary>
        public bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompiledData compiledData,
            Dictionary<string, Type> parameterTypes, out string error)
        {
            // Resets everything first, so a failed compile leaves no stale script, errors or data
            // sources behind.
            error = string.Empty;
            ErrorString = string.Empty;
            m_ClientScript = null;
            m_dataSourceList.Clear();
            CompilerContext = aaCompileContext.ClientScript;
            // A null host keeps the owning element set earlier, which is what Startup relies on
            // when it passes OwningElement.
            if (hostingElement != null)
            {
                SetOwningElement(hostingElement);
            }
            if (!IsScriptConfigured)
            {
                // An empty script still adds the wait-list references, so it can wait for data
                // even with nothing to run.
                m_expressionType = aaExpressionType.Constant;
                AddReferenceDataSources();
                return true;
            }
            // Only a compiler created here is disposed in finally; one passed in stays the
            // caller's to dispose.
            bool ownCompiler = compiler == null;
            if (ownCompiler)
            {
                compiler = new aaExpressionClientScriptCompiler();
            }
            try
            {
                List<aaCompiledReference> references;
                IList libraries;
                IList errors;
                // A null result means failure; its messages come back in errors.
                IClientScript script = compiler.CompileScript(ScriptText, hostingElement, CompilerContext, parameterTypes, out references, out libraries, out errors);
                if (script == null)
                {
                    error = aaExpressionClientScriptCompiler.JoinErrors(errors);
                    // If the compiler gave no messages, a fixed text is used so a failure never
                    // reports an empty error.
                    if (error.Length == 0)
                    {
                        error = "The script does not compile.";
                    }
                    ErrorString = error;
                    return false;
                }
                // Each compiled reference gets its position as its id, so data source i matches
                // reference i in the compiler's order.
                for (int i = 0; i < references.Count; i++)
                {
                    m_dataSourceList.Add(new aaDataSource(references[i].Name, references[i].Type, i));
                }
                // Wait-list entries follow the compiled ones; with three compiled references A, B,
                // C and a wait list of "b" and D, only D is added, with id 3.
                AddReferenceDataSources();
                m_ClientScript = script;
                // The script counts as an expression only when it has at least one data source;
                // otherwise it is constant.
                m_expressionType = m_dataSourceList.Count > 0 ? aaExpressionType.Expression : aaExpressionType.Constant;
                if (compiledData != null)
                {
                    compiledData.AddLibraries(libraries);
                }
                return true;
            }
            catch (Exception e)
            {
                // A compiler exception becomes the error text and a false result instead of
                // propagating.
                error = e.Message;
                ErrorString = error;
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

        /// <summary>A script compiles as a script (see Startup), never as an expression.</summary>
        protected override bool NeedsCompile
        {
            get { return false; }
        }

        /// <summary>The references a delayed script waits for join its data sources.</summary>
        private void AddReferenceDataSources()
        {
            if (m_referenceDataList != null)
            {
                foreach (object item in m_referenceDataList)
                {
                    aaDataSource source = item as aaDataSource;
                    if (source != null && !ContainsDataSource(source.m_dataSourceTag))
                    {
                        m_dataSourceList.Add(new aaDataSource(source.m_dataSourceTag, source.m_dataSourceType, m_dataSourceList.Count));
                    }
                }
            }
            // Runs on both the empty and the compiled path of Compile, each time after the list
            // has been rebuilt.
            ResetDataSourceArrays();
        }

        private bool ContainsDataSource(string tag)
        {
            foreach (aaDataSource source in m_dataSourceList)
            {
                // Tags are compared ignoring case, so "Tank.Level" and "tank.level" count as one
                // reference.
                if (string.Equals(source.m_dataSourceTag, tag, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Runtime
        /// <summary>Starts the script and subscribes the references it reads and writes.</summary>
        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // Compiles on demand. A failure is only logged, and startup goes on with the empty
            // data-source list that the failed Compile left behind.
            if (m_ClientScript == null && IsScriptConfigured)
            {
                string error;
                Compile(null, p_aaOwningElement ?? OwningElement, null, null, out error);
                if (error.Length > 0)
                {
                    Logger.LogWarning(string.Format("Script '{0}' of '{1}' does not compile: {2}", m_scriptType, OwningElementName, error));
                }
            }
            // The base startup runs before the subscription is made.
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
            if (p_aaSubscriptionManager != null && HasExternalDataSources && p_aaOwningElement != null)
            {
                // Subscribes only when there is a manager, an owning element and at least one
                // external data source.
                p_aaSubscriptionManager.SubscribeExpression(this, p_aaOwningElement, this, this, p_owningObject);
            }
        }

        /// <summary>
        /// Shutdown, OnShow and OnHide match Startup's subscription with an unsubscribe, register
        /// or unregister, under the same manager and external-source checks.
        /// </summary>
        internal void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (p_aaSubscriptionManager != null && HasExternalDataSources)
            {
                p_aaSubscriptionManager.UnsubscribeExpression(this, p_aaOwningElement, this);
            }
        }

        internal void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (p_aaSubscriptionManager != null && HasExternalDataSources)
            {
                p_aaSubscriptionManager.RegisterExpression(this);
            }
        }

        internal void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (p_aaSubscriptionManager != null && HasExternalDataSources)
            {
                p_aaSubscriptionManager.UnregisterExpression(this);
            }
        }

        /// <summary>True once every reference has delivered a value.</summary>
        internal bool isAllReferencesUpdated()
        {
            aaData[] values = DataSourceValues;
            for (int i = 0; i < values.Length; i++)
            {
                // A null entry is a reference with no value yet; with no data sources at all this
                // returns true.
                if (values[i] == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the compiled script against the current values; a timeout or an error of the
        /// script is logged and ends the run.
        /// </summary>
        internal void execute()
        {
            // An uncompiled script, or one whose compile failed, does nothing.
            if (m_ClientScript == null)
            {
                return;
            }
            int timeout = DefaultTimeout;
            if (OwningElement != null && OwningElement.m_container != null && OwningElement.m_container.SharedAmbientData != null)
            {
                // The shared script timeout is a long cast to int. For example 2000 gives a 2000
                // ms limit, while 0 or less falls back to DefaultTimeout (5000).
                timeout = (int)OwningElement.m_container.SharedAmbientData.m_lScriptTimeOut;
            }
            try
            {
                m_ClientScript.Run(this, timeout > 0 ? timeout : DefaultTimeout);
            }
            catch (Exception e)
            {
                // Errors from the run are logged and not rethrown, so one failing script does not
                // stop the caller.
                Logger.LogError(string.Format("Script '{0}' of '{1}' failed: {2}", m_scriptType, OwningElementName, e.Message));
            }
        }

        /// <summary>A script keeps the values it reads; running it is triggered by its owner.</summary>
        public override aaDataValueUpdateStatus UpdateValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality,
            ref aaDataStatus p_mxStatus, ref string p_description)
        {
            // The base stores the value. NoChange keeps a data update from counting as a change,
            // so the script runs only when execute is called.
            base.UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description);
            return aaDataValueUpdateStatus.NoChange;
        }

        public void WriteValueAndTimeAndQuality(int index, int elementIndex, object value, DateTime timestamp, DataQuality quality)
        {
            // The timestamp is not used; only value and quality are written.
            WriteValueAndQuality(index, elementIndex, value, quality);
        }
        #endregion

        #region Status
        internal bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple, string hierarchicalName)
        {
            return GetStatus(ref p_aaErrorStatus, p_simple, hierarchicalName, string.Empty, m_scriptType.ToString());
        }
        #endregion

        #region Persistence
        /// <summary>
        /// Binary layout after the base: type, period, timeout, wait-list count, then each entry.
        /// Load reads in the same order, so the two must change together.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            w.Write((int)m_scriptType);
            w.Write(m_triggerPeriod);
            w.Write(m_dataTimeout);
            int count = m_referenceDataList != null ? m_referenceDataList.Count : 0;
            w.Write(count);
            for (int i = 0; i < count; i++)
            {
                ((aaDataSource)m_referenceDataList[i]).Save(w);
            }
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            // Loaded text must be compiled again, so any compiled script is dropped.
            m_ClientScript = null;
            m_scriptType = (aaScriptType)r.ReadInt32();
            m_triggerPeriod = r.ReadInt32();
            m_dataTimeout = r.ReadInt32();
            int count = r.ReadInt32();
            m_referenceDataList = count > 0 ? new ArrayList() : null;
            for (int i = 0; i < count; i++)
            {
                m_referenceDataList.Add(aaDataSource.Load(r, i));
            }
        }

        /// <summary>A "Script" element: type, period and timeout as attributes, the text inside.</summary>
        public override void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            if (doc == null || node == null)
            {
                return;
            }
            XmlElement element = doc.CreateElement(m_xmlElement_Script);
            element.SetAttribute(m_xmlAttribute_Type, ((int)m_scriptType).ToString());
            element.SetAttribute(m_xmlAttribute_TriggerPeriod, m_triggerPeriod.ToString());
            element.SetAttribute(m_xmlAttribute_DataTimeout, m_dataTimeout.ToString());
            element.AppendChild(doc.CreateCDataSection(ScriptText));
            if (m_referenceDataList != null)
            {
                foreach (aaDataSource source in m_referenceDataList)
                {
                    XmlElement reference = doc.CreateElement(m_xmlElement_Reference);
                    reference.InnerText = source.m_dataSourceTag;
                    element.AppendChild(reference);
                }
            }
            node.AppendChild(element);
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }
            // Accepts either the Script element itself or a node that has one as a child.
            XmlNode element = node.Name == m_xmlElement_Script ? node : node.SelectSingleNode(m_xmlElement_Script);
            if (element == null)
            {
                return;
            }
            XmlAttribute type = element.Attributes[m_xmlAttribute_Type];
            if (type != null)
            {
                // Missing attributes keep their current values; a non-numeric one throws from
                // int.Parse.
                m_scriptType = (aaScriptType)int.Parse(type.Value);
            }
            XmlAttribute period = element.Attributes[m_xmlAttribute_TriggerPeriod];
            if (period != null)
            {
                m_triggerPeriod = int.Parse(period.Value);
            }
            XmlAttribute timeout = element.Attributes[m_xmlAttribute_DataTimeout];
            if (timeout != null)
            {
                m_dataTimeout = int.Parse(timeout.Value);
            }
            string text = string.Empty;
            ArrayList references = null;
            // Text and CDATA children are joined in document order to form the script text.
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlCharacterData)
                {
                    text += child.Value;
                }
                else if (child.Name == m_xmlElement_Reference)
                {
                    if (references == null)
                    {
                        references = new ArrayList();
                    }
                    // The reference type is not saved in XML, so every loaded reference comes back
                    // as an ExternalReference.
                    references.Add(new aaDataSource(child.InnerText, aaDataSourceType.ExternalReference, references.Count));
                }
            }
            // Goes through the ScriptText setter, which also drops any compiled script.
            ScriptText = text;
            m_referenceDataList = references;
        }

        public override object Clone()
        {
            aaScript copy = (aaScript)base.Clone();
            if (m_referenceDataList != null)
            {
                // Each wait-list entry is cloned, so the copy and the original do not share
                // aaDataSource objects.
                copy.m_referenceDataList = new ArrayList();
                foreach (aaDataSource source in m_referenceDataList)
                {
                    copy.m_referenceDataList.Add(source.Clone());
                }
            }
            return copy;
        }

        public override void Dispose()
        {
            m_ClientScript = null;
            base.Dispose();
        }

        public override string ToString()
        {
            return m_scriptType.ToString();
        }
        #endregion
    }
}
