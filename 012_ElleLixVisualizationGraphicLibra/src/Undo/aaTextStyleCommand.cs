/*
 * Undo unit for text style changes that also serves as its own reverse. Do copies the element's
 * current font, override flag, auto-scale setting and internal bounds into a new payload. It
 * applies the stored values with property change events suspended and the text style marked as an
 * undo or redo, then queues a new aaTextStyleCommand holding what was replaced. Each run therefore
 * flips the element between two text styles, and each unit disposes the fonts in its own payload.
 */
using System;
using System.Collections;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Undo unit for a text style change. The payload holds the earlier font (or null) and the
    /// font-override flag that goes with it; running the unit puts back that font, the auto-scale
    /// setting and the bounds, and queues the reverse unit holding what it replaced.
    /// </summary>
    internal class aaTextStyleCommand : aaBaseUndoUnit
    {
        private aaGraphicElement m_graphicElement;
        private ArrayList m_values;
        private bool m_autoScale;
        private aaRectangleStruct m_bounds;
        private aaPropertyName m_propertyName;

        internal aaTextStyleCommand(aaGraphicElement graphicElement, ArrayList values, bool autoScale,
            aaRectangleStruct bounds, aaPropertyName propertyName, string description)
            : base(description)
        {
            // Both the element and the payload list are required.
            if (graphicElement == null || values == null)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            m_graphicElement = graphicElement;
            m_values = values;
            m_autoScale = autoScale;
            m_bounds = bounds;
            m_propertyName = propertyName;
        }

        ~aaTextStyleCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        public override void Dispose()
        {
            if (m_values != null)
            {
                // Only aaFont entries are disposed; the bool flag and a null font entry are
                // skipped.
                foreach (object value in m_values)
                {
                    if (value is aaFont)
                    {
                        (value as aaFont).Dispose();
                    }
                }
                m_values.Clear();
                m_values = null;
            }
            m_graphicElement = null;
            base.Dispose();
        }

        public override bool Do(aaUndoManager pUndoManager)
        {
            aaTextStyleData textStyle = m_graphicElement == null ? null : m_graphicElement.m_textStyleData;
            // With no text style data, or after Dispose, Do changes nothing and still reports
            // success.
            if (textStyle == null || m_values == null)
            {
                return true;
            }

            // What is there now becomes the reverse unit's payload.
            ArrayList current = new ArrayList(2);
            current.Add(textStyle.Font == null ? null : textStyle.Font.Clone());
            current.Add(textStyle.m_FontOverridden);
            aaRectangleStruct currentBounds = new aaRectangleStruct(m_graphicElement.X_Internal, m_graphicElement.Y_Internal,
                m_graphicElement.Width_Internal, m_graphicElement.Height_Internal);
            bool currentAutoScale = textStyle.AutoScale;

            // A short or mistyped payload falls back: a missing or non-font first item leaves the
            // font unchanged, and a missing or non-bool second item counts as not overridden.
            aaFont font = m_values.Count > 0 ? m_values[0] as aaFont : null;
            bool overridden = m_values.Count > 1 && m_values[1] is bool && (bool)m_values[1];

            m_graphicElement.SuspendPropertyChangeEvents();
            // The flag is cleared in finally, so an exception while applying still resets it and
            // resumes events.
            textStyle.m_isCallingFromUndoRedo = true;
            textStyle.m_FontOverridden = overridden;
            try
            {
                if (font != null)
                {
                    // A clone goes in so the element does not share the font that this unit
                    // disposes.
                    textStyle.Font = font.Clone();
                }
                textStyle.AutoScale = m_autoScale;
                // An empty rectangle means no bounds were recorded, so position and size stay as
                // they are.
                if (m_bounds != aaRectangleStruct.Empty)
                {
                    m_graphicElement.X_Internal = m_bounds.X;
                    m_graphicElement.Y_Internal = m_bounds.Y;
                    m_graphicElement.Width_Internal = m_bounds.Width;
                    m_graphicElement.Height_Internal = m_bounds.Height;
                }
            }
            finally
            {
                textStyle.m_isCallingFromUndoRedo = false;
                m_graphicElement.ResumePropertyChangeEvents();
            }
            m_graphicElement.Invalidate();

            aaTextStyleCommand reverse = new aaTextStyleCommand(m_graphicElement, current, currentAutoScale,
                currentBounds, m_propertyName, m_description);
            // A unit the manager does not accept, or any unit when there is no manager, is
            // disposed here along with the fonts it holds.
            if (pUndoManager == null || !pUndoManager.Add(reverse))
            {
                reverse.Dispose();
            }
            return true;
        }
    }
}
