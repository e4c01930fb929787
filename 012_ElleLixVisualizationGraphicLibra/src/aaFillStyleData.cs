using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Reflection;

namespace ElleLix.Visualization.GraphicLibrary
{
    //**************************************************************************************/
    /// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="class"]/*' />
    //**************************************************************************************/
	public class aaFillStyleData:IDisposable
	{
        
        #region member variable
        //**************************************************************************************/
        // Private resources for this class
        //**************************************************************************************/
        private const string m_xmlElement_FillStyle				= "FillStyle";
		private const string m_xmlElement_UnfilledStyle			= "UnfilledStyle";
		private const string m_xmlElement_FillBehavior			= "FillBehavior";
		private const string m_xmlElement_HorizontalDirection	= "HorizontalDirection";
		private const string m_xmlElement_VerticalDirection		= "VerticalDirection";
		private const string m_xmlElement_FillOrientation		= "FillOrientation";
		private const string m_xmlAttr_VerticalPercentFill		= "VerticalPercentFill";
		private const string m_xmlAttr_HorizontalPercentFill	= "HorizontalPercentFill";
        //**************************************************************************************/
        /// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="graphicElement"]/*' />
        //**************************************************************************************/
        protected aaGraphicElement m_graphicElement;
        
        internal aaFillStyle m_fillStyle;
		//**************************************************************************************/
		// Private resources for this class
		//**************************************************************************************/
		internal aaFillStyle m_unfillStyle;
        //**************************************************************************************/
        /// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillBehavior"]/*' />
        //**************************************************************************************/
        internal aaFillBehavior m_fillBehavior;
        internal aaVerticalDirection m_verticalDirection;
        internal aaHorizontalDirection m_horizontalDirection;
        internal aaFillBehavior m_internalFillBehavior;
        //**************************************************************************************/
        /// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillOrientation"]/*' />
        //**************************************************************************************/
        internal aaFillOrientation m_fillOrientation = aaFillOrientation.RelativeToGraphic;

		//********************************************************************************************/
		// Resources for internal use
		//********************************************************************************************/
        protected double m_verticalPercentFill = 100;
        protected double m_horizontalPercentFill = 100;
        protected Brush m_fillBrush = null;
		protected Brush m_unfillBrush = null;
		protected Brush m_statusBrush = null;
        protected bool m_fillBrushNeedsUpdate = true;
		protected bool m_unfillBrushNeedsUpdate = true;
		//**************************************************************************************/
		// Solid fill only setting
		//**************************************************************************************/
		private bool m_bSolidFillOnly = false;

		//**************************************************************************************/
		// Common show property
		//**************************************************************************************/
		protected aaFillStyle m_blinkStyle = new aaFillStyle();				// Blink	fillstyle
		protected Brush m_blinkfillbrush;  
		internal double m_percentFillHorizontal = 1;						// Percentage of horizontal filling property
		internal double m_percentMinVertical;								// Percentage of minimum vertical filling property
		internal double m_percentMaxVertical;								// Percentage of maximum vertical filling property
		internal double m_percentMinHorizontal;								// Percentage of minimum horizontal filling property
		internal double m_percentMaxHorizontal;								// Percentage of maximum horizontal filling property
		internal double m_percentFillVertical = 1;							// Percentage of vertical filling property
		internal bool m_percentFillUp = true;								// True：from bottom to top，False: from top to bottom
		internal bool m_percentFillLeft=false;                              // From Left direction Horizontal       
		internal bool m_fillblink;											// Whether need to filling in blink state
		internal bool m_hasHorizontalAnimationEnabled = false;				// Whether there has enable horizontal percent fill animation
		internal bool m_hasVerticalAnimationEnabled = false;				// Whether there has enable vertical percent fill animation
        #endregion

        #region construction/destruction
        //********************************************************************************************/
        // Function: Constructor/Destructor
        //********************************************************************************************/
        internal aaFillStyleData( aaGraphicElement ge )
		{
            // Both styles start at their default values, so the property getters never return null
            // before Load or Dispose.
            m_graphicElement = ge;
			m_fillStyle = new aaFillStyle();								// Create a fillstyle which has default value
			m_unfillStyle = new aaFillStyle();
		}

        /// <summary>
        /// The finalizer only logs. Reaching it means Dispose was never called, because Dispose
        /// suppresses finalization.
        /// </summary>
        ~aaFillStyleData()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        public void Dispose()
        {
            // Each owned style and brush is disposed and set to null, so a second call to Dispose
            // does nothing.
            if (null != m_fillStyle)
            {
                m_fillStyle.Dispose();
                m_fillStyle = null;
            }

            if (null != m_unfillStyle)
            {
                m_unfillStyle.Dispose();
                m_unfillStyle = null;
            }

            if (m_fillBrush != null)
            {
                m_fillBrush.Dispose();
                m_fillBrush = null;
            }

            if (m_unfillBrush != null)
            {
                m_unfillBrush.Dispose();
                m_unfillBrush = null;
            }
            
            if (m_blinkfillbrush != null)
            {
                m_blinkfillbrush.Dispose();
                m_blinkfillbrush = null;
            }

            if (null != m_blinkStyle)
            {
                m_blinkStyle.Dispose();
                m_blinkStyle = null;
            }

            GC.SuppressFinalize(this);
        }
        #endregion

        #region Public Property
		//****************************************************************************************/
		// Property name:	FillStyle
		// Value:			aaFillStyle
		// Read/Write:		Read/Write
		// Function:		To get/set the aaGraphicElement's m_fillStyle Property:Graphic fill type, can be folloing fill type:
		//					solide fill;Gradient fill;Texture fill
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillStyle"]/*' />
		//**************************************************************************************/
		public virtual aaFillStyle FillStyle
		{
			get
			{
				return m_fillStyle;						// Return the graphic's background solid color/gradient effect
				}
			set
			{
				// Null and the current instance are ignored. The setter takes ownership of the
				// value: it disposes the value itself when a solid-only conversion fails, and
				// disposes the old style together with its cached brush.
				if(value!=null && value!=m_fillStyle)
				{
					if(m_bSolidFillOnly)				// Restricting in the control can only be set solid filling
					{
						if(!aaFillStyle.ConvertToSolidFill(ref value, m_graphicElement))		// Convert to solid filling
						{
							value.Dispose();
							return;
						}
					}					
					// The undo record is made before the old style is disposed, so it still holds
					// both the new and the old value.
					if(m_graphicElement.m_container!=null && m_graphicElement.m_container.DesignMode==aaDesignMode.Design)		// Configuration state
					{
						// Record undo
						m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.FillStyle,value,m_fillStyle);
					}
					bool hadValue = m_fillStyle.Equals(value);
					if(m_fillStyle!=null)
					{
						m_fillStyle.Dispose();  // Release the background
						if (m_fillBrush != null)
						{
							m_fillBrush.Dispose();
							m_fillBrush = null;
						}
					}
					m_fillStyle = value;
	
					//Only for group, all child elements will be set the same color as group element.
                    if (m_graphicElement.m_container != null &&
                       m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {                      
                        aaGroup ag = m_graphicElement as aaGroup;
                        if(ag !=null)
                        ag.UpdateGroupFillStyleOnChildren();
                    }

					// Because the BackColor property of the derived class calls the base Fill Style, 
					// which will cause two refresh, So here is a judgement, which can save 50% time
					if(!hadValue)
					{
						m_graphicElement.Invalidate();		// Refresh element
					}
					
				}
			}
		}

		//****************************************************************************************/
		// Property name:	FillStyleGradientCenterPoint
		// Value:			PointF
		// Read/Write:		Read/Write
		// Function:		To get/set the gradient effect's center point
		//					Note:only applies to aaGradientBrush.
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillStyleGradientCenterPoint"]/*' />
		//**************************************************************************************/
		public virtual PointF FillStyleGradientCenterPoint
		{
			get
			{
				// These gradient settings act only on the live fill brush. With no brush, or with
				// a non-gradient style, the getter returns zero and the setter does nothing. The
				// setters change the brush but do not write the value into m_fillStyle.
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillBrush is PathGradientBrush)
				{
					return (m_fillBrush as PathGradientBrush).CenterPoint;
				}
				return new PointF(0f, 0f);
			}
			set
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillBrush is PathGradientBrush)
				{
					(m_fillBrush as PathGradientBrush).CenterPoint = value;
				}
			}
		}

		//****************************************************************************************/
		// Property name:	FillStyleGradientFocusScale
		// Value:			PointF
		// Read/Write:		Read/Write
		// Function:		To get/set the gradient effect's focus scale
		//					Note:only applies to aaGradientBrush.
		//**************************************************************************************/		
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillStyleGradientFocusScale"]/*' />
		//**************************************************************************************/
		public virtual PointF FillStyleGradientFocusScale
		{
			get
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillBrush is PathGradientBrush)
				{
					return (m_fillBrush as PathGradientBrush).FocusScales;
				}
				return new PointF(0f, 0f);
			}
			set
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillBrush is PathGradientBrush)
				{
					(m_fillBrush as PathGradientBrush).FocusScales = value;
				}
			}
		}

		//****************************************************************************************/
		// Property name:	FillStyleGradientGammaCorrection
		// Value:			bool
		// Read/Write:		Read/Write
		// Function:		To get/set whether support Gamma correction
		//					Note:only applies to aaGradientBrush.
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillStyleGradientGammaCorrection"]/*' />
		//**************************************************************************************/
		public virtual bool FillStyleGradientGammaCorrection
		{
			get
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill!=null)
				{
					return m_fillStyle.m_gradientFill.GammaCorrection;
				}
				return false;
			}
			set
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill!=null)
				{
					if(m_fillBrush is LinearGradientBrush)
					{
						(m_fillBrush as LinearGradientBrush).GammaCorrection = value;
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	FillStyleGradientFallOffRate
		// Value:			float
		// Read/Write:		Read/Write
		// Function:		To get/set the gradient effect's falloff rate
		//					Note:only applies to aaGradientBrush.
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillStyleGradientFallOffRate"]/*' />
		//**************************************************************************************/
		public virtual float FillStyleGradientFallOffRate
		{
			get
			{
                if (m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill != null)
				{
					return m_fillStyle.m_gradientFill.FallOffRate;
				}
				return 0f;
			}
			set
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill!=null)
				{
					// The current style shape chooses between a bell curve and a triangular blend.
					// The peak position comes from the style, and the new value is used as the
					// falloff.
					if(m_fillStyle.m_gradientFill.GradientShape==aaGradientShape.Bell)
					{
						if(m_fillBrush is PathGradientBrush)
						{
							(m_fillBrush as PathGradientBrush).SetSigmaBellShape(m_fillStyle.m_gradientFill.PeakPosition, value);
						}
						else if (m_fillBrush is LinearGradientBrush)
						{
							(m_fillBrush as LinearGradientBrush).SetSigmaBellShape(m_fillStyle.m_gradientFill.PeakPosition, value);
						}
					}
					else
					{
						if(m_fillBrush is PathGradientBrush)
						{
							(m_fillBrush as PathGradientBrush).SetBlendTriangularShape(m_fillStyle.m_gradientFill.PeakPosition, value);
						}
						else if (m_fillBrush is LinearGradientBrush)
						{
							(m_fillBrush as LinearGradientBrush).SetBlendTriangularShape(m_fillStyle.m_gradientFill.PeakPosition, value);
						}
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	FillStyleGradientShape
		// Value:			aaGradientShape
		// Read/Write:		Read/Write
		// Function:		To get/set the gradient effect's gradient shape
		//					Note:only applies to aaGradientBrush.
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillStyleGradientShape"]/*' />
		//**************************************************************************************/
		public virtual aaGradientShape FillStyleGradientShape
		{
			get
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill!=null)
				{
					return m_fillStyle.m_gradientFill.GradientShape;
				}
				return aaGradientShape.Bell;
			}
			set
			{
				if(m_fillStyle != null && m_fillBrush != null && m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill!=null)
				{
					// The shape is applied to the brush using the falloff and peak stored in the
					// style.
					if(value==aaGradientShape.Bell)
					{
						if(m_fillBrush is PathGradientBrush)
						{
							(m_fillBrush as PathGradientBrush).SetSigmaBellShape(m_fillStyle.m_gradientFill.PeakPosition, m_fillStyle.m_gradientFill.FallOffRate);
						}
						else if (m_fillBrush is LinearGradientBrush)
						{
							(m_fillBrush as LinearGradientBrush).SetSigmaBellShape(m_fillStyle.m_gradientFill.PeakPosition, m_fillStyle.m_gradientFill.FallOffRate);
						}
					}
					else
					{
						if(m_fillBrush is PathGradientBrush)
						{
							(m_fillBrush as PathGradientBrush).SetBlendTriangularShape(m_fillStyle.m_gradientFill.PeakPosition, m_fillStyle.m_gradientFill.FallOffRate);
						}
						else if (m_fillBrush is LinearGradientBrush)
						{
							(m_fillBrush as LinearGradientBrush).SetBlendTriangularShape(m_fillStyle.m_gradientFill.PeakPosition, m_fillStyle.m_gradientFill.FallOffRate);
						}
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	UnfilledStyle
		// Value:			aaFillStyle
		// Read/Write:		Read/Write
		// Function:		To get/set the aaGraphicElement's m_unfillStyle Property:Graphic fill type, can be folloing fill type:
		//					solide fill;Gradient fill;Texture fill
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="unfilledStyle"]/*' />
		//**************************************************************************************/
		public virtual aaFillStyle UnfilledStyle
		{
			get
			{
				return m_unfillStyle;						// Return the graphic's background solid color/gradient effect
				}
			set
			{
				// Follows the same ownership rules as FillStyle, except that there is no group
				// propagation.
				if(value!=null && value!=m_unfillStyle)
				{
					if(m_bSolidFillOnly)				// Restricting in the control can only be set solid filling
					{
						if(!aaFillStyle.ConvertToSolidFill(ref value, m_graphicElement))		// Convert to solid filling
						{
							value.Dispose();
							return;
						}
					}	
					if(m_graphicElement.m_container!=null && m_graphicElement.m_container.DesignMode==aaDesignMode.Design)		// Configuration state
					{
						// Record undo
						m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.UnfilledStyle,value,m_unfillStyle);
					}
					bool hadValue = m_unfillStyle.Equals(value);
					if(m_unfillStyle!=null)
					{
						m_unfillStyle.Dispose();  // Release the background
						if (m_unfillBrush != null)
						{
							m_unfillBrush.Dispose();
							m_unfillBrush = null;
						}
					}
					m_unfillStyle = value;
									    
					// Because the BackColor property of the derived class calls the base Fill Style, 
					// which will cause two refresh, So here is a judgement, which can save 50% time
					if(!hadValue)
					{
						m_graphicElement.Invalidate();		// Refresh element
					}
					
				}
			}
		}

		//****************************************************************************************/
		// Property name:	FillBehavior
		// Value:			aaFillBehavior
		// Read/Write:		Read/Write
		// Function:		To get/set the fill behavior of gragphic element
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillBehavior"]/*' />
		//**************************************************************************************/
		public virtual aaFillBehavior FillBehavior
		{
			get
			{
				return m_fillBehavior;
			}
			set
			{
				// Undo and repaint happen only in design mode. The value is stored in every mode.
				if(m_graphicElement.m_container!=null && m_graphicElement.m_container.DesignMode==aaDesignMode.Design)		// Configuration state
				{
					// Record undo 
					m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.FillBehavior,value,m_fillBehavior);
					if (!m_graphicElement.m_container.IsInvalidateSuspended)
					{
						m_graphicElement.Invalidate();
					}
				}
				m_fillBehavior = value;
			}
		}

		//****************************************************************************************/
		// Property name:	FillOrientation
		// Value:			aaFillOrientation
		// Read/Write:		Read/Write
		// Function:		To get/set the fill behavior of gragphic element
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillOrientation"]/*' />
		//**************************************************************************************/
		public virtual aaFillOrientation FillOrientation
		{
			get
			{
				return m_fillOrientation;
			}
			set
			{
				if(m_graphicElement.m_container!=null && m_graphicElement.m_container.DesignMode==aaDesignMode.Design)		// Configuration state
				{
					// Record undo
					m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.FillOrientation,value,m_fillOrientation);
				}
				m_fillOrientation = value;
				// The orientation changes the geometry the brushes cover, so the existing brushes
				// are marked for update.
				ResetBrushes();
				m_graphicElement.Invalidate();
			}
		}

		//****************************************************************************************/
		// Property name:	BlinkFillStyle
		// Value:			aaFillStyle
		// Read/Write:		Read/Write
		// Function:		To get/set the fill blink effect when status change
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="blinkFill"]/*' />
		//**************************************************************************************/
		public aaFillStyle BlinkFillStyle
		{
			get
			{
				return m_blinkStyle;
			}
			set
			{
				// Need to define solid filling only
				if(value!=null)
				{
					if(m_bSolidFillOnly)
					{
						if(!aaFillStyle.ConvertToSolidFill(ref value, m_graphicElement))		// Convert to solid filling
						{
							value.Dispose();
							return;
						}
					}
				}
				
				// Releasing / Refresh
				if(m_blinkStyle != null)
				{
					m_blinkStyle.Dispose();						// Release the original resources
				}
				m_blinkStyle = value;
				if(m_blinkfillbrush != null)
				{
					m_blinkfillbrush.Dispose();
				}
				m_blinkfillbrush = m_graphicElement.CreateFillBrush(value);
			}
		}

		//****************************************************************************************/
		// Property name:	FillWithBlink
		// Value:			bool
		// Read/Write:		Read/Write
		// Function:		Flicker the fill color when status change ?
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="fillWithBlink"]/*' />
		//**************************************************************************************/
		public bool FillWithBlink
		{
			get	
			{
				return m_fillblink;
			}
			set 
			{	
				m_fillblink = value;
			}	
		}

		//****************************************************************************************/
		// Property name:	VerticalPercentFill
		// Value:			float
		// Read/Write:		Read/Write
		// Note:			Graphic element vertical fill percentage: 0-100
		//					PercentFillVertical setting need see FillStyleData function: HasPercentFill
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="verticalPercentFill"]/*' />
		//**************************************************************************************/
		public float VerticalPercentFill
		{
			get 
			{
				if(m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
				{
					// At runtime the live fraction is reported as 0-100. In other modes the stored
					// value is returned as is.
					return (float)m_percentFillVertical * 100;							// From 0.0 - 1.0 to 0 - 100
				}
				return (float)m_verticalPercentFill;										// From 0.0 - 1.0 to 0 - 100
			}
			set 
			{
				// Verify that the range is 0-100
				if(value < 0 || value > 100)
				{
					// The method name is the setter name, so dropping its first four characters
					// leaves the property name for the exception.
					throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4),value, m_graphicElement.SharedAmbientData.PercentFillValidRangeMsg);
				}
				if(m_graphicElement.m_container!=null && m_graphicElement.m_container.DesignMode==aaDesignMode.Design)		// Configuration state
				{
					// Record undo
					m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.VerticalPercentFill,value,(float)m_verticalPercentFill);
					if (!m_graphicElement.m_container.IsInvalidateSuspended)
					{
						m_graphicElement.Invalidate();
					}
				}
				if(m_graphicElement.m_container != null)
				{
					if(m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
					{
						// At runtime both forms are kept: the fraction used by drawing and the
						// 0-100 value returned in other modes. For example, 40 is stored as 0.4
						// and 40.
						m_percentFillVertical = (float)value * 0.01f;				// From 0-100 to 0.0 - 1.0
						m_verticalPercentFill = (float)value;					// From 0-100 to 0.0 - 1.0	
                        if (m_graphicElement.HasRuntimePropertyMgr)
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
						// A runtime change turns off rendering optimization before invalidating,
						// so that the new fill level is actually repainted.
						m_graphicElement.DisableRenderingOptimization(true, true);
						m_graphicElement.Invalidate();
					}
					else
					{
						m_verticalPercentFill = (float)value;										// From 0.0 - 1.0 to 0 - 100
					}
				}
				else
				{
					m_verticalPercentFill = (float)value;																
				}
			}
		}

		//****************************************************************************************/
		// Property name:	HorizontalPercentFill
		// Value:			float
		// Read/Write:		Read/Write
		// Note:			Graphic element horinzental fill percentage:0-100
		//					PercentFillVertical setting need see FillStyleData function: HasPercentFill
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="horizontalPercentFill"]/*' />
		//**************************************************************************************/
		public float HorizontalPercentFill
		{
			get 
			{
				if(m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
				{
					return (float)m_percentFillHorizontal * 100;							// From 0.0 - 1.0 to 0 - 100
				}
				return (float)m_horizontalPercentFill;									// From 0.0 - 1.0 to 0 - 100
			}
			set 
			{
				// Verify that the range is 0-100
				if(value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4),value, m_graphicElement.SharedAmbientData.PercentFillValidRangeMsg);
				}
				if(m_graphicElement.m_container!=null && m_graphicElement.m_container.DesignMode==aaDesignMode.Design)		// Configuration state
				{
					// Record undo
					m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.HorizontalPercentFill,value,(float)m_horizontalPercentFill);
					if (!m_graphicElement.m_container.IsInvalidateSuspended)
					{
						m_graphicElement.Invalidate();
					}
				}
				if(m_graphicElement.m_container != null)
				{
					if(m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
					{
						m_percentFillHorizontal = (float)value * 0.01f;				// From 0-100 to 0.0 - 1.0
						m_horizontalPercentFill = (float)value;					// From 0-100 to 0.0 - 1.0	
                        if (m_graphicElement.HasRuntimePropertyMgr)
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
						m_graphicElement.DisableRenderingOptimization(true, true);
						m_graphicElement.Invalidate();
					}
					else
					{
						m_horizontalPercentFill = (float)value;										// From 0.0 - 1.0 to 0 - 100
					}
				}
				else
				{
					m_horizontalPercentFill = (float)value;																
				}
			}
		}

		//****************************************************************************************/
		// Property name:	VerticalDirection
		// Value:			aaVerticalDirection
		// Read/Write:		Read/Write
		// Note:			Graphic element vertical fill direction
		//					Define How to fill graphic: from bottom to top, or from top to bottom
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="verticalDirection"]/*' />
		//**************************************************************************************/
		public virtual aaVerticalDirection VerticalDirection
		{
			get 
			{
				return m_verticalDirection;
			}
			set 
			{
                if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)		// Configuration state
				{
					// Record undo
					m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement,aaPropertyName.VerticalDirection,value,m_verticalDirection);
					if (!m_graphicElement.m_container.IsInvalidateSuspended)
					{
						m_graphicElement.Invalidate();
					}
				}
				m_verticalDirection = value;
				// This keeps the drawing flag in step with the enum. True fills from the bottom to
				// the top.
				m_percentFillUp = m_verticalDirection == aaVerticalDirection.Up;		//True：from bottom to top，False: from top to bottom
			}
		}

		//****************************************************************************************/
		// Property name:	HorizontalDirection
		// Value:			aaHorizontalDirection
		// Read/Write:		Read/Write
		// Note:			Graphic element horizontal fill dierction
		//					Define How to fill graphic: from left to right, or from right to left 
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="horizontalDirection"]/*' />
		//**************************************************************************************/
		public virtual aaHorizontalDirection HorizontalDirection
		{
			get 
			{
				return m_horizontalDirection;
			}
			set 
			{
                if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)		// Configuration state
                {
                    // Record undo
                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.HorizontalDirection, value, m_horizontalDirection);
                    if (!m_graphicElement.m_container.IsInvalidateSuspended)
                    {
                        m_graphicElement.Invalidate();
                    }
                }
				m_horizontalDirection = value;
                // True fills from the left direction.
                m_percentFillLeft = m_horizontalDirection == aaHorizontalDirection.Left;
			}
		}

		//****************************************************************************************/
		// Property name:	HorizontalPercentMin
		// Value:			float
		// Read/Write:		Read/Write
		// Note:			Graphic element rectangle width percent min value
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="horizontalPercentMin"]/*' />
		//**************************************************************************************/
		public virtual float HorizontalPercentMin
		{
			get 
			{
				return (float)m_percentMinHorizontal;
			}
			set 
			{
				// Values outside 0-100 are ignored without an error, unlike the percent-fill
				// setters, which throw.
				if(value>=0 && value<=100)
				{
					m_percentMinHorizontal = value;
					if(m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
					{
                        if (m_graphicElement.HasRuntimePropertyMgr)
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
						m_graphicElement.Invalidate();
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	HorizontalPercentMax
		// Value:			float
		// Read/Write:		Read/Write
		// Note:			Graphic element rectangle width percent max value
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="horizontalPercentMax"]/*' />
		//**************************************************************************************/
		public virtual float HorizontalPercentMax
		{
			get 
			{
				return (float)m_percentMaxHorizontal;
			}
			set 
			{
				if(value>=0 && value<=100)
				{
					m_percentMaxHorizontal = value;
					if(m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
					{
                        if (m_graphicElement.HasRuntimePropertyMgr)
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
						m_graphicElement.Invalidate();
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	VerticalPercentMin
		// Value:			float
		// Read/Write:		Read/Write
		// Note:			Graphic element rectangle height percent min value
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="verticalPercentMin"]/*' />
		//**************************************************************************************/
		public virtual float VerticalPercentMin
		{
			get 
			{
				return (float)m_percentMinVertical;
			}
			set 
			{
				if(value>=0 && value<=100)
				{
					m_percentMinVertical = value;
					if(m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
					{
                        if (m_graphicElement.HasRuntimePropertyMgr)
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
						m_graphicElement.Invalidate();
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	VerticalPercentMax
		// Value:			float
		// Read/Write:		Read/Write
		// Note:			Graphic element rectangle height percent max value
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="verticalPercentMax"]/*' />
		//**************************************************************************************/
		public virtual float VerticalPercentMax
		{
			get 
			{
				return (float)m_percentMaxVertical;
			}
			set 
			{
				if(value>=0 && value<=100)
				{
					m_percentMaxVertical = value;
					if(m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
					{
                        if (m_graphicElement.HasRuntimePropertyMgr)
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
						m_graphicElement.Invalidate();
					}
				}
			}
		}

		//****************************************************************************************/
		// Property name:	BlinkFillBrush
		// Value:			Brush
		// Read/Write:		Read-Only
		// Function:		To get the Brush of fill blink effect when status change
		//**************************************************************************************/
		internal Brush BlinkFillBrush
		{
			get
			{
				// The blink brush is rebuilt lazily when the setter or Dispose left it null.
				if(m_blinkfillbrush == null && m_blinkStyle != null)
				{
					m_blinkfillbrush = m_graphicElement.CreateFillBrush(m_blinkStyle);
				}
				return m_blinkfillbrush;
			}
		}

		//****************************************************************************************/
		// Property name:	FillBrush
		// Value:			Brush
		// Read/Write:		Read-Only
		// Function:		To get the Brush of fill style when status change
		//**************************************************************************************/
		internal Brush FillBrush
		{
			get
			{
				// The brush is created lazily. After that it is rebuilt when the style reports a
				// color change, and otherwise it is only updated in place when ResetBrushes marked
				// it.
				if (m_fillBrush == null)
				{
                    m_fillBrush = m_graphicElement.CreateFillBrush(m_fillStyle);
				}
                else if (m_fillStyle.ColorChanged == true)
                {
                    m_fillBrush.Dispose();
                    m_fillBrush = m_graphicElement.CreateFillBrush(m_fillStyle);
                    // The flag is cleared only after the new brush exists, so the next read
                    // returns the cached brush.
                    m_fillStyle.ColorChanged = false;
                }
				else if(m_fillBrushNeedsUpdate && m_fillStyle != null)
				{
				    if (m_fillStyle.m_fillType == aaFillType.Gradient && m_fillStyle.m_gradientFill != null)
				    {
						if (m_graphicElement != null)
						{
							if (m_graphicElement.m_container != null)
							{
								if(m_graphicElement.m_container.DesignMode == aaDesignMode.Design && (m_fillStyle.m_gradientFill.GradientType == aaGradientType.PointBased || m_fillStyle.m_gradientFill.GradientType == aaGradientType.Radial) )
								{
									// In design mode, below 100% zoom, point-based and radial
									// gradients are recreated rather than updated in place.
									if (m_graphicElement.m_container.m_zoomScale < 1)
									{
										m_fillBrush.Dispose();
										m_fillBrush = m_graphicElement.CreateFillBrush(m_fillStyle);
									}
									else
									{
										m_graphicElement.UpdateGradientBrush(m_fillBrush, aaBrushType.FillBrush, m_fillStyle.m_gradientFill);
									}
								}
								else
								{
									m_graphicElement.UpdateGradientBrush(m_fillBrush, aaBrushType.FillBrush, m_fillStyle.m_gradientFill);
								}
							}
							else
							{
								m_fillBrush.Dispose();
								m_fillBrush = m_graphicElement.CreateFillBrush(m_fillStyle);
							}
						}
				    }
				    else if (m_fillStyle.m_fillType == aaFillType.Texture)
				    {
                        m_graphicElement.UpdateTextureBrush(m_fillBrush, aaBrushType.FillBrush);
                    }
				}

				// This is cleared on every read, including the first creation, so a mark set
				// before the brush existed is dropped.
				m_fillBrushNeedsUpdate = false;
				return m_fillBrush;
			}
		}

		//****************************************************************************************/
		// Property name:	UnfillBrush
		// Value:			Brush
		// Read/Write:		Read-Only
		// Function:		To get the Brush of unfilled style when status change
		//**************************************************************************************/
		internal Brush UnfillBrush
		{
			get
			{
				if (m_unfillBrush == null)
				{
					m_unfillBrush = m_graphicElement.CreateFillBrush(m_unfillStyle);
				}
                else if (m_unfillStyle.ColorChanged == true)
                {
                    m_unfillBrush.Dispose();
                    m_unfillBrush = m_graphicElement.CreateFillBrush(m_unfillStyle);
                    m_unfillStyle.ColorChanged = false;
                }
				else if(m_unfillBrushNeedsUpdate && m_unfillStyle != null)
				{
					if (m_unfillStyle.m_fillType == aaFillType.Gradient && m_unfillStyle.m_gradientFill != null)
					{
						if (m_graphicElement != null)
						{
							if (m_graphicElement.m_container != null)
							{
								if(m_graphicElement.m_container.DesignMode == aaDesignMode.Design && (m_unfillStyle.m_gradientFill.GradientType == aaGradientType.PointBased || m_unfillStyle.m_gradientFill.GradientType == aaGradientType.Radial))
								{
									if (m_graphicElement.m_container.m_zoomScale < 1)
									{
										m_unfillBrush.Dispose();
										m_unfillBrush = m_graphicElement.CreateFillBrush(m_unfillStyle);
									}
									else
									{
										m_graphicElement.UpdateGradientBrush(m_unfillBrush, aaBrushType.UnfillBrush, m_unfillStyle.m_gradientFill);
									}
								}
								else
								{
									m_graphicElement.UpdateGradientBrush(m_unfillBrush, aaBrushType.UnfillBrush, m_unfillStyle.m_gradientFill);
								}
							}
							else
							{
								m_unfillBrush.Dispose();
								m_unfillBrush = m_graphicElement.CreateFillBrush(m_unfillStyle);
							}
						}
					}
					else if (m_unfillStyle.m_fillType == aaFillType.Texture)
					{
                        m_graphicElement.UpdateTextureBrush(m_unfillBrush, aaBrushType.UnfillBrush);
					}
				}
				m_unfillBrushNeedsUpdate = false;
				return m_unfillBrush;
			}
		}

		//****************************************************************************************/
		// Property name:	SolidFillOnly
		// Value:			bool
		// Read/Write:		Read/Write
		// Function:		Setting whether is a solid fill only
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="solidFillOnly"]/*' />
		//**************************************************************************************/
		[Browsable(false)]
		public bool SolidFillOnly
		{
			get
			{
				return m_bSolidFillOnly;
			}
			set
			{
				m_bSolidFillOnly = value;
			}
		}
        #endregion
        
        #region Public method
        //****************************************************************************************/
        // Function name:	ResetBrushes
        // Parameters:		NULL
        // Return:			void
        // Note:			Reset the fill style
        //**************************************************************************************/
        internal void ResetBrushes()
		{
            // Only used private variable to detect whether have Reset brush
            // If use the public property to detect brush's state, neet to design mode or runtime mode
            // The condition branch to avoid create many brush
			if (m_fillBrush != null)
			{
				m_fillBrushNeedsUpdate = true;
			}
			if (m_unfillBrush != null)
			{
				m_unfillBrushNeedsUpdate = true;
			}
		}

		//****************************************************************************************/
		// Property name:	HasPercentFill
		// Value:			bool
		// Read-Only
		// Note:			Judging Whether Have fill in percentage vertical
		//					If FillBehavior = both, the function should be PercentFillVertical > 0, that will fill graphic vertical, PercentFillHorizontal will fill horizontal
		//					If FillBehavior = vertical, the function should be PercentFillVertical > 0, that will fill graphic vertical
		//							If x <= PercentMinVertical, Vertical PercentFill is 0
		//							If x >= PercentMaxVertical, Vertical PercentFill is 1
		//							If PercentMinVertical < x < PercentMaxVertical, Vertical PercentFill is x, and PercentFillUp determines its direction. 
		//							True：from bottom to top，False: from top to bottom
		//					If FillBehavior = none, the element will have no fill effect.
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="hasPercentFill"]/*' />
		//**************************************************************************************/
		public bool HasPercentFill()
		{
			bool bHasHorizontalAnimationEnabled = false;
			bool bHasVerticalAnimationEnabled = false;
			bool bHasFill = false;

            // In design mode the fractions are always rebuilt from the stored 0-100 percents. A
            // behavior that does not include an axis sets that axis to 0.
            if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
			{
				// Detect whether has arrived at a given state, so if do not have arrived (for example, off, off ready),
				// Then need to get the element's property (the ratio of filling, etc.) Get again (via GetCustomValue), 
				// Specific approach aaGraphicElement.ViewForm.GetCustomValue calls
				// OK, this part of the code, in the configuration state will load into data, will not require image refresh, so that will not dead cycle

				// turn off / on
				if(m_graphicElement.m_animations != null)
				{
					aaAnimation aA = m_graphicElement.m_animations[aaAnimationType.HorizontalPercentFill];
					if(aA != null && aA.IsActive)
					{
						bHasHorizontalAnimationEnabled = true;							// If use the aaXXanimation, that state determins whether use the aaXXAnimation to fill.
					}
					aaAnimation vA = m_graphicElement.m_animations[aaAnimationType.VerticalPercentFill];
					if(vA != null && vA.IsActive)
					{
						bHasVerticalAnimationEnabled = true;							// If use the aaXXanimation, that state determins whether use the aaXXAnimation to fill.
					}
				}

				// status judge
				// If complete filling, percentFillHorizontal, percentFillVertical, should be 100
				// If skip filling, percentFillHorizontal, percentFillVertical, should be 0
				if(m_fillBehavior == aaFillBehavior.Horizontal || m_fillBehavior == aaFillBehavior.Both)
				{
					// This converts the stored 0-100 value to a 0.0-1.0 fraction. For example, 40
					// becomes 0.4.
					m_percentFillHorizontal = m_horizontalPercentFill * 0.01;			// This state run with aaPercentFillAnimation, there has been refresh PercentFillHorizontal
				}
				else
				{
					m_percentFillHorizontal = 0;											// This state run with aaOnOffColorAnimation, not need to update PercentFillHorizontal
				}

				if(m_fillBehavior == aaFillBehavior.Vertical || m_fillBehavior == aaFillBehavior.Both)
				{
					m_percentFillVertical = m_verticalPercentFill	* 0.01;				// This state run with aaPercentFillAnimation, there has been refresh PercentFillVertical
				}
				else
				{
					m_percentFillVertical = 0;											// This state run with aaOnOffColorAnimation, not need to update PercentFillVertical
				}

				// Transform method
				m_percentFillUp = m_verticalDirection == aaVerticalDirection.Up;
                m_percentFillLeft = m_horizontalDirection == aaHorizontalDirection.Left;	
			}
			else
			{
				// Runtime
				bHasHorizontalAnimationEnabled = m_hasHorizontalAnimationEnabled;
				bHasVerticalAnimationEnabled = m_hasVerticalAnimationEnabled;

				if(!bHasHorizontalAnimationEnabled)
				{
					if(m_fillBehavior == aaFillBehavior.Horizontal || m_fillBehavior == aaFillBehavior.Both)
					{
						m_percentFillHorizontal = m_horizontalPercentFill * 0.01;			// This state run with aaPercentFillAnimation, there has been refresh PercentFillHorizontal
					}
					else
					{
						m_percentFillHorizontal = 0;											// This state run with aaOnOffColorAnimation, not need to update PercentFillHorizontal
					}
                    m_percentFillLeft = m_horizontalDirection == aaHorizontalDirection.Left;
				}
				
				if(!bHasVerticalAnimationEnabled)
				{
					if(m_fillBehavior == aaFillBehavior.Vertical || m_fillBehavior == aaFillBehavior.Both)
					{
						m_percentFillVertical = m_verticalPercentFill	* 0.01;				// This state run with aaPercentFillAnimation, there has been refresh PercentFillVertical
					}
					else
					{
						m_percentFillVertical = 0;											// This state run with aaOnOffColorAnimation, not need to update PercentFillVertical
					}
					m_percentFillUp = m_verticalDirection == aaVerticalDirection.Up;
				}
			}

            if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
			{
				// (draw), it is certain: FillBehavior-> InternalFillBehavior, -> PercentVertical/Horizontal, -> Draw
				if(m_fillBehavior == aaFillBehavior.Horizontal || m_fillBehavior == aaFillBehavior.Vertical)
				{
					m_internalFillBehavior = m_fillBehavior;	// This item when running with aaFillPercentAnimation,
															// There are certain FillBehavior = Horizontal/Vertical, so that let m_internalFillBehavior
															// And FillBehavior synchronization
				}
				else if(m_percentFillVertical > 0 && m_percentFillHorizontal > 0)
				{
					m_internalFillBehavior = aaFillBehavior.Both;	// This status controls by Image, so that set InternalFillBehavior
				}
				else if(m_percentFillVertical > 0)
				{
					m_internalFillBehavior = aaFillBehavior.Vertical;	// This status controls by Image, so that set InternalFillBehavior
				}
				else if(m_percentFillVertical > 0)
				{
					m_internalFillBehavior = aaFillBehavior.Horizontal;	// This status controls by Image, so that set InternalFillBehavior
				}
				else
				{
					m_internalFillBehavior = aaFillBehavior.Both;	// Not set, when filling out percentage is zero, it is not filled
				}
			}
		
			// Determine whether to carry out color filling, in principle, is PercentFillHorizontal and PercentFillVertical are 1
			// Note:	If FillBehavior setting is aaFillBehavior.Both, the PercentMin / Max Default is 0, is full
			//			If FillBehavior setting is aaFillBehavior.Horizontal / Vertical, the PercentMin / Max Default is 0, is full
			if(m_percentFillHorizontal <= 1 || m_percentFillVertical <= 1 || m_percentMinVertical > 0 || m_percentMaxVertical > 0 || 
				m_percentMinHorizontal > 0 || m_percentMaxHorizontal > 0 )
			{
				// A fill at 100% in both directions with no active animation counts as no percent
				// fill, even when limits are set. The caller can then draw the plain fill.
				if(m_percentFillHorizontal == 1 && bHasHorizontalAnimationEnabled == false && m_percentFillVertical == 1 && bHasVerticalAnimationEnabled == false)
				{
					bHasFill = false;			// FillHorizontal and FillVertical are full and no animation, it means no filling 						
				}
				else
				{
					bHasFill = true;			// At least one item is lack, it represents a filling
				}
			}
			else
			{
				bHasFill = false;
			}

			return bHasFill;
		}
		
		//****************************************************************************************/
		// Property name:	GetFillRegion
		// Value:			Region
		// Read-Only
		// Note:			Get the region of the graphic element vertical fill	
		//**************************************************************************************/
        /// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="getFillRegion"]/*' />
        //**************************************************************************************/
        internal Region GetFillRegion()
        {
            GraphicsPath path1 = new GraphicsPath();
            path1.FillMode = FillMode.Winding;

            aaRectangleStruct m_rect = m_graphicElement.BaseRect;
            aaRectangleStruct m_rect2 = m_graphicElement.BaseRect;

            // path1
            if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
            {
                m_rect = m_graphicElement.BoundingRect;
            }
            // Inflate grows the rectangle by one unit on every side, so the width and height each
            // grow by 2 before any percentage is applied.
            m_rect.Inflate(1, 1);
            if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)		// Configuration state
            {
                if ((m_fillBehavior == aaFillBehavior.Both) && ((m_percentFillHorizontal == 0) || (m_percentFillVertical == 0)))
                {	// If configuration state, and two control it are set with 0, you need to override the settings, namely not fill
                    // In design mode, Both with either fraction at 0 shows no fill at all, without
                    // building any paths.
                    return new Region(Rectangle.Empty);
                }
            }
            else
            {
                // run-time
                bool bHorAnimation = false;	//Whether is animated in the horizontal direction
                bool bVerAnimation = false;	//Whether is animated in the vertical direction
                if (m_graphicElement.Animations != null)
                {
                    aaAnimation m_aA = m_graphicElement.Animations[aaAnimationType.HorizontalPercentFill];	//Horizontal  aanimation?
                    if (m_aA != null && m_aA.IsActive)
                    {
                        bHorAnimation = true;
                    }
                    aaAnimation m_aV = m_graphicElement.Animations[aaAnimationType.VerticalPercentFill];		//Vertical aanimation?
                    if (m_aV != null && m_aV.IsActive)
                    {
                        bVerAnimation = true;
                    }
                }
                // At runtime the empty region is forced only when both animations are active and
                // one fraction has reached 0.
                if (bHorAnimation == true && bVerAnimation == true)
                {
                    //If both directions are animated, we need to judgement which one to override the setting for
                    if (m_percentFillHorizontal == 0 || m_percentFillVertical == 0)
                    {
                        //Override
                        return new Region(Rectangle.Empty);
                    }
                }
            }

            // Do not update m_rect, A copy of it, to avoid to miscalculate element position and size.
            m_rect2 = m_rect;

            // By m_percentFillVertical, calculate the area that should be filled. Because it related with m_percentMinVertical and m_percentMaxVertical,
            // so this kind of complex situation, need to first explain m_percentMinVertical and m_percentMaxVertical
            // tip:a rectangular, find the midpoint of the rectangle directy, will ignore , m_percentMaxVertical,
            // the bottom should be painted to which location.

            //Calculate the area that should be filled, so start and end coordinates of the maximum and minimum points.  
            if (m_percentFillVertical < 1 || m_percentMinVertical > 0 || m_percentMaxVertical > 0)		//If complete filling is necessary to override the setting
            {
                float m_recTop = m_rect2.Y;				// Rectangle top
                float m_recBottom = m_rect2.Bottom;		// Rectangle bottom

                float m_recMin = m_recTop;
                float m_recMax = m_recBottom;
                if (m_percentMinVertical > 0)
                {
                    // m_percentMinVertical is stored as 0-100 and scaled to a fraction of the
                    // height. For example, 10 on a height of 102 moves recMin 10.2 units down
                    // from the top.
                    m_recMin = m_recTop + (m_rect.Height * (float)m_percentMinVertical * 0.01f);
                }
                if (m_percentMaxVertical > 0)
                {
                    // m_percentMaxVertical is taken off from the bottom the same way. For example,
                    // 20 on a height of 102 lifts recMax 20.4 units above the bottom.
                    m_recMax = m_recBottom - (m_rect.Height * (float)m_percentMaxVertical * 0.01f);
                }

                // Finishing process
                float fillHeight = 0;
                if (m_percentFillVertical > 0 && m_percentFillVertical <= 1)
                {
                    // Only this branch scales by the fill fraction. For example, recMin 0 and
                    // recMax 100 with a fraction of 0.4 gives fillHeight 40. A fraction above 1
                    // fills the whole span between recMin and recMax. A fraction of 0 or below
                    // leaves fillHeight at 0.
                    fillHeight = (m_recMax - m_recMin) * (float)m_percentFillVertical;
                }
                else if (m_percentFillVertical > 1)
                {
                    fillHeight = m_recMax - m_recMin;
                }

                if (m_percentFillUp == true)
                {
                    // In paint method,
                    // Directly subtracting the top point from the bottom point produces loss of precision.
                    // [0-based index of original region] -
                    //  ([From bottom to top]    <---------------------------   [From top to bottom]
                    //   fillHeight        + (recBottom-recMax)          - (recMin-recTop) )
                    m_rect2.Y = m_recMax - fillHeight + (m_recBottom - m_recMax) - (m_recMin - m_recTop);
                    // The band below recMin is added to the height, so the filled strip also
                    // covers that band.
                    m_rect2.Height = fillHeight + (m_recMin - m_recTop);
                }
                else
                {
                    // A downward fill always starts at the rectangle top and grows by the same
                    // height as an upward fill.
                    m_rect2.Y = m_recTop;
                    m_rect2.Height = fillHeight + (m_recMin - m_recTop);
                }

                if (m_rect2.Width > 0 && m_rect2.Height > 0)
                {
                    if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
                    {
                        path1.AddRectangle(m_rect2);
                    }
                    else
                    {
                        //Take rotation into account
                        if (m_graphicElement.HasTransform)
                        {
                            // With RelativeToGraphic, the four corners are passed through the
                            // element's transform, so a rotated element gets a rotated strip. The
                            // bounding-box case uses the plain rectangle instead.
                            PointF[] points = new PointF[]{
                                                              new PointF(m_rect2.X, m_rect2.Y), 
                                                              new PointF(m_rect2.Right, m_rect2.Y), 
                                                              new PointF(m_rect2.Right, m_rect2.Bottom),
                                                              new PointF(m_rect2.X, m_rect2.Bottom) };
                            m_graphicElement.TransformPoints(points);
                            path1.AddPolygon(points);
                        }
                        else
                        {
                            path1.AddRectangle(m_rect2);
                        }
                    }
                }
            }
            else if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
            {
                // At runtime, a full vertical fill without limits adds a rectangle only while the
                // vertical animation is active. With no such animation, path1 stays empty, and the
                // region then comes from path2 alone.
                if (m_graphicElement.Animations != null)
                {
                    aaAnimation m_aV = m_graphicElement.Animations[aaAnimationType.VerticalPercentFill];	//Animated?
                    if (m_aV != null && m_aV.IsActive && m_rect2.Width > 0 && m_rect2.Height > 0)
                    {
                        if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
                        {
                            path1.AddRectangle(m_rect2);
                        }
                        else
                        {
                            //Take rotation into account
                            if (m_graphicElement.HasTransform)
                            {
                                PointF[] points = new PointF[]{
                                                                  new PointF(m_rect2.X, m_rect2.Y), 
                                                                  new PointF(m_rect2.Right, m_rect2.Y), 
                                                                  new PointF(m_rect2.Right, m_rect2.Bottom),
                                                                  new PointF(m_rect2.X, m_rect2.Bottom) };
                                m_graphicElement.TransformPoints(points);
                                path1.AddPolygon(points);
                            }
                            else
                            {
                                path1.AddRectangle(m_rect2);
                            }
                        }
                    }
                }

            }
            else
            {
                // Outside runtime, a full vertical fill with no limits covers the whole inflated
                // rectangle.
                if (m_rect2.Width > 0 && m_rect2.Height > 0)
                {
                    if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
                    {
                        path1.AddRectangle(m_rect2);
                    }
                    else
                    {
                        //Take rotation into account
                        if (m_graphicElement.HasTransform)
                        {
                            PointF[] points = new PointF[]{
                                                              new PointF(m_rect2.X, m_rect2.Y), 
                                                              new PointF(m_rect2.Right, m_rect2.Y), 
                                                              new PointF(m_rect2.Right, m_rect2.Bottom),
                                                              new PointF(m_rect2.X, m_rect2.Bottom) };
                            m_graphicElement.TransformPoints(points);
                            path1.AddPolygon(points);
                        }
                        else
                        {
                            path1.AddRectangle(m_rect2);
                        }
                    }
                }
            }

            // path2
            GraphicsPath path2 = new GraphicsPath();
            path2.FillMode = FillMode.Winding;
            // Do not update m_rect, (indirectly) revise elements position, size.
            m_rect2 = m_rect;

            // ----horizontal-----
            if (m_percentFillHorizontal < 1 || m_percentMinHorizontal > 0 || m_percentMaxHorizontal > 0)
            {
                float m_recLeft = m_rect2.X;				// Rectangle left point
                float m_recRight = m_rect2.Right;		// Rectangle right point

                float m_recMin = m_recLeft;
                float m_recMax = m_recRight;
                if (m_percentMinHorizontal > 0)
                {
                    m_recMin = m_recLeft + (m_rect.Width * (float)m_percentMinHorizontal * 0.01f);
                }
                if (m_percentMaxHorizontal > 0)
                {
                    m_recMax = m_recRight - (m_rect.Width * (float)m_percentMaxHorizontal * 0.01f);
                }

                // Finishing process
                float fillWidth = 0;
                if (m_percentFillHorizontal >= 0 && m_percentFillHorizontal <= 1)
                {
                    // Unlike the vertical case, a fraction of exactly 0 is taken here and gives a
                    // width of 0.
                    fillWidth = (m_recMax - m_recMin) * (float)m_percentFillHorizontal;
                }
                else if (m_percentFillHorizontal > 1)
                {
                    fillWidth = m_recMax - m_recMin;
                }

                if (m_percentFillLeft == true)
                {
                    // In paint method,
                    // Directly subtracting the top point from the bottom point produces loss of precision.
                    // [0-based index of original region] -
                    //  ([From bottom to top]    <---------------------------   [From top to bottom]
                    //   fillWidth        + (recBottom-recMax)          - (recMin-recTop) )
                    m_rect2.X = m_recMax - fillWidth + (m_recRight - m_recMax) - (m_recMin - m_recLeft);	// Righ - Max + Min - Left
                    m_rect2.Width = fillWidth + (m_recMin - m_recLeft);
                }
                else
                {
                    m_rect2.X = m_recLeft;
                    m_rect2.Width = fillWidth + (m_recMin - m_recLeft);
                }

                //Has fill area ?
                if (m_rect2.Width > 0 && m_rect2.Height > 0)
                {
                    if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
                    {
                        path2.AddRectangle(m_rect2);
                    }
                    else
                    {
                        //Take rotation into account
                        if (m_graphicElement.HasTransform)
                        {
                            PointF[] points = new PointF[]{
                                                              new PointF(m_rect2.X, m_rect2.Y),
                                                              new PointF(m_rect2.Right, m_rect2.Y),
                                                              new PointF(m_rect2.Right, m_rect2.Bottom),
                                                              new PointF(m_rect2.X, m_rect2.Bottom) };
                            m_graphicElement.TransformPoints(points);
                            path2.AddPolygon(points);
                        }
                        else
                        {
                            path2.AddRectangle(m_rect2);
                        }
                    }
                }
            }
            else if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
            {
                if (m_graphicElement.Animations != null)
                {
                    aaAnimation m_aH = m_graphicElement.Animations[aaAnimationType.HorizontalPercentFill];	//Animated?
                    if (m_aH != null && m_aH.IsActive && m_rect2.Width > 0 && m_rect2.Height > 0)
                    {
                        if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
                        {
                            path2.AddRectangle(m_rect2);
                        }
                        else
                        {
                            //Take rotation into account
                            if (m_graphicElement.HasTransform)
                            {
                                PointF[] points = new PointF[]{
                                                                  new PointF(m_rect2.X, m_rect2.Y), 
                                                                  new PointF(m_rect2.Right, m_rect2.Y), 
                                                                  new PointF(m_rect2.Right, m_rect2.Bottom),
                                                                  new PointF(m_rect2.X, m_rect2.Bottom) };
                                m_graphicElement.TransformPoints(points);
                                path2.AddPolygon(points);
                            }
                            else
                            {
                                path2.AddRectangle(m_rect2);
                            }
                        }
                    }
                }
            }
            else
            {
                if (m_rect2.Width > 0 && m_rect2.Height > 0)
                {
                    if (m_fillOrientation == aaFillOrientation.RelativeToBoundingBox)
                    {
                        path2.AddRectangle(m_rect2);
                    }
                    else
                    {
                        //Take rotation into account
                        if (m_graphicElement.HasTransform)
                        {
                            PointF[] points = new PointF[]{
                                                              new PointF(m_rect2.X, m_rect2.Y), 
                                                              new PointF(m_rect2.Right, m_rect2.Y), 
                                                              new PointF(m_rect2.Right, m_rect2.Bottom),
                                                              new PointF(m_rect2.X, m_rect2.Bottom) };
                            m_graphicElement.TransformPoints(points);
                            path2.AddPolygon(points);
                        }
                        else
                        {
                            path2.AddRectangle(m_rect2);
                        }
                    }
                }
            }

            // Region
            Region re = null;
            // When both strips exist, the fill region is their intersection. When only one exists,
            // that one is used. When neither exists, the region is empty. The caller owns the
            // returned Region and must dispose it.
            if (path1 != null && path1.PointCount > 0)
            {
                re = new Region(path1);
                if (path2 != null && path2.PointCount > 0)
                {
                    re.Intersect(path2);
                }
            }
            else
            {
                if (path2 != null && path2.PointCount > 0)
                {
                    re = new Region(path2);
                }
                else
                {
                    re = new Region(Rectangle.Empty);
                }
            }

            // Environmental protection
            if (path2 != null)
            {
                path2.Dispose();
                path2 = null;
            }
            if (path1 != null)
            {
                path1.Dispose();
                path1 = null;
            }

            return re;
        }
        #endregion

		#region load / save
		//**************************************************************************************/
		// Function name:	Save
		// Parameters:		BinaryWriter	: output stream 
		// Return:			void
		// Function:		Save the fill styles, fill behavior, directions, orientation and percentages
		//**************************************************************************************/
		//**************************************************************************************/
		/// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="save1"]/*' />
		//**************************************************************************************/
		public void Save(BinaryWriter w)
		{
			// Preserve fill style
			if(m_fillStyle != null)
			{
				m_fillStyle.Save(w);						// Save fill style
			}
			// Save the graphic element when run unfilled style style
			if(m_unfillStyle != null)
			{
				m_unfillStyle.Save(w);						// Save fill style
			}
			// Save other information
			w.Write((int)m_fillBehavior);					// Save fill behavior 
			w.Write((int)m_verticalDirection);				// Save vertical percent fill behavior
			w.Write((int)m_horizontalDirection);			// Save horizontal percent fill behavior
			w.Write((int)m_fillOrientation);				// Save fill orientation
			w.Write(m_verticalPercentFill);					// Save fill vertical percent
			w.Write(m_horizontalPercentFill);				// Save fill horizontal percent
		}
		
		//**************************************************************************************/
		// Function name:	Load
		// Parameters:		BinaryReader	: input stream 
		// Return:			void
		// Function:		Load the fill styles, fill behavior, directions, orientation and percentages
		//**************************************************************************************/
		internal void Load(BinaryReader r, uint graphicVersion)
		{
			if(m_fillStyle == null)
			{
				m_fillStyle = new aaFillStyle(r, graphicVersion);		// Load fill style
			}
			else
			{
				m_fillStyle.Load(r, graphicVersion);						// Load fill style
			}

			if(m_unfillStyle == null)
			{
				m_unfillStyle = new aaFillStyle(r, graphicVersion);		// Load unfilled style
			}
			else
			{
				m_unfillStyle.Load(r, graphicVersion);
			}

			// Need to define solid filling only
			if(m_bSolidFillOnly)
			{
				if(!aaFillStyle.ConvertToSolidFill(ref m_fillStyle, m_graphicElement))							// Convert to solid filling
				{
					m_fillStyle.Dispose();
					m_fillStyle = new aaFillStyle();
				}
				if(!aaFillStyle.ConvertToSolidFill(ref m_unfillStyle, m_graphicElement))							// Convert to solid filling
				{
					m_unfillStyle.Dispose();
					m_unfillStyle = new aaFillStyle();
				}
			}

			// Load other information
			m_fillBehavior = (aaFillBehavior)r.ReadInt32();					// Load fill mode
			m_verticalDirection = (aaVerticalDirection)r.ReadInt32();		// Load vertical filling direction
			m_horizontalDirection = (aaHorizontalDirection)r.ReadInt32();	// Load horizontal filling direction
			m_fillOrientation = (aaFillOrientation)r.ReadInt32();			// Load fill orientation
			m_verticalPercentFill = r.ReadDouble();							// Load fill vertical percent
			m_horizontalPercentFill = r.ReadDouble();						// Load fill horizontal percent
		}

        /// <include file='ElleLix.Visualization.GraphicLibrary.doc.xml' path='doc/aaFillStyleData[@name="save2"]/*' />
		public virtual void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
		{
			// A null document or node writes nothing.
			if(doc==null || node==null)
			{
				return;
			}

			// Variable
			XmlElement xelement = null;
			XmlNode xnode = null;

			// Preserve fill style
			if(m_fillStyle != null)
			{
				// Each style is written into its own child element. The percents are written as
				// attributes on the node itself.
				xelement = doc.CreateElement(m_xmlElement_FillStyle);
				m_fillStyle.Save(doc, xelement, eFormat);
				node.AppendChild(xelement);
				
			}

			// Save the graphic element when run unfilled style style
			if(m_unfillStyle != null)
			{
				xelement = doc.CreateElement(m_xmlElement_UnfilledStyle);
				m_unfillStyle.Save(doc, xelement, eFormat);
				node.AppendChild(xelement);
			}

			// Save other information
			xelement = doc.CreateElement(m_xmlElement_FillBehavior);					// Save fill behavior 
			xelement.InnerText = m_fillBehavior.ToString();
			node.AppendChild(xelement);
			
			xelement = doc.CreateElement(m_xmlElement_HorizontalDirection);	// Save horizontal percent fill behavior
			xelement.InnerText = m_horizontalDirection.ToString();
			node.AppendChild(xelement);

			xelement = doc.CreateElement(m_xmlElement_VerticalDirection);				// Save vertical percent fill behavior
			xelement.InnerText = m_verticalDirection.ToString();
			node.AppendChild(xelement);
			
			xelement = doc.CreateElement(m_xmlElement_FillOrientation);				// Save fill orientation
			xelement.InnerText = m_fillOrientation.ToString();
			node.AppendChild(xelement);

			xnode = doc.CreateAttribute(m_xmlAttr_VerticalPercentFill);					// Add custom properties： Save fill vertical percent
			// Written with the invariant culture, as Load reads it.
			xnode.Value = m_verticalPercentFill.ToString(System.Globalization.CultureInfo.InvariantCulture);
			node.Attributes.SetNamedItem(xnode);

			xnode = doc.CreateAttribute(m_xmlAttr_HorizontalPercentFill);				// Add custom properties： Save fill horizontal percent
			xnode.Value = m_horizontalPercentFill.ToString(System.Globalization.CultureInfo.InvariantCulture);
			node.Attributes.SetNamedItem(xnode);
			
		}

		public virtual void Load(XmlNode node, uint graphicVersion)
		{
			// Version 0 data loads nothing, and the current settings are kept.
			if(graphicVersion >= 1)
			{
				LoadLatestVersion(node, graphicVersion);
			}
		}

		private void LoadLatestVersion(XmlNode node, uint graphicVersion)
		{
			// Get XML Structure
			if(node == null)
			{
				return;
			}

			// Variable
			XmlElement xelement = null;
			XmlNode xnode = null;

			// Create if not has object
			if(m_fillStyle == null)
			{
				m_fillStyle = new aaFillStyle();
			}
			if(m_fillStyle == null)
			{
				m_unfillStyle = new aaFillStyle();
			}

			// Load fill style
			xelement = node.SelectSingleNode(m_xmlElement_FillStyle) as XmlElement;
			if(xelement != null)
			{
				m_fillStyle.Load(xelement, graphicVersion);							// Load fill style
			}

			// Load unfilled style style
			xelement = node.SelectSingleNode(m_xmlElement_UnfilledStyle) as XmlElement;
			if(xelement != null)
			{
				m_unfillStyle.Load(xelement, graphicVersion);
			}

			// Need to define solid filling only
			if(m_bSolidFillOnly)
			{
				if(!aaFillStyle.ConvertToSolidFill(ref m_fillStyle, m_graphicElement))							// Convert to solid filling
				{
					m_fillStyle.Dispose();
					m_fillStyle = new aaFillStyle();
				}
				if(!aaFillStyle.ConvertToSolidFill(ref m_unfillStyle, m_graphicElement))							// Convert to solid filling
				{
					m_unfillStyle.Dispose();
					m_unfillStyle = new aaFillStyle();
				}
			}

			// Load fill mode
			xelement = node.SelectSingleNode(m_xmlElement_FillBehavior) as XmlElement;
			if(xelement != null)
			{
				// Loading goes through the public setters. In design mode this records undo and
				// repaints, and the percent setters throw on values outside 0-100. Parsing ignores
				// case.
				FillBehavior = (aaFillBehavior)Enum.Parse(typeof(aaFillBehavior), xelement.InnerText, true);
			}
		
			// Load horizontal filling direction
			xelement = node.SelectSingleNode(m_xmlElement_HorizontalDirection) as XmlElement;
			if(xelement != null)
			{
				HorizontalDirection = (aaHorizontalDirection)Enum.Parse(typeof(aaHorizontalDirection), xelement.InnerText, true);
			}

			// Load vertical filling direction
			xelement = node.SelectSingleNode(m_xmlElement_VerticalDirection) as XmlElement;
			if(xelement != null)
			{
				VerticalDirection = (aaVerticalDirection)Enum.Parse(typeof(aaVerticalDirection), xelement.InnerText, true);
			}

			// Load fill orientation
			xelement = node.SelectSingleNode(m_xmlElement_FillOrientation) as XmlElement;
			if(xelement != null)
			{
				FillOrientation = (aaFillOrientation)Enum.Parse(typeof(aaFillOrientation), xelement.InnerText, true);
			}
			
			// Load fill vertical percent
			xnode = node.Attributes.GetNamedItem(m_xmlAttr_VerticalPercentFill);
			if(xnode != null)
			{
				// The value is parsed with the invariant culture Save writes it in.
				VerticalPercentFill = float.Parse(xnode.Value, System.Globalization.CultureInfo.InvariantCulture);
			}

			// Load fill horizontal percent
			xnode = node.Attributes.GetNamedItem(m_xmlAttr_HorizontalPercentFill);
			if(xnode != null)
			{
				HorizontalPercentFill = float.Parse(xnode.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		#endregion
	}
}
