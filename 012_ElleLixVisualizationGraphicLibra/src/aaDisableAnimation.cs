/*
 * Drives a graphic element's Enabled flag from a boolean expression and persists that setup in
 * binary and XML form. Property setters mark the owning container modified, and reset or load
 * replace the expression and the m_enabledState flag. At run time Startup starts the expression
 * and subscribes data or external references, while OnShow/OnHide register and unregister them and
 * Shutdown unsubscribes. Evaluate reads the expression value as a boolean and writes Enabled as
 * that value differing from m_enabledState. Expressions with no external sources are evaluated
 * once during Startup.
 */
using System;

using ElleLix.Visualization.GraphicLibraryPublic;

using System.IO; //necessary for Save Load


namespace ElleLix.Visualization.GraphicLibrary
{
    #region class aaDisableAnimation

    // *******************************************************************
    //    Name: aaDisableAnimation
    //    Abstract: This class defines a Disable Animation that makes
    //        an item disabled under a boolean condition.
    // *******************************************************************
    internal class aaDisableAnimation : aaAnimation
    {

        /// <summary>
        /// Element name used for this animation in XML. Save writes into a node already carrying
        /// this name, and otherwise appends a child with it.
        /// </summary>
        internal const string NodeName = "Disable";
        private const string m_xmlElement_Expression = "Expression";
        private const string m_xmlAttribute_EnableState = "EnableState";

        #region methods
        // Constructor
        internal aaDisableAnimation(aaGraphicElement graphicElement):base(graphicElement)
        {
            // A new animation starts with an empty expression and m_enabledState true, which is
            // the same default ClearConfigurationAndResetDefaultValues restores.
            m_expression = new aaExpression();
            m_enabledState = true;
            if (m_expression != null)
            {
                m_expression.ExpectedExpressionOrReference = true;
            }
            if (m_graphicElement != null)
            {
                // m_groupElement is set only when the owning element is an aaGroup that is not
                // also an aaPath. In every other case it stays null.
                if (m_graphicElement is aaGroup && !(m_graphicElement is aaPath))
                    m_groupElement = m_graphicElement as aaGroup;
            }
        }

        protected override aaAnimation CreateAnimation ()
        {
            // Builds a fresh instance bound to the same graphic element, carrying the constructor
            // defaults rather than this instance's expression or state.
            return new aaDisableAnimation(m_graphicElement) ;
        }

        ~aaDisableAnimation()
        {
            // Logs the runtime type through aaVisLogger whenever the finalizer runs.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        public override void Dispose()
        {
            // The base class is disposed before the expression is released, and the group
            // reference is cleared last.
            base.Dispose();
            InternalDispose();

            m_groupElement = null;
        }

        internal void InternalDispose()
        {
            // The field is nulled after disposal, so a second call finds null and does nothing.
            if (m_expression != null)
            {
                m_expression.Dispose();
                m_expression = null;
            }
        }

        #endregion

        #region data

        #region member data

        private aaExpression m_expression;
        /// <summary>
        /// True by default. Evaluate disables the element when the expression is true and this flag
        /// is true, and enables it when this flag is false.
        /// </summary>
        private bool m_enabledState;
        protected aaGroup m_groupElement;

        internal aaExpression Expression
        {
            get { return m_expression; }
            set
            {
                // The container is flagged modified on every assignment, even when the same
                // expression is assigned again.
                if ( this.m_graphicElement != null )
                {
                    if ( this.m_graphicElement.m_container != null )
                    {
                        this.m_graphicElement.m_container.IsModified = true ;
                    }
                }
                // The old expression is disposed before the new one replaces it, so a caller must
                // not keep using the old instance. Setting the same instance again keeps it
                // undisposed.
                if ( this.m_expression != null && !object.ReferenceEquals(this.m_expression, value) )  // if another action existed, clear it out and replace it.  We loose the old one
                    this.m_expression.Dispose();
                this.m_expression = value;
            }
        }

        internal bool DisabledState
        {
            get { return m_enabledState; }
            set
            {
                // As with Expression, any assignment marks the container modified, including one
                // that does not change the value.
                if ( this.m_graphicElement != null )
                {
                    if ( this.m_graphicElement.m_container != null )
                    {
                        this.m_graphicElement.m_container.IsModified = true;
                    }
                }
                m_enabledState = value;
            }
        }

        public override aaExpression[] Expressions
        {
            // Always a one-element array, and its element is null once InternalDispose has run.
            get { return new aaExpression[] { m_expression }; }
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.Disable; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("DisableAnimation"); }
        }

        public override void ClearConfigurationAndResetDefaultValues()
        {

            // The old expression is disposed and replaced, not cleared in place, so references
            // held elsewhere to the old instance become disposed objects.
            if (this.m_expression != null)
                this.m_expression.Dispose();

            this.m_expression = new aaExpression();

            this.m_enabledState = true;

            // The base reset runs before ExpectedExpressionOrReference is set on the new
            // expression. The flag is therefore applied last, as in the constructor.
            base.ClearConfigurationAndResetDefaultValues();

            if (this.m_expression != null)
            {
                this.m_expression.ExpectedExpressionOrReference = true;
            }

            return;
        }

        public override string DescriptionText
        {
            get
            {
                string strDesciption = base.DescriptionText + " ";

                // Example: expression "Tag1" with the flag true yields base text, a space, the
                // ConfgFor text, then " \"Tag1\". ", the TrueExpr text and a space, then the
                // Disabled text and a final period.
                if ((this.Expression != null) && (this.Expression.ExpressionString.Length > 0))
                {
                    strDesciption += aaGraphicLibraryResource.GetString("Animation.ConfgFor");
                    strDesciption += " \"" + this.Expression.ExpressionString + "\". ";
                    strDesciption += aaGraphicLibraryResource.GetString("Animation.TrueExpr") + " ";
                    // The text shows Enabled when the flag is false and Disabled when it is true,
                    // matching what Evaluate does for a true expression.
                    if (this.DisabledState == false)
                    {
                            strDesciption += aaGraphicLibraryResource.GetString("Animation.Enabled");
                    }
                    else
                    {
                        strDesciption += aaGraphicLibraryResource.GetString("Animation.Disabled");
                    }    
                    strDesciption += ".";
                }
                else
                {
                    strDesciption += aaGraphicLibraryResource.GetString("Animation.NoExpression") + ". ";
                }

                return strDesciption;

            }
        }
        public override void Save(BinaryWriter w)
        {
            // Layout written here is base data, then the expression, then the flag, which is the
            // order LoadLatestVersion reads back. m_expression must be non-null at this point.
            base.Save(w);

            m_expression.Save(w);
            w.Write(m_enabledState);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            // Graphic versions 2 and above use the current layout. Anything lower is read with the
            // version 1 layout, which orders the fields differently.
            if (graphicVersion >= 2)
            {
                LoadLatestVersion(r, graphicVersion, compiledBinaries);
            }     
            else
            {
                LoadVersion1(r, graphicVersion);
            }
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);

            // An expression is created straight from the stream when none exists; otherwise the
            // existing instance is loaded in place.
            if (this.m_expression == null)
            {
                m_expression = new aaExpression(r, graphicVersion, compiledBinaries);
            }
            else
            {
                m_expression.Load(r, graphicVersion, compiledBinaries);
            }

            m_enabledState = r.ReadBoolean();
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // Version 1 streams start with a 32-bit value that is read only to advance past it.
            r.ReadInt32();

            if (this.m_expression == null)
                m_expression = new aaExpression(r, graphicVersion, null);
            else
                m_expression.Load(r, graphicVersion, null);

            m_enabledState = r.ReadBoolean();

            // In the version 1 layout the base animation data comes after this class's fields, so
            // base.Load must stay last here.
            base.Load(r, graphicVersion, null);
        }

        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
        {
            // Adds the references found in the expression with no required type, passing
            // DisplayName as the label. Nothing is added while the expression is null.
            if (this.m_expression != null)
                this.m_expression.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, this.DisplayName);
        }

        public override void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode nodeIn, aaXMLFormat eFormat)
        {
            System.Xml.XmlNode node = nodeIn;
            // A null document or node returns without writing anything.
            if (doc == null || node == null)
            {
                return;
            }

            // Nothing is written unless the format asks for localizable or non-localizable
            // properties. The expression text is written when non-localizable properties are
            // requested, and EnableState when localizable properties are.
            if ((eFormat & (aaXMLFormat.LocalizableProperties | aaXMLFormat.NonLocalizable)) != 0)
            {
                // If the caller already passed the "Disable" element, data goes directly into it.
                // Otherwise a new child element is created so the animation gets its own element.
                if (nodeIn.Name != NodeName)
                {
                    node = nodeIn.AppendChild(doc.CreateElement(NodeName));
                }
                base.Save(doc, node, eFormat);

                if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
                {
                    System.Xml.XmlElement elem = doc.CreateElement(m_xmlElement_Expression);
                    // The expression is written as element text, so an empty expression string
                    // produces an empty Expression element.
                    elem.InnerText = m_expression.ExpressionString;
                    node.AppendChild(elem);     
                }
                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    System.Xml.XmlAttribute enableAttribute = doc.CreateAttribute(m_xmlAttribute_EnableState);
                    // Boolean.ToString writes "True" or "False", which bool.Parse in the XML load
                    // accepts. SetNamedItem replaces an existing EnableState attribute instead of
                    // duplicating it.
                    enableAttribute.Value = this.m_enabledState.ToString();
                    node.Attributes.SetNamedItem(enableAttribute); 
                }
            }
        }

        public override void Load(System.Xml.XmlNode node, uint graphicVersion)
        {
            // Version 0 XML is ignored entirely, leaving the current expression and flag as they
            // are.
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }

        private void LoadLatestVersion(System.Xml.XmlNode node, uint graphicVersion)
        { 
            if (node == null)
            {
                return;
            }
            base.Load(node, graphicVersion);

            System.Xml.XmlElement expressionElement = null;
            // A missing Expression element leaves the current expression untouched. A present one
            // overwrites only its ExpressionString, creating the expression first if it is null.
            expressionElement = node.SelectSingleNode(m_xmlElement_Expression) as System.Xml.XmlElement;
            if (expressionElement != null)
            {
                if (m_expression == null)
                {
                    m_expression = new aaExpression();
                }
                m_expression.ExpressionString = expressionElement.InnerText;  
            }
            System.Xml.XmlNode enableStateNode = null;
            enableStateNode = node.Attributes.GetNamedItem(m_xmlAttribute_EnableState) as System.Xml.XmlNode;
            if (enableStateNode != null)
            {
                // bool.Parse throws on anything other than "True" or "False" (ignoring case and
                // surrounding whitespace), and that exception is not caught here.
                m_enabledState = bool.Parse(enableStateNode.Value);
            }
        }

        #endregion

        #region run time operations

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer, aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {

            // Inactive animations, or ones without an expression, skip startup completely,
            // including the initial evaluation.
            if ( this.IsActive && ( this.m_expression != null ) )
            {
                // The expression is started before its type is examined, so the switch below and
                // the evaluation condition see the state after startup.
                this.m_expression.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_expression.ExpressionType)
                    {
                        case aaExpressionType.DataReference:
                        case aaExpressionType.ExternalReference:
                            // Only data and external references are subscribed. This object is
                            // passed twice, in two separate parameter positions of the
                            // subscription call.
                            p_aaSubscriptionManager.SubscribeExpression(this.m_expression, p_aaOwningElement, this, this, p_owningObject);
                            break;
                        default:
                            //do nothing
                            break;
                    }
                }

                // Constants, and expressions whose sources are all internal, are evaluated here
                // once during startup.
                if (this.m_expression.ExpressionType == aaExpressionType.Constant ||
                    (this.m_expression.HasExternalDataSources == false && this.m_expression.IsExpression))
                {
                    // Apply runs only when Evaluate reports a status other than NoChange or Error.
                    switch (this.Evaluate())
                    {
                        case aaDataValueUpdateStatus.NoChange:
                        case aaDataValueUpdateStatus.Error:
                            break;
                        default:
                            this.Apply();
                            break;
                    };
                }
            }

            return;
        }
        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {

            // Unsubscribes the same expression types that Startup subscribed, under the same
            // active and non-null conditions.
            if (this.IsActive && (this.m_expression != null))
            {
                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_expression.ExpressionType)
                    {
                        case aaExpressionType.DataReference:
                        case aaExpressionType.ExternalReference:
                            p_aaSubscriptionManager.UnsubscribeExpression(this.m_expression, p_aaOwningElement, this);
                            break;
                        default:
                            //do nothing
                            break;
                    }
                }
            }
        }

        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // Registration when shown mirrors OnHide's unregistration and covers only data and
            // external references.
            if (this.IsActive && (this.m_expression != null))
            {
                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_expression.ExpressionType)
                    {
                        case aaExpressionType.DataReference:
                        case aaExpressionType.ExternalReference:
                            p_aaSubscriptionManager.RegisterExpression(this.m_expression);
                            break;
                        default:
                            //do nothing
                            break;
                    }
                }
            }
        }

        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // Undoes OnShow's registration for data and external references.
            if (this.IsActive && (this.m_expression != null))
            {
                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_expression.ExpressionType)
                    {
                        case aaExpressionType.DataReference:
                        case aaExpressionType.ExternalReference:
                            p_aaSubscriptionManager.UnregisterExpression(this.m_expression);
                            break;
                        default:
                            //do nothing
                            break;
                    }
                }
            }
        }


        public override aaDataValueUpdateStatus Evaluate()
        {
            // The normal path returns NoChange even when Enabled changes. Error is returned only
            // when an exception escapes the inner handling, for example from setting Enabled.
            aaDataValueUpdateStatus updateReturn = aaDataValueUpdateStatus.NoChange;

            try
            {
                if (this.m_expression != null)
                {
                    bool bConversion = false;					
                    bool bValue = false;

                    try
                    {
                            // If the data sources do not validate for the Disable type,
                            // bConversion stays false and the element is left as it was.
                            bConversion = this.m_expression.ValidateDataSources(this.Type, false);

                            if (bConversion == true)
                            {
                                try
                                {
                                        // Reading the value as a boolean may throw. The catch
                                        // below turns that into a skipped update rather than an
                                        // error status.
                                        bValue = this.m_expression.m_expressionValue.Boolean;
                                }
                                catch
                                {
                                    //unable to convert the expression value to the desire animation value type
                                    bConversion = false;
                                    try
                                    {
                                        if (this.m_graphicElement != null)
                                        {
                                            ElleLix.Diagnostics.Logger.LogTrace(string.Format("'{0}.{1}': Unable to do the data conversion. A data change occured but the animation did not process the data", this.m_graphicElement.Name, this.GetType().FullName));
                                        }
                                        else
                                        {
                                            ElleLix.Diagnostics.Logger.LogTrace(string.Format("'{0}': Unable to do the data conversion. A data change occured but the animation did not process the data", this.GetType().FullName));
                                        }
                                        //change the data value quality to uncertain because at least one data source failed the data conversion
                                        //If we don't do this, the data value quality displayed on the graphic element is wrong (show good quality while it is not the case)
                                        if (this.m_expression.ExpressionType == aaExpressionType.ExternalReference || this.m_expression.ExpressionType == aaExpressionType.DataReference)
                                        {
                                            if (this.m_expression.DataSourceValueStatus != null)
                                            {
                                                int iLength = this.m_expression.DataSourceValueStatus.Length;
                                                for (int i = 0; i < iLength; i++)
                                                {
                                                    if (this.m_expression.DataSourceValueStatus[i] != null)
                                                    {
                                                        this.m_expression.DataSourceValueStatus[i].Quality.OpcQuality = OpcQualityMask.QualityUncertain;
                                                        this.m_expression.DataSourceValueStatus[i].Status.Category = aaDataStatusCategory.Unknown;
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
                    catch (System.Exception ex)
                    {
                        // Failures in validation or conversion are logged with the element name
                        // when there is one, and the update is then dropped.
                        if (this.m_graphicElement != null)
                        {
                            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}.{1}' failed for the following reason: '{2}'",
                                this.m_graphicElement.Name, this.GetType().FullName, ex.ToString()));
                        }
                        else
                        {
                            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                                this.GetType().FullName, ex.ToString()));
                        }
                        bConversion = false;
                    }

                    // Here Enabled becomes bValue != m_enabledState. With the default flag true, a
                    // true value disables the element and a false value enables it. With the flag
                    // false the mapping is reversed.
                    if (bConversion == true && m_graphicElement != null)
                    {
                        if (bValue == true)
                        {
                            if (m_enabledState == false)
                            {
                                m_graphicElement.Enabled = true;
                            }
                            else
                            {
                                m_graphicElement.Enabled = false;
                            }
                        }
                        else
                        {
                            if (m_enabledState == false)
                            {
                                m_graphicElement.Enabled = false;
                            }
                            else
                            {
                                m_graphicElement.Enabled = true;
                            }
                        }
                    }

                }
            }

            catch (System.Exception ex)
            {
                // Exceptions reaching this point, such as one thrown while setting Enabled, are
                // reported as Error after logging the type name.
                updateReturn = aaDataValueUpdateStatus.Error;
                ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            return updateReturn;


        }

        /// <summary>
        /// Setup a method to do code level testing
        /// </summary>
        /// <param name="p_tagString">an animation specific input</param>
        public override void SetupTestCode(string p_tagString)
        {
            // The animation is forced enabled and active so that Startup and Evaluate act on it
            // during test setup.
            this.m_animationState = aaAnimationState.Enabled;
            this.IsActive = true;

            // An expression is created if missing, and the test tag string then replaces its
            // expression text.
            if (this.m_expression == null)
            {
                this.m_expression = new aaExpression();
            }
            if (this.m_expression != null)
            {
                this.m_expression.ExpressionString = p_tagString;
            }
        }
        
        #endregion


        #endregion

    }
    #endregion
}
