using System;
using System.Text;
using System.Windows.Forms ;
using System.IO;
using System.Resources;

using ElleLix.Visualization.GraphicLibraryPublic;

using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Runs a compiled script when its trigger expression changes. Data updates go through
    /// ProcessScript, which only records the pending action in m_NextScriptToExecute. Apply then
    /// carries that action out and clears it. This instance disposes the expression, script and
    /// timer it holds.
    /// </summary>
    public class aaNamedScript : IExpressionDataChange, ISubscriberClient, ICloneable, IDisposable
    {
        internal string m_ScriptName;

        private aaExpression m_expression;
        private aaScript m_Script;

        private bool m_hasErrors;
        private string m_ErrorString;

        private bool m_OriginalScript;

        /// <summary>
        /// Last trigger state seen, compared against each new value to detect edges and changes.
        /// While m_Initialized is false, the next evaluation is treated as the first one.
        /// </summary>
        private bool m_CurrentBoolValue;
        private double m_CurrentDoubleValue;
        private string m_CurrentStringValue = string.Empty;
        private double m_CurrentDeadBandAccumulation;
        private bool m_Initialized;

        private System.Windows.Forms.Timer m_TriggerWhileTimer;
        private bool m_WhileScriptStarted;

        private double m_DeadBand;
        private ElleLix.Visualization.GraphicLibraryPublic.aaQuality m_PreviousQuality;

        /// <summary>
        /// False between Startup and OnShow and again after OnHide. While it is false, triggered
        /// runs are recorded in m_ScriptDelayed instead of executed, and While timer ticks are
        /// skipped.
        /// </summary>
        private bool m_isOKToExecuteScript = true;
        private bool m_ScriptDelayed;
        /// <summary>
        /// Cleared by DelayNamedScript and set again by ExecuteDelayedScript. While false it blocks
        /// execution the same way m_isOKToExecuteScript does.
        /// </summary>
        private bool m_hasOnShowScriptExecuted = true;
        /// <summary>
        /// False until a non-NaN numeric value has been stored in m_CurrentDoubleValue. The first
        /// such value counts as a change without the deadband test.
        /// </summary>
        private bool m_isValueInitialized;

        private string m_loggerScriptName = string.Empty;

        #region NamedScript Constructors

        /// <summary>
        /// Starts with an empty expression, a WhileTrue script and a deadband of 0.
        /// </summary>
        public aaNamedScript(string name)
        {
            m_CurrentBoolValue = false;
            m_CurrentDoubleValue = 0;
            m_Initialized = false;

            m_ScriptName = name;

            SetDefaultValues();

            m_WhileScriptStarted = false;

            m_ScriptDelayed = false;
        }

        /// <summary>
        /// This instance takes over the expression and script and disposes them with itself, so
        /// callers pass objects nobody else holds; Clone passes clones.
        /// </summary>
        public aaNamedScript(string name, aaExpression expression, aaScript script, double deadband)
        {
            m_CurrentBoolValue = false;
            m_CurrentDoubleValue = 0;
            m_Initialized = false;

            m_ScriptName = name;
            m_expression = expression;

            m_Script = script;

            m_WhileScriptStarted = false;
            m_DeadBand = deadband;

            m_ScriptDelayed = false;
        }

        #endregion NamedScript Constructors

        #region Finalizer & IDisposable member implementation

        /// <summary>
        /// Finalizer for class aaNamedScript
        /// </summary>
        ~aaNamedScript()
        {
            // log the finalizer call for verificaton purpose
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// Dispose method that does the job of releasing the unmanaged
        /// objects and nulling out the references held by this class. This
        /// method will be called either by the consumer of this class, to
        /// release the resources explicitly before the finalizer kicks in. Or by
        /// the finalizer if the finalizer is being run as part of the programs
        /// lazy garbage collection.
        /// </summary>
        public void Dispose()
        {
            //Dispose of referenced internal resources

            this.InternalDispose();

            //Suppress finalizer for this class, since all managed and unmanaged 
            //resources held by it's members are disposed.
            GC.SuppressFinalize(this);
        }

        #endregion Finalizer & IDisposable member implementation

        /// <summary>
        /// The check to see if the current script name is
        /// the system generated script. i.e the one generated by default
        /// by the symbol wizard
        /// </summary>
        public bool isOriginal
        {
            get
            {
                return m_OriginalScript;
            }
            set
            {
                m_OriginalScript = value;
            }
        }

        /// <summary>
        /// An empty script text counts as an error. If either the script or the expression is null,
        /// this reports false.
        /// </summary>
        public bool hasError
        {
            get
            {
                if (m_Script != null &&
                    m_expression != null)
                {
                    if (m_Script.HasError ||
                        m_expression.HasError ||
                        m_Script.ScriptText.Length == 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Return the name of the script
        /// </summary>
        public string Name
        {
            get
            {
                return m_ScriptName;
            }
            set
            {
                m_ScriptName = value;
            }
        }

        /// <summary>
        /// Return the expression object
        /// </summary>
        public aaExpression Expression
        {
            get
            {
                return m_expression;
            }

            // The previous expression is disposed first; the instance already held is kept.
            set
            {
                if (m_expression != null && !object.ReferenceEquals(m_expression, value))
                {
                    m_expression.Dispose();
                }

                m_expression = value;
            }
        }

        /// <summary>
        /// Return the type of the script
        /// </summary>
        public aaScriptType TriggerType
        {
            // With no script the type reads as DataChange and writes are ignored.
            get
            {
                if (m_Script != null)
                {
                    return m_Script.ScriptType;
                }
                else
                {
                    return aaScriptType.DataChange;
                }
            }
            set
            {
                if (m_Script != null)
                {
                    m_Script.ScriptType = value;
                }
            }
        }

        /// <summary>
        /// Return the script object
        /// </summary>
        public aaScript Script
        {
            get
            {
                return m_Script;
            }
        }

        /// <summary>
        /// Write-only property to set the script text
        /// </summary>
        public string ScriptText
        {
            // Ignored when there is no script.
            set
            {
                if (m_Script != null)
                {
                    m_Script.ScriptText = value;
                }
            }
        }

        /// <summary>
        /// Threshold on the accumulated change of a numeric trigger value for DataChange and
        /// ValueChange scripts; see isGreaterThanDeadBand. Only a change strictly greater than it
        /// fires.
        /// </summary>
        public double DeadBand
        {
            get
            {
                return m_DeadBand;
            }

            set
            {
                m_DeadBand = value;
            }
        }

        /// <summary>
        /// Pending action set by ProcessScript and consumed by Apply; None means nothing is waiting
        /// to run.
        /// </summary>
        private enum aaNextScriptToExecute
        {
            OnTrue = 0,
            OnFalse,
            WhileTrue,
            WhileFalse,
            DataChange,
            ValueChange,
            None,
        }

        private aaNextScriptToExecute m_NextScriptToExecute = aaNextScriptToExecute.None;

        /// <summary>
        /// Fill in all internal member variables.
        /// </summary>
        private void SetDefaultValues()
        {
            // Overwrites the fields without disposing what they held. Callers dispose first, as
            // ResetDefaultValues does.
            m_expression = new aaExpression();
            m_Script = new aaScript(aaScriptType.WhileTrue);
            m_DeadBand = 0;
        }

        private void InternalDispose()
        {
            if (m_expression != null)
            {
                m_expression.Dispose();
            }

            if (m_Script != null)
            {
                m_Script.Dispose();
            }

            // The handler is unhooked before disposal, and the field is nulled so the next Startup
            // builds a new timer.
            if (m_TriggerWhileTimer != null)
            {
                m_TriggerWhileTimer.Stop();
                m_TriggerWhileTimer.Tick -= new EventHandler(WhileTimerEventHandler);
                m_TriggerWhileTimer.Dispose();
                m_TriggerWhileTimer = null;   // for finalizer
            }
        }

        /// <summary>
        /// Compile the expression and script associated with this object.
        /// </summary>
        public virtual bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement,
                                   aaCompiledData compiledData)
        {
            string error   = string.Empty;
            bool   isError = false;

            // first compile the expression
            if (m_expression != null)
            {
                // Both parts are compiled even when one fails, so every error is collected in one
                // pass. Messages are added only when compiledData.Errors exists, but compiledData
                // itself must not be null.
                isError |= !m_expression.Compile(compiler, hostingElement, aaCompileContext.ClientScriptExpresssion, false, compiledData, out error);
                if (error.Length > 0)
                {
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(FormatErrorMsg(error));                        
                    }
                }
            }

            // and now the script
            error = string.Empty;

            if (m_Script != null)
            {
                isError |= !m_Script.Compile(compiler, hostingElement, compiledData, null, out error);

                if (error.Length > 0)
                {
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(FormatScriptErrorMsg(error));
                      
                    }
                }
            }

            // if the script is empty, don't do anything, but we still want an error
            if (m_Script != null)
            {
                // The empty-script message is added only when nothing else failed, so it never
                // appears beside real compile errors. The result is still a failure.
                if (!isError && m_Script.ScriptText.Length == 0)
                {
                    if (compiledData.Errors != null)
                    {
                        string message = string.Format(aaGraphicLibraryResource.GetString("NamedScript_EmptyScriptMsg"),
                                                       m_Script.ToString());
                        compiledData.Errors.Add(FormatScriptErrorMsg(message));
                    }

                    isError = true;
                }
            }

            // True only when both parts compiled and the script has text.
            return !isError;
        }

        private string FormatScriptErrorMsg(string error)
        {
            return(string.Format(aaGraphicLibraryResource.GetString("ContainerScript.ErrorMsg2"),
                          m_ScriptName, error));
        }

        private string FormatErrorMsg(string error)
        {
            return (string.Format(aaGraphicLibraryResource.GetString("ContainerScript.ErrorMsg"),
                          m_ScriptName, error));           
        }

        /// <summary>
        /// Compile the expression and script associated with this object for use
        /// by the client in response to User Input Script.
        /// </summary>
        public virtual bool CompileClientScripts(aaExpressionClientScriptCompiler compiler,
            aaGraphicElement hostingElement,
            aaCompiledData compiledData, out string error)
        {

            // Only the script is compiled here; the expression is left untouched. With no script
            // this returns false with an empty error.
            m_hasErrors = false;
            error = m_ErrorString = string.Empty;

            if (m_Script != null)
            {
                m_hasErrors = !m_Script.Compile(compiler, hostingElement, compiledData,  null, out m_ErrorString);

                error = m_ErrorString;
            }

            return m_Script != null && !m_hasErrors;
        }

        /// <summary>
        /// Disposal must come before SetDefaultValues, because that method overwrites the
        /// references without releasing them.
        /// </summary>
        public virtual void ResetDefaultValues()
        {
            // dispose of everything currently in hand
            InternalDispose();

            // restore default-constructed status
            SetDefaultValues();
        }

        /// <summary>
        /// This functions looks into the expressions and Scripts to see all
        /// tagnames referenced in the expression.
        /// </summary>
        /// <param name="ReferenceList">String list of tagnames</param>
        /// <param name="OwningElement"></param>
        internal virtual void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
        {
            // The expression and the script both report their references under the same parent
            // label, built from the script name.
            string tmpReferenceParent = string.Format(aaGraphicLibraryResource.GetString("ContainerScript.Name"), m_ScriptName);

            // If we've a valid expression we'll need to retrieve the tagnames
            if (m_expression != null)
            {
                m_expression.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, tmpReferenceParent);
            }

            // Or if we've a valid script, we'll have to retrieve the tagnames
            if (m_Script != null)
            {
              m_Script.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, tmpReferenceParent);
            }
        }

        /// <summary>
        /// Write order is name, expression, script, then deadband as a double; LoadLatestVersion
        /// reads in exactly this order. Both the expression and the script must be non-null.
        /// </summary>
        public virtual void Save(System.IO.BinaryWriter w)
        {
            w.Write(m_ScriptName);
            m_expression.Save(w);
            m_Script.Save(w);
            w.Write(m_DeadBand);   // deadband values are stored as doubles
        }

        /// <summary>
        /// Only the latest format is ever written. Versions 88 to 95 stored the deadband as a
        /// float, and versions below 88 stored none.
        /// </summary>
        public virtual void Load(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            if (graphicVersion >= 96u)
            {
                LoadLatestVersion(r, graphicVersion, compiledBinaries);
            }
            else if (graphicVersion >= 88u)
            {
                LoadVersion95(r, graphicVersion);
            }
            else
            {
                LoadVersion87(r, graphicVersion);
            }
        }

        private void LoadLatestVersion(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            m_ScriptName = r.ReadString();

            // An existing expression is reloaded in place, keeping the same instance. The script
            // is always replaced by a new one whose type comes from the stream.
            if (m_expression == null)
            {
                m_expression = new aaExpression(r, graphicVersion, compiledBinaries);
            }
            else
            {
                m_expression.Load(r, graphicVersion, compiledBinaries);
            }

            if (m_Script != null)
            {
                m_Script.Dispose();   // cleanup disposable objects
            }

            m_Script = new aaScript(aaScriptType.Unknown);
            m_Script.Load(r, graphicVersion, compiledBinaries);
            m_DeadBand = r.ReadDouble();    // deadband values are stored as doubles
        }

        private void LoadVersion95(System.IO.BinaryReader r, uint graphicVersion)
        {
            m_ScriptName = r.ReadString();

            if (m_expression == null)
            {
                m_expression = new aaExpression(r, graphicVersion, null);
            }
            else
            {
                m_expression.Load(r, graphicVersion, null);
            }

            if (m_Script != null)
            {
                m_Script.Dispose();   // cleanup disposable objects
            }

            m_Script = new aaScript(aaScriptType.Unknown);
            m_Script.Load(r, graphicVersion, null);
            // Widened from the single-precision value stored in these versions.
            m_DeadBand = r.ReadSingle();
        }

        /// <summary>
        /// No deadband is stored in this format, so m_DeadBand keeps whatever value it had before
        /// loading.
        /// </summary>
        private void LoadVersion87(System.IO.BinaryReader r, uint graphicVersion)
        {
            m_ScriptName = r.ReadString();

            if (m_expression == null)
            {
                m_expression = new aaExpression(r, graphicVersion, null);
            }
            else
            {
                m_expression.Load(r, graphicVersion, null);
            }

            if (m_Script != null)
            {
                m_Script.Dispose();   // cleanup disposable objects
            }

            m_Script = new aaScript(aaScriptType.Unknown);
            m_Script.Load(r, graphicVersion, null);
        }

        #region ISubscriberClient Implementation

        /// <summary>
        /// Real Time data subscription stuff.
        /// </summary>
        public virtual void Register(ref aaExpression p_aaExpression)
        {
        }

        /// <summary>
        /// Like Register, this does nothing; subscription goes through the subscription manager in
        /// Startup and OnShow.
        /// </summary>
        public virtual void Unregister(ref aaExpression p_aaExpression)
        {
        }

        /// <summary>
        /// Runs at most one pending action and always clears it, so a second Apply without a new
        /// ProcessScript does nothing.
        /// </summary>
        public virtual void Apply()
        {
            if (m_NextScriptToExecute == aaNextScriptToExecute.OnTrue)
            {
                ProcessOnTrue();
            }
            else if (m_NextScriptToExecute == aaNextScriptToExecute.OnFalse)
            {
                ProcessOnFalse();
            }
            else if (m_NextScriptToExecute == aaNextScriptToExecute.WhileTrue)
            {
                ProcessWhileTrue();
            }
            else if (m_NextScriptToExecute == aaNextScriptToExecute.WhileFalse)
            {
                ProcessWhileFalse();
            }
            else if (m_NextScriptToExecute == aaNextScriptToExecute.DataChange)
            {
                ProcessDataChange();
            }
            else if (m_NextScriptToExecute == aaNextScriptToExecute.ValueChange)
            {
                ProcessValueChange();
            }

            m_NextScriptToExecute = aaNextScriptToExecute.None;
        }

        /// <summary>
        /// Always reports Updated; the trigger value is computed by the expression in
        /// OnDataChangeValue.
        /// </summary>
        public virtual aaDataValueUpdateStatus Evaluate()
        {
            return aaDataValueUpdateStatus.Updated;
        }

        /// <summary>
        /// When the expression reports NoChange, no trigger is evaluated. Exceptions are logged and
        /// returned as Error rather than thrown, and a null expression also returns Error.
        /// </summary>
        public virtual aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref ElleLix.Visualization.GraphicLibraryPublic.aaQuality sQuality,
                ref ElleLix.Visualization.GraphicLibraryPublic.aaDataStatus l_MxStatus, ref string strDesc)
        {
            aaDataValueUpdateStatus aaNewUpdateStatus = aaDataValueUpdateStatus.NoChange;

            if (m_expression != null)
            {
                try
                {
                    aaNewUpdateStatus = m_expression.UpdateValue(ref p_dataSourceID, ref p_Value, ref sQuality, ref l_MxStatus, ref strDesc);

                    if (aaNewUpdateStatus != aaDataValueUpdateStatus.NoChange)
                    {
                        // latest value has come in, now let's do something with it
                        ProcessScript(aaNewUpdateStatus);
                    }
                }
                catch (System.Exception exc)
                {
                    aaNewUpdateStatus = aaDataValueUpdateStatus.Error;
                    Logger.LogError(
                        string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName,
                                      exc.ToString()));
                }
            }
            else
            {
                aaNewUpdateStatus = aaDataValueUpdateStatus.Error;
            }

            return aaNewUpdateStatus;
        }

        #endregion ISubscriberClient Implementation

        #region ICloneable Implementation

        /// <summary>
        /// Copies only the name, clones of the expression and script, and the deadband. Runtime
        /// state and isOriginal are not carried over. Both the expression and the script must be
        /// non-null.
        /// </summary>
        public object Clone()
        {
            aaNamedScript namedScript = new aaNamedScript(m_ScriptName,(m_expression.Clone() as aaExpression), (m_Script.Clone() as aaScript), m_DeadBand);
            return namedScript;
        }

        #endregion ICloneable Implementation

        #region Expression & Script Methods

        /// <summary>
        /// This function does all the necessary registration & startup tasks
        /// needed. Starts to process script as time goes by.
        /// </summary>
        /// <param name="p_aaSubscriptionManager"></param>
        internal virtual void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // Created once and kept across Shutdown and Startup; only InternalDispose releases it.
            if (m_TriggerWhileTimer == null)
            {
                m_TriggerWhileTimer = new System.Windows.Forms.Timer();
                m_TriggerWhileTimer.Tick += new EventHandler(WhileTimerEventHandler);
            }

            m_ScriptDelayed = false;       // for group delayed script initialization
            m_isValueInitialized = false;

            // process is ok only if the expression is non null
            if (m_expression != null)
            {
                m_CurrentDeadBandAccumulation = 0;
                // Execution stays blocked until OnShow, so triggers raised during startup are
                // delayed rather than run.
                m_isOKToExecuteScript = false;

                if (m_Script != null)
                {
                    // Start up the script object so that the script gets the programs collection
                    // so that the script can assign values to those variables.
                    m_Script.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer,
                                                    p_aaOwningElement, p_owningObject);
                }

                // If the subscription Manager is null, these expressions are just not subscribed
                m_expression.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer,
                                                    p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    aaExpressionType expressionType = m_expression.ExpressionType;

                    // Only these two expression types are subscribed. Shutdown, OnShow and OnHide
                    // test the same pair and must stay in step with this check.
                    if (expressionType == aaExpressionType.StaticReferencesOnly ||
                        expressionType == aaExpressionType.TimeBased)
                    {
                        m_expression.CompilerContext = aaCompileContext.ClientScriptExpresssion;
                        p_aaSubscriptionManager.SubscribeExpression(m_expression, p_aaOwningElement, this, this, p_owningObject);
                    }
                }


                // if it's a hard coded expression we'll process the script
                // even while starting up, NOTE, we don't do anything with the
                // status of the expression, so we'll assume the default status
                // as we are just trying to revaluate the expression.
                if (m_expression.ExpressionType == aaExpressionType.HardCoded)
                {
                    try
                    {
                        // A hard-coded expression receives no data updates, so its trigger is
                        // evaluated once here. Execution is still blocked at this point, so any
                        // resulting run is delayed, and a While script only starts its timer.
                        ProcessScript(aaDataValueUpdateStatus.NoChange);
                        Apply();
                    }
                    catch (Exception excProcessScript)
                    {
                        Logger.LogError(
                            string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName,
                                          excProcessScript.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// This function does all the necessary shutdown & unregistration tasks
        /// needed. Stops processing the scripts as well.
        /// </summary>
        /// <param name="p_aaSubscriptionManager"></param>
        internal virtual void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            // process is ok only if the expression is non null
            if (m_expression != null)
            {
                // Ones that are subscribed must be unsubscribed
                if (p_aaSubscriptionManager != null)
                {
                    aaExpressionType expressionType = m_expression.ExpressionType;

                    // Same as above in subscription.
                    // If the subscription manager is null, these expression wouldn't be subscribed to,
                    // As a result, we shouldn't be unsubscribing them

                    if (expressionType == aaExpressionType.StaticReferencesOnly ||
                        expressionType == aaExpressionType.TimeBased)
                    {
                        // Now unsubscribe it.
                        p_aaSubscriptionManager.UnsubscribeExpression(m_expression, p_aaOwningElement, this);
                    }
                }

                // Call the Shutdown of the script incase the script is tied to a timer or has

                // other types of connections that need to be disconnected.
                if (m_Script != null)
                {
                    m_Script.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
                }
            }

            // After we've stopped all the scripts, we need
            // to mark this m_Initialized flag as false. So that next time this
            // object is being initialized, it won't remember the previous value
            // and treat itself as 'Already DOING' that value.
            m_Initialized = false;

            // need to stop the while timer too
            if (m_WhileScriptStarted && m_TriggerWhileTimer != null)
            {
                // Only stopped, not disposed, so a later Startup reuses it.
                m_TriggerWhileTimer.Stop();
                m_WhileScriptStarted = false;
            }
        }

        /// <summary>
        /// Execution is enabled even when there is no expression or subscription manager. Runs
        /// already delayed are not executed here; only ExecuteDelayedScript runs them.
        /// </summary>
        internal virtual void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // need to set the value for this whether we're subscribing or not
            m_isOKToExecuteScript = true;

            if (m_expression != null)
            {
                if (m_Script != null)
                {
                    m_Script.OnShow(p_aaSubscriptionManager);
                }

                if (p_aaSubscriptionManager != null)
                {
                    aaExpressionType expressionType = m_expression.ExpressionType;

                    if (expressionType == aaExpressionType.StaticReferencesOnly ||
                        expressionType == aaExpressionType.TimeBased)
                    {
                        p_aaSubscriptionManager.RegisterExpression(m_expression);
                    }
                }
            }
        }

        /// <summary>
        /// After this, triggers are delayed and While ticks are skipped, but the While timer itself
        /// keeps running.
        /// </summary>
        internal virtual void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (m_expression != null)
            {
                if (p_aaSubscriptionManager != null)
                {
                    aaExpressionType expressionType = m_expression.ExpressionType;

                    if (expressionType == aaExpressionType.StaticReferencesOnly ||
                        expressionType == aaExpressionType.TimeBased)
                    {
                        p_aaSubscriptionManager.UnregisterExpression(m_expression);
                    }
                }

                if (m_Script != null)
                {
                    m_Script.OnHide(p_aaSubscriptionManager);
                }
            }

            // need to set the value for this whether we're subscribing or not
            m_isOKToExecuteScript = false;
        }


        /// <summary>
        /// Only decides what to run; nothing executes until Apply. status_update matters only to
        /// DataChange scripts.
        /// </summary>
        private void ProcessScript(aaDataValueUpdateStatus status_update)
        {
            if (m_Script != null)
            {
                switch (m_Script.ScriptType)
                {
                    case aaScriptType.WhileTrue:
                        if (isValueChanged())
                        {
                            m_NextScriptToExecute = aaNextScriptToExecute.WhileTrue;
                        }
                        break;

                    case aaScriptType.WhileFalse:
                        if (isValueChanged())
                        {
                            m_NextScriptToExecute = aaNextScriptToExecute.WhileFalse;
                        }
                        break;

                    case aaScriptType.OnTrue:
                        if (isValueChanged())
                        {
                            m_NextScriptToExecute = aaNextScriptToExecute.OnTrue;
                        }
                        break;

                    case aaScriptType.OnFalse:
                        if (isValueChanged())
                        {
                            m_NextScriptToExecute = aaNextScriptToExecute.OnFalse;
                        }
                        break;

                    // Fires on a value change, or on a status-only update when the value did not
                    // move.
                    case aaScriptType.DataChange:
                        if (isOkToProcess())
                        {
                            // we need to fire data change scripts if declared values update status without value change
                            if (this.isValueChanged())
                            {
                                m_NextScriptToExecute = aaNextScriptToExecute.DataChange;
                            }
                            else if ((status_update == aaDataValueUpdateStatus.UpdatedStatus) || (status_update == aaDataValueUpdateStatus.ImmediateUpdatedStatus))
                            {
                                m_NextScriptToExecute = aaNextScriptToExecute.DataChange;
                            }
                        }
                        else
                        {
                            // When the data sources are not valid, the script still runs once at
                            // startup unless quality is still initializing. After that it runs
                            // each time the quality code changes.
                            if (!m_Initialized)
                            {
                                // Make sure we don't do the data change on a hosed Expression  
                                // or if we are in a transitional state
                                ElleLix.Visualization.GraphicLibraryPublic.aaQuality expressionQuality = new ElleLix.Visualization.GraphicLibraryPublic.aaQuality();
                                m_expression.GetQuality(ref expressionQuality);

                                if (expressionQuality.IsInitializing)
                                {
                                    // Returns without marking initialized or recording quality, so
                                    // the next update repeats this first-time check.
                                    return;
                                }

                                // Execute the script on startup even if the expression quality is not good
                                m_NextScriptToExecute = aaNextScriptToExecute.DataChange;
                            }
                            else
                            {
                                ElleLix.Visualization.GraphicLibraryPublic.aaQuality expressionQuality = new ElleLix.Visualization.GraphicLibraryPublic.aaQuality();
                                m_expression.GetQuality(ref expressionQuality);

                                // If the Quality member has changed, then we want to recalc the expression
                                // Due to the quality change.
                                if (m_PreviousQuality.Quality != expressionQuality.Quality)
                                {
                                    m_NextScriptToExecute = aaNextScriptToExecute.DataChange;
                                }
                            }
                        }

                        // Reached on every path except the initializing return, so quality changes
                        // are measured against the last processed update.
                        m_Initialized = true;

                        // remember this quality
                        m_expression.GetQuality(ref m_PreviousQuality);

                        break;

                    case aaScriptType.ValueChange:
                        if (isValueChanged())
                        {
                            m_NextScriptToExecute = aaNextScriptToExecute.ValueChange;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Checks whether the data sources of the expression are valid for processing,
        /// logging against the name of this script.
        /// </summary>
        private bool isOkToProcess()
        {
            // The log name is built once and cached. Later changes to the name or trigger type do
            // not show up in its messages.
            if (m_loggerScriptName == string.Empty)
            {
                m_loggerScriptName = string.Format("{0} Script '{1}'", m_Script.ScriptType.ToString(), m_ScriptName);
            }

            return m_expression.ValidateDataSources(m_loggerScriptName, "Script", true);
        }

        /// <summary>
        /// Accumulates the change of the value and reports whether it has
        /// exceeded the configured deadband.
        /// </summary>
        /// <param name="value">New value</param>
        private bool isGreaterThanDeadBand(double value)
        {
            bool exceeded = false;
            double difference = 0;

            // NaN counts as exceeded and clears m_isValueInitialized, so the next real value fires
            // without the deadband test.
            if (double.IsNaN(value))
            {
                m_CurrentDeadBandAccumulation = 0;
                m_isValueInitialized = false;
                return true;
            }

            // On a sign change the accumulation restarts at the new value, and the full change
            // between the old and new values is tested. Example: deadband 5, previous 2, new -2
            // gives a difference of 4, so nothing fires and the accumulation becomes -2.
            if (value < 0 && m_CurrentDoubleValue > 0)
            {
                // sign changed from positive to negative
                m_CurrentDeadBandAccumulation = value;
                difference = m_CurrentDoubleValue - value;
            }
            else if (value > 0 && m_CurrentDoubleValue < 0)
            {
                // sign changed from negative to positive
                m_CurrentDeadBandAccumulation = value;
                difference = value - m_CurrentDoubleValue;
            }
            else
            {
                // Signed changes add up, so moves that cancel out never fire while steady drift
                // does. Example: deadband 1, previous 10. A value of 10.6 accumulates 0.6 and does
                // not fire; 11.2 then reaches 1.2, which fires and resets to 0. The caller stores
                // each value in m_CurrentDoubleValue afterwards.
                m_CurrentDeadBandAccumulation += value - m_CurrentDoubleValue;
                difference = Math.Abs(m_CurrentDeadBandAccumulation);
            }

            // Strict comparison: a change equal to the deadband does not fire, and with a deadband
            // of 0 any nonzero change fires.
            if (difference > m_DeadBand)
            {
                m_CurrentDeadBandAccumulation = 0;
                exceeded = true;
            }

            return exceeded;
        }

        /// <summary>
        ///  This function figures out if the previous value and the new value
        ///  are equal or different, based on that, sets a flag which will be
        ///  used later (in the dispatcher) to trigger a script.
        /// </summary>
        /// <returns></returns>
        private bool isValueChanged()
        {
            bool changedFlag = false;

            //First make sure the data is good for processing
            if (isOkToProcess())
            {
                try
                {
                    if (m_Script == null)
                    {
                        return changedFlag;
                    }

                    if (m_Script.ScriptType == aaScriptType.ValueChange ||
                        m_Script.ScriptType == aaScriptType.DataChange)
                    {
                        // Value and data change scripts only look at the value when the expression
                        // marks it changed; otherwise the result stays false.
                        if (m_expression.m_expressionValueChanged == true)
                        {
                            try
                            {
                                // Since, the value returned from the expression object
                                // might me a string or a Double, we'll have to figure out
                                // if the value has really changed by comparing it to
                                // m_CurrentDoubleValue or m_CurrentStringValue.
                                // If we don't do this this check, we'll always execute
                                // script because the actual object (Double / String) will
                                // here will still have a new value

                                if (m_expression.m_expressionValue.DataType != aaDataType.String &&
                                     m_expression.m_expressionValue.DataType != aaDataType.Discrete &&
                                     m_expression.m_expressionValue.DataType != aaDataType.Boolean &&
                                     m_expression.m_expressionValue.DataType != aaDataType.Integer &&
                                     m_expression.m_expressionValue.DataType != aaDataType.Time)
                                {
                                    // Numeric types other than Integer go through the deadband.
                                    // Strings, discretes, booleans, integers and times are
                                    // compared as text instead.
                                    double dblVal = m_expression.m_expressionValue.Double;

                                    // The first value after initialization, or after a NaN, always
                                    // counts as a change.
                                    if (m_Initialized)
                                    {
                                        if (m_isValueInitialized)
                                        {
                                            if (isGreaterThanDeadBand(dblVal))
                                            {
                                                changedFlag = true;
                                            }
                                        }
                                        else
                                        {
                                            changedFlag = true;
                                        }
                                    }
                                    else
                                    {
                                        changedFlag = true;
                                    }

                                    if (!double.IsNaN(dblVal))      // do not accept NaN for values
                                    {
                                        m_CurrentDoubleValue = dblVal;
                                        m_isValueInitialized = true;
                                    }    
                                }
                                else
                                {
                                    string strVal = m_expression.m_expressionValue.String;

                                    if (m_Initialized)
                                    {
                                        // Case-sensitive comparison using the current culture.
                                        if (string.Compare(strVal, m_CurrentStringValue, false) != 0)
                                        {
                                            changedFlag = true;
                                        }
                                    }
                                    else
                                    {
                                        changedFlag = true;
                                    }
                                    // always set this value, not only if the quality is good
                                    m_CurrentStringValue = strVal;
                                }
                            }
                            catch
                            {
                                // assume changed for safety and re-visit if deemed inefficient
                                Logger.LogTrace("named script can't coerce value");
                                changedFlag = true;
                            }

                            m_Initialized = true;
                        }
                    }
                    else
                    {
                        // m_ScriptType is wWhileTrue/wWhileFalse/OnTrue/OnFalse, Get the boolean value to be compared with
                        bool l_bIsTrue = m_expression.m_expressionValue.Boolean;

                        // The first Boolean evaluation only records the value. OnTrue and OnFalse
                        // do not fire for a state they were not seen to enter, while While scripts
                        // fire so their timer can start.
                        if (m_Initialized == false)
                        {
                            m_CurrentBoolValue = l_bIsTrue;

                            // no event, if this is OnTrue or OnFalse event script
                            if (m_Script.ScriptType == aaScriptType.OnTrue ||
                                m_Script.ScriptType == aaScriptType.OnFalse)
                            {
                                changedFlag = false;
                            }
                            else
                            {
                                changedFlag = true;
                            }

                            m_Initialized = true;
                        }
                        else if (l_bIsTrue == m_CurrentBoolValue)
                        {
                            changedFlag = false;
                        }
                        else
                        {
                            changedFlag = true;
                            m_CurrentBoolValue = l_bIsTrue; //update the boolean value
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Set all the quality to BAD if there's an exception
                    try
                    {
                        Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName,
                            exc.ToString()));

                        // For subscribed expression types only, every data source status is forced
                        // to bad quality after a failure. The inner catch keeps this cleanup from
                        // throwing.
                        if (m_expression.ExpressionType == aaExpressionType.TimeBased ||
                            m_expression.ExpressionType == aaExpressionType.StaticReferencesOnly)
                        {
                            if (m_expression.DataSourceValueStatus != null)
                            {
                                int iNoOfDatasources = m_expression.DataSourceValueStatus.Length;

                                for (int i = 0; i < iNoOfDatasources; i++)
                                {
                                    if (m_expression.DataSourceValueStatus[i] != null)
                                    {
                                        //===========================================================
                                        // OPC Quality: Quality   Extended Quality:  Overall Quality  
                                        // Bad:         NonSpecific  LocalOverride     Bad			
                                        //===========================================================
                                        m_expression.DataSourceValueStatus[i].Quality.OpcQuality = (OpcQualityMask)aaOpcQualityType.Bad;
                                        m_expression.DataSourceValueStatus[i].Status.Category    = (aaDataStatusCategory)aaOpcQualitySubStatusType.NonSpecific;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else if (m_Script.ScriptType == aaScriptType.WhileFalse
                || m_Script.ScriptType == aaScriptType.WhileTrue)
            {
                // The data is not OK to process, so stop the while timer and
                // start up the script again once good data arrives.
                StopWhileScript();
                // Resetting m_Initialized makes the next good value count as the first, so a While
                // script restarts its timer.
                m_Initialized = false;  // Start up the script
            }

            return changedFlag;
        }



        /// <summary>
        /// This function executes the while script if it is not currently executing.
        /// It starts a timer to execute the while again based on user set timer.
        /// Each time this function is 
        /// called, it also calls the start function of the while timer.
        /// </summary>
        private void ProcessWhileTrue()
        {
            // Does nothing when there is no timer (before Startup) or no script.
            if (m_TriggerWhileTimer == null ||
                m_Script == null)
            {
                return;
            }

            // only want to do something here if true
            if (m_CurrentBoolValue)
            {
                if (!m_WhileScriptStarted)
                {
                    // Interval is in milliseconds and must be positive. The period is read only
                    // when the timer starts, so a changed TriggerPeriod applies after the next
                    // restart. The script first runs on the first tick, not immediately.
                    m_TriggerWhileTimer.Interval = m_Script.TriggerPeriod;
                    m_TriggerWhileTimer.Start();
                    m_WhileScriptStarted = true;
                }
            }
            else
            {
                // Otherwise, value must have gone false, so we need to stop
                // the timer
                StopWhileScript();
            }
        }

        /// <summary>
        /// This function executes the while script if it is not currently executing.
        /// It starts a timer to execute the while again based on user set timer.
        /// Each time this function is 
        /// called, it also calls the start function of the while timer
        /// </summary>
        private void ProcessWhileFalse()
        {
            if (m_TriggerWhileTimer == null ||
                m_Script == null)
            {
                return;
            }

            // only want to do something here if false
            if (!m_CurrentBoolValue)
            {
                if (!m_WhileScriptStarted)
                {
                    // Same as ProcessWhileTrue with the condition inverted.
                    m_TriggerWhileTimer.Interval = m_Script.TriggerPeriod;
                    m_TriggerWhileTimer.Start();
                    m_WhileScriptStarted = true;
                }
            }
            else
            {
                // Otherwise, value must have gone true, so we need to stop
                // the timer
                StopWhileScript();
            }
        }

        /// <summary>
        /// Uses the value stored by isValueChanged. m_ScriptDelayed is a single flag, so several
        /// triggers while blocked collapse into one later run.
        /// </summary>
        private void ProcessOnTrue()
        {
            // execute only when the value is true; delay it if execution is not allowed yet
            if (m_CurrentBoolValue)
            {
                if (!m_isOKToExecuteScript || !m_hasOnShowScriptExecuted)  
                {
                    m_ScriptDelayed = true;
                }
                else
                {
                    m_Script.execute();
                }
            }
        }

        private void ProcessOnFalse()
        {
            // execute only when the value is false; delay it if execution is not allowed yet
            if (!m_CurrentBoolValue)
            {
                //-----------------------------------------------------------------------
                // only run this script if the owning object is visible
                // according to the designtime show/hide for the container
                //-----------------------------------------------------------------------
                if (!m_isOKToExecuteScript || !m_hasOnShowScriptExecuted)
                {
                    m_ScriptDelayed = true;
                }
                else
                {
                    m_Script.execute();
                }
            }
        }

        /// <summary>
        /// Runs regardless of the value; blocked runs collapse into one delayed run, as in
        /// ProcessOnTrue.
        /// </summary>
        private void ProcessDataChange()
        {
            if (!m_isOKToExecuteScript || !m_hasOnShowScriptExecuted)
            {
                // support scheduled execution to avoid execution from spanning and suspending on ScriptForm on subsequent pages
                m_ScriptDelayed = true;
            }
            else
            {
                m_Script.execute();
            }
        }

        private void ProcessValueChange()
        {
            if (!m_isOKToExecuteScript || !m_hasOnShowScriptExecuted)
            {
                // support scheduled execution to avoid execution from spanning and suspending on ScriptForm on subsequent pages
                m_ScriptDelayed = true;
            }
            else
            {
                m_Script.execute();
            }
        }

        /// <summary>
        /// m_WhileScriptStarted is only set once the timer exists, so the timer is non-null here.
        /// </summary>
        private void StopWhileScript()
        {
            if (m_WhileScriptStarted)
            {
                m_TriggerWhileTimer.Stop();
                m_WhileScriptStarted = false;
            }
        }

        /// <summary>
        /// Returns true if either part reports something. Simple mode passes single spaces as the
        /// label parts. An exception is logged and the partial result is returned.
        /// </summary>
        internal virtual bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
        {
            bool bRet = false;

            try
            {
                if (m_expression != null)
                {
                    if (p_simple)
                    {
                        bRet |= m_expression.GetStatus(ref p_aaErrorStatus, p_simple, " ", " ", " ");
                    }
                    else
                    {
                        bRet |= m_expression.GetStatus(ref p_aaErrorStatus, p_simple, string.Empty, string.Empty, aaGraphicLibraryResource.GetString("Script.ContainerScript"));
                    }
                }

                if (m_Script != null)
                {
                    if (p_simple)
                    {
                        bRet |= m_Script.GetStatus(ref p_aaErrorStatus, p_simple, " ", " ", " ");
                    }
                    else
                    {
                        bRet |= m_Script.GetStatus(ref p_aaErrorStatus, p_simple, string.Empty, string.Empty, aaGraphicLibraryResource.GetString("Script.ContainerScript"));
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogError(
                    string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName,
                        exc.ToString()));
            }

            return bRet;
        }

        #endregion Expression & Script Methods

        #region Event Handlers

        /// <summary>
        /// This event handler gets called everytime the Timer associated
        /// with WhileScript ticks. It executes the script passed in as a control
        /// to the timer, Trigger period is passed in as a parameter to this object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WhileTimerEventHandler(object sender, EventArgs e)
        {
            // Windows Forms timer ticks run on the UI thread. Ticks while hidden or delayed are
            // skipped, not queued.
            if (m_Script != null)
            {
                // OK to execute now
                if (m_isOKToExecuteScript)
                {
                    //-----------------------------------------------------------------------
                    // only run this script if the owning object is visible
                    // according to the designtime show/hide for the container
                    //-----------------------------------------------------------------------
                    if (m_hasOnShowScriptExecuted)
                    {
                        m_Script.execute();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        ///  execute the current script if there is a pending delayed script to execute
        /// </summary>
        internal void ExecuteDelayedScript()
        {
            // The pending run happens once, whatever the trigger's current value. Afterwards
            // execution is enabled whether or not anything was pending.
            if (m_ScriptDelayed)
            {
                if (m_Script != null)
                {
                    m_Script.execute();
                }
            }

            m_isOKToExecuteScript = true;
            m_hasOnShowScriptExecuted = true;
            m_ScriptDelayed = false;
        }

        /// <summary>
        /// Used for group & container scripts NOT into effect during Designtime container 
        /// on show/hide for initializing mode.
        /// </summary>
        internal void DelayNamedScript()
        {
            m_hasOnShowScriptExecuted = false;               // Scripts will execute on Applying this only AFTER ExecuteDelayedScript method has been called
        }
    }
}
