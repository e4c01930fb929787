/*
 * Drives the minimum and maximum dates of a date-time picker graphic element from two configurable
 * expressions. An expression that is an actual value is evaluated and applied once at Startup; tag
 * references and expression values are subscribed at Startup, registered on show, unregistered on
 * hide and unsubscribed at Shutdown. Evaluate refreshes the cached m_dateMin and m_dateMax through
 * aaCalendarAnimation.EvaluateDateTime, and Apply pushes them to the control only when they differ
 * from its current limits. Compile checks that actual-value dates parse and are in order. Both
 * expressions are persisted after the base data, in binary form and as MinTime and MaxTime XML
 * child elements.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibraryPublic;


namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// Owns two aaExpression objects and two cached DateTime values; every lifecycle override
    /// handles the min expression first, then the max, then calls the base.
    /// </summary>
    internal class aaDateTimePickerAnimation : aaCommonControlAnimation
    {
        /// <summary>
        /// Save compares the incoming node's name with this value to decide whether it must create
        /// a wrapper element first.
        /// </summary>
        internal const string NodeName = "DateTimePicker";

        /// <summary>
        /// Names of the child elements that hold each expression's text in the XML form; Save and
        /// Load must use the same names.
        /// </summary>
        const string strMinTime = "MinTime";
        const string strMaxTime = "MaxTime";


        /// <summary>
        /// Created in SetDefaultValues and disposed in InternalDispose; a reset replaces both
        /// objects rather than clearing them.
        /// </summary>
        private aaExpression m_exprMinTime;
        private aaExpression m_exprMaxTime;

        /// <summary>
        /// Last evaluated limits, initialised to the picker's full range; EvaluateDateTime updates
        /// them by reference and the Apply methods compare them with the control.
        /// </summary>
        private DateTime m_dateMin = DateTimePicker.MinimumDateTime;
        private DateTime m_dateMax = DateTimePicker.MaximumDateTime;

        internal aaDateTimePickerAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            SetDefaultValues();
        }

        /// <summary>
        /// With AllowEmpty set and the constant preset to the picker's own limits, an unconfigured
        /// expression stands for the full date range. Called from the constructor and again after
        /// InternalDispose during a reset.
        /// </summary>
        private void SetDefaultValues()
        {
            m_exprMinTime = new aaExpression();
            m_exprMinTime.AllowEmpty = true;
            m_exprMinTime.m_constantExpressionValue.Time = System.Windows.Forms.DateTimePicker.MinimumDateTime;

            m_exprMaxTime = new aaExpression();
            m_exprMaxTime.AllowEmpty = true;
            m_exprMaxTime.m_constantExpressionValue.Time = System.Windows.Forms.DateTimePicker.MaximumDateTime;
        }

        /// <summary>
        /// Returns a new instance bound to the same graphic element; it starts from defaults, and
        /// this method copies none of the current expressions.
        /// </summary>
        protected override aaAnimation CreateAnimation()
        {
            return new aaDateTimePickerAnimation(m_graphicElement);
        }

        #region Dispose

        /// <summary>
        /// Releases this class's expressions before the base class runs its own disposal.
        /// </summary>
        public override void Dispose()
        {
            InternalDispose();
            base.Dispose();
        }

        /// <summary>
        /// Each field is set to null after disposal, so a second call skips it instead of disposing
        /// the same expression twice.
        /// </summary>
        void InternalDispose()
        {
            if (m_exprMinTime != null)
            {
                m_exprMinTime.Dispose();
                m_exprMinTime = null;
            }

            if (m_exprMaxTime != null)
            {
                m_exprMaxTime.Dispose();
                m_exprMaxTime = null;
            }
        }

        /// <summary>
        /// Whenever the finalizer runs, it logs a dispose error through aaVisLogger with this
        /// object's runtime type.
        /// </summary>
        ~aaDateTimePickerAnimation()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        #endregion

        #region Animation Base overrides

        public override string DisplayName
        {
            get
            {
                return aaGraphicLibraryResource.GetString("DateTimePickerAnimation");
            }
        }

        public override aaAnimationType Type
        {
            get
            {
                return aaAnimationType.DateTimePicker;
            }
        }

        /// <summary>
        /// Builds a new array holding the base expressions, then the min and the max expression; a
        /// null base list yields just these two. For example, three base expressions give five
        /// entries.
        /// </summary>
        public override aaExpression[] Expressions
        {
            get
            {
                aaExpression[] baseList = base.Expressions;

                ArrayList checkExpressions = new ArrayList();
                if (baseList != null)
                    checkExpressions.AddRange(baseList);

                checkExpressions.Add(m_exprMinTime);
                checkExpressions.Add(m_exprMaxTime);

                aaExpression[] exprs = (aaExpression[])checkExpressions.ToArray(typeof(aaExpression));
                checkExpressions.Clear();
                checkExpressions = null;

                return exprs;
            }
        }

        /// <summary>
        /// Adds the references found in both expressions after the base ones, tagging them with
        /// this animation's DisplayName and with no required type.
        /// </summary>
        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
        {
            base.GetConfiguredReferences(ref ReferenceList, OwningElement);

            m_exprMinTime.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
            m_exprMaxTime.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
        }

        /// <summary>
        /// Drops the configured expressions and builds fresh default ones before the base class
        /// resets its own state.
        /// </summary>
        public override void ClearConfigurationAndResetDefaultValues()
        {
            InternalDispose();
            SetDefaultValues();

            base.ClearConfigurationAndResetDefaultValues();
        }

        /// <summary>
        /// Starts from the base result, and any failure found here turns it false. Only
        /// actual-value expressions are checked, as bound values are unknown until run time.
        /// </summary>
        public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants, aaCompiledData compiledData)
        {
            bool compileSuccessful = base.Compile(compiler, hostingElement, ignoreConstants, compiledData);

            // assume both dates are the min/max by default
            DateTime minDate = DateTime.MinValue;
            // These defaults never reach the order check, because that check runs only when both
            // expressions are actual values.
            DateTime maxDate = DateTime.MaxValue;

            // check explicit dates
            if (m_exprMinTime.ExpressionType == aaExpressionType.ActualValue)
            {
                // Reading ExpressionValueAsDateTime throws when the constant text is not a date.
                // The error goes to compiledData.Errors when that list exists; otherwise it is
                // stored on the expression itself.
                try
                {
                    minDate = m_exprMinTime.ExpressionValueAsDateTime;
                }
                catch
                {
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime")));
                    }
                    else
                    {
                        m_exprMinTime.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime"));
                    }
                    compileSuccessful = false;
                }
            }
            if (m_exprMaxTime.ExpressionType == aaExpressionType.ActualValue)
            {
                try
                {
                    // Same handling as for the minimum; a failure here also marks the whole
                    // compile as failed.
                    maxDate = m_exprMaxTime.ExpressionValueAsDateTime;
                }
                catch
                {
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime")));
                    }
                    else
                    {
                        m_exprMaxTime.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime"));
                    }
                    compileSuccessful = false;
                }
            }

            // check min/max relationship
            // DateTimePicker wants MinTime earlier than MaxTime ONLY if both are actual values
            if ((m_exprMinTime.ExpressionType == aaExpressionType.ActualValue) &&
                (m_exprMaxTime.ExpressionType == aaExpressionType.ActualValue) &&
                (minDate >= maxDate))
            {
                // The test uses >=, so equal dates fail too. For example, a MinTime and a MaxTime
                // of the same instant both produce the DateTimeMinMax error.
                if (compiledData.Errors != null)
                {
                    // One entry is added per expression, matching the branch below, which marks
                    // both.
                    compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax")));
                    compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax")));
                }
                else
                {
                    m_exprMinTime.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax"));
                    m_exprMaxTime.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax"));
                }
                compileSuccessful = false;
            }

            // Records the overall result, base included, so the error state matches the value
            // returned.
            m_hasErrors = !compileSuccessful;
            return compileSuccessful;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null when there is no graphic element or when the element is not an aaDateTimePicker.
        /// </summary>
        internal aaDateTimePicker Control
        {
            get
            {
                if (m_graphicElement == null)
                    return null;

                return m_graphicElement as aaDateTimePicker;
            }
        }

        internal aaExpression MinTime
        {
            get
            {
                return m_exprMinTime;
            }
        }

        internal aaExpression MaxTime
        {
            get
            {
                return m_exprMaxTime;
            }
        }
        #endregion


        #region Animation Overides

        /// <summary>
        /// Does nothing of its own unless the animation is active. Each expression is started
        /// first. With a subscription manager, bound expressions are subscribed so later values
        /// arrive through Evaluate. Actual values are evaluated at once and applied only when
        /// EvaluateDateTime reports Updated, because no subscription will deliver them. Without a
        /// manager, neither step runs. The base startup always runs last.
        /// </summary>
        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer, aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            if (this.IsActive)
            {
                if (m_exprMinTime != null)
                {
                    m_exprMinTime.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                    // Subscription and the immediate apply both need a subscription manager; a
                    // null manager skips them even though the expression was started.
                    if (p_aaSubscriptionManager != null)
                    {
                        if (m_exprMinTime.ExpressionType == aaExpressionType.ExpressionValue ||
                            m_exprMinTime.ExpressionType == aaExpressionType.TagReference)
                        {
                            p_aaSubscriptionManager.SubscribeExpression(m_exprMinTime, p_aaOwningElement, this, this, p_owningObject);

                        }
                        else if( (m_exprMinTime.ExpressionType == aaExpressionType.ActualValue) &&
                                 (aaCalendarAnimation.EvaluateDateTime( m_exprMinTime, ref m_dateMin, m_graphicElement ) == aaDataValueUpdateStatus.Updated) )
                        {
                            // update the actual control
                            this.ApplyMinDateTime();
                        }
                    }
                }

                if (m_exprMaxTime != null)
                {
                    m_exprMaxTime.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                    if (p_aaSubscriptionManager != null)
                    {
                        if (m_exprMaxTime.ExpressionType == aaExpressionType.ExpressionValue ||
                            m_exprMaxTime.ExpressionType == aaExpressionType.TagReference)
                        {
                            p_aaSubscriptionManager.SubscribeExpression(m_exprMaxTime, p_aaOwningElement, this, this, p_owningObject);

                        }
                        else if( (m_exprMaxTime.ExpressionType == aaExpressionType.ActualValue) &&
                                 (aaCalendarAnimation.EvaluateDateTime( m_exprMaxTime, ref m_dateMax, m_graphicElement ) == aaDataValueUpdateStatus.Updated) )
                        {
                            // update the actual control
                            this.ApplyMaxDateTime();
                        }
                    }
                }
            }

            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        /// <summary>
        /// Mirrors Startup: only tag references and expression values are unsubscribed, because
        /// actual values were never subscribed.
        /// </summary>
        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (this.IsActive)
            {
                if (m_exprMinTime != null && p_aaSubscriptionManager != null)
                {
                    if (m_exprMinTime.ExpressionType == aaExpressionType.ExpressionValue ||
                        m_exprMinTime.ExpressionType == aaExpressionType.TagReference)
                    {
                        p_aaSubscriptionManager.UnsubscribeExpression(m_exprMinTime, p_aaOwningElement, this);
                    }
                }
                
                
                if (m_exprMaxTime != null && p_aaSubscriptionManager != null)
                {
                    if (m_exprMaxTime.ExpressionType == aaExpressionType.ExpressionValue ||
                        m_exprMaxTime.ExpressionType == aaExpressionType.TagReference)
                    {
                        p_aaSubscriptionManager.UnsubscribeExpression(m_exprMaxTime, p_aaOwningElement, this);
                    }
                }
            }

            base.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
        }

        /// <summary>
        /// Registers only bound expressions, and only when active and a manager is given; OnHide
        /// undoes exactly this set.
        /// </summary>
        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (this.IsActive)
            {
                if (m_exprMinTime != null && p_aaSubscriptionManager != null)
                {
                    if (m_exprMinTime.ExpressionType == aaExpressionType.ExpressionValue ||
                        m_exprMinTime.ExpressionType == aaExpressionType.TagReference)
                    {
                        p_aaSubscriptionManager.RegisterExpression(m_exprMinTime);
                    }
                }

                if (m_exprMaxTime != null && p_aaSubscriptionManager != null)
                {
                    if (m_exprMaxTime.ExpressionType == aaExpressionType.ExpressionValue ||
                        m_exprMaxTime.ExpressionType == aaExpressionType.TagReference)
                    {
                        p_aaSubscriptionManager.RegisterExpression(m_exprMaxTime);
                    }
                }
            }

            base.OnShow(p_aaSubscriptionManager);
        }

        /// <summary>
        /// Unregisters the same expressions that OnShow registered, under the same conditions,
        /// before the base class hides.
        /// </summary>
        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (this.IsActive)
            {
                if (m_exprMinTime != null && p_aaSubscriptionManager != null)
                {
                    if (m_exprMinTime.ExpressionType == aaExpressionType.ExpressionValue ||
                        m_exprMinTime.ExpressionType == aaExpressionType.TagReference)
                    {
                        p_aaSubscriptionManager.UnregisterExpression(m_exprMinTime);
                    }
                }

                if (m_exprMaxTime != null && p_aaSubscriptionManager != null)
                {
                    if (m_exprMaxTime.ExpressionType == aaExpressionType.ExpressionValue ||
                        m_exprMaxTime.ExpressionType == aaExpressionType.TagReference)
                    {
                        p_aaSubscriptionManager.UnregisterExpression(m_exprMaxTime);
                    }
                }
            }

            base.OnHide(p_aaSubscriptionManager);
        }

        /// <summary>
        /// All three evaluations always run, with no early return, so both caches refresh even
        /// after an earlier one reports a change. The result is Updated if any of min, max or base
        /// changed; otherwise it is NoChange.
        /// </summary>
        public override aaDataValueUpdateStatus Evaluate()
        {
            aaDataValueUpdateStatus eStatus = aaDataValueUpdateStatus.NoChange;

            if (aaCalendarAnimation.EvaluateDateTime(m_exprMinTime, ref m_dateMin, m_graphicElement) == aaDataValueUpdateStatus.Updated)
                eStatus = aaDataValueUpdateStatus.Updated;

            if (aaCalendarAnimation.EvaluateDateTime(m_exprMaxTime, ref m_dateMax, m_graphicElement) == aaDataValueUpdateStatus.Updated)
                eStatus = aaDataValueUpdateStatus.Updated;

            if (base.Evaluate() == aaDataValueUpdateStatus.Updated)
                eStatus = aaDataValueUpdateStatus.Updated;

            return eStatus;
        }

        /// <summary>
        /// Pushes the minimum first, then the maximum, then lets the base class apply; each push is
        /// skipped when the control already has that value.
        /// </summary>
        public override void Apply()
        {
            ApplyMinDateTime();
            ApplyMaxDateTime();

            base.Apply();
        }

        /// <summary>
        /// Sets the date time picker's min date, if it has changed
        /// </summary>
        private void ApplyMinDateTime()
        {
            // Compares the cached value with the control's current MinDate, so an unchanged value
            // is never assigned again.
            aaDateTimePicker ctrl = m_graphicElement as aaDateTimePicker;
            if (ctrl.MinDate != m_dateMin)
            {
                try
                {
                    ctrl.MinDate = m_dateMin;
                }
                catch (Exception e)
                {
                    // The exception is only logged. m_dateMin keeps the new value, so if the
                    // control kept its old MinDate, the next Apply tries again.
                    Diagnostics.Logger.LogWarning(e.Message.ToString());
                }
            }
        }

        /// <summary>
        /// Sets the date time picker's max date, if it has changed
        /// </summary>
        private void ApplyMaxDateTime()
        {
            // Same pattern as the minimum; it runs after ApplyMinDateTime when called from Apply.
            aaDateTimePicker ctrl = m_graphicElement as aaDateTimePicker;
            if (ctrl.MaxDate != m_dateMax)
            {
                try
                {
                    ctrl.MaxDate = m_dateMax;
                }
                catch (Exception e)
                {
                    // Logged as a warning only, and m_dateMax is left as evaluated.
                    Diagnostics.Logger.LogWarning(e.Message.ToString());
                }
            }
        }
        #endregion

        #region Save and Load

        /// <summary>
        /// The binary layout is the base data, then the min expression, then the max expression;
        /// Load must read in exactly this order.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);

            m_exprMinTime.Save(w);
            m_exprMaxTime.Save(w);
        }

        /// <summary>
        /// Reads into the existing expression objects, so they must already exist, which the
        /// constructor and reset ensure.
        /// </summary>
        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);

            m_exprMinTime.Load(r, graphicVersion, compiledBinaries);
            m_exprMaxTime.Load(r, graphicVersion, compiledBinaries);
        }

        #endregion

        #region Save and load (XML)

        /// <summary>
        /// Writes nothing when either the document or the node is null.
        /// </summary>
        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }

            // create new XML element
            XmlNode toplevelNode = nodeIn;
            // A new DateTimePicker element is created unless the node passed in already is that
            // element. The MinTime and MaxTime child elements are written in either case.
            if (nodeIn.Name != NodeName)
            {
                toplevelNode = nodeIn.AppendChild(doc.CreateElement(NodeName));
            }

            // The expression is stored as its ExpressionString in the element's inner text; the
            // base class then writes its data into the same top-level node.
            XmlElement node = doc.CreateElement(strMinTime);
            node.InnerText = m_exprMinTime.ExpressionString;
            toplevelNode.AppendChild(node);

            node = doc.CreateElement(strMaxTime);
            node.InnerText = m_exprMaxTime.ExpressionString;
            toplevelNode.AppendChild(node);

            // Call the save method of the base class
            base.Save(doc, toplevelNode, eFormat);
        }

        /// <summary>
        /// The base data is loaded first. The MinTime and MaxTime elements are looked up as direct
        /// children of the given node, so the caller must pass the DateTimePicker element itself. A
        /// missing child leaves that expression unchanged.
        /// </summary>
        public override void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }

            // Call the load method of the base class
            base.Load(node, graphicVersion);

            XmlElement nodeElem = null;

            nodeElem = node.SelectSingleNode(strMinTime) as XmlElement;
            if (nodeElem != null)
            {
                // Only the expression text is restored here; whether it parses as a date is
                // checked later by Compile.
                m_exprMinTime.ExpressionString = nodeElem.InnerText;
            }

            nodeElem = node.SelectSingleNode(strMaxTime) as XmlElement;
            if (nodeElem != null)
            {
                m_exprMaxTime.ExpressionString = nodeElem.InnerText;
            }
        }

        #endregion
    }
}
