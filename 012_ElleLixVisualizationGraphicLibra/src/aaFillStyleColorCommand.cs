/*
 * Records one color slot (Color1, Color2 or Color3) of a graphic element's fill, unfilled, line or
 * text style so that an undo manager can put it back. The constructor stores the prior color, or,
 * when none is passed, asks the matching style for its old color. Do swaps the stored color into
 * the style, keeps the color it replaced, invalidates the element and gives the undo manager a new
 * command of this class holding that replaced color, so undo and redo alternate through the same
 * type. The property names are held as objects and cast to string wherever they are compared.
 */
using System;
using System.Drawing;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Style color command for undo and redo operations
    /// </summary>
    internal class aaFillStyleColorCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// Do acts only on an aaGraphicElement; any other object stored here makes Do change
        /// nothing and still return true.
        /// </summary>
        object m_element;       // graphic element or embedded object
        /// <summary>
        /// Color that Do writes back; Do casts it to Color whenever a style branch matches.
        /// </summary>
        public object m_originalValue;
        object m_propertyName;  // name of the property - Color1/Color2/Color3  
        /// <summary>
        /// Picks the style object that holds the slot: "FillColor" and "UnfilledColor" use the fill
        /// style data, "LineColor" the line style data and "TextColor" the text style data. Any
        /// other value changes nothing.
        /// </summary>
        object m_parentPropertyName; //name of the parent property - it will be xxxxStyleData. For ex: Fillcolor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="element"></param>
        /// <param name="oldVal"></param>
        /// <param name="propertyName"></param>
        /// <param name="parentPropertyName"></param>
        /// <param name="description"></param>
        public aaFillStyleColorCommand(object element, object oldVal, object propertyName, object parentPropertyName, string description)
            : base(description)
        {
            // Throws only when element, old value and property name are all null, so any one of
            // them may still be null afterwards.
            if (element == null && oldVal == null && propertyName == null)
            {
                throw new System.ArgumentException("all types cannot be null");
            }
            m_element = element;
            m_originalValue = oldVal;
            // With no old value given, the prior color is read from the style itself. For example,
            // propertyName "Color2" with parent "FillColor" reads FillStyle.GetOldColor(2).
            if (oldVal == null && propertyName != null && m_element != null)
            {
                // Slot 1 is the default, so a name other than the three known ones is treated as
                // Color1.
                int colorNum = 1;
                if ((string)propertyName == "Color1")
                {
                    colorNum = 1;
                }
                else if ((string)propertyName == "Color2")
                {
                    colorNum = 2;
                }
                else if ((string)propertyName == "Color3")
                {
                    colorNum = 3;
                }
                // For a non-graphic element gele stays null, and so does m_originalValue.
                aaGraphicElement gele = null;
                if (m_element is aaGraphicElement)
                {
                    gele = m_element as aaGraphicElement;
                }
                if (gele != null)
                {
                    // Each branch also needs the style data and its inner style to exist; if no
                    // branch matches, m_originalValue stays null.
                    if ((string)parentPropertyName == "FillColor" && gele.m_fillStyleData != null && gele.m_fillStyleData.FillStyle != null)
                    {
                        m_originalValue = gele.m_fillStyleData.FillStyle.GetOldColor(colorNum);
                    }
                    else if ((string)parentPropertyName == "UnfilledColor" && gele.m_fillStyleData != null && gele.m_fillStyleData.UnfilledStyle != null)
                    {
                        m_originalValue = gele.m_fillStyleData.UnfilledStyle.GetOldColor(colorNum);
                    }
                    else if ((string)parentPropertyName == "LineColor" && gele.m_lineStyleData != null && gele.m_lineStyleData.LineColor != null)
                    {
                        m_originalValue = gele.m_lineStyleData.LineColor.GetOldColor(colorNum);
                    }
                    else if ((string)parentPropertyName == "TextColor" && gele.m_textStyleData != null && gele.m_textStyleData.TextStyle != null)
                    {
                        m_originalValue = gele.m_textStyleData.TextStyle.GetOldColor(colorNum);
                    }

                }
            }
            m_propertyName = propertyName;
            m_parentPropertyName = parentPropertyName;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~aaFillStyleColorCommand()
        {
            // The finalizer only logs this type through LogDisposeError.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// dispose
        /// </summary>
        public override void Dispose()
        {
            // Drops the references to the element, the stored color and the property name before
            // base disposal.
            m_element = null;            
            m_originalValue = null;
            m_propertyName = null;
            base.Dispose();
        }

        /// <summary>
        /// Do implementation
        /// </summary>
        /// <param name="pUndoManager"></param>
        /// <returns></returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            bool ok = true;
            // undo preparations
            Object reundo = null;

            // Objects that are not an aaGraphicElement skip all work.
            if (m_element != null && m_element is aaGraphicElement)
            {

                // Uses the same slot mapping as the constructor: "Color1" gives 1, "Color2" gives
                // 2, "Color3" gives 3, and any other name gives 1.
                int colorNum = 1;
                if ((string)m_propertyName == "Color1")
                {
                    colorNum = 1;
                }
                else if ((string)m_propertyName == "Color2")
                {
                    colorNum = 2;
                }
                else if ((string)m_propertyName == "Color3")
                {
                    colorNum = 3;
                }
                aaGraphicElement gele = null;
                if (m_element is aaGraphicElement)
                {
                    gele = m_element as aaGraphicElement;
                }
                if (gele != null)
                {
                    // The current color is read into reundo before the stored color is written,
                    // and the element is then invalidated so that it repaints.
                    if ((string)m_parentPropertyName == "FillColor" && gele.m_fillStyleData != null && gele.m_fillStyleData.FillStyle != null)
                    {
                        reundo = gele.m_fillStyleData.FillStyle.GetColor(colorNum);
                        gele.m_fillStyleData.FillStyle.SetColor(colorNum, (Color)m_originalValue);
                        gele.Invalidate();

                    }
                    else if ((string)m_parentPropertyName == "UnfilledColor" && gele.m_fillStyleData != null && gele.m_fillStyleData.UnfilledStyle != null)
                    {
                        reundo = gele.m_fillStyleData.UnfilledStyle.GetColor(colorNum);
                        gele.m_fillStyleData.UnfilledStyle.SetColor(colorNum, (Color)m_originalValue);
                        gele.Invalidate();

                    }
                    else if ((string)m_parentPropertyName == "LineColor" && gele.m_lineStyleData != null && gele.m_lineStyleData.LineColor != null)
                    {
                        reundo = gele.m_lineStyleData.LineColor.GetColor(colorNum);
                        gele.m_lineStyleData.LineColor.SetColor(colorNum, (Color)m_originalValue);
                        gele.Invalidate();

                    }
                    else if ((string)m_parentPropertyName == "TextColor" && gele.m_textStyleData != null && gele.m_textStyleData.TextStyle != null)
                    {
                        reundo = gele.m_textStyleData.TextStyle.GetColor(colorNum);
                        gele.m_textStyleData.TextStyle.SetColor(colorNum, (Color)m_originalValue);
                        gele.Invalidate();

                    }


                    // undo preparations
                    if (pUndoManager != null)
                    {
                        // reundo stays null when no style branch matched, and then no reverse
                        // command is queued.
                        if (reundo != null)
                        {
                            // The reverse command carries the color just replaced, so running it
                            // later swaps that color back and queues another command in turn.
                            // Because reundo is non-null, its constructor does not call
                            // GetOldColor.
                            aaFillStyleColorCommand cmd = new aaFillStyleColorCommand(m_element, reundo, m_propertyName, m_parentPropertyName, m_description);

                            if (cmd != null)
                            {
                                // A command the undo manager does not accept is disposed here.
                                if (!pUndoManager.Add(cmd))
                                    cmd.Dispose();

                                cmd = null;
                            }
                        }
                    }
                }
            }
            // The result is always true, whether or not a style was changed.
            return ok;
        }
    } // aaFillStyleColorCommand
}
