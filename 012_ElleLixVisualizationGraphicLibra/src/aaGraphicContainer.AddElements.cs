using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ComponentModel;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using System.Security.Permissions;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.QuickScript;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback, IDisposable
    {
        #region public methods

        /// <summary>
        /// This function equally arranges the center to center horizontal spacing of the
        /// selected group of objects
        /// </summary>
        public void EquallySpaceHorizontallyCenterToCenter(ICollection graphicElementsCollection)
        {
            if (graphicElementsCollection == null)
            {
                if (m_GraphicElementCollectionCannotBeNullErrorMsg == null)
                {
                    m_GraphicElementCollectionCannotBeNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionCannotBeNull.");
                }
                throw new ArgumentException(m_GraphicElementCollectionCannotBeNullErrorMsg);
            }

            aaGraphicElement[] ges = null;
            ges = GetGraphicElementsInHorizontalOrder(graphicElementsCollection);
            // Fewer than three elements leaves nothing between the outer two to move, so the
            // method returns early.
            if (ges == null || ges.Length < 3)
                return;
            aaGraphicElement leftMost = ges[0];
            aaGraphicElement rightMost = ges[ges.Length - 1];
            if (leftMost == null || rightMost == null)
                return;
            float firstXPos, lastXPos, width, spacing;
            firstXPos = leftMost.BoundingRect.X+leftMost.BoundingRect.Width/2.0F;
            lastXPos = rightMost.BoundingRect.X + rightMost.BoundingRect.Width / 2.0F;
            // Worked example: centres at 10 and 110 give width 100. With three elements, spacing
            // is 100 / 2 = 50, so the middle element's centre lands at 60.
            width = aaMath.Round(lastXPos - firstXPos);
            // The divisor is the number of gaps between the centres, one less than the element
            // count.
            int noOfItems = graphicElementsCollection.Count - 1;
            spacing = aaMath.Round(width / noOfItems);

            float originX = firstXPos;
            // The first and last elements stay fixed; only the inner ones are moved, each centred
            // on the next step from the left.
            for (int i = 1; i < ges.Length - 1; i++)
            {
                // Half the element's width is subtracted because X is its left edge while the
                // spacing is measured between centres.
                float x = originX + spacing - ges[i].BoundingRect.Width / 2.0F;
                ges[i].X_Internal = aaMath.Round(x);
                originX += spacing;
            }
        }

        /// <summary>
        /// Embeds the specified client control into the current container at the specified origin. The origin is at the center of the container.
        /// </summary>
        /// <param name="visualElementId">The id of the ClientControl to be embedded</param>
        /// <param name="visualElementName">The name of the ClientControl to be embedded</param>
        /// <returns>Returns a reference to the EmbeddedControl Control</returns>
        public virtual aaGraphicElement EmbedClientControl(string visualElementName
            , int visualElementId)
        {
            // The origin is the container's centre in its own coordinates. For example, a 200 by
            // 100 container gives (100, 50).
            System.Drawing.PointF origin = new PointF(m_boundingRect.Width / 2.0F, m_boundingRect.Height / 2.0F);
            return EmbedClientControl(visualElementName, visualElementId, origin);
        }

        public virtual aaGraphicElement EmbedClientControl(string visualElementName
            , int visualElementId, PointF origin)
        {
            // Without a host, no client control can be loaded, so the method logs a warning and
            // returns null.
            if (m_graphicContainerHost == null)
            {
                Logger.LogWarning(GetType().FullName
                    + ": Failed to load embedded client control because "
                    + "m_graphicContainerHost is not assigned");
                return null;
            }

            aaEmbeddedClientControl embeddedClientControl = null;

            try
            {
                embeddedClientControl = CreateGraphicElement(aaGraphicElementType.EmbeddedClientControl) 
                    as aaEmbeddedClientControl;
                embeddedClientControl.Location = origin;
                embeddedClientControl.LoadClientControlFromAssembly(visualElementId
                    , visualElementName);
                // Only a control that reports both zero width and zero height gets the 100 by 100
                // default size.
                if (embeddedClientControl.Size.Height == 0)
                    if (embeddedClientControl.Size.Width == 0)
                        embeddedClientControl.Size = new SizeF(100.0F, 100.0F);

                AddGraphicElement(embeddedClientControl, m_graphicElementList.Count, false);
            }
            catch (Exception e)
            {
                Logger.LogError(GetType().FullName + ": Failed to load "
                    + "embedded client control: " + visualElementName
                    + " Reason: " + e.Message);
                if (embeddedClientControl != null)
                {
                    embeddedClientControl.Dispose();
                    embeddedClientControl = null;
                }
            }
            return embeddedClientControl;
        }

        /// <summary>
        /// Removes graphic element at the specified zorder index.
        /// </summary>
        /// <param name="index">The zorder index of the graphic element to be removed.</param>
        public void RemoveAt(int index)
        {
            // Removal by index goes through RemoveGraphicElement; an index outside 0..Count-1
            // throws.
            if ((index >= 0) && (index < m_graphicElementList.Count))
            {
                aaGraphicElement graphicElement = (aaGraphicElement)m_graphicElementList[index];
                RemoveGraphicElement(graphicElement);
                return;
            }
            if (m_NoObjectAtIndexToRemoveErrorMsg == null)
            {
                m_NoObjectAtIndexToRemoveErrorMsg = aaGraphicLibraryResource.GetString("NoObjectAtIndexToRemove");
            }
            throw new ArgumentOutOfRangeException(m_NoObjectAtIndexToRemoveErrorMsg);     
        }

        /// <summary>
        /// Clears all the graphic elements from the list
        /// </summary>
        public void Clear()
        {
            if (m_graphicElementList != null)
            {
                // Every element is disposed before the lists are emptied. In contrast,
                // ReomoveAllElementsFromCollection leaves the elements alive.
                foreach (aaGraphicElement aaGraphicElement in m_graphicElementList)
                {
                    aaGraphicElement.Dispose();
                }
                m_graphicElementList.Clear();
            }
            if (m_childContainerElementList != null)
                m_childContainerElementList.Clear();

            if (m_embeddedSymbolList != null)
                m_embeddedSymbolList.Clear();

            if (m_changePropAwareElementList != null)
                m_changePropAwareElementList.Clear();

             m_orderedEmbeddedSymbolsAndGroups = null;
        }

        internal void OnPreDeleteEvent(aaGraphicElement ge)
        {
            // Delete events go to the parent container's handler when there is one; this
            // container's own handler is used only at the root.
            if (ge.ParentContainer != null)
            {
                if (ge.ParentContainer.OnGraphicElementPreDelete != null)
                    ge.ParentContainer.OnGraphicElementPreDelete(ge);
            }
            else
                if (OnGraphicElementPreDelete != null)
                    OnGraphicElementPreDelete(ge);
        }

        void OnPostDeleteEvent(aaGraphicElement ge)
        {
            if (ge.ParentContainer != null)
            {
                if (ge.ParentContainer.OnGraphicElementPostDelete != null)
                    ge.ParentContainer.OnGraphicElementPostDelete(ge);
            }
            else
                if (OnGraphicElementPostDelete != null)
                    OnGraphicElementPostDelete(ge);
        }

        internal void ZorderElements(ICollection graphicElementCollection)
        {
            // Reordering is reported through the parent's handler when there is one. Afterwards,
            // the cached ordering is dropped and docked controls are laid out again for the new
            // order.
            if (ParentContainer != null)
            {
                if (ParentContainer.ZOrderGraphicElementsEvent != null)
                    ParentContainer.ZOrderGraphicElementsEvent(graphicElementCollection);
            }
            else
                if (ZOrderGraphicElementsEvent != null)
                    ZOrderGraphicElementsEvent(graphicElementCollection);

            m_orderedEmbeddedSymbolsAndGroups = null;
            aaLayoutEngine.LayoutDockedControls(this);
        }

        internal void OnRenameElement(aaGraphicElement ge)
        {
            if (RenameGraphicElementsEvent != null)
                RenameGraphicElementsEvent(ge);
        }

        internal void OnGroupUndo(aaGroup group)
        {
            if (GroupUndoEvent != null)
                GroupUndoEvent(group);
        }

        internal void OnLocaleUndo()
        {
            if (LocaleUndoEvent != null)
                LocaleUndoEvent();
        }

        /// <summary>
        /// Removes all the elements in the ICollection parameter
        /// </summary>
        /// <param name="graphicElements">ICollection of elements which will be deleted</param>
        public void ReomoveElementsFromCollection(ICollection graphicElements)
        {
            if (graphicElements != null)
            {
                foreach (aaGraphicElement ge in graphicElements)
                {
                    if (ge != null)
                    {
                        // Graphic attributes are unregistered before the delete events are raised.
                        if(ge.HasGraphicAttributeMgr)
                        {
                            ge.GraphicAttributeMgr.UnregisterGraphicAttributes();
                        }
                        // The pre-delete event is raised before the element leaves the list, and
                        // the post-delete event after, so listeners see it both in and out of the
                        // container.
                        OnPreDeleteEvent(ge);
                        m_graphicElementList.Remove(ge);
                        RemoveElementFromLookupLists(ge);
                        OnPostDeleteEvent(ge);
                    }
                }
            }
        }

        /// <summary>
        /// Removes all the elements
        /// </summary>
        public void ReomoveAllElementsFromCollection()
        {
            // not removing the elements one by one: that would have negative performance
            // in matter of seconds if the size of the list is very huge.
            m_graphicElementList.Clear();
            m_childContainerElementList.Clear();
            m_embeddedSymbolList.Clear();
            m_orderedEmbeddedSymbolsAndGroups = null;
            m_changePropAwareElementList.Clear();
            //Do not call recalculate bounds, it could be that only items selected are removed from container and those may not
            // be the boundary shapes
        }

        /// <summary>
        /// Returns whether the specified Element can be contained in the current container or not. 
        /// Default implementation returns true.
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public virtual bool CanContainElement(aaGraphicElementType elementType)
        {
            return true;
        }

        /// <summary>
        /// Adds rectangle object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="width">Width of the rectangle</param>
        /// <param name="height">Height of the rectangle</param>
        /// <returns>Reference of the rectangle object created</returns>
        public virtual aaRectangle AddRectangle(float x, float y, float width, float height)
        {
            aaRectangle obj = new aaRectangle(x, y, width, height);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds ellipse object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="width">Width of the ellipse gdi object</param>
        /// <param name="height">Height of the ellipse gdi object</param>
        /// <returns>Reference of the Ellipse gdi object created</returns>
        public virtual aaEllipse AddEllipse(float x, float y, float width, float height)
        {
            aaEllipse obj = new aaEllipse(x, y, width, height);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds round rectangle object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="width">Width of the round rectangle gdi object</param>
        /// <param name="height">Height of the round rectangle gdi object</param>
        /// <param name="roundness">Degree of roundness</param>
        /// <returns>Reference of the round rectangle gdi object created</returns>
        public virtual aaRoundRectangle AddRoundRectangle(float x, float y, float width, float height, int roundness)
        {
            aaRoundRectangle obj = new aaRoundRectangle(x, y, width, height, roundness);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds image object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="width">Width of the Image object</param>
        /// <param name="height">Height of the Image object</param>
        /// <param name="image">Image object</param>
        /// <returns></returns>
        public virtual aaImage AddImage(float x, float y, float width, float height, System.Drawing.Image image)
        {
            aaImage obj = new aaImage(x, y, width, height, image);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds text object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="width">Width of the text</param>
        /// <param name="height">height of the text</param>
        /// <returns>Reference of the text object</returns>
        public virtual aaText AddText(float x, float y, float width, float height)
        {
            aaText obj = new aaText(x, y, width, height);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            // Text passes true to RecalculateBounds, unlike the other shapes.
            obj.RecalculateBounds(true);
            return obj;
        }

        /// <summary>
        /// Adds text box object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="width">Width of the text box</param>
        /// <param name="height">height of the text box</param>
        /// <returns>Reference of the text box object</returns>
        public virtual aaTextBox AddTextBox(float x, float y, float width, float height)
        {
            aaTextBox obj = new aaTextBox(x, y, width, height);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds arc gdi object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="ellipseWidth">width of the ellipse which surrounds the arc</param>
        /// <param name="ellipseHeight">height of the ellipse which surrounds the arc</param>
        /// <param name="startAngle">starting angle of the arc in degrees.</param>
        /// <param name="sweepAngle">sweep angle of the arc in degrees.</param>
        /// <returns>reference of the Arc object.</returns>
        public virtual aaArc AddArc(float x, float y, float ellipseWidth, float ellipseHeight, float startAngle, float sweepAngle)
        {
            aaArc obj = new aaArc(x, y, ellipseWidth, ellipseHeight, startAngle, sweepAngle);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds pie gdi object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="ellipseWidth">width of the ellipse</param>
        /// <param name="ellipseHeight">height of the ellipse</param>
        /// <param name="startAngle">starting angle of the pie in degrees.</param>
        /// <param name="sweepAngle">sweep angle of the pie in degrees.</param>
        /// <returns>reference of the pie object.</returns>
        public virtual aaPie AddPie(float x, float y, float ellipseWidth, float ellipseHeight, float startAngle, float sweepAngle)
        {
            aaPie obj = new aaPie(x, y, ellipseWidth, ellipseHeight, startAngle, sweepAngle);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds chord gdi object with the specified origin and dimensions.
        /// </summary>
        /// <param name="x">x origin</param>
        /// <param name="y">y origin</param>
        /// <param name="ellipseWidth">width of the ellipse chord surrounds</param>
        /// <param name="ellipseHeight">height of the ellipse chord surrounds</param>
        /// <param name="startAngle">start angle of the chord</param>
        /// <param name="sweepAngle">sweep angle of the chord</param>
        /// <returns>reference of chord gdi object</returns>
        public virtual aaChord AddChord(float x, float y, float ellipseWidth, float ellipseHeight, float startAngle, float sweepAngle)
        {
            aaChord obj = new aaChord(x, y, ellipseWidth, ellipseHeight, startAngle, sweepAngle);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds arc gdi object through three points.
        /// </summary>
        /// <param name="startPt">Start point of the arc</param>
        /// <param name="endPt">End point of the arc</param>
        /// <param name="ptOnArc">A arbitrary point which lies on the arc, but not on the end points of the arc</param>
        /// <returns>The arc gdi object created</returns>
        public virtual aaArc AddArc(PointF startPt, PointF endPt, PointF ptOnArc)
        {
            aaArc obj = new aaArc();
            // The element is added before its three points are set, so it is owned and initialized
            // when its geometry is computed.
            AddGraphicElement(obj, m_graphicElementList.Count, false);           
            obj.Set3PointsOnArc(startPt, endPt, ptOnArc);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds pie gdi object through three points.
        /// </summary>
        /// <param name="startPt">Start point of the pie</param>
        /// <param name="endPt">End point of the pie</param>
        /// <param name="ptOnArc">A arbitrary point which lies on the arc, but not on the end points of the arc</param>
        /// <returns>The pie gdi object created</returns>
        public virtual aaPie AddPie(PointF startPt, PointF endPt, PointF ptOnArc)
        {
            aaPie obj = new aaPie();
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.Set3PointsOnArc(startPt, endPt, ptOnArc);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds chord gdi object through three points.
        /// </summary>
        /// <param name="startPt">Start point of the chord</param>
        /// <param name="endPt">End point of the arc</param>
        /// <param name="ptOnArc">A arbitrary point which lies on the arc, but not on the end points of the arc</param>
        /// <returns>The chord gdi object created</returns>
        public virtual aaChord AddChord(PointF startPt, PointF endPt, PointF ptOnArc)
        {
            aaChord obj = new aaChord();
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.Set3PointsOnArc(startPt, endPt, ptOnArc);
            obj.RecalculateBounds();
            return obj;
        }

        /// <summary>
        /// Adds line object.
        /// </summary>
        /// <param name="p1">start point of the line</param>
        /// <param name="p2">end point of the line</param>
        /// <returns>Reference of the line object created</returns>
        public virtual aaLine AddLine(PointF p1, PointF p2)
        {
            aaLine obj = new aaLine(p1, p2);
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            obj.RecalculateBounds();
            return obj;
        }

        public virtual aaLine AddHVLine(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            // The horizontal/vertical flag is set before the add, and unlike AddLine, bounds are
            // not recalculated afterwards.
            aaLine line = new aaLine(p1, p2);
            line.HVLine = true;
            AddGraphicElement(line, m_graphicElementList.Count, false);
            // The line's bounds were set when it was built, but its repaint area needs the
            // container; without it the line is not drawn where the drawing is clipped.
            line.RecalcuateInvalidateRect();
            return line;
        }

        /// <summary>
        /// Adds polyline object.
        /// </summary>
        /// <param name="points">List of points</param>
        /// <returns>Reference of the polyline object created</returns>
        public virtual aaPolyLine AddPolyLine(PointF[] points)
        {
            aaPolyLine obj = new aaPolyLine();
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            // Setting ControlPoints is expected to update the geometry; only an element with no
            // points needs an explicit recalculation.
            if (points != null)
            {
                obj.ControlPoints = points;
            }
            else
            {
                obj.RecalculateBounds();
            }
            return obj;
        }

        /// <summary>
        /// Createpolygon object.
        /// </summary>
        /// <param name="points">List of points</param>
        /// <returns>Reference of the polygon object created</returns>
        public virtual aaPolygon AddPolygon(PointF[] points)
        {
            aaPolygon obj = new aaPolygon();
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            if (points != null)
            {
                obj.ControlPoints = points;
            }
            else
            {
                obj.RecalculateBounds();
            }
            return obj;
        }

        /// <summary>
        /// Add a curve object.
        /// </summary>
        /// <param name="points">List of points</param>
        /// <returns>Reference of the curve object created</returns>
        public virtual aaCurve AddCurve(PointF[] points)
        {
            aaCurve obj = new aaCurve();
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            if (points != null)
            {
                obj.ControlPoints = points;
            }
            else
            {
                obj.RecalculateBounds();
            }
            return obj;
        }

        /// <summary>
        /// Add a closed curve object.
        /// </summary>
        /// <param name="points">List of points</param>
        /// <returns>Reference of the closed curve object created</returns>
        public virtual aaClosedCurve AddClosedCurve(PointF[] points)
        {
            aaClosedCurve obj = new aaClosedCurve();
            AddGraphicElement(obj, m_graphicElementList.Count, false);
            if (points != null)
            {
                obj.ControlPoints = points;
            }
            else
            {
                obj.RecalculateBounds();
            }
            return obj;
        }

        #region Common Control Association
        /// <summary>
        /// Creates a new aaStatus object in the container.
        /// </summary>
        /// <returns>returns a aaStatus object</returns>
        public virtual aaStatus AddStatus(float x, float y, float width, float height)
        {
            aaStatus status = new aaStatus(x, y, width, height);
            AddGraphicElement(status, m_graphicElementList.Count, false);
            status.RecalculateBounds();
            return status;
        }


        /// <summary>
        /// Creates a new CheckBox element
        /// </summary>
        /// <returns>returns a CheckBox element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.aaCheckBox
            AddCheckbox(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.aaCheckBox chkBox
                = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaCheckBox();
            // The common controls get their dimensions after construction, before they are added.
            chkBox.SetDimension(x, y, width, height);
            AddGraphicElement(chkBox, m_graphicElementList.Count, false);
            chkBox.RecalculateBounds();
            return chkBox;
        }

        /// <summary>
        /// Creates a new EditBox element
        /// </summary>
        /// <returns>returns a EditBox element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.
            aaEditBox AddEditBox(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.aaEditBox
                editBox = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaEditBox();
            editBox.SetDimension(x, y, width, height);
            AddGraphicElement(editBox, m_graphicElementList.Count, false);
            editBox.RecalculateBounds();
            return editBox;
        }

        /// <summary>
        /// Creates a new aaComboBox element
        /// </summary>
        /// <returns>returns a aaComboBox element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.
            aaComboBox AddComboBox(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.aaComboBox
                comboBox = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaComboBox();
            comboBox.SetDimension(x, y, width, height);
            AddGraphicElement(comboBox, m_graphicElementList.Count, false);
            comboBox.RecalculateBounds();
            return comboBox;
        }

        /// <summary>
        /// Creates a new ListBox element
        /// </summary>
        /// <returns>returns a ListBox element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.
            aaListBox AddListBox(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.aaListBox
                listBox = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaListBox();
            listBox.SetDimension(x, y, width, height);
            AddGraphicElement(listBox, m_graphicElementList.Count, false);
            listBox.RecalculateBounds();
            return listBox;
        }

        /// <summary>
        /// Creates a new RadioButtonGroup element
        /// </summary>
        /// <returns>returns a RadioButtonGroup element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.
            aaRadioButtonGroup
            AddRadioButtonGroup(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.
                aaRadioButtonGroup radioButtons
                = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaRadioButtonGroup();
            radioButtons.SetDimension(x, y, width, height);
            AddGraphicElement(radioButtons, m_graphicElementList.Count, false);
            radioButtons.RecalculateBounds();
            return radioButtons;
        }

        /// <summary>
        /// Creates a new CalendarControl element
        /// </summary>
        /// <returns>returns a CalendarControl element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.
            aaCalendarControl AddCalendarControl(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl
                calendarControl = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaCalendarControl();
            calendarControl.SetDimension(x, y, width, height);
            AddGraphicElement(calendarControl, m_graphicElementList.Count, false);
            calendarControl.RecalculateBounds();
            return calendarControl;
        }

        /// <summary>
        /// Creates a new DateTimePicker element
        /// </summary>
        /// <returns>returns a DateTimePicker element</returns>
        public virtual ElleLix.Visualization.GraphicLibrary.CommonControls.
            aaDateTimePicker AddDateTimePicker(float x, float y, float width, float height)
        {
            ElleLix.Visualization.GraphicLibrary.CommonControls.aaDateTimePicker
                dateTimePicker = new ElleLix.Visualization.GraphicLibrary.CommonControls.
                    aaDateTimePicker();
            dateTimePicker.SetDimension(x, y, width, height);
            AddGraphicElement(dateTimePicker, m_graphicElementList.Count, false);
            dateTimePicker.RecalculateBounds();
            return dateTimePicker;
        }

        /// <summary>
        /// Adds a new aaButton element
        /// </summary>
        /// <returns>returns a aaButton element</returns>
        public virtual aaButton AddButton(float x, float y, float width, float height)
        {
            aaButton
                button = new aaButton(x, y, width, height);
            AddGraphicElement(button, m_graphicElementList.Count, false);
            button.RecalculateBounds();
            return button;
        }

        #endregion

        #region Embedded Symbol

        /// <summary>
        /// Creates a new aaEmbeddedSymbol as a part of the container.
        /// </summary>
        /// <returns>reference of the created aaEmbeddedSymbol object</returns>
        public virtual aaEmbeddedSymbol AddEmbeddedSymbol(float x, float y
            , string symbolReference, bool generateUniqueName
            , bool IsTouchLinkConfigured)
        {
            // Touch Link stays off unless the caller asks for it, because the inner overload
            // always clears it.
            aaEmbeddedSymbol symbol = AddEmbeddedSymbol(x, y, symbolReference, generateUniqueName);

            //Do not enable Touch Link By default when a symbol is added. Use the value "IsTouchLinkConfigured"
            //which is false by default. So even if the code that parses loadding the symbol does not read
            //the attribute, Touch Link is not enabled for that symbol.
            symbol.TouchLinkConfigured = IsTouchLinkConfigured;
            return symbol;
        }

        public virtual aaEmbeddedSymbol AddEmbeddedSymbol(float x, float y, string symbolReference)
        {
            return AddEmbeddedSymbol(x, y, symbolReference, true);
        }

        public virtual aaEmbeddedSymbol AddEmbeddedSymbol(float x, float y, string symbolReference, bool generateUniqueName)
        {
            // The root container, or this container at the root, has invalidation suspended and
            // its loading flag set while the symbol is built.
            aaGraphicContainer parentContainer = this.m_container == null ? this : this.m_container;
            parentContainer.SuspendInvalidate();

            if (m_container != null)
                m_container.m_loading = true;
            else
                m_loading = true;

            aaEmbeddedSymbol symbol = null;

            try
            {
                // The symbol receives both the root container and this container as its immediate
                // owner.
                symbol = new aaEmbeddedSymbol(x, y, symbolReference, parentContainer, this, generateUniqueName);
                symbol.DesignMode = DesignMode;
                /*
                 ** TouchLink , Set the flag to false at the begining (while instantiating a new symbol)
                 */
                symbol.TouchLinkConfigured = false ;
            }
            catch (System.OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                parentContainer.ResumeInvalidate();
                if (symbol != null)
                    symbol.Dispose();
                // Before the error is passed on, invalidation is resumed and a partly built symbol
                // is disposed.
                throw e;
            }


            if (m_container != null)
                m_container.m_loading = false;
            else
                m_loading = false;

            // In an InTouch symbol container, a symbol added without generating a unique name is
            // added as if loading, so its stored name and ID are kept.
            if ((HostingAssembly == aaHostingAssembly.InTouch) && (this is aaSymbolGraphicContainer))
            {
                 AddGraphicElement(symbol, m_graphicElementList.Count,!generateUniqueName);
            }
            else
            {
                AddGraphicElement(symbol, m_graphicElementList.Count, false);
            }

            // In InTouch hosting, child dimension-change events are held back while the locale is
            // switched and the bounds are updated.
            if (this.HostingAssembly == aaHostingAssembly.InTouch)
                symbol.SuspendChildDimentionChangeEvent();
            symbol.SwitchEmbeddedSymbolLocale(LocaleID);
            if (this.HostingAssembly == aaHostingAssembly.InTouch)
            {
                // Bounds are updated only for a symbol that actually loaded content.
                if (generateUniqueName && symbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.SymbolLoadedEmpty
                    && symbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.NotLoaded)
                    symbol.UpdateMyBounds();
                symbol.ResumeChildDimentionChangeEvent();
            }

            symbol.RecalculateBounds();
            parentContainer.ResumeInvalidate();
            symbol.Invalidate();
            return symbol;
        }

        #endregion

        #region Group and Path

        /// <summary>
        /// Creates a aaGroup object out of the ICollection parameter. Grouped objects are higher up in the Z Order.
        /// </summary>

        ///<returns>the aaGroup object created</returns>
        public virtual aaGroup AddGroup(ICollection graphicElements)
        {
            ICollection collection = null;
            if (graphicElements != null)
            {
                // The elements are captured in z-order before they are removed, so the group keeps
                // their stacking order.
                collection = GetGraphicElementsInZOrder(graphicElements);
                this.ReomoveElementsFromCollection(graphicElements);
            }
            // A null collection still creates an empty group.
            aaGroup grp = new aaGroup(collection);
            grp.DesignMode = this.DesignMode;
            grp.m_zoomScale = this.m_zoomScale;

            AddGraphicElement(grp, m_graphicElementList.Count, false);
            grp.RecalculateBounds();
            grp.RecalculateBaseRect_Local();
            grp.m_graphicContainerHost = this.m_graphicContainerHost;
            return grp;
        }

        /// <summary>
        /// Ungroups a previously created aaGroup object into its consituent graphic element objects. The 
        /// aaGroup object is destroyed.
        /// </summary>
        /// <param name="group">aaGroup object to ungroup</param>
        /// <returns>graphic element objects which are now ungrouped</returns>
        public static ICollection Ungroup(aaGroup group)
        {
            if (group == null || group.Type != aaGraphicElementType.Group)
                return null;

            // A group with any nonzero Transparency asks for brush transparency to be reset on the
            // ungrouped children.
            bool resetTransparancyForBrushes = group.Transparency != 0;
            return Ungroup_Internal(group, resetTransparancyForBrushes);
        }

        internal static ICollection Ungroup_Internal(aaGroup group, bool resetTransparancyForBrushes)
        {
            aaGraphicContainer parentContainer = group.OwningContainer;
            // The index is taken before the group is removed, so the children are inserted at the
            // slot the group held. For example, a group at index 3 with children A and B gives A
            // at 3 and B at 4, in the group's own order.
            int index = parentContainer.IndexOf(group);

            //delete the original group
            if (parentContainer != null && parentContainer.m_graphicElementList != null)
                parentContainer.m_graphicElementList.Remove(group);

            ArrayList ungroupedElements = new ArrayList();
            int childIndex = 0;
            // Each child is moved to the parent before it is added, so AddGraphicElement sees an
            // owner and does not initialize it again.
            foreach (aaGraphicElement ge in group.m_graphicElementList)
            {
                // A client control docked inside the group would otherwise keep docking that was
                // relative to the group's bounds.
                if (ge is aaEmbeddedClientControl)
                {
                    ge.ResetDockSettings();
                }

                // this is required to ensure that ge's RecalculateBounds are proper
                ge.OwningContainer = parentContainer;
                ge.RecalculateBaseRect_Local();
                // childIndex advances per child so the children keep their relative z-order inside
                // the parent.
                parentContainer.AddGraphicElement(ge, index + childIndex, false); 
                ungroupedElements.Add(ge);
                childIndex++;
            }

            // The group's lists are emptied without disposing, because the children are now owned
            // by the parent container.
            group.ReomoveAllElementsFromCollection();
            //Unsubscribe all scripts from the group, raise a predelete event. This is not going to be propgated to qs Symbol
            //Just scripts on the group will be unsubscribed.
        
            parentContainer.OnPreDeleteEvent(group);
            parentContainer.ReomoveElementsFromCollection(new object [] { group});
            parentContainer.OnPostDeleteEvent(group);

            return ungroupedElements.ToArray();
        }

        /// <summary>
        /// Breaks a aaPath object into its constituent elements. aaPath object is
        /// removed.
        /// </summary>
        /// <param name="path">Path object to break</param>
        /// <returns>Constituent graphic elements</returns>
        public static ICollection BreakPath(aaPath path)
        {
            if (path == null)
                return null;

            // False is passed so a path's children never get the transparency reset that a group's
            // children may get.
            ICollection ungroupedElements = Ungroup_Internal(path, false);

            foreach(aaGraphicElement element in ungroupedElements)
            {
                if(element != null)
                {
                    element.RecalculateBounds(); //need this for curves, calls CreateGraphicsPath
                    //each of these elements require a different property descriptor then what path has
                    element.ClearPropertyDescriptorsCache();
                }
            }

            return ungroupedElements;
        }

        /// <summary>
        /// Creates a aaPath object out of the ICollection parameter. aaPath objects cuts holes in objects below it
        /// if they have the same fill color as the path itself.
        /// </summary>
        /// <param name="graphicElements">ICollection of elements to group</param>
        public virtual aaPath AddPath(ICollection graphicElements)
        {
            ArrayList openShapes = new ArrayList();
            if (graphicElements != null)
            {
                // Only open shapes are taken into the path; any other element in the collection
                // stays in this container.
                foreach (aaGraphicElement ge in graphicElements)
                {
                    if (ge.IsOpenShape)
                        openShapes.Add(ge);
                }
            }

            ICollection collectionToAdd = null;
            if (openShapes.Count > 0)
            {
                collectionToAdd = GetGraphicElementsInZOrder(openShapes);
                ReomoveElementsFromCollection(openShapes);
            }
           
            aaPath path = new aaPath(collectionToAdd);
            path.DesignMode = this.DesignMode;
            path.m_zoomScale = this.m_zoomScale;

            AddGraphicElement(path, m_graphicElementList.Count, false);
            path.RecalculateBounds();
            return path;
        }

        /// <summary>
        /// Takes the 'elements' ICollection parameter, removes them from their parent container and adds it to the current container behind the other
        /// elements in the elementsToAddBehind param.
        /// </summary>
        /// <param name="elementsToAddBehind">list empty or elements will be added behind this parameter</param>
        /// <param name="elementsToAddAbove">List empty or elements will be added above this paramenter</param>
        public virtual void AddElementsFromOtherContainer(ICollection elementsToAddBehind, ICollection elementsToAddAbove)
        {
            // Elements placed behind are added first, starting at index 0. Elements placed above
            // are then appended at the top.
            AddElementsFromOtherContainer(elementsToAddBehind, true);
            AddElementsFromOtherContainer(elementsToAddAbove, false);
        }

        /// <summary>
        /// Takes the 'elements' ICollection parameter, removes them from their parent container and adds it to the current container behind the other
        /// elements in the elementsToAddBehind param.
        /// </summary>
        /// <param name="elements">list empty or elements will be added based on addBehind parameter</param>
        public virtual void AddElementsFromOtherContainer(ICollection elements, bool addBehind)
        {
            int ZorderIndex = 0;
     
            foreach (aaGraphicElement ge in elements)
            {
                // Elements already owned by this container are skipped and do not use up a z-order
                // slot.
                if (!Object.ReferenceEquals(ge.OwningContainer, this))
                {
                    // The element is removed and the old container is notified before the owner
                    // changes, so the removal runs against the old container.
                    ge.OwningContainer.ReomoveElementsFromCollection(new object[] { ge });
                    ge.OwningContainer.OnChildElementDimensionChanged(); //notify parent container size has changed
                    ge.OwningContainer = this;
                    ge.RecalculateBaseRect_Local();
                    // When adding behind, the index rises with each element so the elements keep
                    // their collection order at the bottom.
                    int ZorderToUse = addBehind ? ZorderIndex : m_graphicElementList.Count; ;//add behind, at top
                    AddGraphicElement(ge, ZorderToUse, false);
                    ZorderIndex++;
                }
            }
        }

        /// <summary>
        /// Adds all the elements in the sortedList ICollection parameter to the current container.
        /// </summary>
        /// <param name="sList">graphic elements</param>
        /// <param name="zOrderIndex">Z Order index at which to add elements at</param>
        public virtual void AddElementsFromOtherContainer(SortedList sList, int zOrderIndex) 
        {
            // The sorted list is inserted at consecutive indices from zOrderIndex, in key order.
            int ZorderIndex = zOrderIndex;

            for (int i = 0; i < sList.Count; i++)
            {
                aaGraphicElement ge = (aaGraphicElement)sList.GetByIndex(i);
                if (!Object.ReferenceEquals(ge.OwningContainer, this))
                {
                    ge.OwningContainer.ReomoveElementsFromCollection(new object[] { ge });
                    ge.OwningContainer.OnChildElementDimensionChanged(); //notify parent container size has changed
                    ge.OwningContainer = this;
                    ge.RecalculateBaseRect_Local();
                    AddGraphicElement(ge, ZorderIndex, false);
                    ZorderIndex++;
                }
            }
        }

        /// <summary>
        /// Removes the specified graphic element from its parent container, changes the name of the element and 
        /// adds to the current childs collection. Good to use to move elements between containers without VBA being aware
        /// of the process.
        /// </summary>
        public virtual void AddElementsFromOtherContainer(aaGraphicElement ge, string suggestedName)
        {
            //if the graphic elemnt is already added return
            if (Object.ReferenceEquals(ge.OwningContainer, this))
                return;
            ge.OwningContainer.ReomoveElementsFromCollection(new object[] { ge });
            ge.OwningContainer.OnChildElementDimensionChanged(); //notify parent container size has changed
            ge.OwningContainer = this;
            // The name is set before the add, and AddGraphicElement replaces it if it is empty or
            // not unique.
            ge.Name = suggestedName;
            ge.RecalculateBaseRect_Local();
            AddGraphicElement(ge, m_graphicElementList.Count, false);
        }

        /// <summary>
        /// Removes the specified graphic element from its parent container, changes the name of the element and 
        /// adds to the current childs collection. Good to use to move elements between containers without VBA being aware
        /// of the process.
        /// </summary>
        public virtual void AddElementsFromOtherContainer(aaGraphicElement ge, int ZOrder, string suggestedName)
        {
            //if the graphic elemnt is already added return
            if (Object.ReferenceEquals(ge.OwningContainer, this))
                return;
            ge.OwningContainer.ReomoveElementsFromCollection(new object[] { ge });
            ge.OwningContainer.OnChildElementDimensionChanged(); //notify parent container size has changed
            ge.OwningContainer = this;
            ge.Name = suggestedName;
            ge.RecalculateBaseRect_Local();
            // A negative ZOrder appends the element at the top.
            if(ZOrder >= 0)
                AddGraphicElement(ge, ZOrder, false);
            else
                AddGraphicElement(ge, m_graphicElementList.Count, false);
        }

        #endregion Group and Path

        #endregion public methods

        #region internal methods
        /// <summary>
        /// Internal function to add an graphic element to the container when using canvas engine to draw. MainZorderIndex is ignored by this function.
        /// </summary>
        /// <param name="graphicElement">Graphic element object to add to the container</param>
        /// <param name="bLoading">If this parameter is true then its loading from an agx file. 
        /// If its loading from aGx file please dont autotranslate names stored in the AGX file.</param>
        public void AddGraphicElement(aaGraphicElement graphicElement, bool bLoading)
        {
            AddGraphicElement(graphicElement, m_graphicElementList.Count, bLoading);
        }

        /// <summary>
        /// call this function whenever adding a graphic element to the container, 
        /// bLoading if this bool parameter is true then its loading from an agx file. If its loading from aGx file 
        /// please dont autotranslate names stored in the AGX file. MainZorderInded ignored, use for InTouch 
        /// otherwise caller needs to ensure embeddSymbolZorderIndex is correct
        /// </summary>
        public virtual void AddGraphicElement(aaGraphicElement graphicElement, int mainZorderIndex, int embeddedZorderIndex, bool bLoading)
        {
            AddGraphicElement(graphicElement, mainZorderIndex, bLoading);
        }

        /// <summary>
        /// Internal function to add an graphic element to the container. This function is for use after intialization.
        /// </summary>
        /// <param name="graphicElement">Graphic element to add</param>
        /// <param name="zorderIndex">Index of the zorder</param>
        /// <param name="bLoading">If this parameter is true then its loading from an agx file. 
        /// If its loading from aGx file please dont autotranslate names stored in the AGX file.</param>
        public virtual void AddGraphicElement(aaGraphicElement graphicElement, int zorderIndex, bool bLoading)
        {
            if (graphicElement == null)
                return;

            // In canvas mode, list-change events are held back for the whole add and resumed at
            // the end.
            if (DesignMode == aaDesignMode.aaCanvas)
            {
                SuspendListChangeEvents();
            }

            //We should not be suspending invalidate for individual container elements.
            //This will bring down performance greatly as an entire container containing lots of graphic elements
            //will be considered non dirty. This is a performance enhancement; the greater impact would have been
            //drawing the last row instead of the entire container when an element changes in a non-zorder item.
            //Any number of add graphic element calls will not impact the client because the container 
            //as a whole is suspend invalidated.

            if (graphicElement.OwningContainer == null)
            {
                // this function is somewhat high up in the call stack(of script system), so ensure we have sorted ID Registry correct
                if (m_container == null)
                {
                    graphicElement.Initialize(this, this, m_sharedAmbientData, false);
                }
                else
                {
                    graphicElement.Initialize(m_container,this, m_sharedAmbientData,false);
                }
            }

            // A clone would carry the source's ID, so it always gets a fresh one, even while
            // loading.
            if (graphicElement.IsCloning)
                graphicElement.ElementID = CreateElementID();

            //If loading dont autotranslate stuff stored in the files
            //Thats already configured when you save the file
            //In the case of symbols the file being loaded will not be populated stuff like element IDs
            //We need to autogenerate ElementID & names during symbol load, and load these properties from hosting 
            //symbol (especially in Running mode when you are not using a container that is an instance of aaSymbolInstance)
            if (!bLoading)
            {
                // A missing or clashing name is replaced. A client control is named from its
                // display name and other elements from their type.
                if ((graphicElement.m_name == null) || (graphicElement.m_name.Length == 0) || (!IsUniqueName(graphicElement, graphicElement.m_name)))
                {
                    if (graphicElement is aaEmbeddedClientControl)
                        graphicElement.Name = CreateName((graphicElement as aaEmbeddedClientControl).ControlDisplayName);
                    else
                        graphicElement.Name = CreateName(graphicElement.GetType());
                }

                // Zero means no ID has been assigned yet.
                if (graphicElement.ElementID == 0)
                    graphicElement.ElementID = CreateElementID();
             }// if (!bLoading) 

            if (!bLoading)
                graphicElement.RecalculateHierarchicalName();//recursively calls each container class and build the hierarchical name

            //this has to be here otherwise some items get skipped...don't recall why.
            if ((zorderIndex >= 0) && (zorderIndex < m_graphicElementList.Count))
                m_graphicElementList.Insert(zorderIndex, graphicElement);
            else
                m_graphicElementList.Add(graphicElement);

            AddElementToLookupLists(graphicElement);
            // Every element added to a path is marked as a path child, whatever its type.
            graphicElement.m_isPathChild = this is aaPath;//is child of path.

            //The interface is implemented in aaEmbeddedSymbol, but was cast to the aaGraphicElement when a Component dropped onto canvas. Every other place
            //cast to the aaEmbeddedSymbol, so this worked.
            if (graphicElement is IContainerAddRemove)
            {
                (graphicElement as IContainerAddRemove).AddBehavior();
            }
            
            // Bounds are recalculated lazily, so marking them dirty is enough here.
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;

            aaLocaleManager localeManager = this.LocaleManager;
            //For embedded symbol, the locale manager will be null as this is called by non canvas API when 
            //"add embedded symbol" is getting called.
            if (localeManager != null && !bLoading)
                localeManager.Add(graphicElement, !(graphicElement is aaEmbeddedSymbol));

            //Always call graphic attribute manager if its the root container, for symbols, 
            //there is no graphic attribute manager, so the elements will not be registered
            if (m_graphicAttributeManager != null)
                m_graphicAttributeManager.RegisterGraphicAttributes(graphicElement);

            if (DesignMode == aaDesignMode.aaCanvas)
            {
                if (!bLoading)
                {
                    // if ParentContainer has not been set at this point, raise our own add event
                    if (graphicElement.ParentContainer != null)
                    {
                        // Need to calculate where it is zordered based from the newly added zorder 
                        // to the top where high index = high zorder
                        int ZorderIndexCalc = graphicElement.ParentContainer.Count - (zorderIndex + 1);
                        // A negative index means the element was appended, so it is reported as
                        // the topmost position.
                        if (zorderIndex < 0) ZorderIndexCalc = 0;

                        if (graphicElement.ParentContainer.OnGraphicElementAdd != null)
                        {
                            graphicElement.ParentContainer.OnGraphicElementAdd(graphicElement, ZorderIndexCalc);
                        }

                        // Note: do not reset the buffer bitmap property
                    }
                    else
                        if (OnGraphicElementAdd != null)
                        {
                            OnGraphicElementAdd(graphicElement, zorderIndex);
                        }

                    graphicElement.ResetTransparencyForBrushes();
                }

                ResumeListChangeEvents(true);
            }

        }

        void AddElementToLookupLists(aaGraphicElement graphicElement)
        {
            if (graphicElement is aaEmbeddedContainerElement)
            {
                m_childContainerElementList.Add(graphicElement as aaEmbeddedContainerElement);
                if (graphicElement is aaEmbeddedSymbol)
                    m_embeddedSymbolList.Add(graphicElement as aaEmbeddedSymbol);
                // The cached ordering of embedded symbols and groups is dropped whenever the set
                // of container elements changes; it is rebuilt on demand.
                m_orderedEmbeddedSymbolsAndGroups = null;
            }

            if (graphicElement is aaEmbeddedClientControl)
            {
                aaEmbeddedClientControl embed = graphicElement as aaEmbeddedClientControl;
                if (embed != null && embed.m_controlOuter != null
                    && embed.m_controlOuter is aaOuterControl
                    && (embed.m_controlOuter as aaOuterControl).Controls.Count > 0)
                {
                    // Only the first inner control of the outer control is tracked in ControlList.
                    ControlList.Add((embed.m_controlOuter as aaOuterControl).Controls[0]);
                }
            }

            // Contains keeps each change-propagating element in the list once.
            if (DesignMode == aaDesignMode.aaCanvas
                && graphicElement != null
                && graphicElement.SupportChangePropagation
                && !m_changePropAwareElementList.Contains(graphicElement))
                m_changePropAwareElementList.Add(graphicElement);
        }

        private void RemoveElementFromLookupLists(aaGraphicElement ge)
        {
            aaEmbeddedContainerElement embd = ge as aaEmbeddedContainerElement;
            if(embd != null)
            {
                m_childContainerElementList.Remove(embd);
                aaEmbeddedSymbol symbol = embd as aaEmbeddedSymbol;
                if(symbol != null)
                {
                    m_embeddedSymbolList.Remove(symbol);
                }
            }

            // On removal, the element's m_control is looked up, whereas on add the first child of
            // m_controlOuter is used.
            if (ge is aaEmbeddedClientControl && m_controlList != null && m_controlList.Count > 0)
            {
                Control currentControl = (ge as aaEmbeddedClientControl).m_control;
                if (currentControl != null)
                    m_controlList.Remove(currentControl);
            }

            if (DesignMode == aaDesignMode.aaCanvas
                && m_changePropAwareElementList.Contains(ge))
                m_changePropAwareElementList.Remove(ge);

            // The ordered cache is cleared for every removal, not just for container elements.
            m_orderedEmbeddedSymbolsAndGroups = null;
        }

        /// <summary>
        /// Verifies whether the two collections match, if not clears the duplicate copy
        /// of the collections used purely for performance reasons
        /// </summary>
        /// <param name="graphicElementCollection">list of elements which may pontentially qualify to be cleared from duplicate list</param>
        public void ClearDuplicateList(ICollection graphicElementCollection)
        {
            // Without a stored duplicate copy there is nothing to compare against.
            if (m_duplicateListCopy == null)
                return;

            bool bClearList = true;

            // use 'and' operator to make code smaller and rely on short circuiting avoiding checks for match against other collection
            if (graphicElementCollection != null && graphicElementCollection.Count > 0)
            {
                // The incoming elements are put into z-order so they can be compared position by
                // position with the stored copy.
                aaGraphicElement [] ges = GetGraphicElementsInZOrder(graphicElementCollection);
                int index = 0;

                if(m_duplicateListCopy != null && ges != null && m_duplicateListCopy.Length == ges.Length)
                {
                    foreach (aaGraphicElement ge in ges)
                    {
                        // Identity is compared, not equality, so equal but different element
                        // instances count as a mismatch.
                        if (!Object.ReferenceEquals(m_duplicateListCopy[index], ge))
                        {
                            bClearList = false;
                            break;
                        }
                        index++;
                    }
                }
                else
                {
                    bClearList = false;
                }

            }
            else
                bClearList = false;

            // The duplicate copy and its original are dropped only when bClearList ended false.
            // That happens for an empty or null collection, a length difference or a reference
            // mismatch.
            if (!bClearList)
            {
                m_duplicateListCopy = null;
                m_duplicateListOriginal = null;
            }
        }

        #endregion
    }
}
