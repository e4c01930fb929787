/*
 * Provides a graphic element that draws a picture inside its rectangle, with alignment, Normal,
 * Auto, Stretch or Tile layout, an optional transparent key color and overall transparency, and
 * that saves and loads itself in binary and XML form. The picture is kept twice: as a decoded
 * Image used for drawing and as a MemoryStream of encoded bytes, which is what both save formats
 * write. DrawPrimitive builds three caches on demand: a copy with the key color made transparent,
 * an ImageAttributes color matrix and a TextureBrush. Setters drop whichever caches their change
 * affects. Layout-affecting setters and every geometry override call UpdateNormalBoundPosition,
 * which recomputes the absolute point where the picture is drawn. Binary Load dispatches on the
 * graphic version to readers whose field order must match Save, and the XML loader reads the image
 * before the style so that Auto can be accepted.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Drawing.Imaging;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    public class aaImage : aaRectangle
    {
        /// <summary>
        /// Element name used for this type in XML; RealNodeName returns it, and the XML loader
        /// ignores any node with a different name.
        /// </summary>
        public const string NodeName = "Image";

        /// <summary>
        /// This and the next constant both equal the element name, so a saved element holds an
        /// Image definition node, which in turn holds an Image child carrying the base64 data.
        /// </summary>
        private const string m_xmlNode_Image = "Image";
        private const string m_xmlNode_ImageDef = "Image";

        // attributes
        private const string m_xmlAttr_ImageOnlyMode = "ImageOnly";

        // Image def nodes
        //
        private const string m_xmlNode_ImageDefFileName = "FileName";
        /// <summary>
        /// Attribute and node names of the XML form; Save(XmlDocument, ...) and the XML
        /// LoadLatestVersion must use the same constants for a round trip to work.
        /// </summary>
        private const string m_xmlAttr_ImageFillStyle = "ImageFillStyle";
        private const string m_xmlAttr_ImageAlignment = "Alignment";
        private const string m_XmlAttr_HasTransparentColor = "HasTransparentColor";
        private const string m_xmlNode_TransparentColor = "TransparentColor";
        private const string m_xmlAttr_TransparentColorR = "R";
        private const string m_xmlAttr_TransparentColorG = "G";
        private const string m_xmlAttr_TransparentColorB = "B";

        /// <summary>
        /// When true, the element has no line or fill style data, line and fill properties are
        /// filtered out of the property list, and only the picture (or a thin outline when there is
        /// none) is drawn.
        /// </summary>
        protected bool m_imageOnly;
        /// <summary>
        /// Decoded picture, owned by this element: the Image setter disposes the previous one and
        /// Dispose frees the current one.
        /// </summary>
        protected Image m_image;
        /// <summary>
        /// Encoded bytes written by both Save methods; PNG when produced by the constructor or
        /// RenewImageStream, the file's own bytes when set by SetImageData(string), and the stored
        /// bytes after a load.
        /// </summary>
        protected MemoryStream m_imageStream;
        protected aaImageStyle m_imageStyle;
        /// <summary>
        /// Matches the DefaultValue attribute on ImageAlignment, so the property grid shows Centers
        /// as not modified.
        /// </summary>
        protected aaAlignment m_imageAlignment = aaAlignment.Centers;
        /// <summary>
        /// Key color that becomes transparent, used only while m_hasTransparentColor is true.
        /// </summary>
        protected Color m_transparentColor = Color.Magenta;
        /// <summary>
        /// Absolute top-left at which the picture is drawn in Normal and Auto styles (rectangle
        /// origin plus alignment offset), kept current by UpdateNormalBoundPosition.
        /// </summary>
        protected float m_imageX;
        protected float m_imageY;
        protected bool m_hasTransparentColor;
        /// <summary>
        /// Cached clone with the key color made transparent; disposed and nulled whenever the
        /// image, key color or keying flag changes, so DrawPrimitive rebuilds it on the next paint.
        /// </summary>
        protected Image m_imageWithTransparencyApplied;
        /// <summary>
        /// File name without directory, set by SetImageData or loading; an empty value means no
        /// file name is known and none is written to XML.
        /// </summary>
        protected string m_sourceImage = string.Empty;
        /// <summary>
        /// When false, the Image setter leaves m_imageStream alone so the caller can supply its own
        /// encoded bytes; both SetImageData overloads clear it only around their Image assignment.
        /// </summary>
        protected bool m_updateImageStream = true;

        protected bool m_bResizing;

        /// <summary>
        /// Brush built from the picture and m_imgAttributes; it is reused across paints, and its
        /// transform is reset and set again on each draw.
        /// </summary>
        protected TextureBrush m_textureBrush;
        /// <summary>
        /// Holds a color matrix with the current transparency baked in; cleared when transparency
        /// changes.
        /// </summary>
        protected ImageAttributes m_imgAttributes;
        /// <summary>
        /// Created only while resizing an image-only element; the Resizing setter manages this pen
        /// and the brush below.
        /// </summary>
        private Pen m_singleWidthPen;
        private SolidBrush m_transparentBrush;

        /// <summary>
        /// Lazily loaded resource text shown when there is no picture; fetched once and then
        /// reused.
        /// </summary>
        protected string m_NoImageMsg;

        //***************************************************************************************//
        // Constructors
        //***************************************************************************************//
        //
        // This is needed for Xml stream load.
        //
        //
        internal aaImage()
        {
            // Leaves image, stream and rectangle at their defaults for the binary and XML loaders
            // to fill in.
            m_type = aaGraphicElementType.Image;
        }

        public aaImage(float x, float y, float width, float height, Image image)
            : base(x, y, width, height)
        {
            // A null image leaves both the picture and its stream null, and skips layout.
            m_type = aaGraphicElementType.Image;

            if (image != null)
            {
                // The element takes ownership of the passed image, which Dispose or a later Image
                // assignment will dispose.
                m_image = image;
                this.m_imageStream = new MemoryStream();
                // Encoding once as PNG gives Save lossless bytes to write, whatever format the
                // caller's image came from.
                m_image.Save(this.m_imageStream, System.Drawing.Imaging.ImageFormat.Png);

                // Places the picture inside the given rectangle according to the default Centers
                // alignment.
                UpdateNormalBoundPosition();
            }
        }

        protected override aaGraphicElement CreateElement()
        {
            // Used where the base class needs a fresh instance of the same derived type; it goes
            // through the parameterless constructor, so nothing is loaded.
            return new aaImage();
        }

        /// <summary>
        /// Destructor - needed to solve memory Leaks
        /// </summary>
        /// 
        ~aaImage()
        {
            // The finalizer releases nothing; it only reports the type through
            // aaVisLogger.LogDisposeError.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// Dispose - need to solve memory leak
        /// </summary>
        public override void Dispose()
        {
            // Each cached GDI+ object is disposed and its field set to null, so a second Dispose
            // call finds nothing left to free.
            base.Dispose();

            if (m_textureBrush != null)
            {
                m_textureBrush.Dispose();
                m_textureBrush = null;
            }

            if (m_image != null)
            {
                this.m_image.Dispose();
                this.m_image = null;
            }

            if (m_imgAttributes != null)
            {
                this.m_imgAttributes.Dispose();
                this.m_imgAttributes = null;
            }

            if (m_imageWithTransparencyApplied != null)
            {
                this.m_imageWithTransparencyApplied.Dispose();
                this.m_imageWithTransparencyApplied = null;
            }

            if (m_imageStream != null)
            {
                // The stream is released here as well, since the element owns whichever stream the
                // ImageStream setter or SetImageData last assigned.
                m_imageStream.Close();
                m_imageStream.Dispose();
                m_imageStream = null;
            }

            if (m_singleWidthPen != null)
            {
                m_singleWidthPen.Dispose();
                m_singleWidthPen = null;
            }

            if (m_transparentBrush != null)
            {
                m_transparentBrush.Dispose();
                m_transparentBrush = null;
            }
        }

        /// <summary>
        /// Which kind of size constraint, if any, is indicated by aaImageStyle?
        /// </summary>
        /// <returns>False if the aaImageStyle is Auto, which preserves the image size</returns>
        public override bool CanChangeWidth
        {
            get
            {
                // Width cannot change while m_locked is set or in Auto style, where the dimension
                // overrides and UpdateNormalBoundPosition keep the rectangle at the picture's
                // pixel size.
                return !m_locked && !(this.m_imageStyle == aaImageStyle.Auto);
            }
        }

        /// <summary>
        /// Which kind of size constraint, if any, is indicated by aaImageStyle?
        /// </summary>
        /// <returns>False if the aaImageStyle is Auto, which preserves the image size</returns>
        public override bool CanChangeHeight
        {
            get
            {
                // Same rule as CanChangeWidth: Auto ties the height to the picture's height.
                return !m_locked && !(this.m_imageStyle == aaImageStyle.Auto);
            }
        }

        /// <summary>
        /// Should the code to change the transparent color be visible?  Only relevant for
        /// non-Metafile Image types.
        /// </summary>
        [Browsable(false)]
        public bool CanSetTransparentColor
        {
            get
            {
                if (this.m_image != null && this.m_image is Metafile)
                {
                    // Can't simply check if (m_image.RawFormat.Guid == ImageFormat.Emf.Guid) since this will fail
                    //  in cases where we are working with an EMF wrapped in a TIFF or wrapped in a GIF (see the .Emf ctor)
                    return false;
                }

                // Icon sources are excluded too; the comparison ignores case, so a name ending in
                // ".ICO" also returns false.
                if (this.m_sourceImage.EndsWith(".ico", true, null))
                {
                    return false;
                }

                return true;
            }
        }
        #region PROPERTIES

        [Browsable(false)]
        public override aaGraphicElementType Type { get { return aaGraphicElementType.Image; } }

        [Browsable(false)]
        public System.IO.MemoryStream ImageStream
        {
            get
            {
                // Returns the encoded bytes that Save writes, not the decoded picture.
                return m_imageStream;
            }

            set
            {
                // Replaces only the reference; the decoded Image is not rebuilt from the new
                // stream.
                this.m_imageStream = value;
            }
        }

        /// <summary>
        /// update image's bounds when unlocked
        /// </summary>
        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                // Locking is left to the base class; the override only adds the layout refresh
                // below.
                base.Locked = value;

                if (!base.Locked)
                {
                    // Unlocking recomputes the drawing position, so Auto size and alignment apply
                    // again to the current rectangle.
                    UpdateNormalBoundPosition();
                }
            }
        }

        /// <summary>
        /// get/set image alignment
        /// </summary>
        [aaLocalizedDescription("Image.ImageAlignmentDescription")]
        [aaLocalizedCategory("Category.Appearance")]
        [DefaultValue(aaAlignment.Centers)]
        [Browsable(true)]
        public aaAlignment ImageAlignment
        {
            get
            {
                return m_imageAlignment;
            }
            set
            {
                // inform container if it is not a design mode change
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    // The container receives the new and old values before the field changes, so
                    // m_imageAlignment still holds the old value at this point.
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.ImageAlignment, value, m_imageAlignment);
                }

                this.m_imageAlignment = value;
                // Alignment only moves the picture within the rectangle; for example, Centers on a
                // 100-wide rectangle at X=10 with a 60-wide image gives m_imageX = 10 + (100 - 60)
                // / 2 = 30.
                UpdateNormalBoundPosition();
            }
        }

        [aaLocalizedDescription("Image.ImageStyleDescription")]
        [Browsable(true)]
        [DefaultValue(aaImageStyle.Normal)]
        [aaLocalizedCategory("Category.Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        public aaImageStyle ImageStyle
        {
            get
            {
                return m_imageStyle;
            }

            set
            {
                // Returning early on an unchanged value avoids a needless notification, cache
                // clear and grid refresh.
                if (value == m_imageStyle) 
                    return;

                if (value == aaImageStyle.Auto && this.m_image == null)
                {
                    // Auto takes its size from the picture, so it is refused when there is none;
                    // the exception carries the accessor name with its first four characters
                    // removed ("set_ImageStyle" becomes "ImageStyle") and the shared ambient
                    // message when one is available.
                    throw new ArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name.Substring(4), this.m_sharedAmbientData != null ? this.m_sharedAmbientData.AutoWithNoImageMsg : string.Empty);
                }

                // inform container if it is not a design mode change
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.ImageStyle, value, m_imageStyle);
                }

                // A switch between Stretch and Tile leaves the descriptor cache alone, since only
                // a move into or out of Auto or Normal matters here.
                if (m_imageStyle == aaImageStyle.Auto || value == aaImageStyle.Auto ||
                    m_imageStyle == aaImageStyle.Normal || value == aaImageStyle.Normal)
                {
                    // need to clear this specific property's descriptor cache as it
                    // appears/disappears in the Appearance category
                    ClearPropertyDescriptorsCache();
                }

                this.m_imageStyle = value;
                // Switching to Auto resizes the rectangle to the picture here, through SetSize
                // inside UpdateNormalBoundPosition.
                UpdateNormalBoundPosition();

                // The grid is refreshed because RefreshProperties.All on this property means other
                // entries, such as size, may now show different values or read-only states.
                RefreshPropertyGrid();
            }
        }

        [Browsable(true)]
        public override int Transparency
        {
            get
            {
                return base.Transparency;
            }
            set
            {
                base.Transparency = value;

                // The texture brush is built from ImageAttributes, whose color matrix bakes in the
                // transparency, so both are dropped and DrawPrimitive rebuilds them with the new
                // value on the next paint.
                if (m_textureBrush != null)
                {
                    m_textureBrush.Dispose();
                    m_textureBrush = null;
                }

                if (this.m_imgAttributes != null)
                {
                    this.m_imgAttributes.Dispose();
                    this.m_imgAttributes = null;
                }
            }
        }


        /// <summary>
        /// get/set image transparent color
        /// </summary>
        [aaRuntimePropertyAttribute(true)]
        [Browsable(true)]
        [DefaultValue(false)]
        [aaLocalizedDescription("Image.HasTransparentColorDescription")]
        [aaLocalizedCategory("Category.Appearance")]
        public bool HasTransparentColor
        {
            get
            {
                return m_hasTransparentColor;
            }
            set
            {
                // inform container if it is not a design mode change
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    // The container is told in design mode only; the runtime path further down
                    // handles runtime changes.
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.HasTransparentColor, value, m_hasTransparentColor);
                }

                // clear cache so that delay creation can create transparent image
                if (this.m_imageWithTransparencyApplied != null)
                {
                    this.m_imageWithTransparencyApplied.Dispose();
                    this.m_imageWithTransparencyApplied = null;
                }

                m_hasTransparentColor = value;
                // Invalidate causes a repaint, and the next DrawPrimitive picks either the
                // original picture or a freshly keyed copy.
                this.Invalidate();

                //Dirty the symbol for runtime property changes
                if (this.m_container != null && this.m_container.DesignMode == aaDesignMode.Runtime && this.HasRuntimePropertyMgr)
                {
                    // At runtime the change is reported to the runtime property manager under the
                    // name of the current accessor method, so the owning symbol is marked changed.
                    this.RuntimePropertyMgr.OnPropertyValueChanged(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }

                // The texture brush was built from the previously chosen picture and must be
                // rebuilt from the new one.
                if (m_textureBrush != null)
                {
                    m_textureBrush.Dispose();
                    m_textureBrush = null;
                }
            }
        }


        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("Image.TransparentColorDescription")]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeConverter, ElleLix.Visualization.GraphicEditor")]
        [Editor("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaColorTypeEditor, ElleLix.Visualization.GraphicEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        public Color TransparentColor
        {
            get
            {
                return m_transparentColor;
            }
            set
            {
                // inform container if it is not a design mode change
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.TransparentColor, value, m_transparentColor);
                }

                // Choosing a key color also turns keying on; this assignment runs the
                // HasTransparentColor setter, with its own notification and cache clearing, before
                // the new color is stored.
                this.HasTransparentColor = true;

                // clear cache so that delay creation can create transparent image
                if (this.m_imageWithTransparencyApplied != null)
                {
                    this.m_imageWithTransparencyApplied.Dispose();
                    this.m_imageWithTransparencyApplied = null;
                }

                // The color is stored after the cache clear just above, so the next paint keys on
                // the new color.
                m_transparentColor = value;
                this.Invalidate();

                if (m_textureBrush != null)
                {
                    // The brush still samples pixels keyed with the old color, so it is dropped as
                    // well.
                    m_textureBrush.Dispose();
                    m_textureBrush = null;
                }
            }
        }


        /// <summary>
        /// get/set image source
        /// </summary>
        /// 
        [aaLocalizedCategory("Category.Appearance")]
        [DefaultValue(null)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeColorConverter,ElleLix.Visualization.GraphicEditor")]
        [Editor("ElleLix.Visualization.GraphicEditor.aaImageEditor,ElleLix.Visualization.GraphicEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [aaLocalizedDescription("Image.ImageDescription")]
        [Browsable(true)]
        public Image Image
        {
            get
            {
                return m_image;
            }
            set
            {
                if (m_container != null)
                {
                    // On a read-only container, the assignment is silently ignored and the current
                    // picture, stream and caches remain unchanged.
                    if (m_container.ReadOnly) return;  // if container is readonly, do NOT change the image

                    // force the Normal image style when the image is removed - cannot support Auto for no image
                    if (value == null && this.m_imageStyle == aaImageStyle.Auto)
                    {
                        this.ImageStyle = aaImageStyle.Normal;
                    }

                    // inform container if it is not a design mode change
                    if (m_container.DesignMode == aaDesignMode.Design)
                    {
                        // The old picture is passed as the previous value before it is disposed
                        // below.
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Image, value, m_image);
                    }

                    if (value == null)
                    {
                        // Removing the picture also forgets its file name, so XML save writes no
                        // FileName node for an empty element.
                        SourceImage = String.Empty;
                    }
                }

                // clear cached image
                if (this.m_imageWithTransparencyApplied != null)
                {
                    // The transparent copy belongs to the old picture, so it is freed before the
                    // new picture is stored.
                    this.m_imageWithTransparencyApplied.Dispose();
                    this.m_imageWithTransparencyApplied = null;
                }

                if (this.m_image != null)
                {
                    // The previous picture is disposed here; callers must not keep using the
                    // instance they replaced.
                    this.m_image.Dispose();
                    this.m_image = null;
                }

                this.m_image = value;

                // Normally the stream is re-encoded as PNG from the new picture, or removed when
                // the value is null; SetImageData turns this off to supply its own bytes.
                if (this.m_updateImageStream)
                {
                    RenewImageStream(ref this.m_imageStream, this.m_image);
                }

                // Recomputes the drawing position for the new picture's size, and in Auto style
                // resizes the rectangle to match it.
                UpdateNormalBoundPosition();

                if (m_textureBrush != null)
                {
                    m_textureBrush.Dispose();
                    m_textureBrush = null;
                }

                // The brush and the cached transparent copy are rebuilt lazily, so invalidating
                // the element is enough to show the new picture.
                this.Invalidate();

                // need to clear this specific property's descriptor cache as readonly
                // attribute can change based on whether this.m_image is null or not
                ClearPropertyDescriptorsCache();

                RefreshPropertyGrid();
            }
        }


        /// <summary>
        /// get/set image only mode. 
        /// true: only image is displayed - any fill or color properties are unavailable.
        /// false: entire rectangle bounding box is drawn with any colors or fills and then the image is placed inside it.
        /// </summary>
        /// 

        [Browsable(false)]
        public bool ImageOnly
        {
            get
            {
                return m_imageOnly;
            }

            set
            {
                m_imageOnly = value;

                // Turning image-only mode on disposes the line and fill style data; setting it to
                // false leaves them as they are, since InitializeStyles creates them only while
                // m_imageOnly is false.
                if (m_imageOnly)
                {
                    if (this.m_lineStyleData != null)
                    {
                        m_lineStyleData.Dispose();
                        this.m_lineStyleData = null;
                    }

                    if (this.m_fillStyleData != null)
                    {
                        m_fillStyleData.Dispose();
                        this.m_fillStyleData = null;
                    }
                }
            }
        }

        [Browsable(false)]
        public override aaAnimationType SupportedAnimations
        {
            get
            {
                // These animations work whether or not the element draws line and fill styles.
                aaAnimationType animations = aaAnimationType.UserInput |
                                             aaAnimationType.Orientation |
                                             aaAnimationType.Visibility |
                                             aaAnimationType.Disable |
                                             aaAnimationType.VerticalLocation |
                                             aaAnimationType.HorizontalLocation |
                                             aaAnimationType.Height |
                                             aaAnimationType.Width |
                                             aaAnimationType.ActionScript |
                                             aaAnimationType.VerticalSlider |
                                             aaAnimationType.HorizontalSlider |
                                             aaAnimationType.ShowSymbol |
                                             aaAnimationType.HideSymbol |
                                             aaAnimationType.Tooltip |
                                             aaAnimationType.PushButton |
                                             aaAnimationType.Blink;
                // Color and percent-fill animations need line and fill style data, so they are
                // offered only when the element is not image-only.
                if (!m_imageOnly)
                {
                    animations |= aaAnimationType.LineChangeColor |
                                  aaAnimationType.FillChangeColor |
                                  aaAnimationType.VerticalPercentFill |
                                  aaAnimationType.HorizontalPercentFill;
                }

                // ShowDisplay is only supported for graphics of older versions
                if (this.OwningContainer != null && this.OwningContainer.m_graphicVersion < 36)
                {
                    animations |= aaAnimationType.ShowDisplay;
                }

                return animations;
            }
        }

        [Browsable(false)]
        public string SourceImage
        {
            get
            {
                return m_sourceImage;
            }
            set
            {
                m_sourceImage = value;
            }
        }

        [Browsable(false)]
        public bool Resizing
        {
            get
            {
                return this.m_bResizing;
            }
            set
            {
                this.m_bResizing = value;
                // While an image-only element is being resized, a 10-wide black pen and a
                // transparent brush are kept; any other state drops them.
                if (this.m_bResizing && m_imageOnly)
                {
                    m_singleWidthPen = new Pen(Color.Black, 10);
                    m_transparentBrush = new SolidBrush(Color.Transparent);
                }
                else
                {
                    m_singleWidthPen = null;

                    if (m_transparentBrush != null)
                    {
                        m_transparentBrush.Dispose();
                        m_transparentBrush = null;
                    }
                }
            }
        }

        #endregion //PROPERTIES Region

        #region METHODS

        public override PropertyDescriptorCollection GetSupportedProperties()
        {
            // The descriptor list is built once and reused until the cache field becomes null
            // again.
            if (m_propertyDescriptors == null)
            {
                PopulatePropertyDescriptors();
            }

            return m_propertyDescriptors;
        }

        private void PopulatePropertyDescriptors()
        {
            // Without image-only mode, every property of the instance is offered unfiltered.
            if (!m_imageOnly)
            {
                // populate property descriptor cache
                m_propertyDescriptors = TypeDescriptor.GetProperties(this, true);
            }
            else
            {
                // Clear the property descriptors to rebuild the cache if m_imageOnly changes...
                m_propertyDescriptors = new PropertyDescriptorCollection(null);

                // Filter out the line and fill style properties if image only is set...
                PropertyDescriptorCollection unfilteredPropertyDescriptors = TypeDescriptor.GetProperties(this, true);

                bool filterProperty;
                int j;

                // Without shared ambient data in image-only mode, no property is added, so the
                // cached collection stays empty.
                if (m_sharedAmbientData != null)
                {
                    foreach (PropertyDescriptor p in unfilteredPropertyDescriptors)
                    {
                        filterProperty = false;
                        // Names are compared with the current culture and case ignored, so a
                        // property named "linecolor" matches a list entry "LineColor" and is
                        // dropped.
                        for (j = 0; j < m_sharedAmbientData.m_lineStylePropertyNames.Length; j++)
                        {
                            if (CultureInfo.CurrentCulture.CompareInfo.Compare(p.Name, m_sharedAmbientData.m_lineStylePropertyNames[j], CompareOptions.IgnoreCase) == 0)
                            {
                                filterProperty = true;
                                break;
                            }
                        }

                        // The fill list is checked only when the line list found no match, since
                        // one match is enough to filter the property.
                        if (!filterProperty)
                        {
                            for (j = 0; j < m_sharedAmbientData.m_fillPropertyNames.Length; j++)
                            {
                                if (CultureInfo.CurrentCulture.CompareInfo.Compare(p.Name, m_sharedAmbientData.m_fillPropertyNames[j], CompareOptions.IgnoreCase) == 0)
                                {
                                    filterProperty = true;
                                    break;
                                }
                            }
                        }

                        if (!filterProperty)
                        {
                            // Properties that matched neither list keep their original order in
                            // the filtered collection.
                            m_propertyDescriptors.Add(p);
                        }
                    }
                }
            }
        }


        public void SetImageData(string p_sourceImage, Image p_image, MemoryStream p_imageStream)
        {
            // With stream updating off, the Image setter keeps the current stream instead of
            // re-encoding PNG; the flag is restored right after the assignment.
            m_updateImageStream = false;
            this.Image = p_image;
            m_updateImageStream = true;

            if (m_imageStream != null)
            {
                m_imageStream.Dispose();
                m_imageStream = null;
            }
            // The caller's stream is adopted as the element's own: Save writes it, and Dispose or
            // the next replacement disposes it.
            m_imageStream = p_imageStream;

            // Set after the Image assignment, so the empty name that the setter stores for a null
            // picture is overwritten by the caller's value.
            m_sourceImage = p_sourceImage;
        }

        public void SetImageData(string sourceImage)
        {
            // The whole file is read into memory and closed at once; FileShare.None makes any
            // other open of the file fail while it is being read.
            FileStream fs = new FileStream(sourceImage, FileMode.Open, FileAccess.Read, FileShare.None, 4096, false);
            byte[] imageBytes = new byte[fs.Length];
            fs.Read(imageBytes, 0, (int)fs.Length);
            fs.Close();
            MemoryStream imageStream = new MemoryStream(imageBytes);

            Image image = null;

            if (imageStream != null)
            {
                // Image.FromStream needs its stream to stay open for as long as the image is used,
                // so this same stream becomes m_imageStream below.
                image = System.Drawing.Image.FromStream(imageStream);
            }

            // Stream updating is off here so the file's original bytes, not a PNG re-encoding,
            // become what Save writes.
            m_updateImageStream = false;
            this.Image = image;
            m_updateImageStream = true;

            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream.Dispose();
                m_imageStream = null;
            }
            // The stream that backs the new image replaces the old one, which is closed and
            // disposed just above.
            m_imageStream = imageStream;

            if (sourceImage != null)
            {
                // Only the file name is kept; for example, a path ending in "pictures\logo.png"
                // stores "logo.png".
                m_sourceImage = System.IO.Path.GetFileName(sourceImage);
            }
        }

        /// <summary>
        /// Initialize Styles
        /// </summary>
        protected override void InitializeStyles()
        {
            // Image-only elements get no line or fill style data, which DrawPrimitive and
            // SupportedAnimations check for.
            if (!m_imageOnly)
            {
                m_lineStyleData = new aaLineStyleData(this);
                m_fillStyleData = new aaFillStyleData(this);
            }
        }

        /// <summary>
        ///  Draw a Image: raised public to allow modifications to resize anchor
        /// </summary>
        /// <param name="left">new left position</param>
        /// <param name="top">new top position</param>
        /// <param name="width">new width</param>
        /// <param name="height">new height</param>
        /// <param name="handle">anchor to use</param>
        public override void SetBaseDimension(float left, float top, float width, float height, aaGrabHandle handle)
        {
            // In Auto style, the requested size is replaced by the picture's pixel size; for
            // example, dragging a handle to 200 by 80 on a 64 by 48 image still gives 64 by 48,
            // while the requested position is passed on.
            if (m_image != null && m_imageStyle == aaImageStyle.Auto)
            {
                height = m_image.Height;
                width = m_image.Width;
            }

            base.SetBaseDimension(left, top, width, height, handle);
            // Recomputes the picture's absolute position after the base class has moved or resized
            // the rectangle.
            UpdateNormalBoundPosition();
        }

        /// <summary>
        /// Set default styles not specified in XML
        /// </summary>
        /// <param name="l_drawingShape"></param>
        private void SetDefaultStyles(aaGraphicElement l_drawingShape)
        {
            // Used after old binary formats are loaded, to give the element a borderless line
            // style and a white fill style.
            if (l_drawingShape == null)
            {
                return;
            }

            // line style
            aaLineStyleData lsd = l_drawingShape.LineStyleData;

            if (lsd != null)
            {
                if (lsd.LineStyle != null)
                {
                    // A weight of 0 keeps the existing line style but draws no border.
                    lsd.LineStyle.Weight = 0;
                }
            }

            // fill style
            aaFillStyleData fsd = l_drawingShape.FillStyleData;

            if (fsd != null)
            {
                if (fsd.FillStyle != null)
                {
                    // The old fill style is disposed before it is replaced, so its resources are
                    // not held by an unreachable object.
                    fsd.FillStyle.Dispose();
                }

                fsd.FillStyle = new aaFillStyle(aaColor.White, 100);
            }
        }

        /// <summary>
        ///  Draw a Image: raised to protected to allow internal use
        /// </summary>
        /// <param name="left">new left position</param>
        /// <param name="top">new top position</param>
        /// <param name="width">new width</param>
        /// <param name="height">new height</param>
        internal override void SetDimension_Internal(float left, float top, float width, float height)
        {
            // Same Auto rule as SetBaseDimension, applied on the internal resize path.
            if (m_image != null && m_imageStyle == aaImageStyle.Auto)
            {
                height = m_image.Height;
                width = m_image.Width;
            }

            base.SetDimension_Internal(left, top, width, height);
            UpdateNormalBoundPosition();
        }

        /// <summary>
        /// Indicates whether or not derived type allows resizing.
        /// Images with aaImageStyle.Auto cannot be resized
        /// </summary>
        public override bool CanChangeSize
        {
            get
            {
                // Auto with a picture blocks every resize; without a picture, Auto imposes no
                // limit here and the base class decides.
                if (m_image != null && m_imageStyle == aaImageStyle.Auto)
                {
                    return false;
                }

                return base.CanChangeSize;
            }
        }

        /// <summary>
        /// apply nested container's scaling/translation
        /// </summary>
        /// <param name="parentLST">matrix container's location/size translation</param>
        /// <param name="parentRFT">matrix container's rotate/flip translation</param>
        internal override void ApplyContainerLocationSizeTransform(aaMatrix parentLST, aaMatrix parentRFT)
        {
            // apply size/location transform from base class
            base.ApplyContainerLocationSizeTransform(parentLST, parentRFT);
            // m_imageX and m_imageY hold absolute coordinates, so any move, scale or rotation of
            // the rectangle leaves them stale until this recomputation runs.
            UpdateNormalBoundPosition();
        }

        /// <summary>
        /// apply nested container's rotation
        /// </summary>
        /// <param name="parentTransformMatrix">matrix container's rotate/flip translation</param>
        internal override void ApplyContainerRotateFlipTransform(aaMatrix parentTransformMatrix)
        {
            // apply rotate/flip from base class
            base.ApplyContainerRotateFlipTransform(parentTransformMatrix);
            // Rotation or flip from a parent container changes the rectangle, so the drawing
            // position is recomputed.
            UpdateNormalBoundPosition();
        }

        /// <summary>
        /// add parent matrix and clean everything up
        /// </summary>
        /// <param name="parentLST">matrix container's location/size translation</param>
        /// <param name="parentRFT">matrix container's rotate/flip translation</param>
        internal override void ApplyTransform(aaMatrix parentLST, aaMatrix parentRFT)
        {
            // apply rotate/flip from base class
            base.ApplyTransform(parentLST, parentRFT);
            // After the combined parent transform is applied, the position is recomputed in the
            // same way as for the separate transforms.
            UpdateNormalBoundPosition();
        }

        //*****************************************************************
        //						Local Space APIs
        //*****************************************************************
        /// <summary>
        /// set this.m_basePos's rectangle leaving this.m_matrixRFT alone
        /// </summary>
        /// <param name="rect"> new rectangle</param>
        /// <param name="anchor">anchor to being modified from</param>
        internal override void SetBaseRect_Local(aaRectangleStruct rect, aaSizeDirectionType anchor)
        {
            base.SetBaseRect_Local(rect, anchor);
            // A local rectangle change resizes or moves the picture's frame, so the alignment
            // offset must be recomputed.
            UpdateNormalBoundPosition();
        }

        internal override void SetAngle_Local(float angle)
        {
            base.SetAngle_Local(angle);
            // An angle change can alter the base rectangle, so the drawing position is refreshed
            // here too.
            UpdateNormalBoundPosition();
        }

        /// <summary>
        /// Draw a Image
        /// </summary>
        /// <param name="g">paint device</param>
        internal override void DrawPrimitive(System.Drawing.Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            // At runtime, draw options or a blink animation replace the passed pens and brushes,
            // and error or quality states reset them; design mode draws with the given tools.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                if (drawoptions != default(aaDrawOptions) || m_hasBlinkAnimation)
                {
                    UpdatePensAndBrushes(g, ref drawoptions, ref pen, ref textBrush, ref fillBrush);
                }

                if (m_errorState != aaErrorState.None || m_dataQuality != aaDataQuality.Good || m_userInputWritePending || m_transErrorState != aaTransitoryErrorState.None)
                {
                    ResetDrawingTools(g, ref pen, m_lineStyleData, ref fillBrush, ref textBrush, ref drawoptions);
                }
            }

            // Rectangles of half a unit or less in either dimension draw nothing; for example, a
            // width of 0.4 returns at once.
            if (m_baseRect.Width <= 0.5 || m_baseRect.Height <= 0.5) return;

            Matrix prev = null;
            // Blended transparency in the 0 to 100 range; it drives both the missing-picture text
            // alpha and the picture color matrix below.
            int transparency = GetBlendedTransparency(0);

            // Without a picture, the element draws its frame and a localized missing-picture
            // message instead.
            if (m_image == null) // don't have an image
            {
                try
                {
                    // The rotate/flip matrix is prepended so that the rectangle is drawn in the
                    // element's own rotated space; the previous transform is kept so it can be
                    // restored.
                    if (m_rft != null)
                    {
                        prev = g.Transform;
                        g.MultiplyTransform(m_rft.m_matrix, MatrixOrder.Prepend);
                    }

                    if (m_imageOnly == false)
                    {
                        DrawRectangle(g, pen, fillBrush);
                    }
                    else
                    {
                        // Image-only elements have no line or fill style data, so a fixed one-wide
                        // black outline marks the empty frame.
                        using (System.Drawing.Pen p = new System.Drawing.Pen(Color.Black, 1)) //need offset
                        {
                            g.DrawRectangle(p, m_baseRect.X, m_baseRect.Y, m_baseRect.Width, m_baseRect.Height);
                        }
                    }

                    // The transform is restored before the message is drawn, so the text uses the
                    // untransformed graphics state rather than the rotate/flip matrix.
                    if (prev != null)
                    {
                        g.Transform = prev;
                    }

                    // The message fades with the element; for example, transparency 0 gives a
                    // fully opaque black brush.
                    int alphaTransparency = aaColor.TransparencyToAlphaTransparency(transparency);
                    using (SolidBrush errTextBrush = new SolidBrush(Color.FromArgb(alphaTransparency, Color.Black)))
                    {
                        using (aaFont errorFont = new aaFont("Tahoma", 8))
                        {
                            // The resource string is fetched only on the first draw without a
                            // picture and cached in the field.
                            if (m_NoImageMsg == null)
                            {
                                m_NoImageMsg = aaGraphicLibraryResource.GetString("NoImage");
                            }

                            DrawErrorText(g, this.m_NoImageMsg, errorFont.Font, errTextBrush);
                        }
                    }
                }
                finally
                {
                    // Restoring again in finally keeps the caller's transform intact even if
                    // drawing throws.
                    if (prev != null)
                    {
                        g.Transform = prev;
                    }
                }
            }
            else
            {
                try
                {
                    if (m_rft != null)
                    {
                        // The picture is drawn in the element's rotated space, in the same way as
                        // the empty frame.
                        prev = g.Transform;
                        g.MultiplyTransform(m_rft.m_matrix, MatrixOrder.Prepend);
                    }

                    Image origImage = null;

                    // Without keying, the original picture is drawn; otherwise a keyed copy is
                    // made once and reused until a setter discards it.
                    if (!m_hasTransparentColor)
                    {
                        origImage = m_image;
                    }
                    else if (this.m_imageWithTransparencyApplied == null)
                    {
                        // Keying works on a clone so that m_image and the bytes in m_imageStream
                        // stay unchanged.
                        this.m_imageWithTransparencyApplied = (Image)m_image.Clone();

                        // Only Bitmap supports MakeTransparent; other image types, such as
                        // metafiles, fall back to the original picture.
                        if (this.m_imageWithTransparencyApplied is Bitmap)
                        {
                            try
                            {
                                (this.m_imageWithTransparencyApplied as Bitmap).MakeTransparent(this.m_transparentColor);
                                origImage = this.m_imageWithTransparencyApplied;
                            }
                            catch (Exception)
                            {
                                // If keying fails, the original picture is drawn, while the clone
                                // stays cached, so keying is not retried until a setter discards
                                // it.
                                origImage = m_image;
                            }
                        }
                        else
                        {
                            origImage = m_image; ;
                        }
                    }
                    else
                    {
                        origImage = this.m_imageWithTransparencyApplied;
                    }

                    // The attributes are built once per transparency value; the Transparency
                    // setter and ResetTransparencyForBrushes clear them.
                    if (this.m_imgAttributes == null)
                    {
                        // Turns transparency into an alpha scale; for example, transparency 25
                        // gives t = 0.75, so a fully opaque pixel with alpha 255 draws at about
                        // 191.
                        float t = 1.0f - (transparency / 100.0f);

                        // Identity matrix except for the alpha row, so colors pass through
                        // unchanged and only alpha is scaled by t.
                        float[][] colorMatrixElements = { 
                            new float[] {1, 0, 0, 0, 0},  
                            new float[] {0, 1, 0, 0, 0},  
                            new float[] {0, 0, 1, 0, 0},
                            new float[] {0, 0, 0, t, 0},  
                            new float[] {0, 0, 0, 0, 1}};

                        ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);

                        m_imgAttributes = new ImageAttributes();
                        // ColorAdjustType.Bitmap applies the matrix to raster pixels, the category
                        // used when the texture brush samples the picture.
                        m_imgAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    }

                    // The fill brush paints the whole rectangle behind the picture, so transparent
                    // or uncovered areas show the fill color.
                    if (!this.m_imageOnly)
                    {
                        if (fillBrush != null)
                        {
                            g.FillRectangle(fillBrush, m_baseRect.X, m_baseRect.Y, m_baseRect.Width, m_baseRect.Height);
                        }
                    }

                    bool isDraw = true;

                    // at runtime, skip the image when the fill is blinking or only the unfilled area is being drawn
                    if (this.m_container != null && this.m_container.DesignMode == aaDesignMode.Runtime && !this.m_imageOnly)
                    {
                        if ((this.m_fillStyleData != null && this.m_fillStyleData.FillWithBlink) || ((drawoptions & aaDrawOptions.DrawingUnfilledArea) != 0 || (drawoptions & aaDrawOptions.BlinkFill) != 0))
                        {
                            isDraw = false;
                        }
                    }

                    if (isDraw)
                    {
                        // The brush is created only when missing, from the whole picture and the
                        // transparency attributes; setters that change any of its inputs set it
                        // back to null.
                        if (m_textureBrush == null)
                        {
                            Rectangle rect = new Rectangle(0, 0, origImage.Width, origImage.Height);

                            try
                            {
                                m_textureBrush = new TextureBrush(origImage, rect, m_imgAttributes);
                            }
                            catch (System.Exception e)
                            {
                                // On failure, the error is logged and the brush stays null, so the
                                // picture is skipped for this paint and creation is tried again
                                // next time.
                                Logger.LogError(String.Format("aaImage::DrawPrimitive - Could not create texture brush: {0}", e.Message));
                                m_textureBrush = null;
                            }
                        }

                        if (m_textureBrush != null)
                        {
                            // The brush transform is reset and rebuilt on each paint, because the
                            // rectangle and the drawing position may have changed since the last
                            // one.
                            m_textureBrush.ResetTransform();

                            // Normal and Auto draw the picture once at the aligned position; Clamp
                            // wrap mode leaves the area outside the picture unpainted.
                            if (m_imageStyle == aaImageStyle.Normal || m_imageStyle == aaImageStyle.Auto)
                            {
                                m_textureBrush.WrapMode = WrapMode.Clamp;
                                m_textureBrush.TranslateTransform(m_imageX, m_imageY);
                            }
                            else if (m_imageStyle == aaImageStyle.Stretch)
                            {
                                m_textureBrush.WrapMode = WrapMode.Clamp;
                                m_textureBrush.TranslateTransform(m_baseRect.X, m_baseRect.Y);

                                // Scale maps the picture onto the rectangle with one extra unit in
                                // each direction; for example, a 99-wide rectangle and a 50-wide
                                // image give (99 + 1) / 50 = 2.
                                float scaleWidth = (m_baseRect.Width + 1) / origImage.Width;
                                float scaleHeight = (m_baseRect.Height + 1) / origImage.Height;

                                m_textureBrush.ScaleTransform(scaleWidth, scaleHeight);
                            }
                            else if (m_imageStyle == aaImageStyle.Tile)
                            {
                                // Tile repeats the picture across the rectangle, starting at its
                                // top-left corner.
                                m_textureBrush.WrapMode = WrapMode.Tile;
                                m_textureBrush.TranslateTransform(m_baseRect.X, m_baseRect.Y);
                            }

                            // Filling only the base rectangle clips the picture, so a picture
                            // larger than the frame, or one with a negative aligned offset, is cut
                            // at the edges.
                            g.FillRectangle(m_textureBrush, m_baseRect.X, m_baseRect.Y, m_baseRect.Width, m_baseRect.Height);
                        }
                    }

                    // The border is drawn only when a line style exists, its weight is positive
                    // and the element is not image-only.
                    int lineWeight = 0;

                    if (m_lineStyleData != null && m_lineStyleData.m_lineStyle != null)
                    {
                        lineWeight = LineWeight_Internal;
                    }

                    if (lineWeight > 0 && !m_imageOnly)
                    {
                        // A rectangle exactly 1 wide or high is drawn as a line from its top-left
                        // to Right - 1, Bottom - 1; for example, X=10, Y=20, width 1 and height 30
                        // give a line from (10,20) to (10,49).
                        if (m_baseRect.Width == 1 || m_baseRect.Height == 1)
                        {
                            if (pen != null)
                            {
                                g.DrawLine(pen, m_baseRect.X, m_baseRect.Y, m_baseRect.Right - 1, m_baseRect.Bottom - 1);
                            }
                            else if (this.m_lineStyleData != null)
                            {
                                // Without a passed pen, the border falls back to the line style's
                                // own pen, and nothing is drawn if that is null too.
                                Pen p2 = this.m_lineStyleData.Pen;

                                if (p2 != null)
                                {
                                    g.DrawLine(p2, m_baseRect.X, m_baseRect.Y, m_baseRect.Right - 1, m_baseRect.Bottom - 1);
                                }
                            }
                        }
                        else
                        {
                            if (pen != null)
                            {
                                g.DrawRectangle(pen, m_baseRect.X, m_baseRect.Y, m_baseRect.Width, m_baseRect.Height);
                            }
                            else if (this.m_lineStyleData != null)
                            {
                                Pen p2 = this.m_lineStyleData.Pen;

                                if (p2 != null)
                                {
                                    g.DrawRectangle(p2, m_baseRect.X, m_baseRect.Y, m_baseRect.Width, m_baseRect.Height);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (prev != null)
                    {
                        // Restores the caller's transform whether drawing the picture or the
                        // border succeeded or threw.
                        g.Transform = prev;
                    }
                }
            }
        }

        /// <summary>
        /// Computes m_imageX and m_imageY as the picture's offset inside the rectangle, chosen by
        /// alignment, plus the rectangle origin; both save formats call it after loading, and so do
        /// the setters and geometry overrides.
        /// </summary>
        protected void UpdateNormalBoundPosition()
        {
            if (this.m_image != null)
            {
                if (this.m_imageStyle == aaImageStyle.Auto)
                {
                    // Auto resizes the rectangle to the picture first, so the offsets below are
                    // computed against the final size, which makes them all zero.
                    if (m_baseRect.Height != m_image.Height || m_baseRect.Width != m_image.Width)
                    {
                        SetSize(m_image.Width, m_image.Height);
                    }
                }

                if (this.m_imageAlignment == aaAlignment.TopLeft)
                {
                    m_imageX = 0;
                    m_imageY = 0;
                }
                else if (this.m_imageAlignment == aaAlignment.TopCenter)
                {
                    // Horizontal centering can yield fractions or negatives; for example, a
                    // 50-wide rectangle with an 80-wide picture gives (50 - 80) / 2 = -15, and the
                    // overhang is clipped when drawn.
                    m_imageX = (m_baseRect.Width - m_image.Width) / 2;
                    m_imageY = 0;
                }
                else if (this.m_imageAlignment == aaAlignment.TopRight)
                {
                    m_imageX = m_baseRect.Width - m_image.Width;
                    m_imageY = 0;
                }
                else if (this.m_imageAlignment == aaAlignment.MiddleLeft)
                {
                    m_imageX = 0;
                    m_imageY = (m_baseRect.Height - m_image.Height) / 2;
                }
                else if (this.m_imageAlignment == aaAlignment.Centers)
                {
                    // Centers splits the spare space evenly on both axes; for example, a 100 by 60
                    // rectangle with a 40 by 20 picture gives offsets 30 and 20.
                    m_imageX = (m_baseRect.Width - m_image.Width) / 2;
                    m_imageY = (m_baseRect.Height - m_image.Height) / 2;
                }
                else if (this.m_imageAlignment == aaAlignment.MiddleRight)
                {
                    m_imageX = m_baseRect.Width - m_image.Width;
                    m_imageY = (m_baseRect.Height - m_image.Height) / 2;
                }
                else if (this.m_imageAlignment == aaAlignment.BottomLeft)
                {
                    m_imageX = 0;
                    m_imageY = m_baseRect.Height - m_image.Height;
                }
                else if (this.m_imageAlignment == aaAlignment.BottomCenter)
                {
                    m_imageX = (m_baseRect.Width - m_image.Width) / 2;
                    m_imageY = m_baseRect.Height - m_image.Height;
                }
                else if (this.m_imageAlignment == aaAlignment.BottomRight)
                {
                    m_imageX = m_baseRect.Width - m_image.Width;
                    m_imageY = m_baseRect.Height - m_image.Height;
                }
            }

            // Adding the rectangle origin makes the position absolute, which is what the brush
            // translation in DrawPrimitive expects.
            m_imageX += m_baseRect.X;
            m_imageY += m_baseRect.Y;
        }

        protected override void RecalculateBounds_Internal(bool recalculateBaseBounds)
        {
            // Auto forces the base rectangle to the picture size before the base class
            // recalculates bounds from it.
            if (this.m_image != null && this.m_imageStyle == aaImageStyle.Auto)
            {
                m_baseRect.Height = m_image.Height;
                m_baseRect.Width = m_image.Width;
            }
            base.RecalculateBounds_Internal(recalculateBaseBounds);
        }

        public void MakeFillStyleTransparent()
        {
            if (m_fillStyleData != null)
            {
                // Transparency 100 makes the fill fully transparent, so only the picture and any
                // border stay visible.
                m_fillStyleData.FillStyle.Transparency = 100;
            }
        }

        /// <summary>
        /// clear up all cached resources - all derived classes must override this
        /// and call its base
        /// </summary>
        internal override void ResetTransparencyForBrushes()
        {
            // The base class clears its own brushes first; the picture's brush and color matrix
            // are then dropped so that the next paint picks up the new transparency.
            base.ResetTransparencyForBrushes();

            if (m_textureBrush != null)
            {
                m_textureBrush.Dispose();
                m_textureBrush = null;
            }

            if (this.m_imgAttributes != null)
            {
                this.m_imgAttributes.Dispose();
                this.m_imgAttributes = null;
            }
        }

        /// <summary>
        /// Disposes the stream and replaces it with the image encoded as PNG, the stream that is
        /// saved to binary and XML files, or with none when there is no image.
        /// </summary>
        internal static void RenewImageStream(ref System.IO.MemoryStream imageStream, System.Drawing.Image image)
        {
            // The ref parameter lets this replace the caller's field; the old stream is disposed
            // even when no new one is created.
            if (imageStream != null)
            {
                imageStream.Dispose();
                imageStream = null;
            }
            if (image != null)
            {
                imageStream = new MemoryStream();
                // A null image leaves the reference null, so Save writes a false presence flag and
                // no bytes.
                image.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <param name="w"></param>
        /// <param name="imageStream"></param>
        public static void SaveImage(System.IO.BinaryWriter w, System.IO.MemoryStream imageStream)
        {
            // Writes an Int32 length followed by the bytes; a null stream writes nothing at all,
            // so callers must write a presence flag first, as Save does.
            if (imageStream != null)
            {
                // ToArray copies the whole content regardless of the stream's current Position.
                byte[] dataOut = imageStream.ToArray();
                int nStreamLength = dataOut.Length;
                w.Write(nStreamLength);
                w.Write(dataOut, 0, nStreamLength);
            }
        }

        /// <summary>
        ///  Save an Image to a binary file
        /// </summary>
        /// <param name="w">the writer stream</param>
        public override void Save(BinaryWriter w)
        {
            // Field order here must match LoadLatestVersion exactly: base data, image-only flag,
            // presence flag, optional image bytes, style byte, alignment byte, four Int32 color
            // components, keying flag and source name.
            base.Save(w);
            w.Write(m_imageOnly);
            // The presence flag tells the loader whether a length and image bytes follow.
            w.Write(m_imageStream != null);
            SaveImage(w, m_imageStream);
            w.Write((byte)m_imageStyle);
            w.Write((byte)m_imageAlignment);
            // Components are written as R, G, B, A, each as an Int32, and read back in the same
            // order before being passed to Color.FromArgb as A, R, G, B.
            w.Write((int)m_transparentColor.R);
            w.Write((int)m_transparentColor.G);
            w.Write((int)m_transparentColor.B);
            w.Write((int)m_transparentColor.A);
            w.Write(m_hasTransparentColor);
            // BinaryWriter.Write(string) writes a length prefix before the text, which
            // BinaryReader.ReadString reads back in Load.
            w.Write(m_sourceImage);
        }

        /// <param name="r"></param>
        /// <param name="imageStream"></param>
        /// <param name="image"></param>
        public static void LoadImage(System.IO.BinaryReader r, out System.IO.MemoryStream imageStream, out System.Drawing.Image image)
        {
            // Both outputs start null, so a failed decode leaves the image null.
            imageStream = null;
            image = null;

            int nStreamLength = r.ReadInt32();
            Stream baseStream = r.BaseStream;
            // Rejects a negative length, or on a seekable stream one larger than the bytes left;
            // for example, a length of 1000 with 400 bytes remaining throws InvalidDataException
            // before any allocation.
            if (nStreamLength < 0 || (baseStream != null && baseStream.CanSeek && nStreamLength > baseStream.Length - baseStream.Position))
            {
                throw new InvalidDataException(String.Format("Image data length {0} is not valid for the graphic stream.", nStreamLength));
            }
            byte[] dataIn = new byte[nStreamLength];
            r.Read(dataIn, 0, nStreamLength);
            // The stream is handed back to the caller and must stay alive, since Image.FromStream
            // reads from it for as long as the image is used.
            imageStream = new MemoryStream(dataIn, 0, nStreamLength);
            try
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
                image = Image.FromStream(imageStream);
            }
            catch (Exception e)
            {
                // Decode errors are logged, not thrown, so loading continues with a null image
                // while the stream still holds the raw bytes.
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", "LoadImage", e.ToString()));
            }

            // free memory for this array
            dataIn = null;
        }

        /// <summary>
        /// aaImage::Load
        /// This method is responsible for loading the data from the stream and version
        /// into all members/objects owned by this class including objects treated like members
        /// (ie. fill style data, line style data, etc).
        ///
        /// CAUTION MUST BE OBSERVED AT ALL TIMES WHEN MODIFING DATA FROM HERE.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="graphicVersion"></param>
        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            // Versions 99 and above use LoadLatestVersion, 44 to 98 use LoadVersion98, 2 to 43 use
            // LoadVersion2, and 0 or 1 use LoadVersion1; for example, version 50 is read by
            // LoadVersion98.
            if (graphicVersion >= 99)
            {
                LoadLatestVersion(r, graphicVersion);
            }
            else if (graphicVersion >= 44)
            {
                LoadVersion98(r, graphicVersion);
            }
            else if (graphicVersion >= 2)
            {
                LoadVersion2(r, graphicVersion);
            }
            else
            {
                LoadVersion1(r, graphicVersion);
            }

            // Runs after every format so that Auto size and alignment are applied to the loaded
            // rectangle and picture.
            UpdateNormalBoundPosition();
        }

        /// <summary>
        /// This loads the Latest version of the file format.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="graphicVersion"></param>
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            // The base data comes first in the stream, matching the call to base.Save at the start
            // of Save.
            base.Load(r, graphicVersion);

            m_imageOnly = r.ReadBoolean();

            // A previously held picture, its transparent copy and its stream are released before
            // reading, so loading into an existing element replaces them.
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }

            if (this.m_imageWithTransparencyApplied != null)
            {
                this.m_imageWithTransparencyApplied.Dispose();
                this.m_imageWithTransparencyApplied = null;
            }

            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream.Dispose();
                m_imageStream = null;
            }

            // The presence flag, written by Save, tells whether a length and image bytes follow.
            bool bImage = r.ReadBoolean();
            if (bImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }

            // Style and alignment are cast from single bytes without validation, so a byte outside
            // the enum's range is stored as it is.
            m_imageStyle = (aaImageStyle)(r.ReadByte());
            m_imageAlignment = (aaAlignment)(r.ReadByte());

            int nR = r.ReadInt32();
            int nG = r.ReadInt32();
            int nB = r.ReadInt32();
            int nA = r.ReadInt32();
            // Color.FromArgb throws ArgumentException if any component read is outside 0 to 255.
            m_transparentColor = Color.FromArgb(nA, nR, nG, nB);

            m_hasTransparentColor = r.ReadBoolean();
            // The field is set directly, so the setters' cache clearing and notifications do not
            // run during load.
            m_sourceImage = r.ReadString();
        }

        /// <summary>
        /// Loads graphic element data from binary file for versions 44 up to the latest format.
        /// Same as the latest format, but forces ImageOnly to false and resets the default
        /// line and fill styles.
        /// </summary>
        /// <param name="r">binary reader</param>
        /// <param name="graphicVersion">file version</param>
        private void LoadVersion98(BinaryReader r, uint graphicVersion)
        {
            // Reads the same layout as the latest format; only the handling of the image-only flag
            // and the style defaults differs.
            base.Load(r, graphicVersion);

            m_imageOnly = r.ReadBoolean();
            // The stored flag is read only to advance past its byte; elements from these versions
            // always load as not image-only.
            m_imageOnly = false;

            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
            if (this.m_imageWithTransparencyApplied != null)
            {
                this.m_imageWithTransparencyApplied.Dispose();
                this.m_imageWithTransparencyApplied = null;
            }
            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream = null;
            }
            bool bImage = r.ReadBoolean();
            if (bImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }

            m_imageStyle = (aaImageStyle)(r.ReadByte());
            m_imageAlignment = (aaAlignment)(r.ReadByte());
            int nR = r.ReadInt32();
            int nG = r.ReadInt32();
            int nB = r.ReadInt32();
            int nA = r.ReadInt32();
            m_transparentColor = Color.FromArgb(nA, nR, nG, nB);
            m_hasTransparentColor = r.ReadBoolean();
            m_sourceImage = r.ReadString();

            // Applies a border weight of 0 and a white fill style in place of the ones read with
            // the base data.
            SetDefaultStyles(this);
        }

        private void LoadVersion2(BinaryReader r, uint graphicVersion)
        {
            // These versions have no image-only byte; the layout otherwise matches the later
            // formats, starting with the presence flag.
            base.Load(r, graphicVersion);

            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
            if (this.m_imageWithTransparencyApplied != null)
            {
                this.m_imageWithTransparencyApplied.Dispose();
                this.m_imageWithTransparencyApplied = null;
            }
            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream = null;
            }
            bool bImage = r.ReadBoolean();
            if (bImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }

            m_imageStyle = (aaImageStyle)(r.ReadByte());
            m_imageAlignment = (aaAlignment)(r.ReadByte());

            int nR = r.ReadInt32();
            int nG = r.ReadInt32();
            int nB = r.ReadInt32();
            int nA = r.ReadInt32();
            m_transparentColor = Color.FromArgb(nA, nR, nG, nB);
            m_hasTransparentColor = r.ReadBoolean();
            m_sourceImage = r.ReadString();
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // The earliest format has one extra byte before the base data; it is read and
            // discarded.
            r.ReadByte(); //shapeX + 1.0f
            base.Load(r, graphicVersion);

            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
            if (this.m_imageWithTransparencyApplied != null)
            {
                this.m_imageWithTransparencyApplied.Dispose();
                this.m_imageWithTransparencyApplied = null;
            }
            if (m_imageStream != null)
            {
                m_imageStream.Close();
                m_imageStream = null;
            }
            bool bImage = r.ReadBoolean();
            if (bImage)
            {
                aaImage.LoadImage(r, out m_imageStream, out m_image);
            }

            m_imageStyle = (aaImageStyle)(r.ReadByte());
            m_imageAlignment = (aaAlignment)(r.ReadByte());

            int nR = r.ReadInt32();
            int nG = r.ReadInt32();
            int nB = r.ReadInt32();
            int nA = r.ReadInt32();
            m_transparentColor = Color.FromArgb(nA, nR, nG, nB);
            m_hasTransparentColor = r.ReadBoolean();
            m_sourceImage = r.ReadString();
        }


        /// <summary>
        /// Both save formats use this name; LoadLatestVersion(XmlNode, uint) rejects nodes with any
        /// other name.
        /// </summary>
        public override string RealNodeName { get { return aaImage.NodeName; } }

        /// <param name="doc"></param>
        /// <param name="nodeIn"></param>
        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            // A null document or node writes nothing and raises no error.
            if (doc == null || nodeIn == null)
            {
                return;
            }

            XmlNode node = nodeIn;
            XmlNode subRoot = null;
            XmlAttribute attr = null;

            // When the given node is not already an element of this type, a child element is
            // created and everything is written into it.
            if (nodeIn.Name != RealNodeName)
            {
                node = nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            }

            base.Save(doc, node, eFormat);

            // Localizable and non-localizable parts are written under separate eFormat flags; a
            // call with both set writes everything.
            if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
            {
                if (m_image != null)
                {
                    // The picture is written only when one exists, as base64 of m_imageStream
                    // nested in the definition node, with its file name when known.
                    XmlNode imageDef = doc.CreateElement(aaImage.m_xmlNode_ImageDef);
                    subRoot = doc.CreateElement(aaImage.m_xmlNode_Image);
                    aaImage.SaveImage(subRoot, this.m_imageStream);
                    imageDef.AppendChild(subRoot);

                    //FileName
                    if (m_sourceImage.Length > 0)
                    {
                        subRoot = doc.CreateElement(aaImage.m_xmlNode_ImageDefFileName);
                        subRoot.InnerText = this.SourceImage;
                        imageDef.AppendChild(subRoot);
                    }

                    node.AppendChild(imageDef);
                }

                //FillStyle
                if (!this.ImageOnly)
                {
                    // The style is omitted for image-only elements, so loading one keeps the style
                    // it already has.
                    attr = doc.CreateAttribute(m_xmlAttr_ImageFillStyle);
                    if (attr != null)
                    {
                        attr.Value = ImageStyle.ToString();
                    }
                    node.Attributes.SetNamedItem(attr);
                }

                //ImageAlignment
                attr = doc.CreateAttribute(m_xmlAttr_ImageAlignment);
                if (attr != null)
                {
                    attr.Value = ImageAlignment.ToString();
                }
                node.Attributes.SetNamedItem(attr);

                //TransparentColor         
                if (m_hasTransparentColor)
                {
                    // The key color is saved as R, G and B only; loading rebuilds it with full
                    // alpha.
                    subRoot = doc.CreateElement(m_xmlNode_TransparentColor);

                    if (subRoot != null)
                    {
                        attr = doc.CreateAttribute(m_xmlAttr_TransparentColorR);
                        attr.Value = TransparentColor.R.ToString();
                        subRoot.Attributes.SetNamedItem(attr);

                        attr = doc.CreateAttribute(m_xmlAttr_TransparentColorG);
                        attr.Value = TransparentColor.G.ToString();
                        subRoot.Attributes.SetNamedItem(attr);

                        attr = doc.CreateAttribute(m_xmlAttr_TransparentColorB);
                        attr.Value = TransparentColor.B.ToString();
                        subRoot.Attributes.SetNamedItem(attr);

                        node.AppendChild(subRoot);
                    }

                    // The keying attribute is written only when keying is on; its absence on load
                    // leaves the flag unchanged.
                    attr = doc.CreateAttribute(m_XmlAttr_HasTransparentColor);
                    if (attr != null)
                    {
                        attr.Value = HasTransparentColor.ToString();
                    }
                    node.Attributes.SetNamedItem(attr);
                }
            }

            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                //imageonly
                attr = doc.CreateAttribute(m_xmlAttr_ImageOnlyMode);
                // Boolean.ToString gives "True" or "False", which Boolean.Parse reads back in
                // LoadLatestVersion.
                attr.Value = ImageOnly.ToString();
                node.Attributes.SetNamedItem(attr);
            }

        }


        public override void Load(XmlNode node, uint graphicVersion)
        {
            // Version 0 leaves the element unchanged.
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }


        /// <summary>
        /// Load the Latest version of aaImage from an Xml Stream
        /// </summary>
        /// <param name="node">node this object corresponds to</param>
        /// <param name="graphicVersion">version of the graphic this is being loaded from</param>
        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            // Wrong or missing nodes are ignored without error, leaving the element as it was.
            if (node == null || node.Name != RealNodeName)
            {
                return;
            }

            base.Load(node, graphicVersion);
            XmlNode subRoot = null;
            XmlNode subRoot2 = null;

            subRoot = node.SelectSingleNode(aaImage.m_xmlNode_ImageDef);
            if (subRoot != null)
            {
                subRoot2 = subRoot.SelectSingleNode(aaImage.m_xmlNode_Image);
                if (subRoot2 != null)
                {
                    // The out arguments write straight into the fields, bypassing the Image
                    // setter, so the stored bytes become m_imageStream rather than a fresh PNG
                    // encoding.
                    aaImage.LoadImage(subRoot2, out this.m_imageStream, out this.m_image);
                }

                subRoot2 = subRoot.SelectSingleNode(aaImage.m_xmlNode_ImageDefFileName);
                if (subRoot2 != null)
                {
                    // Runs only when the definition node exists, so the file name is read only
                    // together with image data.
                    this.SourceImage = subRoot2.InnerText;
                }
            }

            //imageonly
            subRoot = node.Attributes.GetNamedItem(aaImage.m_xmlAttr_ImageOnlyMode);
            if (subRoot != null)
            {
                // Assigned to the field directly rather than through ImageOnly, so existing line
                // and fill style data are not disposed here.
                this.m_imageOnly = Boolean.Parse(subRoot.Value);
            }

            //FillStyle
            subRoot = node.Attributes.GetNamedItem(aaImage.m_xmlAttr_ImageFillStyle);
            if (subRoot != null)
            {
                // Goes through the ImageStyle setter after the picture has been loaded, so Auto is
                // accepted and sizes the rectangle; Auto with no picture throws ArgumentException,
                // and Enum.Parse ignores case but throws for an unknown name.
                ImageStyle = (aaImageStyle)Enum.Parse(typeof(aaImageStyle), subRoot.Value, true);
            }

            subRoot = node.Attributes.GetNamedItem(aaImage.m_xmlAttr_ImageAlignment);
            if (subRoot != null)
            {
                // The setter recomputes the drawing position for the loaded alignment.
                this.ImageAlignment = (aaAlignment)Enum.Parse(typeof(aaAlignment), subRoot.Value, true);
            }

            subRoot = node.Attributes.GetNamedItem(aaImage.m_XmlAttr_HasTransparentColor);
            if (subRoot != null)
            {
                // Boolean.Parse accepts "True" or "False" in any case and throws on other text;
                // the setter also clears the cached transparent copy.
                this.HasTransparentColor = Boolean.Parse(subRoot.Value);
            }

            // The color node is read only when keying is on, matching Save, which writes it only
            // in that case.
            if (HasTransparentColor)
            {
                subRoot = node.SelectSingleNode(m_xmlNode_TransparentColor);
                if (subRoot != null)
                {
                    // A missing component stays 0; for example, a node with only R="255" gives
                    // opaque red.
                    int r = 0;
                    int g = 0;
                    int b = 0;

                    subRoot2 = subRoot.Attributes.GetNamedItem(aaImage.m_xmlAttr_TransparentColorR);
                    if (subRoot2 != null)
                    {
                        r = int.Parse(subRoot2.Value);
                    }

                    subRoot2 = subRoot.Attributes.GetNamedItem(aaImage.m_xmlAttr_TransparentColorG);
                    if (subRoot2 != null)
                    {
                        g = int.Parse(subRoot2.Value);
                    }

                    subRoot2 = subRoot.Attributes.GetNamedItem(aaImage.m_xmlAttr_TransparentColorB);
                    if (subRoot2 != null)
                    {
                        b = int.Parse(subRoot2.Value);
                    }

                    // Color.FromArgb(r, g, b) throws ArgumentException for values outside 0 to
                    // 255; the TransparentColor setter also turns keying on and clears the caches.
                    this.TransparentColor = Color.FromArgb(r, g, b);
                }
            }
        }

        /// <summary>
        /// Saves the passed in memory stream object into an xml node as a base64 encoded blob
        /// that can be read by calling aaImage::LoadImage.
        /// </summary>
        /// <param name="node">xml node to store the memory stream to</param>
        /// <param name="imageStream">memory stream containing the binary data to be stored</param>
        public static void SaveImage(System.Xml.XmlNode node, System.IO.MemoryStream imageStream)
        {
            if (node == null || imageStream == null)
            {
                return;
            }

            // ToArray encodes the whole stream regardless of its Position; a null node or stream
            // leaves the node's text unchanged.
            node.InnerText = System.Convert.ToBase64String(imageStream.ToArray());
        }

        /// <summary>
        /// Reads the XML node and extracts the base64 encoded image blob and places it into the passed
        /// in imageStream parameter and creates an Image object from the passed in node and imageStream.
        /// 
        /// Caller must free memory (Image etc.)
        /// </summary>
        /// <param name="node">XML node containing the image</param>
        /// <param name="imageStream">out MemoryStream containing the base64 decoded blob</param>
        /// <param name="image">out Image containing the image in the node</param>
        public static void LoadImage(System.Xml.XmlNode node, out System.IO.MemoryStream imageStream, out System.Drawing.Image image)
        {
            // Both outputs start null, so a null node or a failure returns null for the image.
            image = null;
            imageStream = null;

            if (node == null)
            {
                return;
            }

            try
            {
                // free memory for these objects
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
                if (imageStream != null)
                {
                    imageStream.Dispose();
                    imageStream = null;
                }

                // Convert.FromBase64String throws FormatException on malformed text; that error
                // and any decode error from Image.FromStream end up in the catch below.
                byte[] dataIn = System.Convert.FromBase64String(node.InnerText);
                if (dataIn != null)
                {
                    imageStream = new MemoryStream(dataIn, 0, dataIn.Length);
                    // The new stream is returned with the image and must outlive it, since
                    // Image.FromStream reads from it lazily.
                    image = Image.FromStream(imageStream);
                }
            }
            catch (System.Exception e)
            {
                // After a failure the image is null, while imageStream still holds the decoded
                // bytes if the error came from Image.FromStream.
                Logger.LogError(String.Format("Error: 'aaImage::LoadImage( System.Xml.XmlNode node, ref Image image )' failed for the following reason: '{0}'", e.ToString()));
                image = null;
            }
        }
        #endregion //METHODS Region
    }
}
