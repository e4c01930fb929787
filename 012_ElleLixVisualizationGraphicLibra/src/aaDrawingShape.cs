//==============================================================================
//
//  File:       aaDrawingShape.cs
//
//  Synopsis:       This file contains the implementation of the aaDrawingShape class
//                  which defines the basic attributes and behavior of the drawing 
//                  shape objects. 
//
//==============================================================================
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using ElleLix.Visualization.GraphicLibrary.Common;

namespace ElleLix.Visualization.GraphicLibrary
{
    
    //==============================================================================
    //
    //  Public Class:       aaDrawingShape
    //
    //  Synopsis:       This abstract class defines the various properties that are 
    //                  supported by the drawing shape objects. Most notably this class  
    //                  defines the line (pen) properties. 
    //
    //==============================================================================
    public abstract partial class aaDrawingShape : aaGraphicElement
    {
        /// <summary>
        /// A shape with line, fill and text takes every animation of those, of its place, size
        /// and angle, and of user actions; ShowDisplay only in graphics of older versions.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override aaAnimationType SupportedAnimations
        {
            get
            {
                aaAnimationType animations = aaAnimationType.UserInput | aaAnimationType.LineChangeColor | aaAnimationType.FillChangeColor |
                    aaAnimationType.TextChangeColor | aaAnimationType.VerticalPercentFill | aaAnimationType.HorizontalPercentFill |
                    aaAnimationType.ValueDisplay | aaAnimationType.Orientation | aaAnimationType.Visibility | aaAnimationType.Disable |
                    aaAnimationType.VerticalLocation | aaAnimationType.HorizontalLocation | aaAnimationType.Height | aaAnimationType.Width |
                    aaAnimationType.ActionScript | aaAnimationType.VerticalSlider | aaAnimationType.HorizontalSlider | aaAnimationType.ShowSymbol |
                    aaAnimationType.HideSymbol | aaAnimationType.Tooltip | aaAnimationType.PushButton | aaAnimationType.Blink;
                if (OwningContainer != null && OwningContainer.m_graphicVersion < 36u)
                {
                    animations |= aaAnimationType.ShowDisplay;
                }
                return animations;
            }
        }

        public aaDrawingShape()
            : base()
        {
        }

        #region properties

        [Browsable(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaInt32TypeConverter, ElleLix.Visualization.GraphicEditor")]
        public override int Angle
        {
            get
            {
                // The angle is stored with fractions; the property shows it rounded to a whole
                // number.
                return aaMath.Round(m_angle);
            }

            set
            {
                base.Angle = value;
            }
        }

        [Browsable(true)]
        public override PointF AbsoluteOrigin
        {
            get { return base.AbsoluteOrigin; }
            set { base.AbsoluteOrigin = value; }
        }

        [Browsable(true)]
        public override PointF RelativeOrigin
        {
            get { return base.RelativeOrigin; }
            set { base.RelativeOrigin = value; }
        }

        [Browsable(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaTopTypeConverter, ElleLix.Visualization.GraphicEditor")]
        public override int Y
        {
            get
            {
                return base.Y;           
            }
            set
            {
                base.Y = value;
            }
        }

        [Browsable(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaLeftTypeConverter, ElleLix.Visualization.GraphicEditor")]
        public override int X
        {
            get
            {
                return base.X;
            }
            set
            {
                base.X = value;
            }
        }

        [Browsable(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaWidthTypeConverter, ElleLix.Visualization.GraphicEditor")]
        public override int Width
        {
            get
            {
                return base.Width;            
            }
            set
            {
                base.Width = value;
            }
        }

        [Browsable(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaHeightTypeConverter, ElleLix.Visualization.GraphicEditor")]
        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }

        [aaLocalizedCategory("Category.Line")]
        [Editor("ElleLix.Visualization.GraphicEditor.ColorPicker.aaLineColorEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor)),
        aaLocalizedDescription("DrawingShape.LineStyleDescription"),
        TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeFillStyleConverter,ElleLix.Visualization.GraphicEditor")]
        [Browsable(true)]
        public virtual aaFillStyle LineColor
        {
            get
            {
                if (m_lineStyleData != null)
                {
                    return m_lineStyleData.LineColor;
                }
                else
                {
                    return null;
                }
            }
            // With no line style data the given color is disposed, since nothing here keeps it; a
            // null value throws here.
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LineColor = value;
                }
                else
                {
                    value.Dispose();
                }
            }
        }

        [Browsable(false)]
        public virtual aaLineStyle LineStyle
        {
            get
            {
                if (m_lineStyleData != null)
                {
                    return m_lineStyleData.m_lineStyle;
                }
                else
                {
                    return null;
                }
            }
            // Same as LineColor: a style with nowhere to go is disposed, and a null value throws.
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LineStyle = value;
                }
                else
                {
                    value.Dispose();
                }
            }
        }

        [DefaultValue(1)]
        [Browsable(true)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaLineWeightTypeConverter, ElleLix.Visualization.GraphicEditor"), aaLocalizedDescription("DrawingShape.LineWeightDescription")]
        [aaRuntimePropertyAttribute(true)]
        [aaLocalizedCategory("Category.Line")]
        public virtual int LineWeight
        {
            get
            {
                if (m_lineStyleData != null)
                {
                    return m_lineStyleData.m_lineStyle.Weight;
                }
                else
                {
                    // 0 and Undefined below mean the shape has no line style data; setting these
                    // then does nothing.
                    return 0;
                }
            }
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LineWeight = value;
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(aaLinePattern.Solid)]
        [aaLocalizedDescription("DrawingShape.LinePatternDescription")]
        [Editor("ElleLix.Visualization.GraphicEditor.aaLinePatternEditor, ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [aaLocalizedCategory("Category.Line")]
        public virtual aaLinePattern LinePattern
        {
            get
            {
                if (m_lineStyleData != null)
                {
                    return m_lineStyleData.m_lineStyle.LinePattern;
                }
                else
                {
                    return aaLinePattern.Undefined;
                }

            }
            set
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.LinePattern = value;
                }          
            }
        }
       
        #endregion

        protected override void InitializeStyles()
        {
            // Only line style data is made here; fill and text style data are left to derived
            // classes and may be null, which Draw allows for.
            m_lineStyleData = new aaLineStyleData(this);
        }

        /// <summary>
        /// Picks the pen, fill brush and text brush to use (own or passed in, depending on the
        /// draw options and the design mode) and draws the shape, handling a percent fill by
        /// clipping against the fill region.
        /// </summary>
        internal override void Draw(Graphics g, Pen p_pen, Brush p_fillBrush, Brush p_textBrush, Font p_font, aaDrawOptions drawoptions)
        {
            Pen pen = null;
            Brush fillbrush = null;
            Brush textbrush = null;
            Font font = null;

            // At runtime the pen and brushes come from the draw options, parent overrides and
            // blinking; outside runtime the shape always uses its own styles and ignores the
            // passed pen and brushes.
            if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime))
            {
                // A hidden shape is still drawn while it is sliding, so the slide can be seen.
                if (!m_visible && !m_IsSliding)
                {
                    return;
                }

                //set the fill brush to use
                if ((drawoptions & aaDrawOptions.DrawingUnfilledArea) == 0)
                {
                    //use the internal fill brush
                    if (((drawoptions & aaDrawOptions.UseChildFillBrush) != 0) || ((drawoptions & aaDrawOptions.UseAllChildOptions) != 0) || (p_fillBrush == null) && ((drawoptions & aaDrawOptions.UseNullFillBrush) == 0))
                    {
                        if (m_fillStyleData != null)
                        {
                            //should we use our parents fill color or do we have it defined
                            if (m_useParentFillColor && !m_fillStyleData.FillWithBlink)
                            {
                                fillbrush = m_parentFillColor;
                            }
                            else
                            {
                                //use the internal fill brush
                                fillbrush = m_fillStyleData.FillBrush;
                            }
                        }
                    }
                    else
                    {
                        fillbrush = p_fillBrush;
                    }
                }
                else
                {
                    //just use the fillbrush passed in, which should be our empty fill brush since
                    //the unfilled area is not filled in
                    fillbrush = p_fillBrush;
                }
                

                //set the line pen to use
                if (((drawoptions & aaDrawOptions.UseChildPen) != 0) || ((drawoptions & aaDrawOptions.UseAllChildOptions) != 0) || (p_pen == null))
                {
                    if (m_lineStyleData != null)
                    {
                        // A running line blink wins over the parent line color.
                        if (m_lineStyleData.BlinkLineEnable && m_lineStyleData.BlinkLineStarted)
                        {
                            pen = m_lineStyleData.BlinkLinePen;
                        }
                        else if (m_useParentLineColor)
                        {
                            pen = m_parentLineColor;
                        }
                        else
                        {
                            //use the internal line pen
                            pen = m_lineStyleData.Pen;
                        }
                    }
                }
                else
                {
                    //use the pen passed in
                    pen = p_pen;
                }

                // Pattern, width and caps are set on whichever pen was chosen, so a pen passed in
                // by the caller is changed too.
                if (pen != null)
                {
                    if (((drawoptions & aaDrawOptions.UseChildPenPattern) != 0)  || ((drawoptions & aaDrawOptions.UseAllChildOptions) != 0))
                    {
                        if (m_useParentLinePattern)
                        {
                            // UpdatePenDashStyle takes the pen by ref, so pen may refer to a
                            // different object afterwards.
                            aaGraphicElement.UpdatePenDashStyle(m_parentLinePattern, ref pen);
                        }
                        else if (m_lineStyleData != null)
                        {
                            //update the line pen style
                            aaGraphicElement.UpdatePenDashStyle(m_lineStyleData.LinePattern, ref pen);
                        }
                    }

                    if (((drawoptions & aaDrawOptions.UseChildPenWidth) != 0) || ((drawoptions & aaDrawOptions.UseAllChildOptions) != 0))
                    {
                        if (m_useParentLineWeight)
                        {
                            pen.Width = m_parentLineWeight;
                        }
                        else if (m_lineStyleData != null)
                        {
                            pen.Width = m_lineStyleData.LineWeight;
                        }
                    }

                    // Line caps are applied whenever the shape has line style data, whatever draw
                    // options were passed.
                    if (m_lineStyleData != null)
                    {
                        m_lineStyleData.ApplyLineCapsToPen(pen);
                    }
                }

                //set the text brush to use
                if (((drawoptions & aaDrawOptions.UseChildTextBrush) != 0) || ((drawoptions & aaDrawOptions.UseAllChildOptions) != 0) || (p_textBrush == null))
                {
                    if (m_textStyleData != null)
                    {
                        // The parent text color is used only while the shape's own text is not
                        // blinking.
                        if (m_useParentTextColor && ( !m_textStyleData.TextBlinkEnable || !m_textStyleData.BlinkTextStarted))
                        {
                            textbrush = m_parentTextColor;
                        }
                        else
                        {
                            //use the internal text brush
                            textbrush = m_textStyleData.TextBrush;
                        }
                    }
                }
                else
                {
                    //use the brush passed in
                    textbrush = p_textBrush;
                }                
            }
            else
            {
                if (m_lineStyleData != null)
                {
                    //use the internal line pen
                    pen = m_lineStyleData.Pen;
                }

                if (m_fillStyleData != null)
                {
                    //use internal fill brush
                    fillbrush = m_fillStyleData.FillBrush;
                }

                if (m_textStyleData != null)
                {
                    //use internal text brush
                    textbrush = m_textStyleData.TextBrush;
                }
            }



            //draw percent fill level?
            if ((m_fillStyleData != null) && (m_fillStyleData.HasPercentFill()))
            {
                // The clip is saved before any change so the finally block can put it back even if
                // a draw throws; the fill region itself is disposed by its using block, not here.
                Region prevRegion = g.Clip; //need this below in the finally to clean up, the using block will dispose of the region used for the fill                

                try
                {                    
                    //at runtime the filled part is drawn first, followed by the unfilled area
                    if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime))
                    {
                        //if filling with a blink then we need to blink the whole object and not just the partial fill
                        if( m_fillStyleData.FillWithBlink )
                        {                            
                            // With a blinking fill the whole shape is drawn once under the
                            // caller's clip, so the blink covers the entire object rather than
                            // only the filled part.
                            g.SetClip(prevRegion, System.Drawing.Drawing2D.CombineMode.Replace);
                            DrawPrimitive(g, pen, fillbrush, textbrush, font, aaDrawOptions.None);
                        }
                        else
                        {
                            // The fill region is used twice, first to intersect and then to
                            // exclude, so it must stay alive until both passes are drawn.
                            using (Region fillRegion = m_fillStyleData.GetFillRegion())
                            {
                                //this will not draw any of the partial fill outside the region, effectively clipping it
                                g.SetClip(fillRegion, System.Drawing.Drawing2D.CombineMode.Intersect);
                                DrawPrimitive(g, pen, fillbrush, textbrush, font, aaDrawOptions.None);

                                //we want to draw the non-fill with the default global fill brush so set the clip reagion back to orig
                                g.SetClip(prevRegion, System.Drawing.Drawing2D.CombineMode.Replace);

                                //draw the partial fill, where we fill in unfilled area, which is what we clip against when we want to
                                //fill the unfilled area
                                g.SetClip(fillRegion, System.Drawing.Drawing2D.CombineMode.Exclude);
                                //draw the grey unfilled area and fill it in
                                DrawPrimitive(g, pen, m_fillStyleData.UnfillBrush, textbrush, font, aaDrawOptions.DrawingUnfilledArea);
                            }
                        }
                    }
                    else
                    {
                        using (Region fillRegion = m_fillStyleData.GetFillRegion())
                        {
                            // In the editor the same two passes run as at runtime, but there is no
                            // blinking case, so the partial fill is always shown split.
                            g.SetClip(fillRegion, System.Drawing.Drawing2D.CombineMode.Intersect);
                            DrawPrimitive(g, pen, fillbrush, textbrush, font, aaDrawOptions.None);

                            //reset the clip region to orig
                            g.SetClip(prevRegion, System.Drawing.Drawing2D.CombineMode.Replace);

                            //draw the partial fill, where we fill in unfilled area, which is what we clip against when we want to
                            //fill the unfilled area
                            g.SetClip(fillRegion, System.Drawing.Drawing2D.CombineMode.Exclude);
                            //draw the grey unfilled area and fill it in
                            DrawPrimitive(g, pen, m_fillStyleData.UnfillBrush, textbrush, font, aaDrawOptions.DrawingUnfilledArea);
                        }
                    }
                }
                finally
                {
                    // Restores the caller's clip on every path, including after an exception in
                    // DrawPrimitive.
                    g.SetClip(prevRegion, System.Drawing.Drawing2D.CombineMode.Replace);
                }
            }
            else //non percent fill
            {
                DrawPrimitive(g, pen, fillbrush, textbrush, font, aaDrawOptions.None);
            }            
        }

        public override void Draw(Graphics g)
        {
            // The public entry passes no pen or brushes and UseAllChildOptions, so the shape draws
            // with its own styles and parent overrides.
            Draw(g, null, null, null, null, aaDrawOptions.UseAllChildOptions);
        }

        /// <summary>
        /// Picks the reader for the stored format version; each older reader must read exactly the
        /// bytes that version wrote, or every later element in the stream is read from the wrong
        /// place. Version 0 reads nothing.
        /// </summary>
        internal override void Load(System.IO.BinaryReader r, uint graphicVersion)
        {
            // From version 35 on, all state, line style included, is read by the base class.
            if (graphicVersion >= 35)       //the latest version
            {
                LoadLatestVersion(r, graphicVersion);            
            }
            else if (graphicVersion >= 15)
            {
                LoadVersion15(r, graphicVersion);
            }
            else if (graphicVersion >= 11)
            {
                LoadVersion11(r, graphicVersion);
            }
            else if (graphicVersion >= 9)
            {
                LoadVersion9(r, graphicVersion);
            }
            else if (graphicVersion >= 4)
            {
                LoadVersion4(r, graphicVersion);
            }
            else if (graphicVersion >= 2)
            {
                // Versions 2 and 3 share one layout, read by LoadVersion3.
                LoadVersion3(r, graphicVersion);
            }
            else if (graphicVersion >= 1)
            {
                LoadVersion1(r, graphicVersion);
            }
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
        }

        /// <summary>
        /// Versions 15 to 34 store the line style right after the base data, and read it straight
        /// into m_lineStyle without a null check.
        /// </summary>
        private void LoadVersion15(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);

            //load the line style data
            m_lineStyleData.m_lineStyle.Load(r, graphicVersion);            
        }

        private void LoadVersion11(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);

            //load old aaLine etc stuff
            if ((this is aaLine) || (this is aaPolyLine) || (this is aaCurve))
            {
                //load the line style data, so we need to make sure we have a valid m_lineStyle object in our linestyledata object
                if ((m_lineStyleData != null) && (m_lineStyleData.m_lineStyle != null))
                {
                    m_lineStyleData.m_lineStyle.Load(r, graphicVersion);
                }
                else
                {
                    //load it into a temporary line style object just to move the streams position
                    aaLineStyle ls = new aaLineStyle();
                    ls.Load(r, graphicVersion);
                    ls.Dispose();
                    ls = null;
                }


                //skip the basic fill style
                aaFillStyle fs = new aaFillStyle();
                if (fs != null)
                {
                    fs.Load(r, graphicVersion);
                    fs.Dispose();
                    fs = null;
                }

                //skip the percent max fill style
                aaFillStyle fs2 = new aaFillStyle();
                if (fs2 != null)
                {
                    fs2.Load(r, graphicVersion);
                    fs2.Dispose();
                    fs2 = null;
                }

                //load percent fill
                Int32 id1 = r.ReadInt32();  //int id1
                Int32 id2 = r.ReadInt32();  //int id2
                Int32 id3 = r.ReadInt32();  //int id3
                Int32 id4 = r.ReadInt32(); //int id4
                Boolean b1 = r.ReadBoolean(); //int b1
                Boolean b2 = r.ReadBoolean(); //int b2
            }
        }

        private void LoadVersion9(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);

            //load old aaLine etc stuff
            if ((this is aaLine) || (this is aaPolyLine) || (this is aaCurve))
            {
                //load the line style data, so we need to make sure we have a valid m_lineStyle object in our linestyledata object
                if ((m_lineStyleData != null) && (m_lineStyleData.m_lineStyle != null))
                {
                    m_lineStyleData.m_lineStyle.Load(r, graphicVersion);
                }
                else
                {
                    //load it into a temporary line style object just to move the streams position
                    aaLineStyle ls = new aaLineStyle();
                    ls.Load(r, graphicVersion);
                    ls.Dispose();
                    ls = null;
                }


                //skip the basic fill style
                aaFillStyle fs = new aaFillStyle();
                if (fs != null)
                {
                    fs.Load(r, graphicVersion);
                    fs.Dispose();
                    fs = null;
                }

            }
        }

        private void LoadVersion4(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);

            //load old aaLine etc stuff
            if ((this is aaLine) || (this is aaPolyLine) || (this is aaCurve))
            {
                //load percent fill                
                Single f1 = r.ReadSingle(); //float per1
                Single f2 = r.ReadSingle(); //float per2
                Single f3 = r.ReadSingle(); //float per3

                //load the line style data, so we need to make sure we have a valid m_lineStyle object in our linestyledata object
                if ((m_lineStyleData != null) && (m_lineStyleData.m_lineStyle != null))
                {
                    m_lineStyleData.m_lineStyle.Load(r, graphicVersion);
                }
                else
                {
                    //load it into a temporary line style object just to move the streams position
                    aaLineStyle ls = new aaLineStyle();
                    ls.Load(r, graphicVersion);
                    ls.Dispose();
                    ls = null;
                }


                //skip the basic fill style
                aaFillStyle fs = new aaFillStyle();                
                if (fs != null)
                {
                    fs.Load(r, graphicVersion);
                    fs.Dispose();
                    fs = null;
                }
            }
        }

        private void LoadVersion3(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);

            //load old aaLine etc stuff
            if ((this is aaLine) || (this is aaPolyLine) || (this is aaCurve))
            {
                //load percent fill                
                Int32 id1 = r.ReadInt32();
                Int32 id2 = r.ReadInt32();
                Int32 id3 = r.ReadInt32();

                //load the line style data, so we need to make sure we have a valid m_lineStyle object in our linestyledata object
                if ((m_lineStyleData != null) && (m_lineStyleData.m_lineStyle != null))
                {
                    m_lineStyleData.m_lineStyle.Load(r, graphicVersion);
                }
                else
                {
                    //load it into a temporary line style object just to move the streams position
                    aaLineStyle ls = new aaLineStyle();
                    ls.Load(r, graphicVersion);
                    ls.Dispose();
                    ls = null;
                }


                //skip the basic fill style
                aaFillStyle fs = new aaFillStyle();
                if (fs != null)
                {
                    fs.Load(r, graphicVersion);
                    fs.Dispose();
                    fs = null;
                }
            }
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            //load earlier versions...the basic base class atts
            Byte b = r.ReadByte();

            base.Load(r, graphicVersion);

            //obsolete data
            Int32 iElement = r.ReadInt32();
            Int32 iRefPoints = r.ReadInt32();
            Int32 iFishPoints = r.ReadInt32();

            //load the line style data, so we need to make sure we have a valid m_lineStyle object in our linestyledata object
            if ((m_lineStyleData != null) && (m_lineStyleData.m_lineStyle != null))
            {
                m_lineStyleData.m_lineStyle.Load(r, graphicVersion);
            }
            else
            {
                //load it into a temporary line style object just to move the streams position
                aaLineStyle ls = new aaLineStyle();
                ls.Load(r, graphicVersion);
                ls.Dispose();
                ls = null;
            }

            //load the fill style data, so we need to make sure we have a valid m_fillStyle object in our fillstyledata object
            if ((m_fillStyleData != null) && (m_fillStyleData.m_fillStyle != null))
            {
                m_fillStyleData.m_fillStyle.Load(r, graphicVersion);
            }
            else
            {
                //load it into a temporary fill style object just to move the streams position
                aaFillStyle fs = new aaFillStyle();
                fs.Load(r, graphicVersion);
                fs.Dispose();
                fs = null;
            }
        }

        //UTILITY HELP
        protected void CallBaseClassLoad(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
        }
    }
}
