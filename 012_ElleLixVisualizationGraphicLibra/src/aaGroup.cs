using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryPublic;
using System.Globalization;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// aaGroup object
    /// A container element that holds a collection of child graphic elements which are
    /// moved, resized, animated, saved and loaded as one unit.
    /// </summary> 
    public class aaGroup : aaEmbeddedContainerElement, IRectangularShape
    {
        // Graphic Element name
        private const string m_xmlAttr_X = "Left";
        private const string m_xmlAttr_Y = "Top";
        private const string m_xmlAttr_Width = "Width";
        private const string m_xmlAttr_Height = "Height";
        private const string NodeName = "Group";
        private aaMatrix m_rftChangedLocal;
        private aaMatrix m_rftChanged; //Transform Matrix consists of Rotate, Flip and My(some parent plus my own) RotateFlip

        //Performance tweak:
        //Track whether the size of the child symbol has changed so we optimize when compared 
        //to loading the entire group containing the symbol.  
        private bool m_childSymbolSizeChanged;

        protected aaTextBox m_textElement;  //Child TextElement
        protected bool m_textElementFound;  //To track if the TextElement is already found.
        internal aaValueDisplayAnimation m_valueDisplayAnimation;  //value display animation of group
        protected aaGraphicElement m_valueDisplayElement;

        #region aaGroup Constructors

        /// <summary>
        /// aaGroup - default constructor
        /// </summary>
        /// <returns></returns>
        internal aaGroup()
        {
            m_type = aaGraphicElementType.Group;
            m_useParentFont = true;
        }

        /// <summary>
        /// Constructor that takes a collection of elements.
        /// </summary>
        /// <param name="graphicElements">The collection that reference the existing elements.</param>
        public aaGroup(ICollection graphicElements)
        {
            try
            {
                m_type = aaGraphicElementType.Group;
                m_useParentFont = true;
                aaRectangleStruct totalRect = aaRectangleStruct.Empty;
                SuspendLayout();
                if (graphicElements != null)
                {
                    aaGraphicElement graphicElement;
                    aaGraphicContainer owningContainer;
                    foreach (object elementObj in graphicElements)
                    {
                        // Every item in the collection is assumed to be an aaGraphicElement; any
                        // other item gives null here.
                        graphicElement = elementObj as aaGraphicElement;
                        // The previous owner is kept so it can be restored before
                        // AddGraphicElement. That call expects the element still to belong to its
                        // old container.
                        owningContainer = graphicElement.OwningContainer;
                        
                        //Local bounds of ungroupped element is same as the local bounds of group would be.                        
                        graphicElement.OwningContainer = this;
                        graphicElement.RecalculateBaseRect_Local();

                        //This function wants OwningContainer of graphicElement 
                        //to be that  before calling aaGroup();
                        graphicElement.OwningContainer = owningContainer;
                        AddGraphicElement(graphicElement, m_graphicElementList.Count, false);
                        // AddGraphicElement has already set the owner, but it is set again so the
                        // group is the owner in every case after adding.
                        graphicElement.OwningContainer = this;
                        if (graphicElement is aaEmbeddedClientControl)
                        {
                            graphicElement.ResetDockSettings();
                        }
                        // The first element seeds the union. An empty starting rect would
                        // otherwise be unioned in and pull the bounds toward it.
                        if (totalRect == aaRectangleStruct.Empty)
                        {
                            totalRect = graphicElement.BoundingRect;
                        }
                        else
                        {
                            totalRect.Union(graphicElement.BoundingRect);
                        }
                    }
                }
                //Determine the bounds and set them.

                m_baseRect = totalRect;
                m_childBaseBounds = m_baseRect;
                m_baseRectLocal = m_baseRect;
                //Intialize the relative bounds.
                RecalculateBounds(false, true);
            }
            finally
            {
                // Layout resumes even if adding a child throws, so the group is not left
                // suspended.
                ResumeLayout(true);
            }
        }

        protected override aaGraphicElement CreateElement()
        {
            return new aaGroup();
        }
        
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose overridden method to clean-up resources.
        /// </summary>
        public override void Dispose()
        {
            // Only the rotation matrices belong to the group. Text and value display objects
            // belong to children or the container and are only dereferenced.
            if (m_rftChangedLocal != null)
            {
                m_rftChangedLocal.Dispose();
                m_rftChangedLocal = null;
            }
            if (m_rftChanged != null)
            {
                m_rftChanged.Dispose();
                m_rftChanged = null;
            }
            m_textElement = null; //do not dispose object (owned by child container)
            m_valueDisplayAnimation = null; //do not dispose object (owned by container)
            m_valueDisplayElement = null; //do not dispose object (owned by child container)
            base.Dispose();
        }
        #endregion

        #region Property methods

        /// <summary>
        /// getter\setter for whether to draw the group in control or icon mode
        /// </summary>
        /// <returns></returns>
        [aaRuntimePropertyAttribute(true)]
        [Browsable(true)]
        [aaLocalizedCategory("Category.Behavior")]
        [aaLocalizedDescription("EmbeddedSymbol.TreatAsIconDescription")]
        [DefaultValue(false)]
        public override bool TreatAsIcon
        {
            get
            {
                return base.TreatAsIcon;
            }
            set
            {
                base.TreatAsIcon = value;

                // Style push-down happens only at runtime and only while updates are not
                // suspended. In design mode the flag is just stored.
                if (this.Container != null && Container.DesignMode == aaDesignMode.Runtime && !this.m_suspendTreatAsIconUpdates)
                {
                    //update fill color, line color, line weight, line pattern and text color on direct children
                    UpdateGroupLineStyleOnChildren();
                    UpdateGroupTextStyleOnChildren();
                    UpdateGroupFillStyleOnChildren();

                    //update value display setting of direct child element
                    if (this.m_valueDisplayAnimation != null)
                        UpdateValueDisplayAnimationOnChildElement(value);

                    Invalidate();
                }
            }
        }

        internal void UpdateValueDisplayAnimationOnChildElement(bool p_treatAsIcon)
        {
            aaTextBox textElement = GetTextElement();
            // If the group has a text element, we need to find the direct text element of the group to update it.
            if (textElement != null)
            {
                // if valueDisplayElemnet is null 
                // find the element and keep a track of it - so that we can use it later
                // avaoids calling UpdateValueDisplayAnimationOnChildElement() resursively and iterating through all the children recursively
                if (this.m_valueDisplayElement == null)
                {
                    aaGraphicElement textElementTemp = textElement;
                    // Walks up from the text box to the group's direct child. Each intermediate
                    // group records which of its children leads to the text, so later calls on
                    // those groups skip the search.
                    while (textElementTemp != null && textElementTemp.OwningContainer != this)
                    {
                        aaGroup group = textElementTemp.OwningContainer as aaGroup;
                        if (group != null)
                            group.m_valueDisplayElement = textElementTemp;
                        textElementTemp = group;
                    }
                    // Ends as the direct child of this group, or as null if the walk left the
                    // hierarchy without reaching this group.
                    m_valueDisplayElement = textElementTemp;
                }
                // If the group element is not using parent settings, set value display element on direct child element of the group
                if (!m_useParentText && this.m_valueDisplayElement != null)
                {
                    if (p_treatAsIcon)
                        this.m_valueDisplayElement.UpdateRuntimeText(true, m_textStyleData.TextFormat);
                    else
                        m_valueDisplayElement.UpdateRuntimeText(false, string.Empty);
                }
                
                if (p_treatAsIcon && m_valueDisplayAnimation != null)
                {
                    m_valueDisplayAnimation.UpdateText();
                }
            }
        }

        internal void UpdateGroupTextStyleOnChildren()
        {
            // updatetext style of direct child element to text style of container element
            // or reset to default text style of aaGraphicElement
            if (this.HasColorText() && m_textStyleData != null && m_textColorAnimation != null)
            {
                // Child dimension events are held back while fonts change, so the group
                // recalculates its bounds once and not once per child.
                SuspendChildDimentionChangeEvent();
                bool resetSizeChange = false;
                try
                {
                    int count = this.m_graphicElementArray.Length;
                    for (int i = 0; i < count; i++)
                    {
                        aaGraphicElement graphicElement = this.m_graphicElementArray[i];
                        if (graphicElement != null && graphicElement.m_textStyleData != null)
                        {
                            if (!this.m_useParentTextColor)
                            {
                                // Icon mode with a non-default animated colour pushes the group's
                                // brush. Any other case makes the child go back to its own colour.
                                if (this.m_treatAsIcon && !m_textColorAnimation.m_useDefaultTextColor)
                                    graphicElement.UpdateRuntimeTextColor(true, m_textStyleData.TextBrush);
                                else
                                    graphicElement.UpdateRuntimeTextColor(false, null);
                            }
                            if (!this.m_useParentTextFont)
                            {
                                if (this.m_treatAsIcon && !m_textColorAnimation.m_useDefaultTextFont)
                                    graphicElement.UpdateRuntimeTextFont(true, m_textStyleData.Font.Font);
                                else
                                    graphicElement.UpdateRuntimeTextFont(false, null);
                                // Any font change, including a reset, can change a child's size,
                                // so one dimension change is raised after the loop.
                                resetSizeChange = true;
                            }
                        }
                    }
                }
                finally
                {
                    ResumeChildDimentionChangeEvent();
                    if (resetSizeChange)
                        OnChildElementDimensionChanged();
                }
            }
        }

        internal void UpdateGroupFillStyleOnChildren()
        {
            // update fill style of direct child element to fill style of container element
            // or reset to default fill style of aaGraphicElement
            if (HasColorFill() && m_fillStyleData != null && !m_useParentFillColor && m_graphicElementArray != null)
            {
                int count = this.m_graphicElementArray.Length;
                for (int i = 0; i < count; i++)
                {
                    if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_fillStyleData != null && m_fillColorAnimation != null)
                    {
                        // Same rule as for line and text: the group's fill applies only in icon
                        // mode with a non-default fill colour.
                        if (m_treatAsIcon && !m_fillColorAnimation.m_useDefaultFillColor)
                            m_graphicElementArray[i].UpdateRuntimeFillColor(true, m_fillStyleData.FillBrush);
                        else
                            m_graphicElementArray[i].UpdateRuntimeFillColor(false, null);
                    }
                }
            }
        }

        internal void UpdateGroupLineStyleOnChildren()
        {
            // update line style of direct child element to line style of container element
            // or reset to default line style of aaGraphicElement
            if (HasColorLine() && m_lineStyleData != null && m_graphicElementArray != null)
            {
                int count = this.m_graphicElementArray.Length;
                for (int i = 0; i < count; i++)
                {
                    if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_lineStyleData != null && m_lineColorAnimation != null)
                    {
                        if (!this.m_useParentLineColor)
                        {
                            // Colour, pattern and weight are decided separately, each by its own
                            // use-parent and use-default flags.
                            if (this.m_treatAsIcon && !m_lineColorAnimation.m_useDefaultLineColor)
                                m_graphicElementArray[i].UpdateRuntimeLineColor(true, m_lineStyleData.Pen);
                            else
                                m_graphicElementArray[i].UpdateRuntimeLineColor(false, null);
                        }
                        if (!this.m_useParentLinePattern)
                        {
                            if (this.m_treatAsIcon && !m_lineColorAnimation.m_useDefaultLinePattern)
                                m_graphicElementArray[i].UpdateRuntimeLinePattern(true, m_lineStyleData.LinePattern);
                            else
                                m_graphicElementArray[i].UpdateRuntimeLinePattern(false, aaLinePattern.Undefined);
                        }
                        if (!this.m_useParentLineWeight)
                        {
                            if (this.m_treatAsIcon && !m_lineColorAnimation.m_useDefaultLineWeight)
                                m_graphicElementArray[i].UpdateRuntimeLineWeight(true, m_lineStyleData.LineWeight);
                            else
                                m_graphicElementArray[i].UpdateRuntimeLineWeight(false, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Property for whether the animations of the group contain localized text.
        /// </summary>
        [Browsable(false)]
        internal override bool HasLocalizableText
        {
            get
            {
                return (this.m_animations != null && this.m_animations.HasLocalizableText);
            }
        }

        /// <summary>
        /// getter for supported animations for group object
        /// Animations for Group Level Scalability are on demand.  Based on
        /// the discussions the customer want to use the existing Fill animation
        /// for ease of customer migration and lesser confusion on the usage.
        /// </summary>
        [Browsable(false)]
        public override aaAnimationType SupportedAnimations
        {
            get
            {
                aaAnimationType retType = aaAnimationType.Orientation | aaAnimationType.Visibility | 
                    aaAnimationType.Disable | aaAnimationType.VerticalLocation |
                    aaAnimationType.HorizontalLocation | aaAnimationType.Height |
                    aaAnimationType.Width | aaAnimationType.Blink;
                // The animations after this point exist only when the group acts as an icon.
                if (m_treatAsIcon)
                {
                    retType |=  aaAnimationType.UserInput | aaAnimationType.LineChangeColor |
                        aaAnimationType.FillChangeColor | aaAnimationType.TextChangeColor |
                        aaAnimationType.VerticalPercentFill | aaAnimationType.HorizontalPercentFill |
                        aaAnimationType.ValueDisplay |
                        aaAnimationType.ActionScript | aaAnimationType.VerticalSlider |
                        aaAnimationType.HorizontalSlider | aaAnimationType.ShowSymbol | 
                        aaAnimationType.HideSymbol | aaAnimationType.Tooltip | aaAnimationType.PushButton;

                    // ShowDisplay is offered only for graphics saved before graphic version 36.
                    if (OwningContainer != null && OwningContainer.m_graphicVersion < 36)
                    {
                        retType |=  aaAnimationType.ShowDisplay;
                    }
                }
                return retType;
            }
        }
        /// <summary>
        /// property for getting the type of the Group
        /// </summary>
        [Browsable(false)]
        public override aaGraphicElementType Type
        {
            get
            {
                return aaGraphicElementType.Group;
            }
        }

        ///<summary>
        ///Indicates whether expression change should be propagated to the caller
        ///Attribute changes, Tag Binding changes e are, wherein the caller
        ///owns the data. 
        ///</summary>
        public override bool SupportChangePropagation
        {
            get
            {
                return true;
            }
        }
        //Implementation for properties for IRectangularShape
        #region IRectangularShape properties

        /// <summary>
        /// getter\setter for FillColor used by color picker property values
        /// </summary>
        /// <returns>Returns a aaFillStyle value of the current style or unfilled style</returns>
        ///
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.FillStyleDescription")]
        [Editor("ElleLix.Visualization.GraphicEditor.ColorPicker.aaFillColorEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeFillStyleConverter,ElleLix.Visualization.GraphicEditor")]
        [Browsable(true)]
        public virtual aaFillStyle FillColor
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_fillStyle;
                return null;
            }
            set
            {
                // Without fill style data, the passed style is disposed here, so callers must not
                // use it after assigning.
                if (m_fillStyleData != null)
                {
                    //This method takes a copy of the value passed in so all we need
                    //to do is delete the variable after it's called.
                    m_fillStyleData.FillStyle = value;
                }
                else
                {
                    //Dispose of aaFillStyle on failure for
                    // performance and memory management.
                    value.Dispose();
                    // This only clears the local parameter; the caller's reference is unchanged.
                    value = null;
                }
            }
        }
        /// <summary>
        /// getter\setter for FillStyle
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public virtual aaFillStyle FillStyle
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_fillStyle;
                return null;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    //This method takes a copy of the value passed in so all we need
                    //to do is delete the variable after it's called.
                    m_fillStyleData.FillStyle = value;
                }
                else
                {
                    //Dispose of aaFillStyle on failure for
                    // performance and memory management.
                    value.Dispose();
                    value = null;
                }
            }
        }

        /// <summary>
        /// getter\setter for UnfilledStyle. 
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.UnfilledStyleDescription")]
        [Editor("ElleLix.Visualization.GraphicEditor.ColorPicker.aaUnfilledColorEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeFillStyleConverter,ElleLix.Visualization.GraphicEditor")]
        [Browsable(true)]
        public virtual aaFillStyle UnfilledColor
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_unfillStyle;
                return null;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.UnfilledStyle = value;
                }
                else
                {
                    //Dispose of aaFillStyle on failure for
                    // performance and memory management.
                    value.Dispose();
                    value = null;
                }
            }
        }

        /// <summary>
        /// getter\setter for UnfilledStyle. 
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public virtual aaFillStyle UnfilledStyle
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_unfillStyle;
                return null;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.UnfilledStyle = value;
                }
                else
                {
                    //Dispose of aaFillStyle on failure for
                    // performance and memory management.
                    value.Dispose();
                    value = null;
                }
            }
        }

        /// <summary>
        /// getter\setter for the filling behavior of the shape
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.FillBehaviorDescription")]
        [Browsable(true)]
        [DefaultValue(aaFillBehavior.Both)]
        public virtual aaFillBehavior FillBehavior
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_fillBehavior;
                return aaFillBehavior.Both;
            }
            set
            {
                if (m_fillStyleData != null)
                    m_fillStyleData.FillBehavior = value;
            }
        }
        /// <summary>
        /// getter\setter for the orientation behavior of the fill gradient
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.FillOrientationDescription")]
        [Browsable(true)]
        [DefaultValue(aaFillOrientation.RelativeToGraphic)]
        public virtual aaFillOrientation FillOrientation
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_fillOrientation;
                return aaFillOrientation.RelativeToGraphic;
            }
            set
            {
                if (m_fillStyleData != null)
                    m_fillStyleData.FillOrientation = value;
            }
        }
        
        /// <summary>
        /// getter\setter for the vertical percent fill boundary, value is between 0 and 100 percent
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.VerticalPercentFillDescription")]
        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(100)]
        public int VerticalPercentFill
        {
            get
            {
                if (m_fillStyleData != null)
                    return aaMath.Round(m_fillStyleData.VerticalPercentFill);
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.VerticalPercentFill = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the vertical percent fill boundary, value is between 0 and 100 percent
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        [DefaultValue(100.0f)]
        public float VerticalPercentFill_Internal
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.VerticalPercentFill;
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.VerticalPercentFill = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the horizontal percent fill boundary, value is between 0 and 100 percent
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.HorizontalPercentFillDescription")]
        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(100)]
        public int HorizontalPercentFill
        {
            get
            {
                if (m_fillStyleData != null)
                    return aaMath.Round(m_fillStyleData.HorizontalPercentFill);
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.HorizontalPercentFill = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the horizontal percent fill boundary, value is between 0 and 100 percent
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        [DefaultValue(100.0f)]
        public float HorizontalPercentFill_Internal
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.HorizontalPercentFill;
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.HorizontalPercentFill = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the Vertical fill/current/brush direction - whether is starts from the 
        /// top or the bottom of the shape
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.VerticalDirectionDescription")]
        [Browsable(true)]
        [DefaultValue(aaVerticalDirection.Up)]
        public virtual aaVerticalDirection VerticalDirection
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_verticalDirection;
                return aaVerticalDirection.Up;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.VerticalDirection = value;
                }
            }
        }
        /// <summary>
        /// getter\setter for the Horizontal fill/current/brush direction - whether is starts from the left 
        /// or the right of the shape
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.HorizontalDirectionDescription")]
        [Browsable(true)]
        [DefaultValue(aaHorizontalDirection.Right)]
        public virtual aaHorizontalDirection HorizontalDirection
        {
            get
            {
                if (m_fillStyleData != null)
                    return m_fillStyleData.m_horizontalDirection;
                // Without fill style data the getter returns Left, although the declared default
                // is Right.
                return aaHorizontalDirection.Left;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.HorizontalDirection = value;
                }
            }
        }
        /// <summary>
        /// getter\setter for the Horizontal value below which the Horizontal fill goes culls
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.HorizontalPercentMinDescription")]
        [Browsable(false)]
        [aaRuntimePropertyAttribute(false)]
        [DefaultValue(0)]
        public virtual float HorizontalPercentMin
        {
            get
            {
                if (m_fillStyleData != null)
                    return (float)m_fillStyleData.m_percentMinHorizontal;
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.HorizontalPercentMin = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the Horizontal value above which the Horizontal fill goes culls
        /// </summary>
        /// <returns></returns>
        [ aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.HorizontalPercentMaxDescription")]
        [Browsable(false)]
        [DefaultValue(100)]
        [aaRuntimePropertyAttribute(false)]
        public virtual float HorizontalPercentMax
        {
            get
            {
                if (m_fillStyleData != null)
                    return (float)m_fillStyleData.m_percentMaxHorizontal;
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.HorizontalPercentMax = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the Vertical value below which the Vertical fill goes culls
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.VerticalPercentMinDescription")]
        [Browsable(false)]
        [DefaultValue(0)]
        [aaRuntimePropertyAttribute(false)]
        public virtual float VerticalPercentMin
        {
            get
            {
                if (m_fillStyleData != null)
                    return (float)m_fillStyleData.m_percentMinVertical;
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.VerticalPercentMin = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for the Vertical value above which the Vertical fill goes culls
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.VerticalPercentMaxDescription")]
        [Browsable(false)]
        [DefaultValue(100)]
        [aaRuntimePropertyAttribute(false)]
        public virtual float VerticalPercentMax
        {
            get
            {
                if (m_fillStyleData != null)
                    return (float)m_fillStyleData.m_percentMaxVertical;
                return 0;
            }
            set
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.VerticalPercentMax = value;
                }
            }
        }
        /// <summary>
        /// getter for Square
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        [DefaultValue(false)]
        [aaLocalizedCategory("Category.Appearance"), aaLocalizedDescription("GraphicElement.SquareDescription")]
        public override bool Square
        {
            get
            {
                return base.Square;
            }
        }
        #endregion //IRectangularShape properties

        #region IBasicLine properties
        /// <summary>
        /// getter\setter for LineColor
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Line"), aaLocalizedDescription("DrawingShape.LineStyleDescription")]
        [Editor("ElleLix.Visualization.GraphicEditor.ColorPicker.aaLineColorEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeFillStyleConverter,ElleLix.Visualization.GraphicEditor")]
        [Browsable(true)]
        public virtual aaFillStyle LineColor
        {
            get
            {
                if (m_lineStyleData != null)
                    return m_lineStyleData.LineColor;
                return null;
            }
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LineColor = value;
                }
                else
                {
                    //Dispose of some memory
                    value.Dispose();
                }
            }
        }
        /// <summary>
        /// getter\setter for the line style
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public virtual aaLineStyle LineStyle
        {
            get
            {
                if (m_lineStyleData != null)
                    return m_lineStyleData.m_lineStyle;
                return null;
            }
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LineStyle = value;
                }
                else
                {
                    //Dispose of some memory
                    value.Dispose();
                }
            }
        }

        /// <summary>
        /// getter\setter for the line weight
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Line"), aaLocalizedDescription("DrawingShape.LineWeightDescription")]
        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaLineWeightTypeConverter, ElleLix.Visualization.GraphicEditor")]
        public virtual int LineWeight
        {
            get
            {
                if (m_lineStyleData != null)
                    return m_lineStyleData.m_lineStyle.Weight;
                return 0;
            }
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LineWeight = value;
                }
            }
        }
        /// <summary>
        /// getter\setter for the border pattern
        /// </summary>
        /// <returns>the border pattern</returns>
        [aaLocalizedCategory("Category.Line"), aaLocalizedDescription("DrawingShape.LinePatternDescription")]
        [Browsable(true)]
        [DefaultValue(aaLinePattern.Solid)]
        [Editor("ElleLix.Visualization.GraphicEditor.aaLinePatternEditor, ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        public virtual aaLinePattern LinePattern
        {
            get
            {
                if (m_lineStyleData != null)
                    return m_lineStyleData.m_lineStyle.LinePattern;
                return aaLinePattern.Undefined;
            }
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LinePattern = value;
                }
            }
        }
        #endregion //IBasicLine properties

        #region ITextualContent properties

        /// <summary>
        /// getter\setter for the text style
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public virtual aaFillStyle TextStyle
        {
            get
            {
                if (m_textStyleData != null)
                    return m_textStyleData.m_textStyle;
                return null;
            }
            set
            {
                if (m_textStyleData != null)
                    m_textStyleData.TextStyle = value;
            }
        }

        /// <summary>
        /// getter\setter for TextColor
        /// </summary>
        /// <returns></returns>
        [aaLocalizedCategory("Category.Text"), aaLocalizedDescription("Text.TextStyleDescription")]
        [Browsable(true)]
        [Editor("ElleLix.Visualization.GraphicEditor.ColorPicker.aaFillColorEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeFillStyleConverter,ElleLix.Visualization.GraphicEditor")]
        public virtual aaFillStyle TextColor
        {
            get
            {
                if (m_textStyleData != null)
                    return m_textStyleData.m_textStyle;
                return null;
            }
            set
            {
                if (m_textStyleData != null)
                    m_textStyleData.TextStyle = value;
            }
        }

        /// <summary>
        /// getter\setter for the font
        /// </summary>
        /// <returns></returns>
        [Editor("ElleLix.Visualization.GraphicEditor.aaFontEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeColorConverter,ElleLix.Visualization.GraphicEditor")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("Text.FontDescription")]
        public override aaFont Font
        {
            get
            {
                // When inheriting, the owning container is asked first and the hosting control
                // second.
                if (m_useParentFont == false)
                    return m_font;
                else if (m_owningContainer != null)
                    return m_owningContainer.Font;
                else
                    return m_container.Font;
            }
            set
            {
                // Compares references, so assigning the same font object is a no-op. A different
                // object is taken over and the old font is disposed.
                if ((object)value != (object)m_font)
                {
                
                    //Let the control know we are changing
                    if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Font, value, m_font);
                    }
                    if (m_font != null)
                    {
                        m_font.Dispose();
                    }
                    if (value != null)
                    {
                        m_useParentFont = false;
                        m_font = value;
                    }
                    else
                    {
                        // Assigning null switches the group back to inheriting its parent's font.
                        m_useParentFont = true;
                        m_font = null;
                    }
                }
            }
        }

        #endregion //ITextualContent properties

        #region ITextBox properties
    
        /// <summary>
        /// getter\setter for Text
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public string Text
        {
            get
            {
                return string.Empty; //no own text to return
            }
            set
            {
                //does not set any text of it's own so we do nothing.
            }
        }

        /// <summary>
        /// getter\setter for AutoScale
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public bool AutoScale
        {
            get
            {
                return false;
            }
            set
            {
                //parent should not resize based on this group
            }
        }

        /// <summary>
        /// getter\setter for SuspendElementBoundaryChanges
        /// Boundary changes for the aaGroup element should not be suspended.
        /// </summary>
        [Browsable(false)]
        public bool SuspendElementBoundaryChanges
        {
            get
            {
                return false;
            }
            set
            {
                //nothing to suspend for the aaGroup object.
            }
        }

        /// <summary>
        /// getter\setter for UseParentFont
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        [aaLocalizedCategory("Category.Appearance"), aaLocalizedDescription("Text.UseParentFontDescription")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public virtual bool UseParentFont
        {
            get
            {
                return m_useParentFont;
            }
            set
            {
                //Avoid repeated conversions
                if (value != m_useParentFont)
                {
                    //Let the control know we are changing
                    if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.UseParentFont, value, m_useParentFont);
                    }
                    if (m_font != null)
                    {
                        m_font.Dispose();
                    }

                    // The old font is disposed on every switch. Turning inheritance off takes a
                    // clone of the current inherited font, so later changes to the parent do not
                    // affect it.
                    if (value == true)
                    {
                        m_font = null;
                    }
                    else
                    {
                        //If we have a parent, grab their font.
                        if (m_owningContainer != null)
                        {
                            m_font = m_owningContainer.Font.Clone();
                        }
                        else
                        {
                            //We don't have a parent so use the control
                            m_font = m_container.Font.Clone();
                        }
                    }
                    m_useParentFont = value;
                }
            }
        }

        /// <summary>
        /// getter\setter for WordWrap
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public bool WordWrap
        {
            get
            {
                return false;
            }
            set
            {
                //parent shouldn't resize based on this element.
            }
        }

        /// <summary>
        /// getter\setter for frame (text) alignment
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public aaTextAlignment Alignment
        {
            get
            {
                return aaTextAlignment.MiddleLeft;
            }
            set
            {
                //parent shouldn't resize based on this element.
            }
        }

        /// <summary>
        /// getter\setter for the text direction
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public aaReadingOrder ReadingOrder
        {
            get
            {
                return aaReadingOrder.LeftToRight;
            }
            set
            {
                //parent shouldn't resize based on this element.
            }
        }

        /// <summary>
        /// getter\setter for the text format
        /// </summary>
        /// <returns></returns>
        [Browsable(false)]
        public string TextFormat
        {
            get
            {
                if (m_textStyleData != null)
                    return m_textStyleData.TextFormat;
                return string.Empty;
            }
            set
            {
                if (m_textStyleData != null)
                    m_textStyleData.TextFormat = value;
            }
        }      

        /// <summary>
        /// used to orient the TextBox - not used in this class - placed for completeness
        /// </summary>
        [Browsable(false)]
        public ushort Orientation
        {
            get
            {
                return 0;
            }
            set
            {
                //nothing to do since we don't have a Orientation
            }
        }
        /// <summary>
        /// used to write a fload to the text - not used in this class - placed for completeness
        /// </summary>
        [Browsable(false)]
        public float FloatText
        {
            set
            {
                //nothing to do since we don't have a text
            }
        }
        /// <summary>
        /// used to write a Integer to the text - not used in this class - placed for completeness
        /// </summary>
        [Browsable(false)]
        public int IntText
        {
            set
            {
                //nothing to do since we don't have a text
            }
        }
        /// <summary>
        /// used to write a Double to the text - not used in this class - placed for completeness
        /// </summary>
        [Browsable(false)]
        public double DoubleText
        {
            set
            {
                //nothing to do since we don't have a text
            }
        }
        #endregion ITextBox properties

        #endregion Property Methods
         
        /// <summary>
        /// Initialize the styles on the element used for most (but not all) painting operations.
        /// </summary>
        protected override void InitializeStyles()
        {
            m_lineStyleData = new aaLineStyleData(this);
            m_fillStyleData = new aaFillStyleData(this);
            m_textStyleData = new aaTextStyleData(this);

            // Null styles leave the group with no own fill, line or text style until one is
            // assigned.
            m_fillStyleData.FillStyle = null;
            m_fillStyleData.UnfilledStyle = null;
            m_lineStyleData.LineStyle = null;
            m_textStyleData.TextStyle = null;
        }

        /// <summary>
        /// This method allows traverses the children of this aaGroup to
        /// find a aaTextBox element. If multiple aaTextBoxes are found then
        /// the last one found is returned.
        /// </summary>
        /// <returns>Returns the last aaTextBox found or null</returns>
        protected internal aaTextBox FindTextElement()
        {
            aaTextBox foundTextElement = null;
            //if this aaGroup has children then find the last aaTextBox.
            if (m_graphicElementArray != null && m_graphicElementArray.Length > 0)
            {
                int count = m_graphicElementArray.Length;
                // The search runs from the end of the array and stops at the first hit, so the
                // last matching element is returned. A nested group is searched the same way, and
                // its result wins if it is found.
                for (int i = count - 1; i >= 0; --i)	//Need to traverse from back to find text element.
                {
                    aaGraphicElement graphicElement = m_graphicElementArray[i];
                    if (graphicElement != null)
                    {
                        //Search for symbol in the hierachy(group)
                        if ((graphicElement is aaGroup) && (!(graphicElement is aaPath)))
                        {
                            aaGroup childGroup = graphicElement as aaGroup;
                            if (childGroup != null)
                            {
                                foundTextElement = childGroup.FindTextElement();
                            }
                        }
                        else if (graphicElement is aaTextBox)
                        {
                            foundTextElement = graphicElement as aaTextBox;
                        }
                        if (foundTextElement != null)
                        {
                            break;
                        }
                    }
                }
            }
            return foundTextElement;
        }

        internal aaTextBox GetTextElement()
        {
            // The search runs once. A null result is also cached, so text boxes added later are
            // not picked up until m_textElementFound is reset.
            if (!m_textElementFound)
            {
                m_textElement = FindTextElement();
                m_textElementFound = true;
            }
            return m_textElement;
        }

        public override PropertyDescriptorCollection GetSupportedProperties()
        {
            // The filtered list is built once and cached. Without shared ambient data it stays
            // empty, and the empty list is cached too.
            if (m_propertyDescriptors == null)
            {
                m_propertyDescriptors = new PropertyDescriptorCollection(null);

                PropertyDescriptorCollection allProps;
                allProps = TypeDescriptor.GetProperties(this, true);
                if (m_sharedAmbientData != null)
                {
                    bool IsPropertyAmbient;
                    foreach (PropertyDescriptor aProperty in allProps)
                    {
                        IsPropertyAmbient = false;

                        for (int count = 0; count < m_sharedAmbientData.m_lineStylePropertyNames.Length; ++count)
                        {
                            // A property is dropped when its name matches, ignoring case, any
                            // ambient line, fill or text property name. Only the remaining
                            // properties are offered.
                            if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(
                                    aProperty.Name,
                                    m_sharedAmbientData.m_lineStylePropertyNames[count],
                                    System.Globalization.CompareOptions.IgnoreCase) == 0)
                            {
                                IsPropertyAmbient = true;
                                break;
                            }
                        }
                        if (!IsPropertyAmbient)
                        {
                            for (int count = 0; count < m_sharedAmbientData.m_fillPropertyNames.Length; ++count)
                            {
                                if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(
                                        aProperty.Name,
                                        m_sharedAmbientData.m_fillPropertyNames[count],
                                        System.Globalization.CompareOptions.IgnoreCase) == 0)
                                {
                                    IsPropertyAmbient = true;
                                    break;
                                }
                            }
                            if (!IsPropertyAmbient)
                            {
                                for (int count = 0; count < m_sharedAmbientData.m_textStylePropertyNames.Length; ++count)
                                {
                                    if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(
                                            aProperty.Name,
                                            m_sharedAmbientData.m_textStylePropertyNames[count],
                                            System.Globalization.CompareOptions.IgnoreCase) == 0)
                                    {
                                        IsPropertyAmbient = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!IsPropertyAmbient)
                        {
                            //This was not an Ambient property so we should add it.
                            m_propertyDescriptors.Add(aProperty);
                        }
                    }
                }
                return m_propertyDescriptors;
            }
            else
            {
                return m_propertyDescriptors;
            }
        }

        /// <summary>
        /// This add the specified graphic element to the collection of 'graphicElements'.
        /// </summary>
        /// <param name="graphicElement">Graphic element to add.</param>
        public override void AddGraphicElement(aaGraphicElement graphicElement, int mainZorderIndex, int embeddedZorderIndex, bool bLoading)
        {
            base.AddGraphicElement(graphicElement, mainZorderIndex, embeddedZorderIndex, bLoading);
            //Set owning container
            graphicElement.OwningContainer = this;
            //Adjust members (linesnde bounds_Relative, base bounds_Relative)
            graphicElement.ResetBoundsRelativeToOwningContainer();
            // Anchor distances are measured against this group only after the relative bounds have
            // been reset.
            if (graphicElement.Anchor != 0)
            {
                graphicElement.UpdateAnchorDistances(graphicElement.Anchor);
            }
            // While loading, dimension updates are left to the end of the load. Firing them here
            // would resize the group for each child.
            if (!bLoading)
                OnChildElementDimensionChanged();
        }

        /// <summary>
        /// This add the specified graphic element to the collection of 'graphicElements'.
        /// </summary>
        /// <param name="graphicElement">Graphic element to add.</param>
        public override void AddGraphicElement(aaGraphicElement graphicElement, int zorderIndex, bool bLoading)
        {
            base.AddGraphicElement(graphicElement, zorderIndex, bLoading);
            //Set owning container
            graphicElement.OwningContainer = this;
            //Adjust members (linesnde bounds_Relative, base bounds_Relative)
            graphicElement.ResetBoundsRelativeToOwningContainer();
            if (graphicElement.Anchor != 0)
            {
                graphicElement.UpdateAnchorDistances(graphicElement.Anchor);
            }
            if (!bLoading)
                OnChildElementDimensionChanged();
        }

        /// <summary>
        /// This removes the specified graphic element from the collection, unless it is
        /// the last element of the group.
        /// </summary>
        public override void RemoveGraphicElement(aaGraphicElement graphicElement)
        {
            //Don't remove the last element.
            if (m_graphicElementList.Count >= 2)
            {
                base.RemoveGraphicElement(graphicElement);
                this.OnChildElementDimensionChanged();
            }
        }

        /// <summary>
        /// This method allow us to move the given children of this aaGroup
        /// to the Parent aaGraphicContainer.
        /// </summary>
        /// <returns>Returns true if the elements were successfully moved out of
        /// the collection.</returns>
        public bool MoveGraphicElementsToParent(ICollection elements)
        {
            if (m_owningContainer != null)
            {
                // At least one element must remain in the group after the move.
                if (elements.Count < m_graphicElementList.Count)
                {
                    foreach (aaGraphicElement element in elements)
                    {
                        //First validate the collection that it all of these elements
                        //are allowed to be moved.  We're restricting allowed by checking
                        //to ensure that all of the elements have the same parent.
                        if (!object.ReferenceEquals(element.OwningContainer, this))
                        {
                            return false;
                        }
                        else if (element is aaEmbeddedClientControl)
                        {
                            element.ResetDockSettings();
                        }
                    }
                    aaGraphicElement element2;
                    //Sort by the order in which these elements were z-ordered in the parent
                    //so that we don't change the z-order
                    SortedList sortedElements = new SortedList();
                    foreach (aaGraphicElement element in elements)
                    {
                        element2 = element as aaGraphicElement;
                        // Keys are the current indexes within this group, so the moved elements
                        // keep their relative z-order. The indexes must be read before the
                        // elements are removed.
                        sortedElements.Add(element2.OwningContainer.IndexOf(element2), element2);
                    }
                    //Remove the elements from this group.
                    ReomoveElementsFromCollection(elements);
                    //Calculate the z-order index for the parent.  We'll use the index
                    //right after this group
                    int index = m_owningContainer.IndexOf(this) + 1;
                    OwningContainer.AddElementsFromOtherContainer(sortedElements, index);
                    this.OnChildElementDimensionChanged();
                    sortedElements.Clear();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This method allows the container scope for the group.
        /// </summary>
        /// <param name="compileContext">Compile context.</param>
        /// <returns>Always returns true.</returns>
        protected override bool AllowContainerScope(aaCompileContext compileContext)
        {
            return true;
        }


        #region aaRuntime functions
        //Fix for the call-stack too deep in general/group animations to get the blink pen/brush
        //Passed these objects tor reduced the lower level drawing module to redundently assiging
        //the fill/line/string colors.
        internal void GetBlinkData(Brush inFillBrush, Pen inPen, Brush inTextbrush,
            out Pen pen, out Brush fillbrush, out Brush textbrush, bool colorlineEnabled, bool colortextEnabled)
        {
            // Fill is transparent unless fill blink is active. Pen and text brush are null when
            // their colour animation is off and their blink has not started.
            if (m_fillStyleData.FillWithBlink)
            {
                fillbrush = m_fillStyleData.BlinkFillBrush;
            }
            else
            {
                fillbrush = Brushes.Transparent;
            }

            if(m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted)
            {
                pen = inPen;
            }
            else
            {
                if(false == colorlineEnabled)
                {
                    pen = null;
                }
                else
                {
                    pen = inPen;
                }
            }

            if (m_textStyleData.TextBlinkEnable && m_textStyleData.BlinkTextStarted)
            {
                textbrush = inTextbrush;
            }
            else
            {
                if(false == colortextEnabled)
                {
                    textbrush = null;
                }
                else
                {
                    textbrush = inTextbrush;
                }
            }
        }
        
        internal override void UpdateRuntimeFillColor(bool p_useParentFillColor, Brush p_fillColor)
        {
            base.UpdateRuntimeFillColor(p_useParentFillColor, p_fillColor);

            Brush fillColor = p_fillColor;
            bool useParent = p_useParentFillColor;
            // In icon mode with colour-fill animation, the group's own brush replaces the incoming
            // one. Children are told to use the parent, so the group's colour reaches all direct
            // children.
            if (p_useParentFillColor == false && m_treatAsIcon == true && HasColorFill() == true)
            {
                if (m_fillStyleData != null)
                {
                    fillColor = m_fillStyleData.FillBrush;
                    useParent = m_treatAsIcon;
                }
            }
            // update fill color of all direct child element for group
            int count = m_graphicElementArray.Length;
            for (int i = 0; i < count; i++)
                if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_fillStyleData != null)
                    m_graphicElementArray[i].UpdateRuntimeFillColor(useParent, fillColor);
        }

        internal override void UpdateRuntimeLineColor(bool p_useParentLineColor, Pen p_lineColor)
        {
            base.UpdateRuntimeLineColor(p_useParentLineColor, p_lineColor);

            Pen lineColor = p_lineColor;
            bool useParent = p_useParentLineColor;

            // Same substitution rule as fill: in icon mode with line animation, the group's pen
            // goes down.
            if (p_useParentLineColor == false && m_treatAsIcon == true && HasColorLine() == true)
            {
                if (m_lineStyleData != null)
                {
                    lineColor = m_lineStyleData.Pen;
                    useParent = m_treatAsIcon;
                }
            }
            // update line color of all direct child element for group
            int count = m_graphicElementArray.Length;
            for (int i = 0; i < count; i++)
                if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_lineStyleData != null)
                    m_graphicElementArray[i].UpdateRuntimeLineColor(useParent, lineColor);

        }

        internal override void UpdateRuntimeLinePattern(bool p_useParentLinePattern, aaLinePattern p_linePattern)
        {
            base.UpdateRuntimeLinePattern(p_useParentLinePattern, p_linePattern);

            aaLinePattern linePattern = p_linePattern;
            bool useParent = p_useParentLinePattern;

            if (p_useParentLinePattern == false && m_treatAsIcon == true && HasColorLine() == true)
            {
                if (m_lineStyleData != null)
                {
                    linePattern = m_lineStyleData.LinePattern;
                    useParent = m_treatAsIcon;
                }
            }
            // update  line pattern of all direct child element for group
            int count = m_graphicElementArray.Length;
            for (int i = 0; i < count; i++)
                if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_lineStyleData != null)
                    m_graphicElementArray[i].UpdateRuntimeLinePattern(useParent, linePattern);	

        }

        internal override void UpdateRuntimeLineWeight(bool p_useParentLineWeight, int p_lineWeight)
        {
            base.UpdateRuntimeLineWeight(p_useParentLineWeight, p_lineWeight);

            int lineWeight = p_lineWeight;
            bool useParent = p_useParentLineWeight;

            if (p_useParentLineWeight == false && m_treatAsIcon == true && HasColorLine() == true)
            {
                if (m_lineStyleData != null)
                {
                    lineWeight = m_lineStyleData.LineWeight;
                    useParent = m_treatAsIcon;
                }
            }
            // update line weight of all direct child element for group
            int count = m_graphicElementArray.Length;
            for (int i = 0; i < count; i++)
                if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_lineStyleData != null)
                    m_graphicElementArray[i].UpdateRuntimeLineWeight(useParent, lineWeight);	
        }

        internal override void UpdateRuntimeText(bool p_useParentText, string p_parentTextFormat)
        {
            base.UpdateRuntimeText(p_useParentText, p_parentTextFormat);

            string parentTextFormat = p_parentTextFormat;
            bool useParent = p_useParentText;

            // Text format is pushed only along the tracked value display path, not to every child.
            if (p_useParentText == false && m_treatAsIcon == true && m_valueDisplayAnimation != null)
            {
                if (m_textStyleData != null)
                {
                    parentTextFormat = m_textStyleData.TextFormat;
                    useParent = m_treatAsIcon;
                }
            }

            // m_valueDisplayElement is set by UpdateValueDisplayAnimationOnChildElement. Until
            // then, no child receives the text format.
            if (m_valueDisplayElement != null)
            	m_valueDisplayElement.UpdateRuntimeText(useParent, parentTextFormat);
            
            if (p_useParentText == false && m_treatAsIcon == true && m_valueDisplayAnimation != null && m_textStyleData != null)
            {
                m_valueDisplayAnimation.UpdateText();
            }

        }
       
        internal override void UpdateRuntimeTextColor(bool p_useParentTextColor, Brush p_textColor)
        {
            base.UpdateRuntimeTextColor(p_useParentTextColor, p_textColor);

            Brush textColor = p_textColor;
            bool useParent = p_useParentTextColor;

            if (p_useParentTextColor == false && m_treatAsIcon == true && HasColorText() == true)
            {
                if (m_textStyleData != null)
                {
                    textColor = m_textStyleData.TextBrush;
                    useParent = m_treatAsIcon;
                }
            }
            // update text color of all direct child element for group
            int count = m_graphicElementArray.Length;
            for (int i = 0; i < count; i++)
                if (m_graphicElementArray[i] != null && m_graphicElementArray[i].m_textStyleData != null)
                    m_graphicElementArray[i].UpdateRuntimeTextColor(useParent,textColor);
        }

        /// <summary>
        /// Override aaGraphicElement::Draw method to optionally apply rendering optimization when possible.
        /// </summary>
        /// <param name="g">Interface to graphic context where drawing is performed.</param>
        /// <returns>None</returns>
        public override void Draw(Graphics g)
        {
            Draw(g, null, null, null, null, aaDrawOptions.UseAllChildOptions);
        }


        //Draw function of aaGroup class is modified to support rich text with group animation
        /// <summary>
        /// aaGraphicElement::Draw private overload method.
        /// </summary>
        /// <param name="p_graphics">Interface to graphic context where drawing is performed.</param>
		/// <param name="p_pen">Outline pen to use for drawing symbol. If null, the child element must determine which pen to use.</param>
		/// <param name="p_fillBrush">Interior fill to use for drawing symbol. If null, the child element must determine which brush to use.</param>
		/// <param name="p_textBrush">Text brush to use for drawing symbol. If null, the child element must determine which brush to use.</param>
		/// <param name="p_font">Font to use for drawing symbol. If null, the child element must determine which font to use.</param>
		/// <param name="p_drawoptions">An aaDrawOption mask value.</param>
        /// <returns>None</returns>
        internal override void Draw(Graphics p_graphics, Pen p_pen, Brush p_fillBrush, Brush p_textBrush, Font p_font, aaDrawOptions p_drawoptions)
        {
            //Skip the element if it's outside
            //the clipping bounds
            if (m_baseRect.Width <= 0.5f || m_baseRect.Height <= 0.5f)
                return;
            
            Graphics g = p_graphics;
            if (Container != null)
            {
                if (Container.DesignMode == aaDesignMode.Runtime)
                {
                    //using this to determine if we are using blink for this graphic
                    GlobalQualityStatusInfo gqsInfo = aaGlobalGraphicData.QualityStatusInfo;
                    bool usingBlink = false;                        
                    // When optimized rendering succeeds it has already drawn the group, so the
                    // rest of this method is skipped.
                    if (m_useRenderingOptimization)
                    {
                        //If we haven't already determined if we can turn on rendering optimization then
                        //attempt to optimize. 
                        if (OptimizeRendering(ref g, p_drawoptions, out usingBlink))
                        {
                            //If rendering optimization was turned on then
                            return;
                        }
                    }
                    Pen pen = null;
                    Brush fillBrush = null;
                    Brush textBrush = null;
                    Font font = null;
                    bool fillBrushNoFill = false;

                    #region Set element styles to draw with from style or parent styles or parameters
                    //Modify the styles that are going to be used to ensure that my settings
                    //are used when inherit my style settings. (Merge between group's styles and child style)
                    if ((p_drawoptions & aaDrawOptions.DrawingUnfilledArea) == 0)
                    {
                        if ((p_drawoptions & aaDrawOptions.UseChildFillBrush) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0 || (p_fillBrush == null && (p_drawoptions & aaDrawOptions.UseNullFillBrush) == 0))
                        {
                            if (m_fillStyleData != null)
                            {
                                // A group that uses its parent's fill still takes its own brush
                                // while fill blink is on, so the blink is visible.
                                if (m_useParentFillColor && !m_fillStyleData.FillWithBlink)
                                {
                                    fillBrush = m_parentFillColor;
                                }
                                else
                                {
                                    fillBrush = m_fillStyleData.FillBrush;
                                    fillBrushNoFill = true;
                                }
                            }
                        }
                        else
                        {
                            fillBrush = p_fillBrush;
                        }
                    }
                    else
                    {
                        fillBrush = p_fillBrush;
                    }
                    if ((p_drawoptions & aaDrawOptions.UseChildPen) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0 || p_pen == null)
                    {
                        if (m_lineStyleData != null)
                        {
                            if (m_useParentLineColor && !(m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted))
                                pen = m_parentLineColor;
                            else
                                pen = m_lineStyleData.Pen;
                        }
                    }
                    else
                    {
                        pen = p_pen;
                    }
                    if ((p_drawoptions & aaDrawOptions.UseChildTextBrush) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0 || p_textBrush == null)
                    {
                        if (m_textStyleData != null)
                        {
                            if (m_useParentTextColor && !(m_textStyleData.TextBlinkEnable && m_textStyleData.BlinkTextStarted))
                                textBrush = m_parentTextColor;
                            else
                                textBrush = m_textStyleData.TextBrush;
                        }
                    }
                    else
                    {
                        textBrush = p_textBrush;
                    }
                    //Set drawing properties with the styles that are specific to the element
                    if (pen != null)
                    {
                        if ((p_drawoptions & aaDrawOptions.UseChildPenPattern) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                        {
                            if (m_useParentLinePattern)
                            {
                                aaGraphicElement.UpdatePenDashStyle(m_parentLinePattern, ref pen);
                            }
                            else
                            {
                                aaGraphicElement.UpdatePenDashStyle(m_lineStyleData.LinePattern, ref pen);
                            }
                        }
                        if ((p_drawoptions & aaDrawOptions.UseChildPenWidth) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                        {
                            if (m_useParentLineWeight)
                            {
                                pen.Width = m_parentLineWeight;
                            }
                            else
                            {
                                pen.Width = m_lineStyleData.LineWeight;
                            }
                        }
                    }
                    #endregion
                    // Determine Draw options for animation and set if fill brush is aaFillStyleType.NoFill and 
                    // Line Animation type is Blink, then don't draw line and fill.
                    aaDrawOptions drawOptions = aaDrawOptions.None;
                    aaDrawOptions currentDrawOptions = aaDrawOptions.None;
                    // The percent fill clipping applies only in icon mode. Otherwise the children
                    // draw their own styles.
                    if (m_fillStyleData.HasPercentFill() && m_treatAsIcon)
                    {
                        Brush usedFillBrush = null;
                        Pen usedPen = null;
                        Brush usedTextBrush = null;

                        if (m_fillStyleData.FillWithBlink)
                        {
                            usedFillBrush = m_fillStyleData.BlinkFillBrush;
                            fillBrushNoFill = false;
                        }
                        else
                        {
                            usedFillBrush = fillBrush;
                        }

                        if (m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted)
                        {
                            usedPen = m_lineStyleData.BlinkLinePen;
                        }
                        else
                        {
                            usedPen = pen;
                        }

                        if (m_textStyleData.TextBlinkEnable && m_textStyleData.BlinkTextStarted)
                        {
                            usedTextBrush = m_textStyleData.BlinkTextBrush;
                        }
                        else
                        {
                            usedTextBrush = textBrush;
                        }

                        // When fill brush is of type FillWithBlink, then no need to clip.
                        if (m_fillStyleData.FillWithBlink)
                        {
                            if ((p_drawoptions & aaDrawOptions.UseChildPenWidth) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                                drawOptions |= aaDrawOptions.UseChildPenWidth;
                            if ((p_drawoptions & aaDrawOptions.UseChildPenPattern) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                                drawOptions |= aaDrawOptions.UseChildPenPattern;
                            drawOptions |= aaDrawOptions.UseChildPenCaps;

                            if (m_fillStyleData != null && m_fillStyleData.BlinkFillStyle != null && m_fillStyleData.BlinkFillStyle.FillType == aaFillType.NoFill)
                                drawOptions |= aaDrawOptions.UseNullFillBrush;

                            DrawPrimitive(g, usedPen, usedFillBrush, usedTextBrush, font, drawOptions);
                            drawOptions = aaDrawOptions.None;
                        }
                        else
                        {
                            // Because the shape is drawn using percent fill, we need to clip
                            // using a union of the the element's base rect and its percent fill rect
                            Region savedClip = g.Clip;
                            try
                            {
                                //Dispose of Region on failure for
                                // performance and memory management.                                
                                using (Region rgn = m_fillStyleData.GetFillRegion())
                                {
                                    currentDrawOptions = aaDrawOptions.None;

                                    // Percent fill takes two passes. The first pass draws inside
                                    // the fill region with the fill brush. The second pass draws
                                    // outside that region with the unfilled brush, so together the
                                    // passes cover the whole shape once.
                                    g.SetClip(rgn, CombineMode.Intersect);
                                    if (!(m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted))
                                    {
                                        if ((p_drawoptions & aaDrawOptions.UseChildPen) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                                            currentDrawOptions |= aaDrawOptions.UseChildPen;
                                    }
                                    if ((p_drawoptions & aaDrawOptions.UseChildPenWidth) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                                        currentDrawOptions |= aaDrawOptions.UseChildPenWidth;
                                    if ((p_drawoptions & aaDrawOptions.UseChildPenPattern) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                                        currentDrawOptions |= aaDrawOptions.UseChildPenPattern;
                                    if (!(m_textStyleData.TextBlinkEnable && m_textStyleData.BlinkTextStarted))
                                    {
                                        currentDrawOptions |= aaDrawOptions.UseChildTextBrush;
                                    }
                                    currentDrawOptions |= aaDrawOptions.UseChildPenCaps;

                                    if (m_fillStyleData != null && m_fillStyleData.FillStyle != null && m_fillStyleData.FillStyle.FillType == aaFillType.NoFill)
                                    {
                                        if (fillBrushNoFill)
                                        {
                                            // The null brush is requested only when the group's
                                            // own style brush was picked earlier. A brush passed
                                            // in by the caller is still used even if the style
                                            // says no fill.
                                            currentDrawOptions |= aaDrawOptions.UseNullFillBrush;
                                        }
                                    }

                                    DrawPrimitive(g, usedPen, usedFillBrush, usedTextBrush, font, currentDrawOptions);


                                    // The saved clip must come back before the exclude. Otherwise
                                    // the second pass would be clipped to the first pass's area
                                    // and draw nothing.
                                    g.SetClip(savedClip, CombineMode.Replace);
                                    g.SetClip(rgn, CombineMode.Exclude);

                                    // This flag tells the nested Draw calls to take the brush as
                                    // passed, not their own fill brush.
                                    currentDrawOptions |= aaDrawOptions.DrawingUnfilledArea;
                                    
                                    //Skip the brush because the fill is now used to determine the shape of the drawing.
                                    //The drawing with the brush will be drawn outside the a group,
                                    //because clipping is reset to original base rect.
						            DrawPrimitive(g, usedPen, m_fillStyleData.UnfillBrush, usedTextBrush, font, currentDrawOptions);
                                    currentDrawOptions = aaDrawOptions.None;
                                }
                            }
                            finally
                            {
                                //Now, in all cases the Clip is restored.
                                g.SetClip(savedClip, CombineMode.Replace);
                            }
                        }
                    }
                    else if (m_fillStyleData.FillWithBlink || (m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted) || (m_textStyleData.TextBlinkEnable && m_textStyleData.BlinkTextStarted))
                    {
                        currentDrawOptions = aaDrawOptions.None;
                        if ((p_drawoptions & aaDrawOptions.UseChildPenWidth) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                            currentDrawOptions |= aaDrawOptions.UseChildPenWidth;
                        if ((p_drawoptions & aaDrawOptions.UseChildPenPattern) != 0 || (p_drawoptions & aaDrawOptions.UseAllChildOptions) != 0)
                            currentDrawOptions |= aaDrawOptions.UseChildPenPattern;
                        currentDrawOptions |= aaDrawOptions.UseChildPenCaps;

                        Brush usedFillBrush = null;
                        Pen usedPen = null;
                        Brush usedTextBrush = null;

                        if (m_fillStyleData.FillWithBlink)
                        {
                            usedFillBrush = m_fillStyleData.BlinkFillBrush;
                        }
                        else
                        {
                            usedFillBrush = fillBrush;
                        }

                        if (m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted)
                        {
                            usedPen = m_lineStyleData.BlinkLinePen;
                        }
                        else
                        {
                            usedPen = pen;
                        }

                        if (m_textStyleData.TextBlinkEnable && m_textStyleData.BlinkTextStarted)
                        {
                            usedTextBrush = m_textStyleData.BlinkTextBrush;
                        }
                        else
                        {
                            usedTextBrush = textBrush;
                        }

                        if (m_fillStyleData != null && m_fillStyleData.BlinkFillStyle != null && m_fillStyleData.BlinkFillStyle.FillType == aaFillType.NoFill)
                            currentDrawOptions |= aaDrawOptions.UseNullFillBrush;

						DrawPrimitive(g, usedPen, usedFillBrush, usedTextBrush, font, currentDrawOptions);
                        currentDrawOptions = aaDrawOptions.None;
                    }
                    else if ((m_errorState != aaErrorState.None) ||
                        (m_transErrorState != aaTransitoryErrorState.None) ||
                        (m_userInputWritePending == true))
                    {
                        // With quality status enabled, the error state draws with no child options
                        // set, so the group's brushes are used as they are.
                        if (RootContainer != null && gqsInfo.m_qualityStatusEnabled)
                        {
                            //draw with default brush (use transparent option instead)
                            DrawPrimitive(g, pen, fillBrush, textBrush, font, currentDrawOptions);
                        }
                        else
                        {
                            DrawPrimitive(g, pen, fillBrush, textBrush, font, p_drawoptions);
                        }
                    }
                    else
                    {
                        
                        //Check for display of Blink on active status
                        if (m_aaStatusList != null && m_aaStatusList.Count > 0)
                        {
                            // Status objects get the current error, transitory and pending states
                            // before drawing, so status blink reflects this frame.
                            foreach (aaStatus status in m_aaStatusList)
                            {
                                status.SetErrorState(m_errorState, m_name);
                                status.SetTransitoryErrorState(m_transErrorState, m_name);
                                status.SetPendingState(m_userInputWritePending, m_name);
                            }
                        }
                        
                        //Enable color override on status
                        // A path is one outline: it fills and strokes its joined outline with the
                        // brushes picked above instead of drawing its parts one by one.
                        if (this is aaPath)
                            DrawPrimitive(g, pen, fillBrush, textBrush, font, p_drawoptions);
                        else
                            base.Draw(g, pen, fillBrush, textBrush, font, p_drawoptions);
                    }
                    

                    // If the quality status is not FILLED with default colors then draw
                    // additional outline status.
                    if ((m_errorState != aaErrorState.None) ||
                        (m_dataQuality != ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality.Good) ||
                        (m_userInputWritePending == true) || (m_transErrorState != aaTransitoryErrorState.None)
                        )
                    {
                        aaGraphicContainer owningContainer = RootContainer;
                        if (owningContainer != null && gqsInfo.m_qualityStatusEnabled)
                        {
                            int qualityStatusKey = -1; 
                            // Packs the four status values into one decimal key, one digit each.
                            // Example: error state 2, transitory state 0, quality 3 and a pending
                            // write give 2*1000 + 0*100 + 3*10 + 1 = 2031.
                            qualityStatusKey = (int) m_errorState * 1000 + (int) m_transErrorState * 100 + (int) m_dataQuality * 10 + ((m_userInputWritePending)?1:0);
                            aaStatusInfoHolder holder = null;
                            Dictionary<int, aaStatusInfoHolder> statusInfoList =gqsInfo.StatusInfoList;
                            statusInfoList.TryGetValue(qualityStatusKey, out holder);
                            // If the cache has no entry for this key, a holder is built from the
                            // four values. A holder that is still null, or has outlining off,
                            // draws no outline.
                            if (holder == null)
                            {
                                holder = gqsInfo.GetStatusInfoHolder(this.m_errorState,this.m_transErrorState,this.m_userInputWritePending,this.m_dataQuality);
                            }
                            if (holder != null && holder.OutlineEnabled)
                                DrawStatusOutline(g, 0, holder);
                        }
                    }

                    // Blink drew into a snapshot bitmap through the g returned by
                    // OptimizeRendering. The bitmap is copied to the caller's graphics, and the
                    // caller's transform is restored afterwards.
                    if (usingBlink == true && m_bmpGradientSnapShot != null)
                    {
                        // The call to g.ResetClip is not effective probably because the global compiler
                        // supporting QS Reset clip function is not in a latest version. Since it is
                        // possible we might remove the call, this workargound is used.
                        Matrix mat = p_graphics.Transform;
                        aaRectangleStruct r = m_baseVisualBounds;
                        r.AddRect(m_offsetRect);
                        // One pixel of margin on each side, so a 10x10 rect is drawn as 12x12 at
                        // X-1, Y-1.
                        r.Inflate(1, 1);
                        if (m_rft != null && m_rft.m_matrix != null)
                        {
                            p_graphics.MultiplyTransform(m_rft.m_matrix, MatrixOrder.Prepend);
                        }

                        p_graphics.DrawImageUnscaled(m_bmpGradientSnapShot, aaMath.RoundHalfUp(r.X), aaMath.RoundHalfUp(r.Y), aaMath.RoundHalfUp(r.Width), aaMath.RoundHalfUp(r.Height));

                        p_graphics.Transform = mat;
                        // This g is the one OptimizeRendering produced through the ref parameter.
                        // Skipping its disposal would leak it on every blink frame.
                        g.Dispose();
                        return;
                    }
                }
                else if (Container.DesignMode == aaDesignMode.Design)
                {
                    base.Draw(p_graphics, p_pen, p_fillBrush, p_textBrush, p_font, p_drawoptions);
                }
            }
        }

        /// <summary>
        /// Never less than 1. In design mode the widest child line is used, so redraws cover the
        /// children's strokes.
        /// </summary>
        public override int GetElementLineWeight() // For clipping reasons...
        {
            // This fix should resolve clipping redraw issues with Groups and Palette Symbols
            int lineWeight = 1;
            if (DesignMode == aaDesignMode.Design)
            {
                foreach (aaGraphicElement e in m_graphicElementList)
                {
                    if (e.GetElementLineWeight() > lineWeight)
                    {
                        lineWeight = e.GetElementLineWeight();
                    }
                }
            }

            return lineWeight;
        }
        #endregion //afRuntime functions

        /// <summary>
        /// Compiles the group and all of its child elements, and validates that
        /// the child element IDs are unique.
        /// </summary>
        /// <param name="compiler">QS compiler</param>
        public override void Compile(aaExpressionClientScriptCompiler compiler, aaCompiledData compiledData)
        {
            base.Compile(compiler, compiledData);
            
            // IDs are validated per child after it compiles, so a duplicate is found against the
            // children compiled before it.
            foreach (aaGraphicElement element in m_graphicElementList)
            {
                element.Compile(compiler, compiledData);
                ValidateUniqueElementIDs(compiledData, element);
            }

        }

        /// <summary>
        /// This method replaces the current aaGroup elements with the specified symbol's elements.
        /// The current aaGroup can be a symbol's internal aaGroup or an aaGroup in the aaGraphicContainer.
        /// This functionality is supported in version 1.0 of the product and above.
        /// </summary>
        /// <param name="symbolToReplace">The symbol to replace into this group.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public bool ReplaceSymbol(aaEmbeddedSymbol symbolToReplace, List<string> affectedCustomProperties)
        {
            // A symbol outside any container cannot be converted, and false is returned without
            // changes.
            if (symbolToReplace == null || symbolToReplace.ParentContainer == null)
            {
                return false;
            }


            bool success = true;
            Stream symbolStream = null;
            BinaryWriter symbolWriter = null;
            BinaryReader symbolReader = null;
            try
            {
                // The symbol's container data is copied into this group through a memory stream. A
                // failure only sets the result to false, and the conversion continues.
                symbolStream = new MemoryStream();
                symbolWriter = new BinaryWriter(symbolStream);
                symbolToReplace.SaveEmbeddedContainerElement(symbolWriter);
                symbolStream.Position = 0;
                symbolReader = new BinaryReader(symbolStream);
                LoadEmbeddedContainerElement(symbolReader, aaGraphicVersion.LatestVersion);
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                if (symbolWriter != null)
                {
                    symbolWriter.Close();
                }
                if (symbolReader != null)
                {
                    symbolReader.Close();
                }
                if (symbolStream != null)
                {
                    symbolStream.Close();
                }
            }
            
            // The following snippet of code copies this symbol to the clipboard. The alternative solution (2.0 and after)
            // will be to clone the symbol by serializing the object in-memory and copying that data into our current object.
            //
            byte[] symbolBytes = symbolToReplace.CopyToClipboard();
           
            // Copy the previous list transform from the old symbol instance (if any) to the current one.
            if (symbolToReplace.m_previousLST != null)
            {
                m_previousLST = symbolToReplace.m_previousLST.Clone();
            }
    
            if (symbolToReplace.m_lst != null)
            {
                m_lst = symbolToReplace.m_lst.Clone();
            }
            
            
            // Turn off child dimension change event so that the event fires only once
            SuspendChildDimentionChangeEvent();

            aaPasteState pasteState;
            string forcedSymbolPasteHierarchcalname;
            aaSymbolDisplayContainerBase symbolDisplayContainerBase = RootContainer as aaSymbolDisplayContainerBase;
            if (symbolDisplayContainerBase != null && symbolDisplayContainerBase.DesignMode == aaDesignMode.Design)
            {
                // Set a flag to indicate the graphic is in the middle of converting a symbol to a groups.
                // This will cause the graphic to not update the relative symbol reference mapping.
                symbolDisplayContainerBase.IsConvertingSymbolToGroup = true;

                // Clear the relative symbol reference mapping to start fresh.
                symbolDisplayContainerBase.RelativeReferenceMapping.Clear();

                if (symbolToReplace.SymbolReference != null)
                {
                    // Convert relative symbol reference to absolute reference so that it
                    // is not affected by the container reference location change.
                    this.PopulateRelativeSymbolReferenceMapping(symbolToReplace, symbolDisplayContainerBase,
                        symbolToReplace.SymbolReference);
                }
            }
            try
            {
                // Take all of the elements out of the symbol and add them to this group
                this.PasteFromClipboard(new PointF(0, 0), symbolBytes, out pasteState, out forcedSymbolPasteHierarchcalname);
            }
            finally
            {
                // Set the "graphic is in the middle of converting a symbol to a groups" flag back to false
                // since the conversion is about to complete.
                if (symbolDisplayContainerBase != null && symbolDisplayContainerBase.DesignMode == aaDesignMode.Design)
                {
                    symbolDisplayContainerBase.IsConvertingSymbolToGroup = false;

                    // Clear the relative symbol reference mapping to start fresh.
                    symbolDisplayContainerBase.RelativeReferenceMapping.Clear();
                }
            }
            // Turn the child dimension change event back on; fire it once.
            ResumeChildDimentionChangeEvent();

            //Assign the original symbol's child bounds so it can be inherited.
            m_childBaseBounds = symbolToReplace.ChildBaseBounds;
            //Apply the track size offset because the group has been resized (via
            //OnChildElementDimensionsChanged method above in SuspendChildDimensionChangeEvent()
            //method with the bounds derived from the group's LT+RT, rather than the child
            //symbol's LT + RT.
            ApplyLocationSizeTransformToChildren();
                       
            try
            {
                // A symbol with zero width or height can reject the origin. That is logged, and
                // the conversion goes on.
                AbsoluteOrigin = symbolToReplace.AbsoluteOrigin;
            }
            catch (ArgumentOutOfRangeException e)
            {
                //If we cannot apply the Absolute origin, we'll just continue on.
                //This can occur if the symbol has a zero width/height.
                ElleLix.Diagnostics.Logger.LogWarning( string.Format("While converting the {0}" +
                    " symbol to a group, the following warning occurred:\n", symbolToReplace.HierarchicalName) +
                    e.Message);
            }

            if (symbolToReplace.HasGraphicAttributeMgr)
            {
                //This line is a noop now our attributes don't need caching.
                aaGraphicAttributeManager tempGraphicAttributeMgr = symbolToReplace.GraphicAttributeMgr;
                
                //If we have a GraphicAttributeMgr for groups then delete it and reset the 
                //private members to null
                if (HasGraphicAttributeMgr)
                {
                    //GraphicAttributeMgr needs deleted since new group's
                    // children are not setting the old graphic attribute manager poperty on their
                    // manager. Now the model allows graphic attributes only on the Parent or Self symbols.
                    
                    GraphicAttributeMgr = null;
                    GraphicAttributeMgrBase = null;
                    
                }

                this.UpdateGraphicAttributeProperties();

                aaGraphicContainer graphicContainer = this.RootContainer;
                if (graphicContainer != null)
                {
                    aaGraphicAttributeArray symbolAttributes = symbolToReplace.GraphicAttributeMgr.GetLocalAndParentAttributesOnly();

                    if (symbolAttributes.Count != 0)
                    {
                        string convertMessageCaption = string.Format(aaGraphicLibraryResource.GetString("ConvertSymbolToGroup.CaptionMessage"), symbolToReplace.Name);
                        string convertMessage = string.Format(aaGraphicLibraryResource.GetString("ConvertSymbolToGroup.ConvertQuestion"), symbolToReplace.Name, symbolAttributes.Count);
                        
                        // Attributes are moved only if the user agrees. Otherwise they are not
                        // carried over, but the symbol is still removed below.
                        if (MessageBox.Show(convertMessage, convertMessageCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            graphicContainer.UpdateElementInLocaleManager(graphicContainer);
                            aaLocaleManager graphicLocaleMgr = graphicContainer.LocaleManager;

                            graphicContainer.GraphicAttributeMgr.Add(symbolAttributes, false, affectedCustomProperties);

                            int count = symbolAttributes.Count;
                            for (int i = 0; i < count; ++i)
                            {
                                aaGraphicAttribute graphicAttribute = symbolAttributes[i];
                                if (graphicAttribute != null)
                                {
                                    // A dotted name belongs to a nested symbol and becomes an
                                    // override on that symbol. An undotted name is a root
                                    // attribute whose custom properties move to the root
                                    // container.
                                    int index = graphicAttribute.m_name.IndexOf(".");
                                    if (index > 0)
                                    {
                                        aaEmbeddedSymbol symbol = GetSymbolFromAttributeName(graphicAttribute.m_name);
                                        if (symbol != null)
                                        {
                                            aaGraphicAttribute baseAttribute = graphicAttribute.BaseAttribute;
                                            aaGraphicAttribute attribute = symbol.GraphicAttributeMgr.AddOverride(graphicAttribute);
                                            attribute.Value = graphicAttribute.Value;
                                            attribute.Locked = graphicAttribute.Locked;
                                            attribute.Visibility = graphicAttribute.Visibility;
                                            attribute.Description = graphicAttribute.Description;
                                            string maintainedHierarchicalName = symbol.m_hierarchicalName;
                                            // An empty hierarchical name means the symbol sits at
                                            // the top, so no prefix or dot is added.
                                            if (maintainedHierarchicalName == String.Empty)
                                            {
                                                maintainedHierarchicalName = attribute.ScopedHierarchicalName(symbol);
                                            }
                                            else
                                            {
                                                maintainedHierarchicalName = maintainedHierarchicalName + "." + attribute.ScopedHierarchicalName(symbol);
                                            }

                                            attribute.ReferenceName = maintainedHierarchicalName;
                                            if (graphicLocaleMgr != null)
                                            {
                                                graphicLocaleMgr.TransferCustomProperties(symbolToReplace, this, attribute, symbol, graphicAttribute.LocalizationID);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (graphicLocaleMgr != null)
                                        {
                                            graphicLocaleMgr.TransferCustomProperties(symbolToReplace, this, graphicContainer.GraphicAttributeMgr[graphicAttribute.m_name], graphicContainer, graphicAttribute.LocalizationID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    symbolAttributes.Dispose();
                    graphicContainer.UpdateGraphicAttributeProperties();
                }
            }

            int numSymErrors = 0;
            int numScriptErrors = 0;
            string tagSubErrors="";
            //Transfer Tag Bindings for the ME.(OwningObjectTagname), which are symbol object scoped tags.
            if (symbolToReplace.OwningObjectTagname != string.Empty)
            {
                //Find all tag references starting with "me."
                aaReferenceList referenceList = new aaReferenceList();
                referenceList.RequestType = TextSubstitutionRequestType.Tag;
                this.GetConfiguredReferences(ref referenceList);
                ArrayList symboleseToRefresh = new ArrayList();
                foreach (aaReferenceStruct pStruct in referenceList.Referencelist.Values)
                {
                    string refNameLower = pStruct.ReferenceName.ToLower();
                    // Matched without regard to case. Substring(2) keeps the dot, so "me.Level"
                    // becomes the owning tag name followed by ".Level".
                    if (refNameLower.StartsWith("me."))
                    {
                        aaReferenceStruct replaceStruct = new aaReferenceStruct();
                        foreach (aaExpression pExpression in pStruct.ObjectCallingList)
                        {
                            replaceStruct.OldString = pStruct.ReferenceName;
                            replaceStruct.NewString = symbolToReplace.OwningObjectTagname + pStruct.ReferenceName.Substring(2);
                            pExpression.SubstituteReferenceWithoutCommit(replaceStruct);
                            symboleseToRefresh.Add(pExpression);
                        }
                    }
                }
                referenceList.Dispose();

                // When tag substitution fails, the tag in its original state must be preserved.
                // Accumulate failed tags while we commit the tag changes.
                // This accumulator prevents the dialog from poping up for every tag that failed.
                aaTagSubstErrorList tagErrors = new aaTagSubstErrorList();
                foreach (aaExpression pExpression in symboleseToRefresh)
                {
                    if (!pExpression.CommitReferenceSubstitution(tagErrors))
                    {
                        tagSubErrors += tagErrors.getFormatMessage() + "\n";
                        if (pExpression is aaScript)
                        {
                            numScriptErrors++;
                        }
                        else
                        {
                            numSymErrors++;
                        }
                    }
                }
                
                symboleseToRefresh.Clear();

                tagErrors.Dispose();
            }


            //Apply StringSubstitions names from symbol to groups and their new descendants.
            {
                {
                    aaLocaleManager symbolLocaleMgr = symbolToReplace.LocaleManager;
                    symbolLocaleMgr.TransferStringSubstitutions(symbolToReplace, this);
                }

                //Now that we're all done with the symbol, remove it from the
                //container, if it hasn't already been removed.
                {
                    //We are not disposing since we are taking the elements
                    // from the old symbol and are making them children of this new group.
                    
                    aaGraphicContainer owningContainer;
                    owningContainer = symbolToReplace.OwningContainer;
                    if (owningContainer == null)
                    {
                        owningContainer = symbolToReplace.ParentContainer;
                    }

                    // The symbol is removed but not disposed, because its elements now belong to
                    // this group.
                    if (owningContainer != null)
                    {
                        owningContainer.RemoveGraphicElement(symbolToReplace);
                    }
                }

                // After conversion from symbol to group is complete, throw a dialog if there
                // were any unresolved tags in the scripts or expressions.
                //
                if (( numSymErrors > 0 || numScriptErrors > 0))
                {
                    // The group scripts and expressions are in the root container (for some reason), so
                    // invoke the notify event on the root container instead.
                    if (ParentContainer != null)
                    {
                        ParentContainer.notifyTagSubstError(numSymErrors, numScriptErrors, tagSubErrors);
                    }
                }
                return success;
            }
        }
        /// <summary>
        /// This method returns the symbol the corresponds to the beginning part of the passed 
        /// in attribute name.
        /// </summary>
        protected aaEmbeddedSymbol GetSymbolFromAttributeName(string attributeName)
        {
            aaEmbeddedSymbol symbolInstance = null;
            if (attributeName != null && attributeName != string.Empty)
            {
                string symbolName = string.Empty;
                // Splits at the first dot. For "A.B.Attr", child A is checked: a symbol is
                // returned directly, and a group is searched again with "B.Attr".
                int position = attributeName.IndexOf(".");
                if (position > 0)
                {
                    symbolName = attributeName.Substring(0, position);
                    attributeName = attributeName.Substring(position + 1);
                    // Get the child symbol / group instance
                    aaEmbeddedContainerElement child = this[symbolName] as aaEmbeddedContainerElement;

                    if (child is aaEmbeddedSymbol)
                    {
                        // This attribute belongs to the child symbol
                        symbolInstance = child as aaEmbeddedSymbol;
                    }
                    else
                    {
                        aaGroup group = child as aaGroup;
                        if (group != null)
                        {
                            symbolInstance = group.GetSymbolFromAttributeName(attributeName);
                        }
                    }
                }
            }
            return symbolInstance;
        }

        /// <summary>
        /// This methos populates the mapping with the relative symbol reference
        /// of every child symbol starting from the specified root. The mapping
        /// is established so that the relative symbol reference before and after
        /// symbol to group conversion can be alway converted to a fixed 
        /// absolute symbol reference.
        /// </summary>
        protected void PopulateRelativeSymbolReferenceMapping(aaGraphicContainer container, 
            aaSymbolDisplayContainerBase containerbase, string mainSymbolReference)
        {
            if (container.m_graphicElementList != null)
            {
                foreach (aaGraphicElement childEl in container.m_graphicElementList)
                {
                    try
                    {
                        if (childEl is aaGroup)
                        {
                            // Recursively call to inspect its children
                            PopulateRelativeSymbolReferenceMapping(childEl as aaGraphicContainer, 
                                containerbase, mainSymbolReference);
                        }
                        else if (childEl is aaEmbeddedSymbol)
                        {
                            // Is this a relative visual (symbol) reference?
                            string embeddedSymbolReference = (childEl as aaEmbeddedSymbol).SymbolReference;

                            if (aaPackageSupport.IsRelativeVisualElementReference(embeddedSymbolReference))
                            {
                                string objectPrefix = string.Empty;
                                string checkString = embeddedSymbolReference;
                                // For a reference with a colon, only the part after the first
                                // colon is checked; the part before it is kept as the object
                                // prefix.
                                if (embeddedSymbolReference.IndexOf(':') >= 0)
                                {
                                    string[] split = embeddedSymbolReference.Split(new char[] { ':' });
                                    if (split.Length > 1)
                                    {
                                        objectPrefix = split[0];
                                        checkString = split[1];
                                    }
                                }
                                //Chop off the ".@."
                                checkString = checkString.Remove(0, 3);

                                if (aaPackageSupport.IsRelativeVisualElementReference(mainSymbolReference))
                                {
                                    // Preserve the path of the parent symbol.
                                    string patentPath = mainSymbolReference;
                                    // Keeps the parent reference up to and including its last dot,
                                    // so "A.B.C" gives "A.B.", and the child's remainder is
                                    // appended to it.
                                    int index = patentPath.LastIndexOf('.');
                                    if (index > 0)
                                    {
                                        patentPath = patentPath.Remove(index + 1);
                                    }
                                    // Create a absolute symbol reference by replacing reaming "@" with 
                                    // the parent symbol prefix 
                                    checkString = patentPath + checkString;
                                }
                                else
                                {
                                    // Only the last dotted segment is kept, qualified by the
                                    // object prefix and the child's owning tag name.
                                    string [] test = checkString.Split(new char[] {'.'});
                                    checkString = test[test.Length-1];
                                    checkString = objectPrefix + ":" 
                                        + (childEl as aaEmbeddedSymbol).OwningObjectTagname + "." + checkString;
                                }
                                // The first mapping for a reference wins. Failures for a single
                                // child are ignored, so the walk continues.
                                if (!containerbase.RelativeReferenceMapping.ContainsKey(embeddedSymbolReference))
                                {
                                    containerbase.RelativeReferenceMapping.Add(embeddedSymbolReference, checkString);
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

        /// <summary>
        /// We have changed the matrix concatenation order to call which will accomplish
        /// this in the RFT matrix case.
        /// </summary>
        internal override void SetAngle_Local(float angle)
        {
            //If angle has not have changed, don't do a thing.
            if (m_angleLocal != angle)
            {
                if (m_rftChangedLocal != null)
                {
                    m_rftChangedLocal.Reset();
                }
                else
                {
                    m_rftChangedLocal = new aaMatrix();
                }
                // Rotates by the change from the original angle around the local origin. Example:
                // original 30 and new 75 rotate by 45 degrees.
                m_rftChangedLocal.RotateAt(angle - m_angleLocalOriginal, m_absoluteOriginLocal,
                    MatrixOrder.Append);

                // This must run before the base call, so the children see the new rotation matrix.
                RecalculateRFT();

                base.SetAngle_Local(angle);
            }
        }
        
        internal override void ApplyContainerRotateFlipTransform(aaMatrix parentChange)
        {
            RecalculateRFT();
            base.ApplyContainerRotateFlipTransform(parentChange);
        }

        internal override void ApplyTransform(
            aaMatrix parentLST,
            aaMatrix parentRFT)
        {
            RecalculateRFT();
            base.ApplyTransform(parentLST, parentRFT);

        }

        /// <summary>
        /// Calculates effect on rotate transformation due to the symbol nesting
        /// and LST / RFT transform applied.
        /// </summary>
        private void RecalculateRFT()
        {
            if (m_rftChanged != null)
            { m_rftChanged.Reset(); }
            else
            { m_rftChanged = new aaMatrix(); }  //Identity matrix
            //Compute my rotation matrix.
            if (m_rftChangedLocal != null)
                m_rftChanged.Multiply(m_rftChangedLocal, MatrixOrder.Append);
            //Apply matrix for all the ancestors(parent symbol container rotation & flip) to m_rftChanged.
            aaEmbeddedContainerElement containerElement = m_owningContainer as aaEmbeddedContainerElement;
            if (containerElement != null)
            {
                aaMatrix parentRFT = containerElement.GetRFT();
                if (parentRFT != null)
                    m_rftChanged.Multiply(parentRFT, MatrixOrder.Append);
            }
        }

        /// <summary>
        /// Gets render matrix for child element.
        /// </summary>
        /// <returns></returns>
        internal override aaMatrix GetRFT()
        {
            //Even if it is null, we will return it.
            return m_rftChanged;
        }

        /// <summary>
        /// Recalculates aggregate invalidate rectangle.
        /// </summary>
        internal protected override void RecalcuateInvalidateRect()
        {
            base.RecalcuateInvalidateRect();
            // If this container is in design mode,
            // then grow the invalidate rect with the its child symbol bounds
            // for its anchor point updates.
            if (Container != null && Container.DesignMode == aaDesignMode.Design)
            {
                // In design mode the invalidated area also covers each child symbol's anchor point
                // markers.
                foreach (aaGraphicElement child in m_embeddedSymbolList)
                {
                    aaEmbeddedSymbol embeddedSymbol = child as aaEmbeddedSymbol;
                    if (embeddedSymbol != null)
                    {
                        m_invalidateRect.Union(embeddedSymbol.GetAnchorPointInvalidateRect());
                    }

                }
            }
        }

        internal override void OnChildEmbeddedSymbolSizeChanged()
        {
            // Only marks the change. The bounds are recalculated once at the end of Load.
            m_childSymbolSizeChanged = true;
        }

        #region Load/Save functions

        /// <summary>
        /// Saves data to binary file.  Writes data into the specified binary file.
        /// </summary>
        /// <param name="w">BinaryWriter object that references a binary data file.</param>
        /// <returns></returns>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // This order must match LoadLatestVersion: four bounds floats, a flag, an optional
            // six-element matrix, then the children.
            w.Write(m_childBaseBounds.X);
            w.Write(m_childBaseBounds.Y);
            w.Write(m_childBaseBounds.Width);
            w.Write(m_childBaseBounds.Height);

            if (m_previousLST != null)
            {
                w.Write(true);
                // The six values are the affine matrix elements in m11, m12, m21, m22, dx, dy
                // order, which is the order the loader reads them back in.
                float[] elements = m_previousLST.Elements;
                w.Write(elements[0]);
                w.Write(elements[1]);
                w.Write(elements[2]);
                w.Write(elements[3]);
                w.Write(elements[4]);
                w.Write(elements[5]);
            }
            else
            {
                w.Write(false);
            }
            
            //This will be handled by aaEmbeddedContainerElement
            SaveChildElements(w);
        }

        /// <summary>
        /// Loads data from binary file.  Initializes class with runtime data from binary file.
        /// </summary>
        /// <param name="r">BinaryReader object that references a binary data file.</param>
        /// <param name="graphicVersion">Version of binary file being loaded.</param>
        /// <returns></returns>
        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            // Dimension events stay off for the whole load, so children added while loading do not
            // resize the group one by one.
            this.SuspendChildDimentionChangeEvent();

            // Checks from the newest version down. A file older than version 30 falls through to
            // the version 28 layout.
            if (graphicVersion >= aaGraphicVersion.GRPH_BINVER82)
            {
                LoadLatestVersion(r, graphicVersion);
            }
            else if (graphicVersion >= aaGraphicVersion.GRPH_BINVER53)
            {
                LoadVersion53(r, graphicVersion);
            }
            else if (graphicVersion >= aaGraphicVersion.GRPH_BINVER33)
            {
                LoadVersion33(r, graphicVersion);
            }
            else if (graphicVersion >= aaGraphicVersion.GRPH_BINVER30)
            {
                LoadVersion30(r, graphicVersion);
            }
            else
            {
                LoadVersion28(r, graphicVersion);
            }

            this.ResumeChildDimentionChangeEvent();

            //if we use this group to reload the child symbol, we need to
            //reupdate the relatedBounds because the child symbol size is changed.
            //To optimize the performance, we track whether the child symbol size
            //has changed and only changed when there is a child symbol size change. 
            if (m_childSymbolSizeChanged)
            {
                OnChildElementDimensionChanged();
                m_childSymbolSizeChanged = false;
                if (m_owningContainer != null)
                {
                    m_owningContainer.OnChildEmbeddedSymbolSizeChanged();
                }
            }

            //m_childBaseBounds isn't available until this point
            //InTouch 10.0 had race defects where symbol elements weren't being populated on host-load.
            if (HostingAssembly != aaHostingAssembly.InTouch)
            {
                UpdateMyBounds();
            }
            InitializeRuntimeElementArray();
            //Find out value display animation
            aaValueDisplayAnimation valueDisplayAnim = this.Animations[aaAnimationType.ValueDisplay] as aaValueDisplayAnimation;
            if (valueDisplayAnim == null)
            {
                valueDisplayAnim = this.Animations[aaAnimationType.UserInput] as aaValueDisplayAnimation;
            }
            // Determine if the value display animation is available for this group, and it is active, this means that 
            // Group is using a child textbox to display value display. Then set up the child text element.
            if (valueDisplayAnim != null && valueDisplayAnim.IsActive && m_textStyleData != null)
            {
                aaTextBox textElement = this.GetTextElement();
                if (textElement != null)
                {
                    textElement.m_useParentText = true;
                    // The parent format is used only when the animation has a non-empty format.
                    textElement.m_useParentTextFormat = valueDisplayAnim.TextFormat.Length > 0;
                    textElement.m_parentTextFormat = valueDisplayAnim.TextFormat;
                    textElement.DisableRenderingOptimization(true, false);
                }
                this.m_valueDisplayAnimation = valueDisplayAnim;
            }
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            //Call elements local Load function
            base.Load(r, graphicVersion);
            m_childBaseBounds.X = r.ReadSingle();
            m_childBaseBounds.Y = r.ReadSingle();
            m_childBaseBounds.Width= r.ReadSingle();
            m_childBaseBounds.Height = r.ReadSingle();

            if (r.ReadBoolean() == true)
            {
                float m11 = r.ReadSingle();
                float m12 = r.ReadSingle();
                float m21 = r.ReadSingle();
                float m22 = r.ReadSingle();
                float m31 = r.ReadSingle();
                float m32 = r.ReadSingle();

                if (m_previousLST != null)
                {
                    m_previousLST.Dispose();
                }

                m_previousLST = new aaMatrix(m11, m12, m21, m22, m31, m32);
            }
            // The location and size transform must be computed before the children load, because
            // ApplyLocationSizeTransformToChildren afterwards depends on it.
            RecalculateLocationSizeTransform();
            //This will be handled in aaEmbeddedContainerElement
            LoadChildElements(r, graphicVersion);
            ApplyLocationSizeTransformToChildren();
        }

        private void LoadVersion53(BinaryReader r, uint graphicVersion)
        {
            //Call elements local Load function
            base.Load(r, graphicVersion);
            m_childBaseBounds.X = r.ReadSingle();
            m_childBaseBounds.Y = r.ReadSingle();
            m_childBaseBounds.Width = r.ReadSingle();
            m_childBaseBounds.Height = r.ReadSingle();
            LoadChildElements(r, graphicVersion);
            ApplyLocationSizeTransformToChildren();
        }

        private void LoadVersion33(BinaryReader r, uint graphicVersion)
        {
            //Call elements local Load function
            base.Load(r, graphicVersion);
            m_childBaseBounds.X = r.ReadSingle();
            m_childBaseBounds.Y = r.ReadSingle();
            m_childBaseBounds.Width = r.ReadSingle();
            m_childBaseBounds.Height = r.ReadSingle();
            // Version 33 data has an extra byte here that is read and ignored to keep the stream
            // aligned.
            r.ReadByte();
            LoadChildElements(r, graphicVersion);
            ApplyLocationSizeTransformToChildren();
        }

        private void LoadVersion30(BinaryReader r, uint graphicVersion)
        {
            //Call elements local Load function
            base.Load(r, graphicVersion);
            m_childBaseBounds.X = r.ReadSingle();
            m_childBaseBounds.Y = r.ReadSingle();
            m_childBaseBounds.Width = r.ReadSingle();
            m_childBaseBounds.Height = r.ReadSingle();
            LoadChildElements(r, graphicVersion);
            ApplyLocationSizeTransformToChildren();
        }

        private void LoadVersion28(BinaryReader r, uint graphicVersion)
        {
            //Call elements local Load function
            base.Load(r, graphicVersion);
            // Version 28 data holds no child bounds, so no location and size transform is applied
            // to the children.
            LoadChildElements(r, graphicVersion);
        }

        /// <summary>
        /// This method Gets a child GraphicElement via Index from an RuntimeGraphic.
        /// </summary>
        /// <param name="index">Index of the corresponding GraphicElement we're looking for.</param>
        /// <returns>aaGraphicElement corresponding to the matching index requested.</returns>
        public aaGraphicElement GetChildElementByIndex(int index)
        {
            return this[index];	//Reuse indexing into container.
        }

        #endregion
       
        #region XML Methods

        [Browsable(false)]
        public override string RealNodeName
        {
            get
            {
                return NodeName;
            }
        }
        /// <summary>
        /// implements method from the aaGraphicElement base class
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodeIn"></param>
        /// <param name="eFormat"></param>
        /// <returns></returns>
        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            //store current if nodeIn belongs to RealNodeName,
            //otherwise append new Node
            XmlNode pNode = nodeIn;
            XmlNode pAttrItem = null;

            // If the node passed in is already a Group node it is filled directly; otherwise a new
            // Group child is appended.
            if (nodeIn.Name != RealNodeName)
                pNode = nodeIn.AppendChild(doc.CreateElement(RealNodeName));

            //Add attributes	
            pAttrItem = doc.CreateAttribute(m_xmlAttr_X);
            // Numbers are written and read with the invariant culture, so a file loads under any
            // regional settings.
            pAttrItem.Value = this.m_childBaseBounds.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pNode.Attributes.SetNamedItem(pAttrItem);

            pAttrItem = doc.CreateAttribute(m_xmlAttr_Y);
            pAttrItem.Value = this.m_childBaseBounds.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pNode.Attributes.SetNamedItem(pAttrItem);

            pAttrItem = doc.CreateAttribute(m_xmlAttr_Width);
            pAttrItem.Value = this.m_childBaseBounds.Width.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pNode.Attributes.SetNamedItem(pAttrItem);

            pAttrItem = doc.CreateAttribute(m_xmlAttr_Height);
            pAttrItem.Value = this.m_childBaseBounds.Height.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pNode.Attributes.SetNamedItem(pAttrItem);

            //Call base class to save other specific attributes and child symbols/elements/
            //and scripts
            base.Save(doc, pNode, eFormat);
            // The element's own bounds, written by the base under the same four names, replace
            // the values above; the children's base bounds are kept under their own name too.
            SetXmlAttribute(doc, pNode, m_xmlAttr_ChildBaseBounds, FloatsToString(new float[] { m_childBaseBounds.X, m_childBaseBounds.Y, m_childBaseBounds.Width, m_childBaseBounds.Height }));
        }

        private const string m_xmlAttr_ChildBaseBounds = "ChildBaseBounds";
		
        /// <summary>
        /// Retrieves an aaGroup from an XMLNode.  All child elements are created
        /// and added to the collection in "inflating" our graph object.
        /// </summary>
        /// <param name="node">XmlNode as a handle which we will retrieve our object model from.</param>
        /// <returns></returns> 
        public override void Load(XmlNode node, uint graphicVersion)
        {
            
            // XML older than the first XML version is not loaded and leaves the group unchanged.
            if (graphicVersion >= aaGraphicVersion.GRPH_XMLVER1)
            {
                LoadLatestVersion(node, graphicVersion);
            }            
        }

        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            //xInformation we'll use to build it with
            if (node == null || node.Name != RealNodeName)
                return;

            XmlNode pAttrItem = null;
            //Attributes
            pAttrItem = node.Attributes.GetNamedItem(m_xmlAttr_X);
            // A missing attribute leaves the matching bound at its current value.
            if (pAttrItem != null)
                this.m_childBaseBounds.X = float.Parse(pAttrItem.Value, System.Globalization.CultureInfo.InvariantCulture);

            pAttrItem = node.Attributes.GetNamedItem(m_xmlAttr_Y);
            if (pAttrItem != null)
                this.m_childBaseBounds.Y = float.Parse(pAttrItem.Value, System.Globalization.CultureInfo.InvariantCulture);

            pAttrItem = node.Attributes.GetNamedItem(m_xmlAttr_Width);
            if (pAttrItem != null)
                this.m_childBaseBounds.Width = float.Parse(pAttrItem.Value, System.Globalization.CultureInfo.InvariantCulture);

            pAttrItem = node.Attributes.GetNamedItem(m_xmlAttr_Height);
            if (pAttrItem != null)
                this.m_childBaseBounds.Height = float.Parse(pAttrItem.Value, System.Globalization.CultureInfo.InvariantCulture);

            string childBaseBounds = GetXmlAttribute(node, m_xmlAttr_ChildBaseBounds);
            if (childBaseBounds != null)
            {
                float[] bounds = StringToFloats(childBaseBounds);
                this.m_childBaseBounds = new aaRectangleStruct(bounds[0], bounds[1], bounds[2], bounds[3]);
            }

            //Call base method to load base attributes and child elements
            base.Load(node, graphicVersion);

            // The children are laid out only after the base load, because the children exist only
            // from that point.
            this.ApplyLocationSizeTransformToChildren();
        }
        #endregion XML Methods
        internal override bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref aaQuality p_quality)
        {
            bool retVal = base.GetStatusSimple(ref p_aaErrorState, ref p_quality);
            return retVal;
        }
    }
}
