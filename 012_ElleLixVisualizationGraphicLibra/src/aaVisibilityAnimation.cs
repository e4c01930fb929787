/*
 * Animation that shows or hides its owning graphic element from a boolean expression.
 * m_visibleState sets the polarity: when true the element is visible while the expression is true,
 * and when false it is visible while the expression is false. Startup subscribes data-reference
 * and expression types with the subscription manager and evaluates value or self-contained
 * expressions at once. Evaluate turns the expression result into m_boolData, and Apply sets
 * visibility and enables or disables the element's other animations to match. Binary and XML
 * Save/Load persist the expression and the visible state; older binary versions use a different
 * field order.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.IO;
    using System.Xml;
    using Diagnostics;
    using ElleLix.Visualization.GraphicLibraryPublic;

    /// <summary>
    /// Animates the visible property of a graphic element.
    /// </summary>
    public class aaVisibilityAnimation : aaAnimation
    {
        #region Constructors
        /// <summary>
        /// Creates an aaVisibilityAnimation object.
        /// </summary>
        /// <param name="graphicElement">
        /// The aaGraphicElement that owns this animation object.
        /// </param>
        public aaVisibilityAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            // Each new instance starts with an empty expression flagged as expecting an expression
            // or reference. ClearConfigurationAndResetDefaultValues rebuilds the same state.
            this.m_expression = new aaExpression();
            if (this.m_expression != null)
            {
                this.m_expression.ExpectedExpressionOrReference = true;
            }
        }
        #endregion

        #region Animation Overrides

        protected override aaAnimation CreateAnimation()
        {
            // The copy is bound to the same graphic element but starts with default configuration.
            return new aaVisibilityAnimation(m_graphicElement);
        }

        /// <summary>
        /// The finalizer only passes this object's type to aaVisLogger.LogDisposeError. It releases
        /// nothing itself.
        /// </summary>
        ~aaVisibilityAnimation()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Disposes of the aaVisibilityAnimation object.
        /// </summary>
        public override void Dispose()
        {
            // The base animation is disposed first and the expression afterwards.
            base.Dispose();
            InternalDispose();
        }

        /// <summary>
        /// The field is nulled after disposing, so a second call does nothing.
        /// ClearConfigurationAndResetDefaultValues calls this before creating a fresh expression.
        /// </summary>
        internal void InternalDispose()
        {
            if (this.m_expression != null)
            {
                this.m_expression.Dispose();
                this.m_expression = null;
            }
        }

        /// <summary>
        /// The expression used in the visibility control
        /// (see aaVisibilityAnimation.VisibleState).
        /// </summary>
        public aaExpression Expression
        {
            get
            {
                return this.m_expression;
            }
            set
            {
                // The container is flagged as modified on every assignment, even when the same
                // expression is assigned again.
                if (this.m_graphicElement != null)
                {
                    if (this.m_graphicElement.m_container != null)
                    {
                        this.m_graphicElement.m_container.IsModified = true;
                    }
                }
                if (this.m_expression != null && !object.ReferenceEquals(this.m_expression, value))
                {
                    // The setter disposes the expression it replaces, so the caller must not keep
                    // using the old one; the current expression handed in again is kept.
                    this.m_expression.Dispose();
                }
                this.m_expression = value;
            }
        }

        internal bool VisibleState
        {
            get
            {
                return this.m_visibleState;
            }
            // Any assignment marks the owning container modified, even when the value does not
            // change.
            set
            {
                if (this.m_graphicElement != null)
                {
                    if (this.m_graphicElement.m_container != null)
                    {
                        this.m_graphicElement.m_container.IsModified = true;
                    }
                }
                this.m_visibleState = value;
            }
        }

        /// <summary>
        /// Returns an array containing all the aaExpression objects that
        /// are configured in this animation. This array will never be null, 
        /// if no expression is configured, the array will be empty. Any 
        /// aaExpression object that are null in the array are ignored.
        /// </summary>
        public override aaExpression[] Expressions
        {
            get
            {
                // The array always has exactly one slot. After InternalDispose that slot holds
                // null.
                return new aaExpression[] { this.m_expression };
            }
        }

        public override string DisplayName
        {
            get
            {
                return aaGraphicLibraryResource.GetString("VisibilityAnimation");
            }
        }

        public override aaAnimationType Type
        {
            get
            {
                return aaAnimationType.Visibility;
            }
        }

        /// <summary>
        /// Write-only flag read by Apply. Shutdown sets it back to false.
        /// </summary>
        internal bool DisableAnimation
        {
            set
            {
                this.m_DisableAnimation = value;
            }
        }

        public override void ClearConfigurationAndResetDefaultValues()
        {
            // The old expression is disposed before a fresh one replaces it, and the visible state
            // returns to its default of true.
            this.InternalDispose();
            this.m_expression = new aaExpression();
            this.m_visibleState = true;
            base.ClearConfigurationAndResetDefaultValues();
            if (this.m_expression != null)
            {
                this.m_expression.ExpectedExpressionOrReference = true;
            }
        }

        public override string DescriptionText
        {
            get
            {
                // The result has the form: base text, a space, the ConfgFor resource, the
                // expression in quotes followed by ". ", the TrueExpr resource, a space, then
                // Visible or Invisible with a period. A missing expression gives the base text
                // followed by NoExpression and ". ".
                string animText = base.DescriptionText + " ";
                // A null expression and an empty expression string are treated alike.
                if (this.Expression == null ||
                    this.Expression.ExpressionString.Length <= 0)
                {
                    animText += aaGraphicLibraryResource.GetString(
                        "Animation.NoExpression") + ". ";
                }
                else
                {
                    animText += aaGraphicLibraryResource.GetString(
                        "Animation.ConfgFor");
                    animText += " \"" + this.Expression.ExpressionString + "\". ";
                    animText += aaGraphicLibraryResource.GetString(
                        "Animation.TrueExpr");
                    animText += ' ';
                    if (this.VisibleState)
                    {
                        animText += aaGraphicLibraryResource.GetString(
                            "Animation.Visible") + '.';
                    }
                    else
                    {
                        animText += aaGraphicLibraryResource.GetString(
                            "Animation.Invisible") + '.';
                    }
                }

                return animText;
            }
        }

        /// <summary>
        /// Binary layout: base data, then the expression, then the visible-state bool. m_expression
        /// must be non-null here.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            this.m_expression.Save(w);
            w.Write(this.m_visibleState);
        }

        public override void Load(BinaryReader r, uint graphicVersion,aaCompiledBinaries compiledBinaries)
        {      
            // Version 2 and later read base data first. Version 1 streams put the base data last,
            // after an extra leading int.
            if (graphicVersion >= 2)
            {
                LoadLatestVersion(r, graphicVersion,compiledBinaries);
            }
            else
            {
                this.LoadVersion1(r, graphicVersion);
            }
        }

        /// <summary>
        /// Latest version occurs starting with version 2.
        /// </summary>
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion,compiledBinaries);
            // A disposed or missing expression is rebuilt straight from the stream; an existing
            // one is loaded in place.
            if (this.m_expression == null)
            {
                this.m_expression = new aaExpression(r, graphicVersion,compiledBinaries);
            }
            else
            {
                this.m_expression.Load(r, graphicVersion, compiledBinaries);
            }
            this.m_visibleState = r.ReadBoolean();
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // The leading int of a version 1 stream is read and discarded so the following fields
            // line up.
            int dummy = r.ReadInt32();
            if (this.m_expression == null)
            {
                // Version 1 data is loaded with no compiled binaries.
                this.m_expression = new aaExpression(r, graphicVersion, null);
            }
            else
            {
                this.m_expression.Load(r, graphicVersion, null);
            }
            this.m_visibleState = r.ReadBoolean();
            // In version 1 the base animation data comes after this class's own fields.
            base.Load(r, graphicVersion, null);
        }

        internal override void GetConfiguredReferences(
            ref aaReferenceList referenceList, aaGraphicElement owningElement)
        {
            // The only references reported are those of the expression, tagged with the
            // animation's display name.
            if (this.m_expression != null)
            {
                this.m_expression.GetConfiguredReferences(
                    ref referenceList, RequiredType.UNKNOWN, owningElement, this.DisplayName);
            }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc != null && nodeIn != null)
            {
                XmlNode visibilityNode = nodeIn;
                // The visibility node is reused when the caller passed it in. Otherwise a new
                // child named by NodeName is appended.
                if (nodeIn.Name != NodeName)
                {
                    visibilityNode = nodeIn.AppendChild(doc.CreateElement(NodeName));
                }
                base.Save(doc, visibilityNode, eFormat);

                // The flags select what gets written. NonLocalizable adds the Expression element
                // and LocalizableProperties adds the VisibleState attribute. A format with both
                // flags writes both, and one with neither writes only the base data.
                if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
                {
                    XmlElement newElement = doc.CreateElement(m_xmlElement_Expression);
                    // m_expression must be non-null when the NonLocalizable flag is set.
                    newElement.InnerText = this.m_expression.ExpressionString;
                    visibilityNode.AppendChild(newElement);
                }

                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    XmlAttribute newAttribute = doc.CreateAttribute(m_xmlAttribute_VisibleState);
                    newAttribute.Value = this.m_visibleState.ToString();
                    visibilityNode.Attributes.SetNamedItem(newAttribute);
                }
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            // XML version 0 is ignored entirely, leaving the current configuration unchanged.
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }

        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            XmlElement tempChild;
            XmlNode tempAttribute;

            if (node != null)
            {
                base.Load(node, graphicVersion);

                // When the Expression element is missing, the current expression is kept
                // unchanged.
                tempChild = node.SelectSingleNode(m_xmlElement_Expression) as XmlElement;
                if (tempChild != null)
                {
                    if (this.m_expression == null)
                    {
                        this.m_expression = new aaExpression();
                    }
                    this.m_expression.ExpressionString = tempChild.InnerText;
                }

                tempAttribute = null;
                // A missing VisibleState attribute leaves the current visible state as it was.
                tempAttribute = node.Attributes.GetNamedItem(m_xmlAttribute_VisibleState);
                if (tempAttribute != null)
                {
                    // bool.Parse accepts the "True" and "False" text that bool.ToString writes,
                    // ignoring case. Any other text throws FormatException.
                    this.m_visibleState = bool.Parse(tempAttribute.Value);
                }
            }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // Inactive animations, or ones without an expression, do nothing at startup.
            if (this.IsActive && this.m_expression != null)
            {
                this.m_expression.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer,p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    // Only data-reference and expression types are subscribed. Other types, such
                    // as plain values, are not subscribed.
                    switch (this.m_expression.ExpressionType)
                    {
                        case aaExpressionType.DataReference:
                        case aaExpressionType.Expression:
                            {
                                p_aaSubscriptionManager.SubscribeExpression(
                                    this.m_expression,
                                    p_aaOwningElement, this,
                                    this,
                                    p_owningObject);
                            }
                            break;
                    }
                }

                // Plain values, and expressions with no external data sources, are evaluated and
                // applied immediately at startup. Apply is skipped when Evaluate returns NoChange
                // or Error.
                if ((this.m_expression.ExpressionType == aaExpressionType.Value) ||
                    ((!this.m_expression.HasExternalDataSources) && (this.m_expression.IsExpression)))
                {
                    switch (this.Evaluate())
                    {
                        case aaDataValueUpdateStatus.NoChange:
                        case aaDataValueUpdateStatus.Error:
                            break;
                        default:
                            this.Apply();
                            break;
                    }
                }
            }
        }

        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (this.IsActive && this.m_expression != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_expression.ExpressionType)
                {
                    case aaExpressionType.DataReference:
                    case aaExpressionType.Expression:
                        {
                            p_aaSubscriptionManager.UnsubscribeExpression(this.m_expression, p_aaOwningElement, this);
                        }
                        break;
                }
            }
            // The disable flag is cleared even when the animation is inactive or the manager is
            // null.
            this.m_DisableAnimation = false;
        }

        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (this.IsActive && this.m_expression != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_expression.ExpressionType)
                {
                    case aaExpressionType.DataReference:
                    case aaExpressionType.Expression:
                        {
                            // OnShow registers exactly the expression types that Startup
                            // subscribed, and OnHide unregisters the same types.
                            p_aaSubscriptionManager.RegisterExpression(this.m_expression);
                        }
                        break;
                }
            }
        }

        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (this.IsActive && this.m_expression != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_expression.ExpressionType)
                {
                    case aaExpressionType.DataReference:
                    case aaExpressionType.Expression:
                        {
                            p_aaSubscriptionManager.UnregisterExpression(this.m_expression);
                        }
                        break;
                }
            }
        }

        public override aaDataValueUpdateStatus Evaluate()
        {
            // The result is Updated only when ValidateDataSources reports a change and the value
            // converts to a boolean. Every other path gives NoChange, except a failure outside the
            // inner handlers, which gives Error.
            aaDataValueUpdateStatus retStatus = aaDataValueUpdateStatus.NoChange;
            try
            {
                if (this.m_expression != null)
                {
                    bool updated = false;
                    // m_boolData is reset first, so a failed conversion leaves it false.
                    this.m_boolData = false;
                    try
                    {
                        updated = this.m_expression.ValidateDataSources(this.Type, false);
                        if (updated == true)
                        {
                            try
                            {
                                this.m_boolData = this.m_expression.m_expressionValue.Boolean;
                            }
                            catch
                            {
                                // A failed boolean conversion counts as no update and is logged as
                                // a trace.
                                updated = false;
                                try
                                {
                                    if (null != m_graphicElement)
                                    {
                                        Logger.LogTrace(string.Format("'{0}.{1}': Unable to " 
                                            + "do the data conversion. A data change occured but the animation did not process the data", 
                                            m_graphicElement.Name, 
                                            GetType().FullName));
                                    }
                                    else
                                    {
                                        Logger.LogTrace(string.Format("'{0}': Unable to " 
                                            + "do the data conversion. A data change occured but the animation did not process the data", 
                                            GetType().FullName));
                                    }

                                    // For data-reference and expression types, each non-null data
                                    // source status is set to the NULL quality mask with a
                                    // MinorError category.
                                    if (this.m_expression.ExpressionType == aaExpressionType.DataReference ||
                                    this.m_expression.ExpressionType == aaExpressionType.Expression)
                                    {
                                        if (this.m_expression.DataSourceValueStatus != null)
                                        {
                                            int dataCount = this.m_expression.DataSourceValueStatus.Length;
                                            for (int timeIndex = 0; timeIndex < dataCount; timeIndex++)
                                            {
                                                if (this.m_expression.DataSourceValueStatus[timeIndex] != null)
                                                {
                                                    this.m_expression.DataSourceValueStatus[timeIndex].Quality.OpcQuality = OpcQualityMask.NULL;
                                                    this.m_expression.DataSourceValueStatus[timeIndex].Status.Category = aaDataStatusCategory.MinorError;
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
                    }
                    catch (Exception exception)
                    {
                        // Exceptions from ValidateDataSources are logged but give NoChange, not
                        // Error.
                        updated = false;
                        if (null != m_graphicElement)
                        {
                            Logger.LogError(
                                string.Format("Error: '{0}.{1}' failed for the following reason: '{2}'",
                                m_graphicElement.Name,
                                GetType().FullName,
                                exception.ToString()));
                        }
                        else
                        {
                            Logger.LogError(
                                string.Format("Error: '{0}' failed for the following reason: '{1}'",
                                GetType().FullName,
                                exception.ToString()));
                        }
                    }

                    if (updated == true)
                    {
                        retStatus = aaDataValueUpdateStatus.Updated;
                    }
                }
            }
            catch (Exception e)
            {
                // Only exceptions escaping the inner handlers produce the Error status.
                retStatus = aaDataValueUpdateStatus.Error;
                Logger.LogError(
                    String.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName,
                    e.ToString()));
            }

            return retStatus;
        }

        public override void Apply()
        {
            // While animation is disabled, Apply proceeds only when m_boolData equals
            // m_visibleState, which is the case that makes the element visible. A result that
            // would hide it is ignored.
            if(this.m_DisableAnimation)
            {
                if (this.m_boolData != this.m_visibleState)
                {
                    return;
                }
            }
            if (this.m_graphicElement != null)
            {
                // The element is visible exactly when m_boolData equals m_visibleState. For
                // example, a visible state of false with an expression result of true hides the
                // element and disables its animations.
                if (this.m_visibleState)
                {
                    if (this.m_boolData)
                    {
                        this.m_graphicElement.EnableAnimations();
                        this.m_graphicElement.SetVisibility(true);
                    }
                    else
                    {
                        this.m_graphicElement.DisableAnimations();
                        this.m_graphicElement.SetVisibility(false);
                    }
                }
                else
                {
                    if (!this.m_boolData)
                    {
                        this.m_graphicElement.EnableAnimations();
                        this.m_graphicElement.SetVisibility(true);
                    }
                    else
                    {
                        this.m_graphicElement.DisableAnimations();
                        this.m_graphicElement.SetVisibility(false);
                    }
                }
            }
        }

        /// <summary>
        /// This function is used to initialize the animations to follow a tag
        /// </summary>
        public override void SetupTestCode(string p_tagString)
        {
            // The animation is enabled and activated, and the given tag string becomes the
            // expression text. An expression is created first if none exists.
            this.m_animationState = aaAnimationState.Enabled;
            this.IsActive = true;
            if (this.m_expression == null)
            {
                this.m_expression = new aaExpression();
            }
            if(this.m_expression != null)
            {
                this.m_expression.ExpressionString = p_tagString;
            }
        }

        #endregion

        #region Member Variables
        /// <summary>
        /// Element and attribute names shared by the XML Save and Load.
        /// </summary>
        private const string m_xmlElement_Expression = "Expression";
        private const string m_xmlAttribute_VisibleState = "VisibleState";

        internal const string NodeName = "Visibility";

        protected aaExpression m_expression;
        /// <summary>
        /// Boolean result of the last Evaluate, read by Apply.
        /// </summary>
        protected bool m_boolData;
        protected bool m_DisableAnimation;
        protected bool m_visibleState = true;
        #endregion
    }
}
