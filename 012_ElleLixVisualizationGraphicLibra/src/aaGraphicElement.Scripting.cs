using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using ElleLix.Scripting;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicElement : ICloneable, IDisposable, ICustomTypeDescriptor,
         IScriptable2, IArrangedElement
    {
        #region Properties

        /// <summary>
        /// Returns the supported properties of this graphic element.
        /// </summary>
        /// <returns>A <see cref="PropertyDescriptorCollection"/> object that contains the
        /// supported properties.</returns>
        public virtual PropertyDescriptorCollection GetSupportedProperties()
        {
            // Get basic properties.
            PropertyDescriptorCollection propertyCollection = TypeDescriptor.GetProperties(this, true);

            // Only elements inside a Path container are filtered. All other elements get the full
            // descriptor set.
            if (m_owningContainer != null && m_owningContainer.Type == aaGraphicElementType.Path &&
                propertyCollection != null && m_sharedAmbientData != null)
            {
                PropertyDescriptorCollection pathPropertyCollection = new PropertyDescriptorCollection(null);   
                bool exclude;                
                for (int i = 0; i < propertyCollection.Count; i++)
                {
                    exclude = false;
                    // Line-style and runtime property names, Transparency and CustomProperties are
                    // removed for path members. The names are compared without case, using the
                    // current culture.
                    for (int lsArrayIndex = 0; lsArrayIndex < m_sharedAmbientData.m_lineStylePropertyNames.Length; lsArrayIndex++)
                    {
                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(propertyCollection[i].Name,
                            m_sharedAmbientData.m_lineStylePropertyNames[lsArrayIndex], 
                        System.Globalization.CompareOptions.IgnoreCase) == 0)
                        {
                            exclude = true;
                            break;
                        }
                    }
                    if (!exclude)
                    {
                        for (int rpArrayIndex = 0; rpArrayIndex < m_sharedAmbientData.m_rutimePropertyNames.Length; rpArrayIndex++)
                        {
                            if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(propertyCollection[i].Name,
                                m_sharedAmbientData.m_rutimePropertyNames[rpArrayIndex],
                            System.Globalization.CompareOptions.IgnoreCase) == 0)
                            {
                                exclude = true;
                                break;
                            }
                        }
                    }

                    if (!exclude)
                    {
                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(propertyCollection[i].Name, m_xmlAttr_Transparency,
                            System.Globalization.CompareOptions.IgnoreCase) == 0)
                        {
                            exclude = true;
                        }

                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(propertyCollection[i].Name, "CustomProperties",
                            System.Globalization.CompareOptions.IgnoreCase) == 0)
                        {
                            exclude = true;
                        }                        
                    }

                    if (!exclude)
                    {
                        //this element is to be included
                        pathPropertyCollection.Add(propertyCollection[i]);
                    }
                }
                // The filtered collection is rebuilt on every call, with the properties in their
                // original order.
                return pathPropertyCollection;
            }
            return propertyCollection;
        }

        /// <summary>
        /// Returns the properties of this graphic element.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>
        /// Returns the object that owns the given property.
        /// </summary>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Return all emded graphics as reference strings.
        /// </summary>
        /// <param name="embeddedGraphicList"></param>
        /// <param name="galaxyGraphics"></param>
        /// <returns>
        /// All embededgraphics are added to the list as reference string.
        /// </returns>
        internal virtual void GetAllEmbeddedGraphicReferences(Dictionary<string, IaaVisualElementReference> embeddedGraphicList, IaaGalaxyGraphics galaxyGraphics)
        {
            /// Do nothing by default.
        }


        /// <summary>
        /// Return all emded graphics as absolute reference strings.
        /// </summary>
        /// <param name="embeddedGraphicList"></param>
        /// <param name="galaxyGraphics"></param>
        /// <returns>
        /// All embededgraphics are added to the list as absolute reference string.
        /// </returns>
        internal virtual void GetAllEmbeddedGraphicAbsoluteReferences(Dictionary<string, IaaVisualElementReference> embeddedGraphicList, IaaGalaxyGraphics galaxyGraphics)
        {
            /// Do nothing by default.
        }


        /// <summary>
        /// Return true if this element is referencing specified graphic.
        /// </summary>
        /// <param name="absoluteGraphicReference">Absolute graphic reference to check.</param>
        /// <returns>Return true if this element is referencing specified graphic.</returns>
        internal virtual bool IsGraphicReferenced(string absoluteGraphicReference)
        {
            return false;
        }


        /// <summary>
        /// Mark graphics referenced by this element as pending and notify that they need reloading.
        /// </summary>
        /// <param name="changedMasterGraphics">Detailed information of changes.</param>
        public virtual bool MarkAsPendingOnGraphicMasterChanged(aaGraphicChangeItem[] changedMasterGraphics)
        {
            /// Do nothing by default.
            return false;
        }


        /// <summary>
        /// Return true if contains at least one pending graphic.
        /// </summary>
        /// <returns>Return true if contains at least one pending graphic.</returns>
        public virtual bool HasPendingGraphics()
        {
            /// Do nothing by default.
            return false;
        }


        /// <summary>
        /// Reload all pending graphics.
        /// </summary>
        public virtual void ReloadPendingGraphics()
        {
            /// Do nothing by default.
        }



        /// <summary>
        /// Renames the embedded graphic reference with the passed in absolute reference.
        /// </summary>
        /// <param name="oldAbsoluteGraphicReference">Absolute graphic reference to rename.</param>
        /// <param name="newAbsoluteGraphicReferenceWithoutTypePrefix">Absolute graphic reference to change to.</param>
        /// <returns>Return true if the reference was found and renamed.</returns>
        public virtual bool RenameEmbeddedGraphicReference(string oldAbsoluteGraphicReference, string newAbsoluteGraphicReferenceWithoutTypePrefix)
        {
            /// Do nothing by default.
            return false;
        }

        public virtual Size GetPreferredSize(Size proposedSize)
        {
            // The preferred size ignores the proposed size and always returns the element's
            // current rounded size.
            return m_baseRect.Size_Rounded;
        }

        public virtual void SetBounds(aaRectangleStruct bounds, BoundsSpecified specified)
        {
            // do not store inner control bounds on base class
            // {(0,0), width, height}
            // store the bounds in the inner control
        }


        #region IArrangedElement

        /// <summary>
        /// Gets the bounds rectangle for the element.
        /// </summary>
        [Browsable(false)]
        public virtual aaRectangleStruct Bounds
        {
            get { return m_baseRect; }
        }

        /// <summary>
        /// The bounds that was loaded from the XML, used to save bounds that have changed.
        /// </summary>
        [Browsable(false)]
        public virtual Rectangle OriginalBounds
        {
            get
            { return (Rectangle)m_originalBaseRect; }
            set
            { m_originalBaseRect = new aaRectangleStruct(value); }
        }

        [Browsable(false)]
        public virtual bool ParticipatesInLayout
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual List<IArrangedElement> Children
        {
            get { return null; }
        }

        [Browsable(false)]
        public virtual AnchorStyles Anchor
        {
            get { return m_anchor; }
            set { m_anchor = value; }
        }

        /// <summary>
        /// Gets the rectangle that represents the virtual display area of the 
        /// element.
        /// </summary>
        [Browsable(false)]
        public virtual aaRectangleStruct DisplayRectangle
        {
            // Default value is Empty, controls will probably override this to return a reasonable value
            get { return aaRectangleStruct.Empty; }
        }

        /// <summary>
        /// The base class accepts any requested rectangle unchanged.
        /// </summary>
        public virtual Rectangle TrySetBounds(Rectangle NewRectangle)
        {
            return NewRectangle;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the component automatically
        /// adjusts its size based on its allocated space.
        /// </summary>
        [Browsable(false)]
        public virtual bool AutoSize
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets or sets a value indicating how the component will behave when
        /// it is auto-sizing.
        /// </summary>
        [Browsable(false)]
        public virtual AutoSizeMode AutoSizeMode
        {
            get { return AutoSizeMode.GrowOnly; }
            set { }
        }

        /// <summary>
        /// Determines the distance between the anchoraged cotnrol and the parent.  (Left, Top, Right, Bottom)
        /// </summary>
        [Browsable(false)]
        public virtual float[] AnchoredPixelsDistances
        {
            // A new zero-filled array is returned on each call, in the order Left, Top, Right,
            // Bottom, so callers can change it without side effects.
            get { return new float[4]; }
        }


        /// <summary>
        /// Determines if the controls layout is being suppresed by the parent's ordering layout
        /// </summary>
        [Browsable(false)]
        public bool SupressAnchorLayout
        {
            get
            {
                return m_supressAnchorLayout;
            }
        }

        #endregion

        public bool IsGraphicPropertyReference(string referenceString, aaCompileContext compileContext) 
        {
            //Only return true if it is referencing one of your graphic elements runtime properties
            //or a custom attribute
            aaGraphicElement genericGraphic = null;

            //Check if attrib is Property, let attribute manager resolve the ownership
            //GetOwner(String strName) also resolves Graphic ownership (e.g Cell1.ForeColor)
            genericGraphic = aaRuntimePropertyManager.ResolveScopedRuntimeProperty(this, referenceString, compileContext);

            if (genericGraphic != null)
            {
                return true;
            }

            //Check for Custom Attributes
            aaGraphicAttribute customAdd = null;
            
             
           customAdd = aaGraphicAttributeManager.ResolveScopedGraphicAttribute(this, referenceString);


            if (customAdd != null)
            {
                //An Element can reference a custom attribute within its container or will get resolved above when
                //the element below it references only the attribute name (1 step in path)
                //An element can get a custom attribute from parent but cannot set it
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the element belongs to the 'expected' or 'valid' scope.
        /// </summary>
        private static bool HasAddressableScope(aaGraphicElement sourceElement, aaGraphicElement destinationElement)
        {
            if (sourceElement == null || destinationElement == null)
                return false;
            // Scope is valid when both elements share the same parent symbol container, or when
            // the source sits directly under the destination as its symbol container. A null on
            // either side is never addressable.
            return (sourceElement.ParentSymbolContainer == destinationElement.ParentSymbolContainer
                || sourceElement.ParentSymbolContainer == destinationElement);
        }

        protected virtual bool AllowContainerScope(aaCompileContext compileContext)
        {
            // This default implementation will not allow the container scope to 
            // be resolved.
            return false;
        }

        /// <summary>
        /// Base Class default implementation. This will automatically trying to resolve scope for you if you pass in 'self' 
        /// graphicelement reference (the referenceString is a 1 step path i.e only a name). Specfic graphic elements should
        /// override this again to return the proper container scoped graphic element. This implementation will not allow the 
        /// Container to reference its own name as valid reference possibility.
        /// </summary>
        /// <param name="referenceString">The reference element name to be looked up.</param>
        /// <param name="compileContext">The current compile context of the reference string.</param>
        /// <param name="exactMatch">A value indicating whether to make an exact name match or not.</param>
        public virtual aaGraphicElement ResolveScopedElement(string referenceString,
            aaCompileContext compileContext, bool exactMatch)
        {
            aaGraphicContainer container = this as aaGraphicContainer;

            // If this element is also a container we check own children first
            aaGraphicElement selfResult = null;

            if (container != null)
            {
                aaGraphicElement selfElem = container.GetElement(referenceString, exactMatch);

                // In ElementSearch context, any match by name is accepted, whether or not it is in
                // addressable scope. In other contexts, only elements in the same symbol
                // container, or owned directly by that container, are accepted.
                if (HasAddressableScope(selfElem, container) || (compileContext == aaCompileContext.ElementSearch))
                    selfResult = selfElem;
            }
            // Being a container is usefull in the case of runtime properties. Otherwise,
            // embedded symbols would not be fully qualified references (i.e. would be:
            // myEmbedded.CustomColor1 rather than MyEmbeded.myEmbedded.CustomColor1)

            // The owner's set of children will always have a chance at the scoping
            aaGraphicContainer graphicContainerResult = OwningContainer;

            // A top-level element with no owning container searches its own children here as well.
            // So for a container, selfResult and containerResult can come from the same lookup.
            if (graphicContainerResult == null) // If this element doesn't have an owner container,
                graphicContainerResult = this as aaGraphicContainer;  //  I may be the owner container.
            aaGraphicElement containerResult = null;

            if (graphicContainerResult != null)
            {
                aaGraphicElement containerElem = graphicContainerResult.GetElement(referenceString, exactMatch);

                if (HasAddressableScope(containerElem, graphicContainerResult) || (compileContext == aaCompileContext.ElementSearch))
                    containerResult = containerElem;
            }

            // The parent symbol container will get a chance at the scoping
            aaGraphicContainer parentSymbol;

            // The lookups run in a fixed order: owning container, then the enclosing symbol, then
            // the parent container. A later level is tried only if every earlier level found
            // nothing, so the nearest scope wins when names are duplicated.
            if (containerResult == null)
            {
                parentSymbol = ParentSymbolContainer;

                if (parentSymbol != null)
                {
                    aaGraphicElement containingSymbolElem = parentSymbol.GetElement(referenceString, exactMatch);

                    if (HasAddressableScope(containingSymbolElem, parentSymbol) || (compileContext == aaCompileContext.ElementSearch))
                    {
                        containerResult = containingSymbolElem;
                    }
                }
            }
            
            // The parent container will get a chance at the scoping
            aaGraphicContainer parent;

            if (containerResult == null)
            {
                parent = ParentContainer;

                if ((parent != null) && (containerResult == null))
                {
                    aaGraphicElement parentContainerElem = parent.GetElement(referenceString, exactMatch);

                    // Do not want to step above parent symbol container
                    if (HasAddressableScope(parentContainerElem, parent) || (compileContext == aaCompileContext.ElementSearch))
                        containerResult = parentContainerElem;
                }
            }
        
            //We could have up to 3 choices.
            //1. The graphic element could resolve its own name as a valid reference
            // container could return itself. We will allow this if we are resolving a container
            // scope. Groups will still resolve their own name, but Symbols and Path controls 
            // will not
            //2. If we are not in a container scoping context then accept the results
            //with the closest container.
            //3. If an Symbol does not find the reference within itself then step up and look in
            // the enclosing symbol, unlike other controls at the same level.
            //4. If both containers contain the name then the owner wins over the parent group.
            aaGraphicElement retVal = null;

            //self result only wins if container result is null (not named that and we are resolving
            //qualifed container scope, like "GroupName.")
            if (selfResult != null && containerResult == null)
                retVal = selfResult;
            else if (selfResult != null && containerResult != null)
            {               
                // When the element and a container both match, AllowContainerScope decides which
                // one wins. The base class returns false, so the container's result is chosen by
                // default.
                if (AllowContainerScope(compileContext))
                {
                    //We are making a reference to the container itself as in resolving 
                    //"PipingSymbol." so we will pick the element owned by ourselfs
                        retVal = selfResult;
                }
                else
                {
                    //We don't want the container itself to be returned. I.E. PipingSymbol"
                    //could not be resolved as valid reference if this self reference is disallowed
                    //so we pick the child who's name was resolved. Complaint wanted the ability
                    //to pick containers when actually periods are specified.
                    retVal = containerResult;                    
                }                 
            }            
            else if (selfResult == null && containerResult != null)
            {
                // When only a container matched, a group always accepts the result. Other elements
                // accept it only when container scope is not allowed. Otherwise null is returned,
                // even though a match was found.
                if (this is aaGroup || AllowContainerScope(compileContext) == false)
                {
                    retVal = containerResult;
                }
            }           
            return retVal;
        }

        #endregion

        #region IScriptable Members

        public virtual bool IsScriptable(MemberInfo mi, ElleLix.Scripting.IScriptable contextObject)
        {
            aaGraphicElement element = null;

            if (contextObject is aaGraphicElement)
                element = contextObject as aaGraphicElement;            

            // Members are exposed to a script only when the calling context is a graphic element
            // in addressable scope. Any other context object, including null, gets false for every
            // member.
            if (HasAddressableScope(element, this))
            {
                // Check to see if it is a runtime property first.
                if ((mi.MemberType == MemberTypes.Property) ||
                    (mi.MemberType == MemberTypes.Field))
                {
                    // Properties and fields count as scriptable only if the runtime property
                    // manager knows their name. Other member kinds, such as events, are never
                    // scriptable.
                    return this.RuntimePropertyMgr.IsProperty(mi.Name);

                }
                else if (mi.MemberType == MemberTypes.Method)
                {
                    return this.IsRuntimeMethod(mi);
                }
            }
            return false;
        }
        #endregion

        #region IScriptable2 Members

        /// <summary>
        /// If a graphic element hosts a control, 
        /// then this method should return the control instance
        /// </summary>
        [Browsable(false)]
	    public virtual object InnerControl
        {
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// If a graphic element hosts a control, 
        /// then this method should return the control type
        /// </summary>
        [Browsable(false)]
	    public virtual Type InnerControlType 
        {
            get
            {
                return null;
            }
        }

	    public IScriptable GetEmbeddedGraphic(string name, object objCompileContext)
        {
            aaCompileContext compileContext = aaCompileContext.Unknown;

            // A compile context of any other type, or a null one, falls back to Unknown. The
            // lookup always asks for an exact name match.
            if (objCompileContext != null && objCompileContext is aaCompileContext)
            {
                compileContext = (aaCompileContext)objCompileContext;
            }

            return ResolveScopedElement(name, compileContext, true);
        }

        /// <summary>
        /// Gets the data type of the custom property.
        /// </summary>
        public Type GetCustomPropertyType(string name, IScriptable contextObject, object objCompileContext)
        {
            aaGraphicElement referenceObject = contextObject as aaGraphicElement;
            aaCompileContext compileContext = aaCompileContext.Unknown;

            if (objCompileContext != null && objCompileContext is aaCompileContext)
            {
                compileContext = (aaCompileContext)objCompileContext;
            }

            try
            {
                // Initialize graphic attributes cache first.
                if (m_resolvedGraphicAttributesCache == null 
                     && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    m_resolvedGraphicAttributesCache = new Dictionary<string, aaGraphicAttribute>();
                }


                // Find a graphic attribute out of cache or resolve one.
                aaGraphicAttribute resultAttribute = null;

                // Try to get from the cache.  If we find it in the cache, 
                // re-check the scope to ensure correct behavior.
                if (m_resolvedGraphicAttributesCache != null)
                    m_resolvedGraphicAttributesCache.TryGetValue(name, out resultAttribute);

                // A cache hit returns the cached attribute without running the scope check below
                // again. Only the first, uncached resolution is checked against the caller's
                // context.
                if (resultAttribute == null)
                {
                    resultAttribute = aaGraphicAttributeManager.ResolveScopedGraphicAttribute(this, name);

                    if (resultAttribute == null)
                        return null;

                    // An attribute that resolves but is out of scope for the caller is not cached,
                    // so every later call resolves it again and rejects it again.
                    if (!aaGraphicAttributeManager.HasAddressableScope(
                        referenceObject, compileContext, resultAttribute))
                        return null;

                    // Add new one to cache only when it is executing at runtime.
                    if (m_resolvedGraphicAttributesCache != null)
                        m_resolvedGraphicAttributesCache[name] = resultAttribute;
                }

                // Get the internal data type of the graphic attribute and return
                // corresponding .NET type.
                return GetCustomPropertyDataType(resultAttribute);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(string.Format(
                    "Error: '{0}' failed in 'GetCustomPropertyType' while trying to get the type of custom "
                    + "property {1}.  Reason: '{2}'", HierarchicalName, name,
                    ex.ToString()));

            }

            return null;
        }


        /// <summary>
        /// Retrieves value and quality of a custom property for script or expression elements.
        /// </summary>
        /// <param name="name">name of the custom propery</param>
        /// <param name="CallerContext">object key uniquely identifying the script or expression element</param>
        /// <returns></returns>
        public ValueAndQuality GetCustomProperty(string name, object CallerContext)
        {
            try
            {                
                // Initialize graphic attributes cache first.
                if (m_resolvedGraphicAttributesCache == null 
                     && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    m_resolvedGraphicAttributesCache = new Dictionary<string, aaGraphicAttribute>();
                }


                // Find a graphic attribute out of cache or resolve one.
                aaGraphicAttribute attrib = null;

                // Try to get from the cache.  If we find it in the cache, 
                // re-check the scope to ensure correct behavior.
                if (m_resolvedGraphicAttributesCache != null)
                    m_resolvedGraphicAttributesCache.TryGetValue(name, out attrib);

                // This uses the same runtime-only cache as GetCustomPropertyType. The cache is
                // keyed only by name, not by caller, so one entry serves every caller context.
                if (attrib == null)
                {
                    attrib = aaGraphicAttributeManager.ResolveScopedGraphicAttribute(this, name);                    

                    if (attrib == null)
                    {
                        // Symbols appear not to be catching names that don't exist and the subexpression
                        // script gets duplicated with same error message multiple times.
                        if (this is aaEmbeddedSymbol)
                        {
                            Logger.LogWarning(string.Format("Invalid Reference: The custom property {0}.{1} does not exist or is not public", m_name, name));
                        }
                        else 
                        {
                            Logger.LogWarning(string.Format("Invalid Reference: The custom property {0} does not exist or is not public", name));
                        }
                        // A missing property returns an empty string with Bad quality, not null.
                        // This lets scripts keep running.
                        return new ValueAndQuality(string.Empty, DataQuality.Bad);
                    }
                        
                    // Add new one to cache only when it is executing at runtime.
                    if (m_resolvedGraphicAttributesCache != null)
                        m_resolvedGraphicAttributesCache[name] = attrib;
                }

                aaData value;
                aaQuality quality;

                // An attribute with an empty reference never reads live data. It returns the
                // default value for its type with Bad quality.
                if (!attrib.HasEmptyReference)
                {
                    if (attrib.GetValueAndQuality(CallerContext, out value, out quality))
                    {
                        return new ValueAndQuality(value.GetValueBasedOnType(attrib.DataType),
                            aaScriptQualityConverter.ScriptingQuality(quality));
                    }
                    else 
                    {
                        // if value still available, and current quality is good...
                        if (value != null && !value.IsEmpty && !quality.IsBad)
                        {
                            return new ValueAndQuality(value.GetValueBasedOnType(attrib.DataType),
                                aaScriptQualityConverter.ScriptingQuality(quality));
                        }
                        else 
                        {
                            // ...else return default value corresponding to attrib's type.
                            return new ValueAndQuality(aaData.GetDefaultValueBasedOnType(attrib.DataType),
                                aaScriptQualityConverter.ScriptingQuality(quality));
                        }
                    }

                }

                // Try to return default value for attrib type
                return new ValueAndQuality(aaData.GetDefaultValueBasedOnType(attrib.DataType),
                    DataQuality.Bad);
            }
            catch (System.Exception ex)
            {
                Logger.LogWarning(string.Format("Warning: '{0}' failed in 'GetCustomProperty' while trying to get the value of custom "
                    + "property {1}.  Reason: '{2}'", HierarchicalName, name,
                    ex.ToString()));

            }
            // This is reached only after an exception. It returns a null value with Bad quality,
            // unlike the empty string used for a missing name.
            return new ValueAndQuality(null, DataQuality.Bad);
        }

        /// <summary>
        /// Sets value and quality and time of a custom property
        /// </summary>
        /// <param name="name">name of the custom propery</param>
        /// <param name="valueAndQuality">object containing value and quality</param>
        /// <param name="CallerContext">object key uniquely identifying the script or expression element</param>
        public void SetCustomProperty(string name, ValueAndQuality valueAndQuality, object CallerContext)
        {
            InternalSetCustomProperty(name, valueAndQuality, DateTime.MinValue, CallerContext);            
        }

        /// <summary>
        /// Sets value and quality and time of a custom property
        /// </summary>
        /// <param name="name">name of the custom propery</param>
        /// <param name="value">value to set</param>
        /// <param name="timestamp">timestamp to set</param>
        public void SetCustomPropertyValueAndTime(string name, object value, DateTime timestamp)
        {            
            string errStr;

            // Timestamps earlier than aaTimeConverter.MIN_DATETIME are rejected with a warning and
            // nothing is written. SetCustomProperty skips this check, because it passes
            // DateTime.MinValue itself.
            if (timestamp < aaTimeConverter.MIN_DATETIME)
            {
                errStr = aaGraphicLibraryResource.GetString("DateTimeInvalid");
                Logger.LogWarning(errStr);
                return;
            }

            // The value is always written with Good quality. No caller context is passed, so the
            // cached script data is not updated by this path.
            ValueAndQuality valueAndQuality = new ValueAndQuality(value, DataQuality.Good);
            InternalSetCustomProperty(name, valueAndQuality, timestamp, null);
        }


        private void InternalSetCustomProperty(string name, ValueAndQuality valueAndQuality, 
                DateTime timestamp, object CallerContext)
        {            
            try
            {
                // Initialize graphic attributes cache first.
                if (m_resolvedGraphicAttributesCache == null
                     && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    m_resolvedGraphicAttributesCache = new Dictionary<string, aaGraphicAttribute>();
                }


                // Find a graphic attribute out of cache or resolve one.
                aaGraphicAttribute attrib = null;

                // Try to get from the cache.  If we find it in the cache, 
                // re-check the scope to ensure correct behavior.
                if (m_resolvedGraphicAttributesCache != null)
                    m_resolvedGraphicAttributesCache.TryGetValue(name, out attrib);

                if (attrib == null)
                {
                    attrib = aaGraphicAttributeManager.ResolveScopedGraphicAttribute(this, name);                    

                    if (attrib == null)
                    {
                        // Symbols appear not to be catching names that don't exist and the subexpression
                        // script gets duplicated with same error message multiple times.
                        if (this is aaEmbeddedSymbol)
                        {
                            Logger.LogWarning(string.Format("Invalid Reference: The custom property {0}.{1} does not exist or is not public", m_name, name));
                        }
                        else 
                        {
                            Logger.LogWarning(string.Format("Invalid Reference: The custom property {0} does not exist or is not public", name));
                        }

                        return;
                    }

                    // Add new one to cache only when it is executing at runtime.
                    if (m_resolvedGraphicAttributesCache != null)
                        m_resolvedGraphicAttributesCache[name] = attrib;
                }

                // Check if the graphic attribute can be modified and not locked.
                if (attrib.Value != null && attrib.CanSetValue)
                {
                    // m_dataValue is a per-element buffer reused across writes. Its value is
                    // overwritten on every call before it is used.
                    if (m_dataValue == null)
                        m_dataValue = new aaData();

                    // Set a new value.                       
                    if( valueAndQuality != null)
                        m_dataValue.Value = valueAndQuality.Value;
                    else
                        m_dataValue.Value = null;

                    // Based on the expression type (value or reference),
                    // use write function of the individual element.
                    if (attrib.IsReferenceOrExpression)
                    {
                        // Writing to a reference needs a subscription manager. Without one, for
                        // example when the element is not hosted, the write is skipped without any
                        // message.
                        if (m_container != null && m_container.SubscriptionManager != null)
                        {
                            aaExpression exp = attrib.Expression;

                            if (exp != null)
                            {
                                // Set variables needed for writing operation.
                                Guid userId = RootContainer.UserID;

                                // Set quality 
                                aaQuality qual;

                                // A null valueAndQuality writes a null value with Good quality.
                                if(valueAndQuality != null)
                                    qual = new aaQuality(aaScriptQualityConverter.ScriptingQualityToDataQuality(valueAndQuality.Quality));
                                else
                                    qual = new aaQuality(aaDataQuality.Good);

                                bool overrideCompileReferenceString = false;

                                // Set a new value.
                                bool bResult = exp.WriteToReference(m_container.SubscriptionManager,
                                    ref userId, m_dataValue, ref qual, ref timestamp, this, null, out overrideCompileReferenceString);

                                // The cached script value for the caller is updated only after a
                                // successful write, so later reads by the same script see the new
                                // value without waiting for the subscription.
                                if (bResult)
                                {
                                    // If there is an argument for caching.
                                    if (CallerContext != null)
                                    {
                                        // Update cached value for later faster retrieval
                                        attrib.CachedScriptData(CallerContext, this.m_dataValue);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // This graphic attribute is a constant type.
                        if (attrib.IsConstant)
                        {
                            // Check if the current value differs from the new value.
                            if (m_dataValue != attrib.Expression.m_expressionValue)
                            {
                                // Set a new value.
                                m_dataValue.Copy(attrib.Expression.m_expressionValue);
                                attrib.Expression.SetCompiledConstant(attrib.Expression.m_expressionValue.String);

                                // Perform a new evaluation and update to each subscribers.
                                attrib.Evaluate();
                                // After a string constant is written, m_isOKToSetLocaleString is
                                // cleared, the same as when SetCustomPropertyValue sets a string
                                // constant.
                                if (attrib.DataType == aaDataType.String)
                                     attrib.m_isOKToSetLocaleString = false;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A null valueAndQuality is logged as "Null".
                Logger.LogWarning(string.Format("Warning: '{0}' failed in 'SetCustomProperty' while trying to set custom property {1} with "
                    + "a value of {2}.  Reason: '{3}'", HierarchicalName, name, valueAndQuality != null?valueAndQuality.Value.ToString() : "Null", ex.ToString()));
            }
        }


        private Type GetCustomPropertyDataType(aaGraphicAttribute attribute)
        {
            try
            {
                if (attribute == null)
                    return null;

                // Return early if this attribute has a concrete data type
                aaDataType dataType = attribute.DataType;

                // A concrete data type maps straight to its .NET type. Only None, the typeless
                // case, goes on to follow references.
                if (dataType != aaDataType.None)
                    return aaDataTypeHelper.DataTypeToDotNetType(dataType);

                // Otherwise, get the attribute of the referenced value, and try again. The reference
                // could also be a reference to a reference and so on. 

                // This code is similar to aaGraphicAttributeManager.InternalResolvedName, which
                // is not accessible.
                while (attribute != null && attribute.Type == aaGraphicAttributeType.Reference)
                    attribute = attribute.Parent.Get(attribute.Value);

                // A chain that ends on a name that cannot be resolved gives object, not null, so
                // callers still get a type they can use.
                if (attribute == null)
                {
                    // We can't determine the data type.
                    return typeof(object);
                }

                // Now that we have resolved the reference, get its data type. Rinse, recur, repeat.
                return GetCustomPropertyDataType(attribute);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed in 'GetCustomPropertyDataType'.  Reason: '{1}'", HierarchicalName, ex.ToString()));

            }

            return null;
        }




        [aaLocalizedDescription("GraphicElement.SetCustomPropertyValue")]
        [aaRuntimeMethod(true)]
        [aaBrowseableRuntimeMethod(false)]
        /// <summary>
        /// Using this method we can set the Value and Quality for the Custom Property
        /// </summary>  
	    public virtual void SetCustomPropertyValue(string name, string value , bool isConstant)
        {                       
            // A null or whitespace-only name is rejected before anything is resolved or logged as
            // entered.
            if (name == null || name.Trim() == string.Empty)
            {            
                Logger.LogWarning(string.Format("Warning: SetCustomPropertyValue - Please provide the valid Custom Property " ));
                return;
            }

            aaGraphicAttribute graphicAttribute = null;
           
            aaExpressionClientScriptCompiler watdExpClientScriptCompiler = null ;
            try
            {
                Logger.LogTrace(string.Format("Trace: {0} Entered for Custom Property {1}", GetType().FullName, name));
                graphicAttribute = aaGraphicAttributeManager.ResolveScopedGraphicAttribute(this, name);
                if (graphicAttribute == null)
                {
                    Logger.LogWarning(string.Format("Warning: ResolveScopedGraphicAttribute failed for Custom Property : {0} - Reasong Custom Property {0} Doesn't Exists", name));
                    return;
                }


                // The scope check uses the compile context set by InvokeMethod. On a direct call
                // that did not go through InvokeMethod, the field still holds Unknown from the
                // last reset.
                if (!aaGraphicAttributeManager.HasAddressableScope(
                    this, m_runtimeCompileContext, graphicAttribute))
                {
                    Logger.LogWarning(string.Format("Warning: Cannot set value for Custom Property :  {0} Reason : Cannot access Private Custom Property" , name));
                    return;
                }

                if (graphicAttribute.Locked)
                {
                    Logger.LogWarning(string.Format("Warning: Cannot set value for Custom Property : {0} Reason : Custom Property {0} is of locked type", name));
                    return;
                }
                // Only ElapsedTime, String and Time properties can take a literal constant. Every
                // other type is forced to the reference/expression path, whatever the caller
                // passed for isConstant.
                if (graphicAttribute.DataType != aaDataType.ElapsedTime && graphicAttribute.DataType != aaDataType.String && graphicAttribute.DataType != aaDataType.Time)
                {
                    isConstant = false;
                    Logger.LogTrace(string.Format("Trace: SetCustomPropertyValie - Custom Property : {0} is not of Elapsed Time,String & Time",name));
                }

                // A reference or expression must not be blank. For a non-string type, passing
                // isConstant=true with blank text still gets here, because isConstant was reset to
                // false above.
                if (isConstant == false && value.Trim() == string.Empty )
                {
                    Logger.LogWarning(string.Format("Warning: SetCustomPropertyValue - Please provide the valid Reference/ Expresssion "));
                    return;
                }

                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    aaDataSubscriptionManager subscriptionManager = m_container.SubscriptionManager;
                    if (subscriptionManager == null)
                    {
                        Logger.LogTrace(string.Format("Trace: SetCustomPropertyValue - Custom Property : {0} -  Subscription Manageris empty." , name));
                        return;
                    }

                    // Hide the graphic attribute first.
                    graphicAttribute.OnHide(subscriptionManager);

                    // Shut down the graphic attribute first.
                    graphicAttribute.Shutdown();

                   

                    // Set a new value. 
                  
                    if (!isConstant)
                    {
                        graphicAttribute.Value = value;
                        // Need to put back the compiled type temporarily so that it could
                        // work with
                        if (graphicAttribute.DataType == aaDataType.ElapsedTime ||
                            graphicAttribute.DataType == aaDataType.String || 
                            graphicAttribute.DataType == aaDataType.Time)
                        {
                            // For the three literal-capable types, the expression is marked as an
                            // expression or reference, so the compiler does not treat the new text
                            // as a plain string literal.
                            graphicAttribute.Expression.ExpectedExpressionType = aaExpressionType.WatTDExpressionOrReference;
                            //to make sure the data type is set to watTD and not shortcuted to string literal.
                            graphicAttribute.Expression.ExpectedExpressionOrReference = true;
                        }


                        string errMessage= null;
                        aaCompiledData compiledData = new aaCompiledData(true);
                        watdExpClientScriptCompiler = new aaExpressionClientScriptCompiler();
                        // Compile the new expression
                        if (!(graphicAttribute.Expression.Compile(watdExpClientScriptCompiler, this,
                                aaCompileContext.OverriddenCustomProperty, false, compiledData, out errMessage)))
                        {
                            Logger.LogWarning(string.Format("Warning: SetCustomPropertyValue - : {0}" , errMessage));
                        }
                        else if (graphicAttribute.CheckForCircularReference(this, out errMessage))
                        {
                            Logger.LogWarning(string.Format("Warning: SetCustomPropertyValue - : {0}" , errMessage));
                            graphicAttribute.HasErrors = true;
                        }
                        else
                        {
                            graphicAttribute.HasErrors = false;
                        }
                    }
                    else
                    {
                        graphicAttribute.Expression.SetCompiledConstant(value);
                        if (graphicAttribute.DataType == aaDataType.String)
                            graphicAttribute.m_isOKToSetLocaleString = false;
                    }


                    // Startup the graphic attribute. 
                    graphicAttribute.Startup(subscriptionManager,this.OwningContainer, this.OwningContainer,this, subscriptionManager, this.OwningObject);

                    // Bind itself from the subscription manager.                       
                    graphicAttribute.OnShow(subscriptionManager);

                    //Newly overridden ? need to do following step..                       
                    if (!isConstant)
                    {
                        // After a new reference or expression is bound, each of its data sources
                        // gets a forced update. This gives the property a current value at once,
                        // rather than waiting for the next change from the source.
                        if (graphicAttribute.Expression.m_dataSourceArray != null)
                        {
                            foreach (aaDataSource dataSource in graphicAttribute.Expression.m_dataSourceArray)
                            {
                                subscriptionManager.ForceDataUpdate(dataSource.DataSourceID);
                            }                            
                        }
                        else
                        {
                            Logger.LogTrace(string.Format("Trace: SetCustomPropertyValue - Custom Property : {0} - attribute has empty dataSourceArray" , name));
                        }
                    }
                }
                else
                {
                    Logger.LogTrace(string.Format("Trace: SetCustomPropertyValue - Custom Property : {0} has empty m_container  (or) Empty Subscription Manager",name));
                }                          


                // OnDataChange runs on every path that gets past validation, including design
                // mode, where the runtime rebinding block was skipped.
                graphicAttribute.OnDataChange();
                
            }
            catch (System.Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
            finally
            {
                // This reset always runs, even on an early return or an exception, so a context
                // set by InvokeMethod never carries over to a later call that did not come through
                // InvokeMethod.
                m_runtimeCompileContext = aaCompileContext.Unknown;

                if (watdExpClientScriptCompiler != null)
                {
                    watdExpClientScriptCompiler.Dispose();
                }
                Logger.LogTrace(string.Format("Trace: {0} Exited for Custom Property: {1}", GetType().FullName, name));
            }           
        }



        /// <summary>
        /// Overide in derived classes if the given MemberInfo is a part of the IRuntimeMethod interface
        /// </summary>       
        public virtual bool IsRuntimeMethod(MemberInfo memberinfo)
        {
            if (memberinfo == null)
                return false;
            
            // Only the first aaRuntimeMethodAttribute is checked, and inherited attributes count.
            // A method whose attribute has Enabled=false is not a runtime method.
            object[] runtimeMethods = memberinfo.GetCustomAttributes(typeof(aaRuntimeMethodAttribute), true);
            if (runtimeMethods != null && runtimeMethods.Length > 0)
            {
                aaRuntimeMethodAttribute runtimeMethod = (aaRuntimeMethodAttribute)runtimeMethods[0]; 

                if (runtimeMethod.Enabled)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Overridable method. This enumerates the runtime methods of an element.
        /// </summary>
        public virtual MethodInfo[] GetRuntimeMethods()
        {
            ArrayList list = new ArrayList();
            MethodInfo[] mis = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);
            foreach (MethodInfo mi in mis)
            {
                object[] runtimeMethods = mi.GetCustomAttributes(typeof(aaRuntimeMethodAttribute), true);
                if (runtimeMethods != null && runtimeMethods.Length > 0)
                {
                    aaRuntimeMethodAttribute runtimeMethod = (aaRuntimeMethodAttribute)runtimeMethods[0]; 

                    object[] browsableRuntimeMethods = mi.GetCustomAttributes(typeof(aaBrowseableRuntimeMethodAttribute), true);
                    aaBrowseableRuntimeMethodAttribute browsableRuntimeMethod = null;
 
                    // A browsable attribute can hide a runtime method from the list, but the
                    // method stays callable through IsRuntimeMethod. With no browsable attribute,
                    // the runtime attribute alone decides.
                    if (browsableRuntimeMethods != null && browsableRuntimeMethods.Length > 0)
                    {
                        browsableRuntimeMethod = (aaBrowseableRuntimeMethodAttribute)browsableRuntimeMethods[0];

                        //If both our runtime attribue (means the method is exposed as a runtime method recognized by QuickScript runtime)
                        //and Browseable runtime attribute (we haven't arbitrarily turned off the visibility of the method) are exposed, 
                        //then add it to the list of runtime methods that users can call.
                        if (runtimeMethod.Enabled && browsableRuntimeMethod.Enabled)
                        {
                            list.Add(mi);
                        }
                    }
                    else if (runtimeMethod.Enabled)
                    {
                        //If method didn't have correponding aaBrowseableRuntimeMethodAttribute, meaning the visibility of 
                        //that method going to be visible in the visual studio.net editor anyway (no other designer customization
                        //that may have turned off the visibility) only look at the runtime attribute and add it to the list.
                        list.Add(mi);
                    }
                }
            }
            // Only public instance methods are listed, inherited ones included. A type with no
            // marked methods gives an empty array, not null.
            return list.ToArray(typeof(MethodInfo)) as MethodInfo[];
        }

		public object InvokeMethod(MethodInfo methodInfo, object[] parameters, object compileContext)
        {
            if (methodInfo.Name.Equals("SetCustomPropertyValue"))
            {
                // Only SetCustomPropertyValue gets the caller's compile context, stored in a field
                // because its script-visible signature has no place for it. That method reads the
                // field for its scope check and resets it to Unknown in its finally block, so the
                // context lasts for one call only. A cast to aaCompileContext throws here if
                // compileContext is null or of another type.
                m_runtimeCompileContext = (aaCompileContext) compileContext;                
            }

            // The method is invoked on this element with the parameters as given. Any exception it
            // throws reaches the script caller wrapped in TargetInvocationException.
            return methodInfo.Invoke(this, parameters);
        }

        [Browsable(false)]
        public virtual bool SupportChangePropagation
        { 
            get 
            {
                return false; 
            } 
        }
        #endregion
    }
}
