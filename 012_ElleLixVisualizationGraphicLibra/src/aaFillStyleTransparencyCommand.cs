/*
 * Undo unit that sets the transparency of one of a graphic element's styles to a stored value. The
 * style is picked by the parent property name string: fill, unfilled, line or text colour. The
 * constructor either takes the value as given or, for a negative value, reads the style's old
 * transparency. Do writes the value with property-change events suspended and records the replaced
 * transparency as a new command of the same type. Successive undo and redo therefore swap the two
 * values.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;

    /// <summary>
    /// Summary for the aaFillStyleTransparencyCommand class
    /// </summary>
    internal class aaFillStyleTransparencyCommand : aaBaseUndoUnit
    {
        #region Member Variables
        /// <summary>
        /// Held as object; Do only acts when it is an aaGraphicElement.
        /// </summary>
        private object m_element;
        /// <summary>
        /// Target transparency written by Do. It stays 0 when a negative oldVal was given but no
        /// matching style was found.
        /// </summary>
        internal int m_originalValue;
        private object m_propertyName;
        private object m_parentPropertyName;
        #endregion
        #region Constructor
        internal aaFillStyleTransparencyCommand(object element, 
            int oldVal, object propertyName, object parentPropertyName, string description)
            : base(description)
        {
            // Only the case where both element and propertyName are null is rejected. Either one
            // alone may be null.
            if (element == null && propertyName == null)
            {
                throw new ArgumentException("all types cannot be null");
            }
            this.m_element = element;
            // A negative oldVal asks the constructor to fetch the value itself. For example, -1
            // with parent name "LineColor" reads GetOldTransparency of the element's line colour.
            if (oldVal < 0)
            {
                aaGraphicElement tempGraphicElement = null;
                if (this.m_element is aaGraphicElement)
                {
                    tempGraphicElement = (aaGraphicElement)this.m_element;
                }

                if (tempGraphicElement != null && parentPropertyName != null && this.m_element != null)
                {
                    // parentPropertyName must be a string for these comparisons. Any other object
                    // type makes the cast throw InvalidCastException.
                    if ((string)parentPropertyName == "FillColor")
                    {
                        if (tempGraphicElement.m_fillStyleData != null && tempGraphicElement.m_fillStyleData.FillStyle != null)
                        {
                            this.m_originalValue = tempGraphicElement.m_fillStyleData.FillStyle.GetOldTransparency();
                        }
                    }
                    else if ((string)parentPropertyName == "UnfilledColor")
                    {
                        if (tempGraphicElement.m_fillStyleData != null && tempGraphicElement.m_fillStyleData.UnfilledStyle != null)
                        {
                            this.m_originalValue = tempGraphicElement.m_fillStyleData.UnfilledStyle.GetOldTransparency();
                        }
                    }
                    else if ((string)parentPropertyName == "LineColor")
                    {
                        if (tempGraphicElement.m_lineStyleData != null && tempGraphicElement.m_lineStyleData.LineColor != null)
                        {
                            this.m_originalValue = tempGraphicElement.m_lineStyleData.LineColor.GetOldTransparency();
                        }
                    }
                    else if ((string)parentPropertyName == "TextColor")
                    {
                        if (tempGraphicElement.m_textStyleData != null && tempGraphicElement.m_textStyleData.TextStyle != null)
                        {
                            this.m_originalValue = tempGraphicElement.m_textStyleData.TextStyle.GetOldTransparency();
                        }
                    }
                }
            }
            else
            {
                this.m_originalValue = oldVal;
            }
            // Both names are kept so that Do and the counterpart command built there can use them.
            this.m_propertyName = propertyName;
            this.m_parentPropertyName = parentPropertyName;
        }
        #endregion
        #region Destructors

        ~aaFillStyleTransparencyCommand()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        public override void Dispose()
        {
            this.m_element = null;
            this.m_propertyName = null;
            base.Dispose();
        }
        #endregion
        #region Command Implementation
        /// <summary>
        /// Apply the command
        /// </summary>
        public override bool Do(aaUndoManager pUndoManager)
        {
            bool returnValue = true;
            int nCurVal = 0;
            // Nothing happens, and nothing is recorded for undo, unless the element is an
            // aaGraphicElement and a parent property name is present.
            if (this.m_element != null && this.m_element is aaGraphicElement && this.m_parentPropertyName != null)
            {
                aaGraphicElement graphicElement = this.m_element as aaGraphicElement;
                if (graphicElement != null)
                {
                    // The style write sits between SuspendPropertyChangeEvents and
                    // ResumePropertyChangeEvents. Invalidate is called only after events are
                    // resumed.
                    graphicElement.SuspendPropertyChangeEvents();
                    if ((string)this.m_parentPropertyName == "FillColor")
                    {
                        if (graphicElement.m_fillStyleData != null && graphicElement.m_fillStyleData.FillStyle != null)
                        {
                            // The current value is captured before it is overwritten. The stored
                            // int is cast to byte when written.
                            nCurVal = graphicElement.m_fillStyleData.FillStyle.Transparency;
                            graphicElement.m_fillStyleData.FillStyle.Transparency = (byte)this.m_originalValue;
                        }
                    }
                    else if ((string)this.m_parentPropertyName == "UnfilledColor")
                    {
                        if (graphicElement.m_fillStyleData != null && graphicElement.m_fillStyleData.UnfilledStyle != null)
                        {
                            nCurVal = graphicElement.m_fillStyleData.UnfilledStyle.Transparency;
                            graphicElement.m_fillStyleData.UnfilledStyle.Transparency = (byte)this.m_originalValue;
                        }
                    }
                    else if ((string)this.m_parentPropertyName == "LineColor")
                    {
                        if (graphicElement.m_lineStyleData != null && graphicElement.m_lineStyleData.LineColor != null)
                        {
                            nCurVal = graphicElement.m_lineStyleData.LineColor.Transparency;
                            graphicElement.m_lineStyleData.LineColor.Transparency = (byte)this.m_originalValue;
                        }
                    }
                    else if ((string)this.m_parentPropertyName == "TextColor")
                    {
                        if (graphicElement.m_textStyleData != null && graphicElement.m_textStyleData.TextStyle != null)
                        {
                            nCurVal = graphicElement.m_textStyleData.TextStyle.Transparency;
                            graphicElement.m_textStyleData.TextStyle.Transparency = (byte)this.m_originalValue;
                        }
                    }
                    // The resume is reached whichever branch ran, including when no name matched.
                    graphicElement.ResumePropertyChangeEvents();
                    graphicElement.Invalidate();
                }
                if (pUndoManager != null)
                {
                    // nCurVal starts at 0 and is never negative here. The counterpart therefore
                    // takes it as given rather than re-reading the old transparency. When no style
                    // matched, the counterpart carries 0.
                    aaFillStyleTransparencyCommand subCommand = new aaFillStyleTransparencyCommand(
                        this.m_element,
                        nCurVal,
                        this.m_propertyName,
                        this.m_parentPropertyName,
                        this.m_description);

                    if (subCommand != null)
                    {
                        // When the manager refuses the counterpart, it is disposed here.
                        if (pUndoManager.Add(subCommand) == false)
                        {
                            subCommand.Dispose();
                        }
                        subCommand = null;
                    }
                }
            }
            // Always reports success, even when no style matched.
            return returnValue;
        }
        #endregion
    }
}
