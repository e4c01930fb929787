/*
 * Restores one named property of a graphic element as a step of undo or redo, and pushes the step
 * that reverses it. The constructor stores the element, the value to write back and the property
 * selector. For AutoSize or AutoSizeMode it also takes a snapshot of the element's bounds. Do
 * suspends the element's property-change events and picks a branch by property name. That branch
 * reads the current value and writes the stored one. Do then builds a new unit of this class
 * holding the replaced value and adds it to the undo manager. Events are resumed in a finally
 * block.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Windows.Forms;
    using ElleLix.Visualization.GraphicLibrary.CommonControls;


    /// <summary>
    /// Undo unit that restores a single general property of a graphic element.
    /// </summary>
    /// <remarks>
    /// Records the current graphic elements property, which is recorded in the parent aaBaseUndo class, into the undo manager
    /// and then updates the graphic element's property to the new property. 
    /// </remarks>
    internal class aaGeneralPropertiesCommand : aaBaseUndoUnit
    {
        //private member variables
        private aaGraphicElement m_graphicElement;
        /// <summary>
        /// Value that Do writes back. Its runtime type must match the cast used by the branch for
        /// m_propertyName: a boxed bool for Visible, an int for TabOrder, a PointF array for
        /// ControlPoints, an object[3] for Image and ImageStyle, and an object[2] for
        /// TransparentColor. A mismatch throws InvalidCastException inside Do after events were
        /// suspended; the finally block still resumes them.
        /// </summary>
        private object m_originialValue;
        /// <summary>
        /// Selects the branch of Do. If no branch matches the name, or the branch's type test fails
        /// for this element, nothing is written and most branches leave oldVal null. The reverse
        /// unit is still built with that null value.
        /// </summary>
        private aaPropertyName m_propertyName;
        /// <summary>
        /// Bounds captured at construction, only for AutoSize and AutoSizeMode; for any other
        /// property it keeps its default value and is never read. Do compares the element's current
        /// bounds against it when auto-sizing is switched off, and moves the element back to it if
        /// they differ.
        /// </summary>
        private aaRectangleStruct m_originalLocationAndSize;

        /// <summary>
        /// Constructor - records the value to restore for a property of an aaGraphicElement.
        /// </summary>
        /// <param name="graphicElement">The aaGraphicElement.</param>
        /// <param name="oldVal">The graphicElement's original value.</param>
        /// <param name="propertyName">The property's name.</param>
        /// <param name="description">The property's description.</param>
        internal aaGeneralPropertiesCommand(aaGraphicElement graphicElement, object oldVal, aaPropertyName propertyName, string description)
            : base(description)
        {
            // A null element is rejected here, so every instance starts with an element to act on.
            // Only Dispose clears it later, and Do checks for that case.
            if (graphicElement == null)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            m_graphicElement = graphicElement;
            // The stored value may be null. The Description branch turns null into an empty
            // string, while branches that unbox a value type such as bool, int or float cannot
            // accept null.
            m_originialValue = oldVal;
            m_propertyName = propertyName;

            //The original bounds of the element are recorded when undo/redo of AutoSize or AutoSizeMode property is triggered.
            if (propertyName == aaPropertyName.AutoSize ||
                propertyName == aaPropertyName.AutoSizeMode)
            {
                // The snapshot is taken when the unit is built, which can be before or after the
                // change it describes. Inside Do, the AutoSize and AutoSizeMode branches build
                // their reverse unit before turning auto-sizing on, so that unit remembers the
                // size the element had before auto-sizing resized it.
                m_originalLocationAndSize = graphicElement.Bounds;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~aaGeneralPropertiesCommand()
        {
            // Reaching the finalizer is reported to the logger as a dispose error for the runtime
            // type; nothing else is released here.
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Dispose - releases the references held by this undo unit
        /// </summary>
        public override void Dispose()
        {
            // Clearing the element turns any later Do into a no-op that still returns true. It
            // also stops this unit from keeping the element reachable while the undo manager holds
            // the unit.
            m_graphicElement = null;
            m_originialValue = null;
            base.Dispose();
        }

        /// <summary>
        /// Property aaGraphicElement - the graphicElement whose property is restored
        /// </summary>
        public aaGraphicElement GraphicElement
        {
            // Returns null once Dispose has run.
            get { return m_graphicElement; }
        }

        /// <summary>
        /// Do - restores the recorded property value and adds the reverse command to the
        /// UnDo/ReDo stack
        /// </summary>
        /// <param name="pUndoManager"> the undo manager to redo object's properties</param>
        /// <returns>always true</returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            // A disposed unit changes nothing here and still returns true.
            if (m_graphicElement != null)
            {
                // Holds the element's value as read just before it is overwritten. It becomes the
                // stored value of the reverse unit built at the end, so each Do produces its own
                // inverse and undo and redo alternate.
                object oldVal = null;
                // Events stay suspended for the whole branch, including multi-step restores such
                // as Image, ImageStyle and the AutoSize bounds reset. The finally block resumes
                // them even if a cast or setter throws.
                m_graphicElement.SuspendPropertyChangeEvents();
                try
                {
                    // Set before the end only by the AutoSize and AutoSizeMode branches, which
                    // must build the reverse unit before changing the element.
                    aaGeneralPropertiesCommand generalPropertiesCommand = null;
                    // True when generalPropertiesCommand was already built inside a branch. This
                    // stops the generic construction after the branches from replacing it.
                    bool exceptionInAutoSize = false;
                    // The element must implement IControlPointShape and the stored value must be a
                    // PointF array; otherwise nothing changes and oldVal stays null.
                    if (m_propertyName == aaPropertyName.ControlPoints)
                    {
                        IControlPointShape pShape;
                        if (m_graphicElement != null && m_graphicElement is IControlPointShape)
                        {
                            pShape = m_graphicElement as IControlPointShape;
                            oldVal = pShape.ControlPoints;
                            pShape.ControlPoints = (PointF [])m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.HVLine)
                    {
                        aaLine pLine;
                        // Only aaLine elements have HVLine; the stored value is unboxed as bool.
                        if (m_graphicElement is aaLine)
                        {
                            pLine = m_graphicElement as aaLine;
                            oldVal = (bool)pLine.HVLine;
                            pLine.HVLine = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TabOrder)
                    {
                        // TabOrder, Name, Transparency, the two origins, TabStop, Enabled,
                        // Visible, Dock, Anchor, Locked and Square are read and written on
                        // aaGraphicElement itself, so these branches need no type test.
                        oldVal = m_graphicElement.TabOrder;
                        m_graphicElement.TabOrder = (int)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Name)
                    {
                        oldVal = m_graphicElement.Name;
                        m_graphicElement.Name = (string)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Image)
                    {
                        // The Image value is an object[3]: index 0 the Image object, index 1 the
                        // source image string, and index 2 the raw image bytes or null. The
                        // current state is captured into newTemp in the same layout so the reverse
                        // unit can undo this restore.
                        object[] temp = new object[3];
                        object[] newTemp = new object[3];

                        temp = (object[])m_originialValue;

                        aaImage aaimage = m_graphicElement as aaImage;
                        if (aaimage != null)
                        {
                            newTemp[0] = aaimage.Image;
                            newTemp[1] = aaimage.SourceImage;
                            if (aaimage.ImageStream != null)
                            {
                                // ToArray copies the stream contents, so the reverse unit keeps
                                // its own bytes. When the element has no stream, index 2 stays
                                // null.
                                newTemp[2] = aaimage.ImageStream.ToArray();
                            }
                            oldVal = newTemp;

                            System.IO.MemoryStream memStream = null;
                            if (temp[2] != null)
                            {
                                // A fresh MemoryStream is made over the stored bytes on each
                                // restore, so the same unit can be applied again without sharing a
                                // stream the element already holds.
                                memStream = new System.IO.MemoryStream((byte[])temp[2]);
                            }
                            Image containerImage = null;
                            if (memStream != null)
                            {
                                // GDI+ requires the stream behind Image.FromStream to stay open
                                // for the life of the image, so the same memStream is handed to
                                // SetImageData together with the image. When the stored bytes are
                                // null, both image and stream are passed as null.
                                containerImage = System.Drawing.Image.FromStream(memStream);
                            }
                            // The image data is replaced in one SetImageData call taking the
                            // source string, the rebuilt image and its stream, rather than by
                            // setting properties one at a time.
                            aaimage.SetImageData((string)temp[1], containerImage, memStream);

                        }
                        else
                        {
                            // aaImage is tested first, so only elements that are not aaImage reach
                            // this block. aaDisplayGraphicContainer is restored with the same
                            // object[3] layout and steps.
                            aaDisplayGraphicContainer container = m_graphicElement as aaDisplayGraphicContainer;
                            if (container != null)
                            {
                                newTemp[0] = container.Image;
                                newTemp[1] = container.SourceImage;
                                if (container.ImageStream != null)
                                {
                                    newTemp[2] = container.ImageStream.ToArray();
                                }
                                oldVal = newTemp;

                                System.IO.MemoryStream memStream = null;
                                if (temp[2] != null)
                                {
                                    memStream = new System.IO.MemoryStream((byte[])temp[2]);
                                }

                                Image containerImage = null;
                                if (memStream != null)
                                {
                                    containerImage = System.Drawing.Image.FromStream(memStream);
                                }

                                container.SetImageData((string)temp[1], containerImage, memStream);

                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ImageAlignment)
                    {
                        // aaImage and aaDisplayGraphicContainer both expose ImageAlignment as
                        // aaAlignment. For any other element nothing is written, but the element
                        // is still invalidated.
                        if (m_graphicElement is aaImage)
                        {
                            oldVal = (m_graphicElement as aaImage).ImageAlignment;
                            (m_graphicElement as aaImage).ImageAlignment = (aaAlignment)m_originialValue;
                        }
                        else if (m_graphicElement is aaDisplayGraphicContainer)
                        {
                            oldVal = (m_graphicElement as aaDisplayGraphicContainer).ImageAlignment;
                            (m_graphicElement as aaDisplayGraphicContainer).ImageAlignment = (aaAlignment)m_originialValue;
                        }
                        m_graphicElement.Invalidate();
                    }
                    else if (m_propertyName == aaPropertyName.Radius)
                    {
                        aaRoundRectangle rect = m_graphicElement as aaRoundRectangle;
                        if (rect != null)
                        {
                            // The old radius is read before the guarded write, so the reverse unit
                            // holds the prior radius even when the write fails.
                            oldVal = rect.Radius_Internal;
                            // Any failure while restoring the radius is ignored.
                            try
                            {
                                rect.Radius_Internal = (float)m_originialValue;
                            }
                            catch
                            {}
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ImageStyle)
                    {
                        // The ImageStyle value is an object[3] of aaImageStyle, SizeF and PointF.
                        // The style is written before size and location, so if setting the style
                        // alters the bounds, the later writes still leave the recorded size and
                        // location in place.
                        object[] temp = new object[3];
                        object[] newTemp = new object[3];
                        temp = (object[])m_originialValue;
                        if (m_graphicElement is aaImage)
                        {
                            newTemp[0] = (m_graphicElement as aaImage).ImageStyle;
                            newTemp[1] = (m_graphicElement as aaImage).Size;
                            newTemp[2] = (m_graphicElement as aaImage).Location;
                            oldVal = newTemp;
                            (m_graphicElement as aaImage).ImageStyle = (aaImageStyle)temp[0];
                            (m_graphicElement as aaImage).Size = (SizeF)temp[1];
                            (m_graphicElement as aaImage).Location = (PointF)temp[2];

                        }
                        else if (m_graphicElement is aaDisplayGraphicContainer)
                        {
                            // For aaDisplayGraphicContainer only style and size are captured and
                            // restored. Index 2 of the reverse value stays null and the location
                            // is not touched.
                            newTemp[0] = (m_graphicElement as aaDisplayGraphicContainer).ImageStyle;
                            newTemp[1] = (m_graphicElement as aaDisplayGraphicContainer).Size;
                            oldVal = newTemp;
                            (m_graphicElement as aaDisplayGraphicContainer).ImageStyle = (aaImageStyle)temp[0];
                            (m_graphicElement as aaDisplayGraphicContainer).Size = (SizeF)temp[1];

                        }
                        else if (m_graphicElement is aaButton)
                        {
                            // aaButton uses the same three-entry layout as aaImage, including
                            // location.
                            newTemp[0] = (m_graphicElement as aaButton).ImageStyle;
                            newTemp[1] = (m_graphicElement as aaButton).Size;
                            newTemp[2] = (m_graphicElement as aaButton).Location;
                            oldVal = newTemp;
                            (m_graphicElement as aaButton).ImageStyle = (aaImageStyle)temp[0];
                            (m_graphicElement as aaButton).Size = (SizeF)temp[1];
                            (m_graphicElement as aaButton).Location = (PointF)temp[2];
                        }
                        // Every element reaching this branch is invalidated, whether or not one of
                        // the three types matched.
                        m_graphicElement.Invalidate();
                    }
                    else if (m_propertyName == aaPropertyName.ButtonStyle)
                    {
                        if (m_graphicElement is aaButton)
                        {
                            // Only aaButton has ButtonStyle, and only an aaButton is invalidated
                            // here.
                            oldVal = (m_graphicElement as aaButton).ButtonStyle;
                            (m_graphicElement as aaButton).ButtonStyle = (aaButtonStyle)m_originialValue;
                            m_graphicElement.Invalidate();
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TransparentColor)
                    {
                        // The TransparentColor value is an object[2] holding the Color at index 0
                        // and the HasTransparentColor flag at index 1. The color is set before the
                        // flag, and only aaImage elements are handled.
                        object[] temp = new object[2];
                        object[] newTemp = new object[2];
                        temp = (object[])m_originialValue;
                        if (m_graphicElement is aaImage)
                        {
                            newTemp[0] = (m_graphicElement as aaImage).TransparentColor;
                            newTemp[1] = (m_graphicElement as aaImage).HasTransparentColor;
                            oldVal = newTemp;
                            (m_graphicElement as aaImage).TransparentColor = (Color)temp[0];
                            (m_graphicElement as aaImage).HasTransparentColor = (bool)temp[1];
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Transparency)
                    {
                        oldVal = m_graphicElement.Transparency;
                        m_graphicElement.Transparency = (int)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Rotation)
                    {
                        //We can use the m_angle member variable directly because we are changing aaGraphicElements properties.
                        oldVal = m_graphicElement.m_angle;
                        // The angle is read from the m_angle field but written through
                        // Angle_Internal, so the restore goes through that property's setter
                        // rather than the field. The stored value is unboxed as float.
                        m_graphicElement.Angle_Internal = (float)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.RelativeOrigin)
                    {
                        // RelativeOrigin and AbsoluteOrigin are separate branches with separate
                        // undo records, and each unboxes a PointF.
                        oldVal = m_graphicElement.RelativeOrigin;
                        m_graphicElement.RelativeOrigin = (PointF)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.AbsoluteOrigin)
                    {
                        oldVal = m_graphicElement.AbsoluteOrigin;
                        m_graphicElement.AbsoluteOrigin = (PointF)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.FillBehavior)
                    {
                        // Every fill-style branch works on m_fillStyleData and does nothing when
                        // it is null, leaving oldVal null for the reverse unit.
                        if (m_graphicElement.m_fillStyleData != null)
                        {
                            oldVal = m_graphicElement.m_fillStyleData.FillBehavior;
                            // FillBehavior, both directions and FillOrientation unbox as their own
                            // enum types, while the two percent-fill branches unbox as float.
                            m_graphicElement.m_fillStyleData.FillBehavior = (aaFillBehavior)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.VerticalDirection)
                    {
                        if (m_graphicElement.m_fillStyleData != null)
                        {
                            oldVal = m_graphicElement.m_fillStyleData.VerticalDirection;
                            m_graphicElement.m_fillStyleData.VerticalDirection = (aaVerticalDirection)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.HorizontalDirection)
                    {
                        if (m_graphicElement.m_fillStyleData != null)
                        {
                            oldVal = m_graphicElement.m_fillStyleData.HorizontalDirection;
                            m_graphicElement.m_fillStyleData.HorizontalDirection = (aaHorizontalDirection)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.HorizontalPercentFill)
                    {
                        if (m_graphicElement.m_fillStyleData != null)
                        {
                            oldVal = m_graphicElement.m_fillStyleData.HorizontalPercentFill;
                            // Unboxing requires the exact boxed type, so the stored percentage
                            // must be a float, not a double or int.
                            m_graphicElement.m_fillStyleData.HorizontalPercentFill = (float)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.VerticalPercentFill)
                    {
                        if (m_graphicElement.m_fillStyleData != null)
                        {
                            oldVal = m_graphicElement.m_fillStyleData.VerticalPercentFill;
                            m_graphicElement.m_fillStyleData.VerticalPercentFill = (float)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.FillOrientation)
                    {
                        if (m_graphicElement.m_fillStyleData != null)
                        {
                            oldVal = m_graphicElement.m_fillStyleData.FillOrientation;
                            m_graphicElement.m_fillStyleData.FillOrientation = (aaFillOrientation)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Orientation)
                    {
                        // The text-style branches read the m_textStyleData field and skip the
                        // change when it is null.
                        aaTextStyleData textStyleData = m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            oldVal = textStyleData.Orientation;
                            // Orientation is stored as ushort, and the stored value must be boxed
                            // as ushort for this unbox to succeed.
                            textStyleData.Orientation = (ushort)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TextFormat)
                    {
                        aaTextStyleData textStyleData= m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            oldVal = textStyleData.TextFormat;
                            textStyleData.TextFormat = (string)m_originialValue;
                        }

                    }
                    else if (m_propertyName == aaPropertyName.LineWeight)
                    {
                        // LineWeight and LinePattern go through the LineStyleData property,
                        // whereas the cap branches below read the m_lineStyleData field directly.
                        aaLineStyleData lineStyleData = m_graphicElement.LineStyleData;
                        if (lineStyleData != null)
                        {
                            oldVal = lineStyleData.LineWeight;
                            lineStyleData.LineWeight = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.LinePattern)
                    {
                        aaLineStyleData lineStyleData = m_graphicElement.LineStyleData;
                        if (lineStyleData != null)
                        {
                            oldVal = lineStyleData.LinePattern;
                            lineStyleData.LinePattern = (aaLinePattern)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.EndCap)
                    {
                        // When there is no line style data, the old value defaults to
                        // aaLineCapType.Flat instead of null. The reverse unit therefore always
                        // holds a value that unboxes.
                        aaLineCapType lineCapType = aaLineCapType.Flat;
                        if (m_graphicElement != null && m_graphicElement.m_lineStyleData != null)
                        {
                            lineCapType = m_graphicElement.m_lineStyleData.EndCap;
                            m_graphicElement.m_lineStyleData.EndCap = (aaLineCapType)m_originialValue;
                        }
                        oldVal = lineCapType;
                    }
                    else if (m_propertyName == aaPropertyName.StartCap)
                    {
                        // StartCap follows the same pattern as EndCap, including the Flat default.
                        aaLineCapType lineCapType = aaLineCapType.Flat;
                        if (m_graphicElement != null && m_graphicElement.m_lineStyleData != null)
                        {
                            lineCapType = m_graphicElement.m_lineStyleData.StartCap;
                            m_graphicElement.m_lineStyleData.StartCap = (aaLineCapType)m_originialValue;
                        }
                        oldVal = lineCapType;
                    }
                    else if (m_propertyName == aaPropertyName.EndCapSize)
                    {
                        // Cap sizes default to aaLineCapSize.XXSmall in the same way when no line
                        // style data exists.
                        aaLineCapSize capSize = aaLineCapSize.XXSmall;
                        if (m_graphicElement != null && m_graphicElement.m_lineStyleData != null)
                        {
                            capSize = m_graphicElement.m_lineStyleData.EndCapSize;
                            m_graphicElement.m_lineStyleData.EndCapSize = (aaLineCapSize)m_originialValue;
                        }
                        oldVal = capSize;
                    }
                    else if (m_propertyName == aaPropertyName.StartCapSize)
                    {
                        aaLineCapSize capSize = aaLineCapSize.XXSmall;
                        if (m_graphicElement != null && m_graphicElement.m_lineStyleData != null)
                        {
                            capSize = m_graphicElement.m_lineStyleData.StartCapSize;
                            m_graphicElement.m_lineStyleData.StartCapSize = (aaLineCapSize)m_originialValue;
                        }
                        oldVal = capSize;
                    }
                    else if (m_propertyName == aaPropertyName.Tension)
                    {
                        // Tension defaults to 0.0f, so an element that is neither aaCurve nor
                        // aaClosedCurve yields a reverse unit holding 0 rather than null.
                        float tension = 0.0f;

                        // aaCurve and aaClosedCurve are tested separately, and the stored value is
                        // unboxed as float for both.
                        if (m_graphicElement is aaCurve)
                        {
                            tension = (m_graphicElement as aaCurve).Tension;
                            (m_graphicElement as aaCurve).Tension = (float)m_originialValue;
                        }
                        else if (m_graphicElement is aaClosedCurve)
                        {
                            tension = (m_graphicElement as aaClosedCurve).Tension;
                            (m_graphicElement as aaClosedCurve).Tension = (float)m_originialValue;

                        }
                        oldVal = tension;
                    }
                    else if (m_propertyName == aaPropertyName.Alignment)
                    {
                        aaTextStyleData textStyleData = m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            // Alignment is the only text-style branch that invalidates the
                            // element, and only when text style data exists.
                            oldVal = textStyleData.Alignment;
                            textStyleData.Alignment = (aaTextAlignment)m_originialValue;
                            m_graphicElement.Invalidate();
                        }
                    }
                    else if (m_propertyName == aaPropertyName.UseParentFont)
                    {
                        aaTextStyleData textStyleData= m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            oldVal = textStyleData.UseParentFont;
                            textStyleData.UseParentFont = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.WordWrap)
                    {
                        aaTextStyleData textStyleData= m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            oldVal = textStyleData.WordWrap;
                            textStyleData.WordWrap = (bool)m_originialValue;
                        }

                    }
                    else if (m_propertyName == aaPropertyName.ReadingOrder)
                    {
                        aaTextStyleData textStyleData= m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            oldVal = textStyleData.ReadingOrder;
                            textStyleData.ReadingOrder = (aaReadingOrder)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Text)
                    {
                        aaTextStyleData textStyleData = m_graphicElement.m_textStyleData;
                        if (textStyleData != null)
                        {
                            // The reverse unit receives the result of Clone as an object, which it
                            // later casts back to string.
                            oldVal = textStyleData.Text.Clone();
                            textStyleData.Text = (string)m_originialValue;
                        }

                    }
                    else if (m_propertyName == aaPropertyName.PathFillMode)
                    {
                        // FillMode is the GDI+ enum from System.Drawing.Drawing2D (Alternate or
                        // Winding), and only aaPath elements take it.
                        aaPath path = m_graphicElement as aaPath;
                        if (path != null)
                        {
                            oldVal = path.FillMode;
                            path.FillMode = (FillMode)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.AnchorFixedTo)
                    {
                        // These are the anchor settings of aaSymbolGraphicContainer: AnchorFixedTo
                        // unboxes as aaAnchorFixedTo, and RelativeAnchor and AbsoluteAnchor unbox
                        // as PointF.
                        if (m_graphicElement is aaSymbolGraphicContainer)
                        {
                            aaSymbolGraphicContainer aaContainer = m_graphicElement as aaSymbolGraphicContainer;
                            if (aaContainer != null)
                            {

                                oldVal = aaContainer.AnchorFixedTo;
                                aaContainer.AnchorFixedTo = (aaAnchorFixedTo)m_originialValue;
                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.RelativeAnchor)
                    {
                        if (m_graphicElement is aaSymbolGraphicContainer)
                        {
                            aaSymbolGraphicContainer aaContainer = m_graphicElement as aaSymbolGraphicContainer;
                            if (aaContainer != null)
                            {

                                oldVal = aaContainer.RelativeAnchor;
                                aaContainer.RelativeAnchor = (PointF)m_originialValue;
                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.AbsoluteAnchor)
                    {
                        if (m_graphicElement is aaSymbolGraphicContainer)
                        {
                            aaSymbolGraphicContainer aaContainer = m_graphicElement as aaSymbolGraphicContainer;
                            if (aaContainer != null)
                            {

                                oldVal = aaContainer.AbsoluteAnchor;
                                aaContainer.AbsoluteAnchor = (PointF)m_originialValue;
                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.DynamicSizeChange)
                    {
                        // DynamicSizeChange (bool) and AnchorPoint (PointF) apply only to
                        // aaEmbeddedSymbol elements.
                        if (m_graphicElement is aaEmbeddedSymbol)
                        {
                            aaEmbeddedSymbol embeddedSymbol = m_graphicElement as aaEmbeddedSymbol;
                            if (embeddedSymbol != null)
                            {

                                oldVal = embeddedSymbol.DynamicSizeChange;
                                embeddedSymbol.DynamicSizeChange = (bool)m_originialValue;
                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.AnchorPoint)
                    {
                        if (m_graphicElement is aaEmbeddedSymbol)
                        {
                            aaEmbeddedSymbol embeddedSymbol = m_graphicElement as aaEmbeddedSymbol;
                            if (embeddedSymbol != null)
                            {
                                oldVal = embeddedSymbol.AnchorPoint;
                                embeddedSymbol.AnchorPoint = (PointF)m_originialValue;

                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ExpandableTextBox)
                    {
                        // The Expandable flag exists only on aaTextBox.
                        if (m_graphicElement is aaTextBox)
                        {
                            oldVal = (m_graphicElement as aaTextBox).Expandable;

                            (m_graphicElement as aaTextBox).Expandable = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TabStop)
                    {
                        oldVal = m_graphicElement.TabStop;
                        m_graphicElement.TabStop = (bool)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Enabled)
                    {
                        oldVal = m_graphicElement.Enabled;
                        m_graphicElement.Enabled = (bool)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Visible)
                    {
                        oldVal = m_graphicElement.Visible;
                        m_graphicElement.Visible = (bool)m_originialValue;
                    }

                    else if (m_propertyName == aaPropertyName.Dock)
                    {
                        // Dock and Anchor use the WinForms DockStyle and AnchorStyles types.
                        // AnchorStyles is a flags enum, so a combination such as Top and Left is
                        // restored as one value.
                        oldVal = m_graphicElement.Dock;
                        m_graphicElement.Dock = (DockStyle)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Anchor)
                    {
                        oldVal = m_graphicElement.Anchor;
                        m_graphicElement.Anchor = (AnchorStyles)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.AutoSize)
                    {
                        // The old flag is read before either path, and it goes into the reverse
                        // unit whether that unit is built here or at the end.
                        oldVal = m_graphicElement.AutoSize;
                        // This path restores AutoSize to false. Turning auto-sizing off leaves the
                        // size it produced, so the bounds are compared with the snapshot and put
                        // back if they differ. For example, an element that was 100x30 when the
                        // unit was built and grew to 120x30 returns to 100x30.
                        if (!(bool)m_originialValue)
                        {
                            m_graphicElement.AutoSize = (bool)m_originialValue;
                            if (!m_graphicElement.Bounds.RoundedEqual(ref m_originalLocationAndSize))
                            {
                                // SetBounds with BoundsSpecified.None applies the snapshot bounds,
                                // and OnChildElementDimensionChanged then notifies the owning
                                // container. Neither runs when the bounds already match.
                                m_graphicElement.SetBounds(m_originalLocationAndSize, BoundsSpecified.None);
                                m_graphicElement.OwningContainer.OnChildElementDimensionChanged();
                            }
                        }
                        else
                        {
                            // This path restores AutoSize to true. The reverse unit is built
                            // before the change, so its bounds snapshot is the size before
                            // auto-sizing. When that unit later sets AutoSize back to false, it
                            // returns the element to exactly those bounds.
                            generalPropertiesCommand = new aaGeneralPropertiesCommand(m_graphicElement, oldVal, m_propertyName, m_description);
                            // Marks the reverse unit as already built, so the generic construction
                            // after the branches does not build another from the post-change
                            // bounds.
                            exceptionInAutoSize = true;
                            m_graphicElement.AutoSize = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.AutoSizeMode)
                    {
                        oldVal = m_graphicElement.AutoSizeMode;
                        // GrowOnly is handled like AutoSize false above: the mode is set, then the
                        // bounds are put back to the snapshot if they differ. Any other mode, such
                        // as GrowAndShrink, is handled like switching auto-sizing on.
                        if (((AutoSizeMode)m_originialValue) == AutoSizeMode.GrowOnly)
                        {
                            m_graphicElement.AutoSizeMode = (AutoSizeMode)m_originialValue;
                            if (!m_graphicElement.Bounds.RoundedEqual(ref m_originalLocationAndSize))
                            {
                                m_graphicElement.SetBounds(m_originalLocationAndSize, BoundsSpecified.None);
                                m_graphicElement.OwningContainer.OnChildElementDimensionChanged();
                            }
                        }
                        else
                        {
                            // As with AutoSize, the reverse unit is built before the mode changes,
                            // so its snapshot predates any growth or shrinking.
                            generalPropertiesCommand = new aaGeneralPropertiesCommand(m_graphicElement, oldVal, m_propertyName, m_description);
                            exceptionInAutoSize = true;
                            m_graphicElement.AutoSizeMode = (AutoSizeMode)m_originialValue;
                        }
                    }

                    else if (m_propertyName == aaPropertyName.Locked)
                    {
                        oldVal = m_graphicElement.Locked;
                        m_graphicElement.Locked = (bool)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.HasTransparentColor)
                    {
                        // This branch restores only the flag, while the TransparentColor branch
                        // restores the color and flag together.
                        if (m_graphicElement is aaImage)
                        {
                            oldVal = (m_graphicElement as aaImage).HasTransparentColor;
                            (m_graphicElement as aaImage).HasTransparentColor = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TreatAsIcon)
                    {
                        // TreatAsIcon applies to aaEmbeddedContainerElement and unboxes as bool.
                        if (m_graphicElement is aaEmbeddedContainerElement)
                        {
                            aaEmbeddedContainerElement symbol = m_graphicElement as aaEmbeddedContainerElement;
                            oldVal = symbol.TreatAsIcon;
                            symbol.TreatAsIcon = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Square)
                    {
                        oldVal = m_graphicElement.Square;
                        m_graphicElement.Square = (bool)m_originialValue;
                    }
                    else if (m_propertyName == aaPropertyName.Smoothing)
                    {
                        // Smoothing, Description and MultiplePopupsAllowed apply only to
                        // aaSymbolDisplayContainerBase.
                        if (m_graphicElement is aaSymbolDisplayContainerBase)
                        {
                            aaSymbolDisplayContainerBase baseSymDispCntnr = m_graphicElement as aaSymbolDisplayContainerBase;
                            oldVal = baseSymDispCntnr.Smoothing;
                            baseSymDispCntnr.Smoothing = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Description)
                    {
                        if (m_graphicElement is aaSymbolDisplayContainerBase)
                        {
                            aaSymbolDisplayContainerBase baseSymDispCntnr = m_graphicElement as aaSymbolDisplayContainerBase;
                            oldVal = baseSymDispCntnr.Description;
                            // A null stored description is written as string.Empty, and the
                            // reverse unit stores the description that was replaced.
                            if (m_originialValue != null)
                            {
                                baseSymDispCntnr.Description = (string)m_originialValue;
                            }
                            else
                            {
                                baseSymDispCntnr.Description = string.Empty;
                            }
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Layout)
                    {
                        // Layout applies to aaRadioButtonGroup and unboxes as aaLayoutStyle.
                        if (m_graphicElement is aaRadioButtonGroup)
                        {
                            aaRadioButtonGroup rButtn = m_graphicElement as aaRadioButtonGroup;
                            oldVal = rButtn.Layout;
                            rButtn.Layout = (aaLayoutStyle)m_originialValue;
                        }
                    }

                    else if (m_propertyName == aaPropertyName.IntegralHeight)
                    {
                        // IntegralHeight exists on both aaListBox and aaComboBox, and aaListBox is
                        // tested first.
                        if (m_graphicElement is aaListBox)
                        {
                            aaListBox listBox1 = m_graphicElement as aaListBox;
                            oldVal = listBox1.IntegralHeight;
                            listBox1.IntegralHeight = (bool)m_originialValue;
                        }
                        else if (m_graphicElement is aaComboBox)
                        {
                            aaComboBox combobox1 = m_graphicElement as aaComboBox;
                            oldVal = combobox1.IntegralHeight;
                            combobox1.IntegralHeight = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.HorizontalScrollbar)
                    {
                        if (m_graphicElement is aaListBox)
                        {
                            aaListBox listBox1 = m_graphicElement as aaListBox;
                            oldVal = listBox1.HorizontalScrollbar;
                            listBox1.HorizontalScrollbar = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Caption)
                    {
                        // Caption (string) and Checked (bool) apply only to aaCheckBox.
                        if (m_graphicElement is aaCheckBox)
                        {
                            aaCheckBox chkBox = m_graphicElement as aaCheckBox;
                            oldVal = chkBox.Caption;
                            chkBox.Caption = (string)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Checked)
                    {
                        if (m_graphicElement is aaCheckBox)
                        {
                            aaCheckBox chkBox = m_graphicElement as aaCheckBox;
                            oldVal = chkBox.Checked;
                            chkBox.Checked = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ControlText)
                    {
                        // ControlText maps to the Text property of aaEditBox. It is separate from
                        // the Text branch above, which edits text style data.
                        if (m_graphicElement is aaEditBox)
                        {
                            aaEditBox editBox = m_graphicElement as aaEditBox;
                            oldVal = editBox.Text;
                            editBox.Text = (string)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.DropDownType)
                    {
                        // For combo boxes, DropDownType unboxes as the WinForms ComboBoxStyle,
                        // while MaxDropDownItems, DropDownWidth and MaxLength unbox as int.
                        if (m_graphicElement is aaComboBox)
                        {
                            aaComboBox combobox = m_graphicElement as aaComboBox;
                            oldVal = combobox.DropDownType;
                            combobox.DropDownType = (ComboBoxStyle)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.MaxDropDownItems)
                    {
                        if (m_graphicElement is aaComboBox)
                        {
                            aaComboBox combobox = m_graphicElement as aaComboBox;
                            oldVal = combobox.MaxDropDownItems;
                            combobox.MaxDropDownItems = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.DropDownWidth)
                    {
                        if (m_graphicElement is aaComboBox)
                        {
                            aaComboBox combobox = m_graphicElement as aaComboBox;
                            oldVal = combobox.DropDownWidth;
                            combobox.DropDownWidth = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.MaxLength)
                    {
                        if (m_graphicElement is aaComboBox)
                        {
                            aaComboBox combobox = m_graphicElement as aaComboBox;
                            oldVal = combobox.MaxLength;
                            combobox.MaxLength = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Multiline)
                    {
                        // Multiline and ReadOnly apply only to aaEditBox and unbox as bool.
                        if (m_graphicElement is aaEditBox)
                        {
                            aaEditBox editBox = m_graphicElement as aaEditBox;
                            oldVal = editBox.Multiline;
                            editBox.Multiline = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ReadOnly)
                    {
                        if (m_graphicElement is aaEditBox)
                        {
                            aaEditBox editBox = m_graphicElement as aaEditBox;
                            oldVal = editBox.ReadOnly;
                            editBox.ReadOnly = (bool)m_originialValue;
                        }
                    }
                        // Calendar Control properties
                    else if (m_propertyName == aaPropertyName.CalendarRows)
                    {
                        // Calendar rows and columns unbox as int and apply only to
                        // aaCalendarControl.
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.CalendarRows;
                            calendarControl.CalendarRows = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.CalendarColumns)
                    {
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.CalendarColumns;
                            calendarControl.CalendarColumns = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ShowToday)
                    {
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.ShowToday;
                            calendarControl.ShowToday = (bool)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.FirstDayOfWeek)
                    {
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.FirstDayOfWeek;
                            // FirstDayOfWeek uses the WinForms Day enum.
                            calendarControl.FirstDayOfWeek = (Day)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TrailingForeColor)
                    {
                        // Color settings shared by the calendar and the date-time picker map to
                        // differently named members. TrailingForeColor maps to TrailingTextColor
                        // on aaCalendarControl and MonthTrailingForeColor on aaDateTimePicker,
                        // TitleBackColor maps to TitleFillColor on the calendar, and
                        // TitleForeColor maps to TitleTextColor on the calendar.
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.TrailingTextColor;
                            calendarControl.TrailingTextColor = (Color)m_originialValue;

                        }
                        else if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.MonthTrailingForeColor;
                            dateTimePicker.MonthTrailingForeColor = (Color)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TitleBackColor)
                    {
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.TitleFillColor;
                            calendarControl.TitleFillColor = (Color)m_originialValue;
                        }
                        else if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.TitleBackColor;
                            dateTimePicker.TitleBackColor = (Color)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.TitleForeColor)
                    {
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.TitleTextColor;
                            calendarControl.TitleTextColor = (Color)m_originialValue;
                        }
                        else if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.TitleForeColor;
                            dateTimePicker.TitleForeColor = (Color)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.MonthBackColor)
                    {
                        // MonthBackColor exists only on aaDateTimePicker.
                        if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.MonthBackColor;
                            dateTimePicker.MonthBackColor = (Color)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.ControlStyle)
                    {
                        // ControlStyle is an aaFlatStyle on both aaCheckBox and
                        // aaRadioButtonGroup.
                        if (m_graphicElement is aaCheckBox)
                        {
                            aaCheckBox chkBox = m_graphicElement as aaCheckBox;
                            oldVal = chkBox.ControlStyle;
                            chkBox.ControlStyle = (aaFlatStyle)m_originialValue;
                        }
                        else if (m_graphicElement is aaRadioButtonGroup)
                        {
                            aaRadioButtonGroup radioGroup = m_graphicElement as aaRadioButtonGroup;
                            oldVal = radioGroup.ControlStyle;
                            radioGroup.ControlStyle = (aaFlatStyle)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.CustomFormat)
                    {
                        // CustomFormat unboxes as string and Format as the WinForms
                        // DateTimePickerFormat, and both apply only to aaDateTimePicker.
                        if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.CustomFormat;
                            dateTimePicker.CustomFormat = (string)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.Format)
                    {
                        if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.Format;
                            dateTimePicker.Format = (DateTimePickerFormat)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.DefaultValue)
                    {
                        // DefaultValue unboxes as DateTime for both the calendar and the date-time
                        // picker.
                        if (m_graphicElement is aaCalendarControl)
                        {
                            aaCalendarControl calendarControl = m_graphicElement as aaCalendarControl;
                            oldVal = calendarControl.DefaultValue;
                            calendarControl.DefaultValue = (DateTime)m_originialValue;
                        }
                        else if (m_graphicElement is aaDateTimePicker)
                        {
                            aaDateTimePicker dateTimePicker = m_graphicElement as aaDateTimePicker;
                            oldVal = dateTimePicker.DefaultValue;
                            dateTimePicker.DefaultValue = (DateTime)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.RefreshRate)
                    {
                        // RefreshRate unboxes as int and applies only to
                        // aaDisplayGraphicContainer.
                        if (m_graphicElement is aaDisplayGraphicContainer)
                        {
                            aaDisplayGraphicContainer dispGraphicContainer = m_graphicElement as aaDisplayGraphicContainer;
                            oldVal = dispGraphicContainer.RefreshRate;
                            dispGraphicContainer.RefreshRate = (int)m_originialValue;
                        }
                    }
                    else if (m_propertyName == aaPropertyName.MultiplePopupsAllowed)
                    {
                        if (m_graphicElement is aaSymbolDisplayContainerBase)
                        {
                            aaSymbolDisplayContainerBase baseSymDispCntnr = m_graphicElement as aaSymbolDisplayContainerBase;
                            oldVal = baseSymDispCntnr.MultiplePopupsAllowed;
                            baseSymDispCntnr.MultiplePopupsAllowed = (bool)m_originialValue;
                        }
                    }
                    // If there is not undoManager ,there is no point to create aaGeneralPropertiesCommand object
                    if (pUndoManager != null)
                    {
                        // Outside the auto-size paths, the reverse unit is built here after the
                        // change. It holds oldVal and the same property name and reuses this
                        // unit's description.
                        if (!exceptionInAutoSize)
                        {
                            generalPropertiesCommand = new aaGeneralPropertiesCommand(m_graphicElement, oldVal, m_propertyName, m_description);
                        }

                        if (generalPropertiesCommand != null)
                        {
                            // If the manager does not accept the unit, it is disposed at once so
                            // it holds no reference to the element.
                            if (!pUndoManager.Add(generalPropertiesCommand))
                            {
                                generalPropertiesCommand.Dispose();
                            }
                            generalPropertiesCommand = null;
                        }
                    }
                }
                finally
                {
                    // Resuming here pairs with the suspend before the try, whichever branch ran
                    // and whether or not it threw.
                    if (m_graphicElement != null)
                    {
                        m_graphicElement.ResumePropertyChangeEvents();
                    }
                }
            }

            // The result is true in every case, including a disposed unit, an unmatched property
            // name and a branch whose type test failed.
            return true;
        }
    }
}
