using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using ElleLix.Visualization.GraphicLibrary.Common;

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// Summary description for DisplayGraphicContainer.
	/// </summary>
	public class aaDisplayGraphicContainer : aaSymbolDisplayContainerBase
	{

		#region Delegate Definitions

		public delegate void AttributeConnectionStatusEventHandler(object sender,ACStatusEventArgs e);

		#endregion

        #region XMLConstants

	    private const string      m_xmlElement_BackFillColor      = "BackFillColor";

	    private const string      m_xmlAttribute_IsBackImageStored  = "IsBackgroundImageStored";
        private const string      m_xmlAttribute_RefreshRate  = "RefreshRate";

	    private const string      m_xmlElement_BackgroundImage    = "BackgroundImage";
        private const string    m_xmlNode_ImageDef                = "Image";
        private const string    m_xmlNode_ImageDefFileName        = "FileName";

	    private const string      m_xmlAttr_ImageFillStyle        = "ImageFillStyle";
        private const string      m_xmlAttr_ImageAlignment        = "Alignment";

        private const string      m_xmlAttr_Height                = "Height";
        private const string      m_xmlAttr_Width                 = "Width";
        private const string      m_xmlAttr_Locked                = "Locked"; 

        // aaDisplayGraphic element definition
        private const string m_xmlAttr_Namespace                = "xmlns:aa";
        private const string m_xmlAttr_SchemaInstance           = "xmlns:xsi";
        private const string m_xmlAttr_SchemaLocation       = "xsi:schemaLocation";

        public const  string NodeName                       = "aa:Display";
        private const string Prefix                         = "aa";
        private const string NodeNameWithoutPrefix          = "Display";    

        private const string m_xmlAttr_GraphicVersion		= "GraphicVersion";

            #endregion

        #region Definitions
        // The image that will be displayed in the container. 

        protected Image m_image;

        // Image OR backfill Style.  
        protected aaDisplayType m_displayType;

        // Do we have a Title caption.  
        protected bool m_titleBar;

        // What is the caption for the Title caption
        protected string m_titleCaption;

        // Position that a container will start at when it is displayed 
        protected aaStartPosition m_startPosition;

        // If the Start position is custom then this contains the custom point.
        protected Point m_startPositionCustom;


        // Background Colors that will be used to fill the container.
        protected aaFillStyle m_fillStyle;
        protected Brush m_backgroundBrush;
        #endregion

        #region Addtional Image Settings

        // Background Image... is the image a watermark or something that is tiled for the entire display.
        protected TextureBrush m_textureBrush;

       
        protected aaAlignment m_imageAlignment = aaAlignment.Centers;
        // How is the image going to be stretched to fit inside the display container.  We can tile the image to show it as a textbrush or we can stretch the image to fit inside the container.
        // We can also let the image to be placed in its normal position and have the rest of container to be filled with the color provided as the BackColor.
        protected aaImageStyle m_imageStyle;

        // If the image style is normal then where do we position the image
        protected float m_imageX, m_imageY;

        // Stream of image stored in memory of this container
        protected MemoryStream m_imageStream;

        // Source path of the image
        protected string m_sourceImage = string.Empty;

        // true: update the image stream on assigning Image to this object; false: do not update the imagestream
        protected bool m_updateImageStream = true;

        #region Refresh Rate

        // Refresh rate of the display
        protected int m_refreshRate;

        #endregion

        #region Attribute connection status

        protected bool m_isConnectionStatusGood;
        #endregion

        #region String Not to be localized
        protected string m_RefreshRateArgumentMsg;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public aaDisplayGraphicContainer()
            : this(null, null, aaDesignMode.Design, aaInitializationMode.Normal, null)
        {}

        /// <summary>
        /// constructor - used externally
        /// </summary>
        /// <param name="parent">Parent of the container</param>
        /// <param name="host">Container host</param>
        /// <param name="designMode">Design time or run time</param>
        /// <param name="p_sharedAmbientData">Shared ambient data</param>
        public aaDisplayGraphicContainer(IGraphicContainerHost parent, Control host, aaDesignMode designMode, aaSharedAmbientData p_sharedAmbientData)
			: this(parent, host, designMode, aaInitializationMode.Normal, p_sharedAmbientData)
		{}

		/// <summary>
		/// constructor - used externally
		/// </summary>
        /// <param name="parent">Parent of the container</param>
        /// <param name="host">Container host</param>
        /// <param name="designMode">Design time or run time</param>
        /// <param name="initMode">Initialization mode of the container</param>
        /// <param name="p_sharedAmbientData">Shared ambient data</param>
        public aaDisplayGraphicContainer(IGraphicContainerHost parent, Control host, aaDesignMode designMode, aaInitializationMode initMode, aaSharedAmbientData p_sharedAmbientData)
			: base(parent, host, designMode, initMode)
		{
			m_sharedAmbientData = p_sharedAmbientData;
			// Only Normal initialisation sets up the caption and the default white fill style and
			// brush. Other modes rely on a later load to provide the fill style before drawing or
			// saving.
			if(initMode == aaInitializationMode.Normal)
			{
				m_titleCaption  = string.Empty;
				// Give this guy the default colour.  If you want
				// something else then use the proper mechanism.
				UpdateBackgroundSettings();

			}
			// This is set in every initialisation mode.
			m_shouldManageFocus = true;
		}


        /// <summary>
        /// Create an new element
        /// </summary>
        /// <returns>Element</returns>
        protected override aaGraphicElement CreateElement()
		{
			return new aaDisplayGraphicContainer();
		}

        /// <summary>
        /// Cloning
        /// </summary>
        /// <param name="clone">clone element</param>
        protected internal override void Cloned(aaGraphicElement clone) 
		{
			base.Cloned(clone);
		
			aaDisplayGraphicContainer disContainer = clone as aaDisplayGraphicContainer;
			if (disContainer != null) 
			{
				// The clone shares the same ambient data instance and does not receive a copy.
				disContainer.m_sharedAmbientData = m_sharedAmbientData;
			}
		}
        /// <summary>
        /// finaliser... logs an error if the object was not disposed
        /// </summary>
        ~aaDisplayGraphicContainer()
        {
            // This runs only if Dispose was never called, because Dispose suppresses finalisation.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        #endregion



		#region Disposable
        /// <summary>
        /// dispose - performs the actual disposing of the object
        /// </summary>
        public override void Dispose()
        {
			// The base is disposed first, and then the brushes, fill style, image and image stream
			// owned by this container are released.
			base.Dispose();
	
            if (m_textureBrush!=null)
            {
                m_textureBrush.Dispose();
                m_textureBrush = null;
            }
            if (m_backgroundBrush != null)
            {
                m_backgroundBrush.Dispose();
                m_backgroundBrush = null;
            }
            if (m_fillStyle != null)
            {
                m_fillStyle.Dispose();
                m_fillStyle = null;
            }
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream.Dispose();
                m_imageStream = null;
            }
            m_titleCaption = null;

            m_sharedAmbientData = null;
            // Once Dispose has run, the finaliser no longer logs a dispose error.
            GC.SuppressFinalize(this);
        }
        #endregion

		#region Public Properties

        /// <summary>
        /// Gets/sets the name of the element
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Refresh rate
        /// </summary>
        [aaLocalizedCategory("Category.Behavior")]
        [Browsable(true)]
        [DefaultValue(0)]
        [aaLocalizedDescription("DisplayGraphicContainer.RefreshRateDescription")]
        public int RefreshRate 
        {
            get { return m_refreshRate; } 
            set
            {
                if (value < 0)
                {
                    if (m_RefreshRateArgumentMsg == null)
                    {
                        m_RefreshRateArgumentMsg = aaGraphicLibraryResource.GetString("RefreshRateGreaterThanZero");
                    }
                    // The parameter name is taken from the running accessor name with its first
                    // four characters removed, so "set_RefreshRate" reports as "RefreshRate".
                    throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4),
                        value, m_RefreshRateArgumentMsg);
                }
                // Change events are raised only at design time, and they fire before the new value
                // is stored, so handlers see the old value in the field.
                if (DesignMode == aaDesignMode.Design)
                {
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.RefreshRate, value, m_refreshRate);
                }
                m_refreshRate = value;

            }
	    }

        /// <summary>
        /// Y coordinate of the display element
        /// </summary>
        [Browsable(false)]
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

        /// <summary>
        /// X coordinate of the display element
        /// </summary>
        [Browsable(false)]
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

        /// <summary> 
		/// Width of the element
		/// </summary>
		[Browsable(true)]
		[aaLocalizedDescription("DisplayGraphicContainer.WidthDescription")]
		[aaLocalizedCategory("Category.Appearance")]
        [DefaultValue(640)]
		public override int Width 
        {
            get { return aaMath.Round(m_baseRect.Width); }
            set
            {
                // Max limiting the Width to 2000.
                SetWidth(value, false);
            }
        }

        /// <summary>
        /// Gets/sets internal width of the element
        /// </summary>
        [Browsable(false)]
        public override float Width_Internal 
		{
            get { return m_baseRect.Width; }
            set
            {
                SetWidth(value, true);
            }
        }

        /// <summary>
        /// Height of the element
        /// </summary>
        [aaLocalizedCategory("Category.Appearance")]
		[aaLocalizedDescription("DisplayGraphicContainer.HeightDescription")]
		[Browsable(true)]
        [DefaultValue(480)]
		public override int Height 
        {
            get { return aaMath.Round(m_baseRect.Height); }
            set
            {
                // Max limiting the Height to 2000.
                SetHeight(value, false);
            }

		}

        /// <summary>
        /// Gets/sets internal height of the element
        /// </summary>
        [Browsable(false)]
        public override float Height_Internal 
		{
            get { return m_baseRect.Height; }
            set
            {
                SetHeight(value, true);
            }
		}

        /// <summary>
        /// Gets/sets the location of the element
        /// </summary>
        public override PointF Location
        {
            get { return base.Location; }
            set
            {
                // A move is applied only if the whole container stays within 0 to 2000 on both
                // axes; otherwise it is dropped silently. Only the host control is moved;
                // base.Location is never set here.
                if (value.X >= MIN_ELEMENT_VALUE && (value.X + m_baseRect.Width) <= 2000f)
                {
                    if (value.Y >= MIN_ELEMENT_VALUE && (value.Y + m_baseRect.Height) <= 2000f)
                    {
                        if (Host != null)
                        {
                            Host.Location = new Point(aaMath.Round(value.X), aaMath.Round(value.Y));
                        }
                    }
                }
            }
        }

        /// <summary> 
		/// Gets/sets the locked state of the element
		/// </summary>
		[aaLocalizedDescription("DisplayGraphicContainer.LockedDescription")]
        public override bool Locked
        {
            get { return m_locked; }
            set 
            {
                // Is the value of locked same or not.  If locked state was changed, raise
                // an event.
               if (value != m_locked)
                {
                    // Raise an event only at design time.
                    if (DesignMode == aaDesignMode.Design)
                    {
                        OnGraphicElementPropertyValueChanged(this, aaPropertyName.Locked, value, m_locked);
                    }
                    m_locked = value;
                }

            }
        }

        #region Image Properties
        /// <summary>
		/// Align the  image in the container.
		/// </summary>
		[DefaultValue(aaAlignment.Centers)]
		[Browsable(true)]
		[aaLocalizedCategory("Category.Appearance")]
		[aaLocalizedDescription("DisplayGraphicContainer.ImageAlignmentDescription")]
		public aaAlignment ImageAlignment
		{
			get { return m_imageAlignment; }
			set
			{
				OnGraphicElementPropertyValueChanged(this, aaPropertyName.ImageAlignment, value, m_imageAlignment);
				m_imageAlignment = value;
				UpdateBackgroundSettings();
			}
		}


		/// <summary>
		/// Tell the container how we should draw the image associated with the container.
		/// </summary>
		[aaLocalizedCategory("Category.Appearance")]
		[DefaultValue(aaImageStyle.Normal)]
		[Browsable(true)]
		[aaLocalizedDescription("DisplayGraphicContainer.ImageStyleDescription")]
		public aaImageStyle ImageStyle
		{
			get { return m_imageStyle; }
			set
			{
				OnGraphicElementPropertyValueChanged(this, aaPropertyName.ImageStyle, value, m_imageStyle);
				m_imageStyle = value;
				UpdateBackgroundSettings();
			}
		}

        /// <summary>
		/// Set the background color for the container
		/// </summary>
		[aaLocalizedDescription("DisplayGraphicContainer.BackColorDescription")]
		[Editor("ElleLix.Visualization.GraphicEditor.ColorPicker.aaFillColorEditor,ElleLix.Visualization.GraphicEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeFillStyleConverter,ElleLix.Visualization.GraphicEditor")]
		[Browsable(true)]
		[aaLocalizedCategory("Category.Appearance")]
		public aaFillStyle BackColor
	    {
		    get
		    {
			    return m_fillStyle;
		    }
            set
            {
                // Copy the values only if a new fillstyle is specified, 
                // otherwise nothing is touched.
                if(value != null && value != m_fillStyle)
			    {
                    if(DesignMode == aaDesignMode.Design)
                    {
                        OnGraphicElementPropertyValueChanged(this, aaPropertyName.FillStyle, value, m_fillStyle);
                    }

                    if(m_fillStyle != null)
                    {
                        m_fillStyle.Dispose();
                        m_fillStyle = null;                       
                    }
                    // Let's use the new fillstyle
                    m_fillStyle = value;
                    // The brush built from the old style is dropped so that
                    // UpdateBackgroundSettings rebuilds it from the new one.
                    if (m_backgroundBrush != null)
                    {
                        m_backgroundBrush.Dispose();
                        m_backgroundBrush = null;
                    }
                    UpdateBackgroundSettings();
                }
            }
	    }


        [Browsable(false)]
        public MemoryStream ImageStream
		{
			get { return this.m_imageStream;	}
			set
            { 
				m_imageStream = value;
			}
        }

        /// <summary>
        /// Image bound to this symbol
        /// </summary>
        [DefaultValue(null)]
        [aaLocalizedCategory("Category.Appearance")]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeColorConverter,ElleLix.Visualization.GraphicEditor")]
        [Browsable(true)]
        [aaLocalizedDescription("DisplayGraphicContainer.ImageDescription")]
        [Editor("ElleLix.Visualization.GraphicEditor.aaImageEditor,ElleLix.Visualization.GraphicEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public Image Image
        {
          get {return m_image;}
          set
          {
              // In read-only mode the assignment is ignored silently, with no event and no
              // background rebuild.
              if (m_readOnly)
                  return;

                  // Send Graphic element property changed event
                OnGraphicElementPropertyValueChanged(this, aaPropertyName.Image, value, m_image);
                m_image = value;
                if (m_updateImageStream)
                {
                    aaImage.RenewImageStream(ref m_imageStream, m_image);
                }
                UpdateBackgroundSettings();
                RefreshPropertyGrid();
          }   
        }

        #endregion
        #region Custom Attribute properties
        /// <summary>
		/// Custom Properties
		/// </summary>
		[Browsable(true)]
		public override aaGraphicAttributeManager CustomProperties
		{
			get
			{
				return this.GraphicAttributeMgr;
			}
			set
			{
				this.GraphicAttributeMgr=value;
			}
		}
        #endregion
        /// <summary>
        /// SourceImage
        /// </summary>
        [Browsable(false)]
        public string SourceImage
        {
            get { return m_sourceImage; }
            set { m_sourceImage = value; }
        }

        [Browsable(false)]
        public bool AttributeConnectionStatus
        {
            get { return m_isConnectionStatusGood; }
            set
            {
                // The event fires only when the status actually changes.
                if (m_isConnectionStatusGood != value)
                {
                    m_isConnectionStatusGood = value;
                    FireAttributeConnectionStatusEvent(m_isConnectionStatusGood);
                }
            }
        }
		#endregion
		#region Private Methods
        /// <summary>
        /// Set the height of the element
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="isInternalCall">internal call</param>
       private void SetHeight(float value, bool isInternalCall)
        {
            // Range 0 to 2000 inclusive. The message is formatted from m_sharedAmbientData, so a
            // container built without shared ambient data throws NullReferenceException here
            // instead of the range exception.
            if (value < 0 || value > 2000f)
            {
                throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4),
                    value, String.Format(m_sharedAmbientData.HeightRangeArgumentMsg, 2000f));
            }
            else
            {
                if (DesignMode == aaDesignMode.Design)
                {
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.Height, value, m_baseRect.Height);
                }

                if (isInternalCall)
                {
                    // Internal calls keep the fractional value; the public Height path rounds to a
                    // whole number first.
                    base.Height_Internal = value;
                }
                else
                {
                    base.Height = aaMath.Round(value);
                }
            }
            // Alignment offsets depend on the container size, so they are recomputed after every
            // resize.
            UpdateBackgroundSettings();
            
        }

        /// <summary>
        /// Set the width of the element
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="isInternalCall">internal call</param>
        private void SetWidth(float value, bool isInternalCall)
        {
            // Same 0 to 2000 inclusive range and shared ambient data dependency as SetHeight.
            if (value < 0 || value > 2000f)
            {
                throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4),
                    value, String.Format(m_sharedAmbientData.WidthRangeArgumentMsg, 2000f));
            }
            else
            {
                if (DesignMode == aaDesignMode.Design)
                {
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.Width, value, m_baseRect.Width);
                }

                if (isInternalCall)
                {
                    base.Width_Internal = value;
                }
                else
                {
                    base.Width = aaMath.Round(value);
                }
            }
            UpdateBackgroundSettings();
        }
        #endregion

		#region Public Methods

        /// <summary>
        /// Set the element's position and size
        /// </summary>
        /// <param name="left">Left</param>
        /// <param name="top">Top</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="handle">Grab handle</param>
        public override void SetBaseDimension(float left, float top, float width, float height, aaGrabHandle handle)
        {
            //if the object is locked, do not allow to set the dimensions
            if(m_locked)
                return;

            // Width and height are clamped to 2000 before the base dimensions are set.

			//Width Validation
			if(width > 2000f)
			{
				width = 2000f;
			}
			
			//Height Validation
			if(height > 2000f)
			{
				height = 2000f;
			}

            base.SetBaseDimension(left, top, width, height, handle);
            
			//Recalculate bounds
			RecalculateBounds(false, false);

			//Send boundschange event
			OnContainerBoundsChanged();
         }

        /// <summary>
        /// Set the width and height of the element
        /// </summary>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public override void SetSize(float width, float height)
        {
            //if the object is locked, do not allow to set the dimensions
            if (m_locked)
            {
                return;
            }

            //Height Validation
            if (height < 0 || height > 2000f)
            {
                // The message falls back to fixed text when there is no shared ambient data, for
                // instance after the default constructor.
                if (m_sharedAmbientData != null)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
                }
                else
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height,
                        "Height must be greater than zero.");
                }
            }
            //Width Validation
            if (width < 0 || width > 2000f)
            {
                if (m_sharedAmbientData != null)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width,
                        width, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
                }
                else
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width,
                        width, "Width must be greater than zero.");
                }
            }

            //Height Validation
            if (height > 2000f)
            {
                return;
            }
            // Sizes that would push the far edge past 2000 from the current bounding position are
            // refused silently, while an out-of-range size alone throws.
            if ((height + m_boundingRect.Y) > 2000f)
            {
                return;
            }

            //Width Validation
            if (width > 2000f)
            {
                return;
            }

            if ((width + m_boundingRect.X) > 2000f)
            {
                return;
            }


            m_boundingRect.Width = width;
			m_boundingRect.Height = height;

			// The base rectangle takes its size from the bounding rectangle, and the whole bounds
			// are invalidated for repaint.
			m_baseRect.Size = m_boundingRect.Size;
			
			m_invalidateRect = m_boundingRect;

			//Send boundschange event
			OnContainerBoundsChanged();
		}

        #region Drawing
        /// <summary>
        /// Draw the backgground - called from Render
        /// </summary>
        public override void DrawBackground(Graphics g)
		{
            DrawBackground(g, 0, 0, (int)m_baseRect.Width, (int)m_baseRect.Height);
		}

        /// <summary>
        /// Draw the backgground
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public void DrawBackground(Graphics g, int x, int y, int width, int height)
        {
            // The brush is rebuilt when there is none or when the fill style reports a colour
            // change. The old brush is disposed first so that each rebuild does not leak a GDI
            // handle.
            if (m_backgroundBrush == null || (m_fillStyle != null && m_fillStyle.ColorChanged))
            {
                if (m_backgroundBrush != null)
                {
                    m_backgroundBrush.Dispose();
                }
                m_backgroundBrush = CreateFillBrush(m_fillStyle);
            }
            if (m_backgroundBrush != null)
            {
                // The fill always covers the full base rectangle from the origin, whatever x, y,
                // width and height are passed in.
                g.FillRectangle(m_backgroundBrush, 0, 0, m_baseRect.Width, m_baseRect.Height);
            }
            if (m_image != null)
            {
                if (m_imageStyle == aaImageStyle.Normal)
                {
                    // Normal style draws at the offsets computed in UpdateBackgroundSettings. A
                    // negative offset, for an image larger than the container, is clipped by the
                    // canvas.
                    g.DrawImage(m_image, m_imageX, m_imageY, m_image.Width, m_image.Height);
                }
                else
                {
                    if (m_imageStyle == aaImageStyle.Stretch)
                    {
                        g.DrawImage(m_image, 0, 0, m_baseRect.Width, m_baseRect.Height);
                    }
                    else
                    {
                        if (m_imageStyle == aaImageStyle.Tile)
                        {
                            // The texture brush exists only while the style is Tile, because
                            // UpdateBackgroundSettings creates it only then.
                            if (m_textureBrush != null)
                            {
                                g.FillRectangle(m_textureBrush, 0, 0, m_baseRect.Width, m_baseRect.Height);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
        #region Protected Methods

        /// <summary>
		/// Update various settings for the Background Area.
		/// </summary>
		protected void UpdateBackgroundSettings()
		{
			//Get rid of the current brush.
			m_textureBrush = null;

			//If we have no fillstyle, create a default one.
			if (m_fillStyle == null)
				m_fillStyle = new aaFillStyle(aaColor.White);

            // An existing background brush is kept, so callers that change the fill style must
            // dispose and clear m_backgroundBrush first, as the BackColor setter does.
            if (m_backgroundBrush == null)
            {
                if (m_fillStyle != null)
                {
                    m_backgroundBrush = CreateFillBrush(m_fillStyle);
                }
            }

            if(m_image!=null)
			{
				// The earlier texture brush was set to null above without being disposed, and a
				// new one is created on every call while in Tile style.
				if(m_imageStyle==aaImageStyle.Tile)
					m_textureBrush=new TextureBrush(m_image);
				
				// Align the Image
				if(m_imageAlignment==aaAlignment.TopLeft)
				{
					m_imageX=0;
					m_imageY=0;
				}
				else if(m_imageAlignment==aaAlignment.TopCenter)
				{
					// Offsets may be negative and fractional. For example, a 640 wide container
					// with a 100 wide image gives an X of (640-100)/2 = 270.
					m_imageX=(m_baseRect.Width-m_image.Width)/2;
					m_imageY=0;
				}
				else if(m_imageAlignment==aaAlignment.TopRight)
				{
					m_imageX=m_baseRect.Width-m_image.Width;
					m_imageY=0;
				}
				else if(m_imageAlignment==aaAlignment.MiddleLeft)
				{
					m_imageX=0;
					m_imageY=(m_baseRect.Height-m_image.Height)/2;
				}
				else if(m_imageAlignment==aaAlignment.Centers)
				{
					m_imageX=(m_baseRect.Width-m_image.Width)/2;
					m_imageY=(m_baseRect.Height-m_image.Height)/2;
				}
				else if(m_imageAlignment==aaAlignment.MiddleRight)
				{
					m_imageX=m_baseRect.Width-m_image.Width;
					m_imageY=(m_baseRect.Height-m_image.Height)/2;
				}
				else if(m_imageAlignment==aaAlignment.BottomLeft)
				{
					m_imageX=0;
					m_imageY=m_baseRect.Height-m_image.Height;
				}
				else if(m_imageAlignment==aaAlignment.BottomCenter)
				{
					m_imageX=(m_baseRect.Width-m_image.Width)/2;
					m_imageY=m_baseRect.Height-m_image.Height;
				}
				else if(m_imageAlignment==aaAlignment.BottomRight)
				{
					m_imageX=m_baseRect.Width-m_image.Width;
					m_imageY=m_baseRect.Height-m_image.Height;
				}
			}
		}
        #endregion

        #region IDrilldownHelpers

        public aaErrorStatus[] GetAttributeConnectionStatus()
        {
            #region Get the Status of the Symbol and all the subsymbols.
            aaErrorStatus[] returnData = null;
            if (DesignMode == aaDesignMode.Runtime)
            {
                // The array has one slot per child element plus one for the container itself at
                // index 0; index i holds the status of child i-1. At design time the result is
                // null.
                int count = m_graphicElementList.Count + 1;
                returnData = new aaErrorStatus[count];

                // The symbol
                returnData[0] = new aaErrorStatus(true);
                GetStatus(ref returnData[0], false);

                // Symbol physical children
                for (int i = 1; i < count; i++)
                {
                    returnData[i] = new aaErrorStatus(true);
                    aaGraphicElement element = (m_graphicElementList[i - 1]) as aaGraphicElement;
                    if (element != null)
                    {
                        element.GetStatus(ref returnData[i], false);
                        element = null;
                    }
                }
            }
            return returnData;
            #endregion
        }

        public aaExpressionStatus[] GetExpressionStatus()
        {
            #region Get the Status of the Symbol and all the subsymbols.
            aaExpressionStatus[] returnData = null;
            if (DesignMode == aaDesignMode.Runtime)
            {
                // Index 0 holds the container's status and index i holds the status of child i-1.
                // Each slot starts as a fresh status, so a child that is not an aaGraphicElement
                // still has an entry.
                int count = m_graphicElementList.Count + 1;
                returnData = new aaExpressionStatus[count];

                // The symbol
                returnData[0] = new aaExpressionStatus(true);
                GetExpressionStatus(ref returnData[0], false);

                // Symbol physical children
                for (int i = 1; i < count; i++)
                {
                    returnData[i] = new aaExpressionStatus(true);
                    aaGraphicElement element = (m_graphicElementList[i - 1]) as aaGraphicElement;
                    if (element != null)
                    {
                        element.GetExpressionStatus(ref returnData[i], false);
                        element = null;
                    }
                }

            }
            return returnData;
            #endregion
        }
		#endregion

		#region Implementation

		/// <summary>
		/// Localization details are communicated from a graphic object using its LocaleManager property
		/// </summary>
		/// <param name="locmgr">LocalManager</param>
		internal void SetLocaleInformation(
            aaLocaleManager locmgr)
		{
			// Locale settings are copied into the existing manager and nothing is replaced. The
			// call does nothing if either manager is null.
			if (m_localeManager != null && locmgr != null)
			{
				m_localeManager.CurrentLCID = locmgr.CurrentLCID;
				m_localeManager.PrimaryLCID = locmgr.PrimaryLCID;
                Dictionary<int, string> keyToDefaultFontMap = locmgr.GetAllLocalesDefaultFonts();
                if (keyToDefaultFontMap != null)
                {
                    foreach (int key in keyToDefaultFontMap.Keys)
                    {
                        m_localeManager.SetDefaultFont(key, keyToDefaultFontMap[key]);
                    }
                }
            }
		}
		#endregion

        #region Events
        #region Attribute Status Changed event

        public virtual void FireAttributeConnectionStatusEvent(bool connectionStatus)
        {
            // Handlers are called synchronously on the thread that changes
            // AttributeConnectionStatus.
            if (AttributeConnectionStatusEvent != null)
            {
                AttributeConnectionStatusEvent(this, new ACStatusEventArgs(connectionStatus));
            }

        }
        public event AttributeConnectionStatusEventHandler AttributeConnectionStatusEvent;

        #endregion
        #endregion
		#region Persistence
		#region Binary

		protected override void SaveContainer(BinaryWriter w)
		{
            try
            {
                base.SaveContainer(w);
                //the base object has written the common info, which will be common across
                //all container controls in smartsymbols.  now write the stuff that is unique
                //to this particular container.
                w.Write(m_baseRect.Width);
                w.Write(m_baseRect.Height);
                w.Write(m_locked);
                // Binary layout after the base block is fixed: width, height, locked, image flag,
                // image data, fill style, image style byte, alignment byte, refresh rate, source
                // path. Every LoadXxx method must read fields back in exactly this order.
                w.Write(m_imageStream != null);  // the existence of the image data is flagged by this boolean

                // The image data is written from m_imageStream, not from m_image, so an image
                // assigned without a stream must still leave a matching stream for the saved data
                // to be usable.
                aaImage.SaveImage(w, m_imageStream);

                // m_fillStyle is dereferenced without a null check; UpdateBackgroundSettings, run
                // from the normal constructor, is what supplies a default white fill style.
                m_fillStyle.Save(w);
                w.Write((byte)m_imageStyle);
                w.Write((byte)m_imageAlignment);

                w.Write(m_refreshRate);

                w.Write(m_sourceImage);
            }
            catch (Exception e)
            {
                // Save failures are logged and passed on, so a caller can tell a partial write
                // from a complete one.
                string errMsg = string.Format(GeneralSaveErrorMsg, e.Message);
                ElleLix.Diagnostics.Logger.LogError(this.GetType().FullName  + " (Display): " + errMsg);
                throw;
            }
            finally
            {
                w = null;
            }
		}

		protected override void LoadContainer(BinaryReader r, uint graphicVersion)
        {
            try
            {

                // Version dispatch runs from newest to oldest. Version 56 and later drop the
                // smoothing flag that versions 4 to 55 store before the source path, so a new
                // format threshold must be inserted above the matching older branch.
                if (graphicVersion >= 56u)
                {
                    LoadLatestVersion(r, graphicVersion);
                }
                else if (graphicVersion >= 4u)
                {
                    LoadVersion4(r, graphicVersion);
                }
                else if (graphicVersion >= 3u)
                {
                    LoadVersion3(r, graphicVersion);
                }
                else
                {
                    LoadVersion1(r, graphicVersion);
                }
            }
            catch (Exception e)
            {
                // Load failures are logged and swallowed, leaving the container in whatever
                // partial state had been read.
                string errMsg = string.Format(GeneralLoadErrorMsg, e.Message);
                // Log the error
                ElleLix.Diagnostics.Logger.LogError(this.GetType().FullName + " (Common Graphic Container): " + errMsg);
            }
        }


        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();
            // SetSize is applied to the values just read so the bounding rectangle follows the
            // base rectangle. It returns silently when the container is locked (m_locked is still
            // the previous value here) or when the size plus the current position exceeds 2000,
            // and it throws past 2000; the throw is caught by LoadContainer.
            SetSize(m_baseRect.Width, m_baseRect.Height);

            m_locked = r.ReadBoolean();
            bool hasImage = r.ReadBoolean();

            if (hasImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }

            if (m_fillStyle != null)
            {
                m_fillStyle.Dispose();
                m_fillStyle = null;
            }
            // The previous fill style is disposed and replaced by a fresh one before loading, so
            // no stale colour settings survive into the loaded state.
            m_fillStyle = new aaFillStyle();
            m_fillStyle.Load(r, graphicVersion);

            m_imageStyle = (aaImageStyle)r.ReadByte();
            m_imageAlignment = (aaAlignment)r.ReadByte();

            m_refreshRate = r.ReadInt32();

            m_sourceImage = r.ReadString();

            // This must run after the image, style and alignment are read, because it derives the
            // texture brush and the image offsets from them.
            UpdateBackgroundSettings();
        }


        private void LoadVersion4(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();
            SetSize(m_baseRect.Width, m_baseRect.Height);

            m_locked = r.ReadBoolean();
            bool hasImage = r.ReadBoolean();

            if (hasImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }
            if (m_fillStyle != null)
            {
                m_fillStyle.Dispose();
                m_fillStyle = null;
            }
           
            m_fillStyle = new aaFillStyle();
            m_fillStyle.Load(r, graphicVersion);

            m_imageStyle = (aaImageStyle)r.ReadByte();
            m_imageAlignment = (aaAlignment)r.ReadByte();

            m_refreshRate = r.ReadInt32();

            // Only versions 4 to 55 store a smoothing flag at this position; reading it in the
            // latest-version path would shift every later field by one byte.
            m_smoothing = r.ReadBoolean();

            m_sourceImage = r.ReadString();

            UpdateBackgroundSettings();
        }


        private void LoadVersion3(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);


            // Version 3 stores the size as two Int32 values, not as floats, and does not pass them
            // through SetSize, so the bounding rectangle is left as the base load set it.
            m_baseRect.Width = r.ReadInt32();
            m_baseRect.Height = r.ReadInt32();
            m_locked = r.ReadBoolean();
            bool hasImage = r.ReadBoolean();
            if (hasImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }
            // Versions 3 and older load into the existing fill style rather than a new one, which
            // relies on the constructor having created it.
            m_fillStyle.Load(r, graphicVersion);
            m_imageStyle = (aaImageStyle)r.ReadByte();
            m_imageAlignment = (aaAlignment)r.ReadByte();
            m_refreshRate = r.ReadInt32();
            m_smoothing = r.ReadBoolean();
            m_sourceImage = r.ReadString();

            UpdateBackgroundSettings();
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            // Version 1 and 2 files have no size or locked fields; the image flag comes directly
            // after the base block.
            bool hasImage = r.ReadBoolean();
            if (hasImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }
            m_fillStyle.Load(r, graphicVersion);
            m_imageStyle = (aaImageStyle)r.ReadByte();
            m_imageAlignment = (aaAlignment)r.ReadByte();
            m_refreshRate = r.ReadInt32();
            m_smoothing = r.ReadBoolean();
            m_sourceImage = r.ReadString();

            UpdateBackgroundSettings();
        }
		#endregion

		#region XML
        /// <summary>
        /// Export as XML
        /// </summary>
        /// <param name="strFileName">File name</param>
        public override void ExportXML(string strFileName)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode node = doc.CreateXmlDeclaration("1.0", "utf-8", String.Empty);
			doc.AppendChild(node);

            // The prefix, local name and namespace URI here must match NodeName and
            // CreateNamespaceManager, or ImportXML will not find the top node again.
            XmlNode topNode = doc.CreateNode(XmlNodeType.Element, Prefix,NodeNameWithoutPrefix , "http://www.galleto.com/ElleLix");

            // Added for version tracking
            XmlAttribute xa = doc.CreateAttribute(m_xmlAttr_GraphicVersion);
            // The version attribute is written so that ImportXML can pick the matching load path;
            // files without it are read as version 1.
            xa.Value = aaGraphicVersion.LatestVersion.ToString();
            topNode.Attributes.SetNamedItem(xa);

			doc.AppendChild(topNode);

			// Save returns without writing anything unless the node's name equals NodeName, which
			// the node created above does.
			Save(doc, topNode, aaXMLFormat.All);

			doc.Save(strFileName);
		}

		/// <summary>
		/// Create the namespace manager
		/// </summary>
		private XmlNamespaceManager CreateNamespaceManager(XmlNameTable table)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(table);

			nsmgr.AddNamespace(Prefix, "http://www.galleto.com/ElleLix");

			return nsmgr;
		}

        /// <summary>
        /// Import from XML
        /// </summary>
        /// <param name="strFileName">File name</param>
		public override void ImportXML(string strFileName)
        {
            // Yes is the default so that a file that validates without errors loads without
            // prompting.
            DialogResult result = DialogResult.Yes;

            // Validate Xml against schema
            aaXmlValidator validator = new aaXmlValidator();
            if (validator != null)
            {
                // If there are any errors while loading, ask if user wants to continue.
                if (validator.Validate(strFileName) > 0)
                    result = MessageBox.Show("There were errors while loading XML File. Check Logger for details. Do you want to continue loading?", "Load", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                validator.Dispose();
                validator = null;
            }

            // Allow user to continue despite any errrors
            if (result == DialogResult.Yes)
            {
                XmlDocument doc = new XmlDocument();
                if (doc != null)
                {
                    // With no resolver set, external resources such as DTDs referenced by the file
                    // are not fetched while loading.
                    doc.XmlResolver = null;
                    doc.Load(strFileName);
                    XmlNamespaceManager nsmgr = CreateNamespaceManager(doc.NameTable);
                    if (nsmgr != null)
                    {
                        XmlNode topNode = doc.SelectSingleNode(NodeName, nsmgr);
                        if (topNode != null)
                        {

                            // Added for version tracking
                            // Find the version in which the graphic is saved.
                            // If the version is not present, it is version 1
                            uint graphicVersion = 1u;
                            XmlNode attbNode = topNode.Attributes.GetNamedItem(m_xmlAttr_GraphicVersion);
                            if (attbNode != null)
                            {
                                // uint.Parse throws on a malformed or negative version attribute,
                                // and ImportXML does not catch it.
                                graphicVersion = uint.Parse(attbNode.Value);
                            }

                            Load(topNode, graphicVersion);
                        }
                    }
                    doc.RemoveAll();
                    doc = null;
                }
            }
        }

        /// <summary>
        /// Set the image data without updating the image stream from the image
        /// </summary>
        /// <param name="p_sourceImage">Source path of the image</param>
        /// <param name="p_image">Image</param>
        /// <param name="p_imageStream">Stream of the image</param>
        public void SetImageData(string p_sourceImage, Image p_image, MemoryStream p_imageStream)
        {
            m_sourceImage = p_sourceImage;
            // m_updateImageStream is cleared only around the Image assignment, so the stream
            // supplied by the caller, not one rebuilt from the image, becomes the stored stream.
            m_updateImageStream = false;
            Image = p_image;
            m_updateImageStream = true;
            // The previous stream is closed before it is replaced; from this point the container
            // owns p_imageStream and disposes it in Dispose.
            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream.Dispose();
                m_imageStream = null;
            }
            m_imageStream = p_imageStream;
        }
                   

		/// <summary>
        /// Save settings to the XmlDocument representing the graphic
        /// These settings will be saved only if appropriate format of output is
        /// provided
        /// </summary>
        /// <param name="doc">XML Doc</param>
        /// <param name="node">XML node</param>
        /// <param name="eFormat">Format</param>
		public override void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
		{
			if (doc == null || node == null)
				return;
         
            // Only the top display node is written. Child elements that call Save with other nodes
            // are ignored here.
            if (node.Name != NodeName)
				return;

			XmlElement xeNode     = null;
			XmlAttribute xaAttrib = null;
			
			base.Save(doc, node, eFormat);

			// Save Localizable properties
			if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
			{
				xaAttrib = doc.CreateAttribute(m_xmlAttr_Width);
				// Sizes are written and read with the invariant culture, so a file loads under
				// any decimal separator.
				xaAttrib.Value = m_baseRect.Width.ToString(System.Globalization.CultureInfo.InvariantCulture);
				node.Attributes.SetNamedItem(xaAttrib);

				xaAttrib = doc.CreateAttribute(m_xmlAttr_Height);
				xaAttrib.Value = m_baseRect.Height.ToString(System.Globalization.CultureInfo.InvariantCulture);
				node.Attributes.SetNamedItem(xaAttrib);

				xaAttrib = doc.CreateAttribute(m_xmlAttr_Locked);
				xaAttrib.Value = m_locked.ToString();
				node.Attributes.SetNamedItem(xaAttrib);

				xeNode   = doc.CreateElement(m_xmlElement_BackFillColor);
				m_fillStyle.Save(doc, xeNode, eFormat);
				node.AppendChild(xeNode);

				if (m_image != null)
				{
					XmlNode nodeImageContainer = doc.CreateElement(m_xmlElement_BackgroundImage);
					xeNode = doc.CreateElement(m_xmlNode_ImageDef);
					aaImage.SaveImage(xeNode, m_imageStream);
					nodeImageContainer.AppendChild(xeNode);

                    // Image file name holder
				    if (m_sourceImage.Length > 0)
				    {
				        xeNode = doc.CreateElement(m_xmlNode_ImageDefFileName);
				        xeNode.InnerText = SourceImage;
				        nodeImageContainer.AppendChild(xeNode);
				    }

					node.AppendChild(nodeImageContainer);
				}

				xaAttrib = doc.CreateAttribute(m_xmlAttr_ImageFillStyle);
				xaAttrib.Value = ImageStyle.ToString();
				node.Attributes.SetNamedItem(xaAttrib);

				xaAttrib = doc.CreateAttribute(m_xmlAttr_ImageAlignment);
				xaAttrib.Value = ImageAlignment.ToString();
				node.Attributes.SetNamedItem(xaAttrib);

				xaAttrib = doc.CreateAttribute(m_xmlAttribute_RefreshRate);
				xaAttrib.Value = m_refreshRate.ToString();
				node.Attributes.SetNamedItem(xaAttrib);
			}
		}


        /// <summary>
        /// Load settings to the XmlDocument representing the graphic
        /// </summary>
        /// <param name="node">XML node</param>
        /// <param name="graphicVersion">Graphic version</param>
		public override void Load(XmlNode node, uint graphicVersion)
		{
            // Every XML version, including the version 1 assumed for files with no version
            // attribute, goes through the same loader.
            if (graphicVersion >= 1u)
            {
                LoadLatestVersion(node, graphicVersion);
            }
		}


        /// <summary>
        /// Load Latest CR version
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="graphicVersion">Graphic version</param>
        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }

            base.Load(node, graphicVersion);

            XmlNode currentNode = null;
            XmlElement element = null;

            currentNode = node.Attributes.GetNamedItem(m_xmlAttr_Width);
            if (currentNode != null)
                m_baseRect.Width = float.Parse(currentNode.Value, System.Globalization.CultureInfo.InvariantCulture);

            currentNode = node.Attributes.GetNamedItem(m_xmlAttr_Height);
            if (currentNode != null)
                m_baseRect.Height = float.Parse(currentNode.Value, System.Globalization.CultureInfo.InvariantCulture);

            currentNode = node.Attributes.GetNamedItem(m_xmlAttr_Locked);
            if (currentNode != null)
                m_locked = bool.Parse(currentNode.Value);

            element = node.SelectSingleNode(m_xmlElement_BackFillColor) as XmlElement;
            if (element != null)
            {
                aaFillStyle m_backfillStyle = new aaFillStyle();
                m_backfillStyle.Load(element, graphicVersion);
                // Assigning through BackColor disposes the old fill style and brush and rebuilds
                // the background, which direct field assignment would not do.
                BackColor = m_backfillStyle;
            }

            XmlNode xnNode = node.SelectSingleNode(m_xmlElement_BackgroundImage);
            if (xnNode != null)
            {
                element = xnNode.SelectSingleNode(m_xmlNode_ImageDef) as XmlElement;
                if (element != null)
                {
                    // The image is loaded into the fields directly, so no property-changed event
                    // fires and the read-only check in the Image setter does not apply. The
                    // ImageStyle and ImageAlignment setters below rebuild the background
                    // afterwards.
                    aaImage.LoadImage(element, out m_imageStream, out m_image);
                }

                // The source file name
                element = xnNode.SelectSingleNode(m_xmlNode_ImageDefFileName) as XmlElement;
                if (element != null)
                {
                    SourceImage = element.InnerText;
                }
            }

            currentNode = node.Attributes.GetNamedItem(m_xmlAttr_ImageFillStyle);
            if (currentNode != null)
            {
                // Parsing ignores case. An unknown name throws, and XML load does not catch it.
                ImageStyle = (aaImageStyle)Enum.Parse(typeof(aaImageStyle), currentNode.Value, true);
            }

            currentNode = node.Attributes.GetNamedItem(m_xmlAttr_ImageAlignment);
            if (currentNode != null)
            {
                ImageAlignment = (aaAlignment)Enum.Parse(typeof(aaAlignment), currentNode.Value, true);
            }

            currentNode = node.Attributes.GetNamedItem(m_xmlAttribute_RefreshRate);
            if (currentNode != null)
            {
                int newRefreshRate = int.Parse(currentNode.Value);
                // Going through the property rejects negative values with
                // ArgumentOutOfRangeException instead of storing them.
                RefreshRate = newRefreshRate;
            }		
        }
        #endregion

		#endregion

    
    }
}
