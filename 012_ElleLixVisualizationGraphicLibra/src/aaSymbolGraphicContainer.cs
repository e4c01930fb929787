using System;
using System.Drawing;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization;

namespace ElleLix.Visualization.GraphicLibrary
{
	public class aaSymbolGraphicContainer : aaSymbolDisplayContainerBase
	{
		#region Constants
		public const string NodeName = "aa:Symbol";
		private const string Prefix = "aa";
		private const string NodeNameWithoutPrefix = "Symbol";
		private const string m_xmlAttr_GraphicVersion = "GraphicVersion";
		private const string m_xmlAttr_AnchorOffsetRatioX = "AnchorOffsetRatioX";
		private const string m_xmlAttr_AnchorOffsetRatioY = "AnchorOffsetRatioY";
		#endregion
		#region Members
		protected PointF m_relativeAnchor;
		protected PointF m_absoluteAnchor;
		protected PointF m_masterSymbolRelativeAnchorRatio;	// Value of the relative location in terms of aspect ratio of the visual element
		protected aaAnchorFixedTo m_anchorFixedTo;
		#endregion
		#region Construction	
		public aaSymbolGraphicContainer()
			: this(null, null, aaDesignMode.Design, aaInitializationMode.New, null)
		{
		}//Constructor

		protected override aaGraphicElement CreateElement()
		{
			return new aaSymbolGraphicContainer();
		}//CreateElement

		public aaSymbolGraphicContainer(IGraphicContainerHost parent, System.Windows.Forms.Control host, aaDesignMode designMode, aaSharedAmbientData p_sharedAmbientData)
			: this(parent, host, designMode, aaInitializationMode.New, p_sharedAmbientData)
		{
		}//Constructor

		public aaSymbolGraphicContainer(IGraphicContainerHost parent, System.Windows.Forms.Control host, aaDesignMode designMode, aaInitializationMode initMode, aaSharedAmbientData p_sharedAmbientData)
			: base(parent, host, designMode, initMode)
		{
			m_sharedAmbientData = p_sharedAmbientData;
		}//Constructor

		/// <summary>
		/// This runs only when Dispose was not called, because Dispose suppresses finalization. It
		/// logs the missed dispose.
		/// </summary>
		~aaSymbolGraphicContainer()
		{
			aaVisLogger.LogDisposeError(this.GetType());
		}
		#region Dispose
		public override void Dispose()
		{
			base.Dispose();
			// Finalization is suppressed after base cleanup so the finalizer does not log a
			// dispose error.
			GC.SuppressFinalize(this);
		}//Dispose

		#endregion
		#endregion

		#region Properties
		// The symbol own element should never let user to change its size.
		
		/// <summary>
		/// Symbol doesn't need this "Square" attribute. 
		/// </summary>
		[Browsable(false)]
		public override bool Square
		{
			get
			{
				// A symbol never reports Square, and assignments are ignored.
				return false;
			}
			set
			{
				
			}
		}

		
		/// <summary>
		/// Remove browsable so user can't change any symbol's child and the symbol
		/// itself when it's on the galaxy view.
		/// </summary>
		[Browsable(false)]
		public override bool Locked
		{
			get
			{
				return m_locked;
			}

			set
			{
				// An unchanged value returns early, so no undo entry or refresh happens.
				if (value == m_locked)
					return;
				// The change event is raised before m_locked changes, so it still receives the old
				// value.
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Locked, value, m_locked);
				m_locked = value;
				//Refresh the screen
				UpdateProperties();
			}
		}

		[aaRuntimeProperty(false)]
		[Browsable(false)]
		public override int Y
		{
			get
			{
				//Note, the SymbolContainer always return the boundingRect, and base rect
				//IS READ ONLY and keep the original size of the symbol.
				return aaMath.Round(m_boundingRect.Y);
			}
			set
			{
				// While locked, assignments are silently ignored, with no exception.
				if (m_locked || (m_boundingRect.Y == value))
					return ;
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Y, value, Y);
				base.Y = value;
			}
		}
		[aaRuntimeProperty(false)]
		[Browsable(false)]
		public override int X
		{
			get
			{
				//Note, the SymbolContainer always return the boundingRect, and base rect
				//IS READ ONLY and keep the original size of the symbol.
				return aaMath.Round(m_boundingRect.X);
			}
			set
			{
				if (m_locked || (m_boundingRect.X == value))
					return ;
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.X, value, X);
				base.X = value;
			}
		}

		[Browsable(false)]
		public override float X_Internal
		{
			get
			{
				return base.X_Internal;
			}
			set
			{
				if (m_locked || (m_boundingRect.X == value))
					return ;
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.X, value, m_boundingRect.X);
				base.X_Internal = value;
			}
		}

		[aaRuntimeProperty(false)]
		[Browsable(false)]
		public override float Y_Internal
		{
			get
			{
				return m_boundingRect.Y;
			}
			set
			{
				if (m_locked || (m_boundingRect.Y == value))
					return ;
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Y, value, m_boundingRect.Y);
				base.Y_Internal = value;
			}
		}

		[aaRuntimeProperty(false)]
		[Browsable(false)]
		public override int Width
		{
			get
			{
				return aaMath.Round(m_baseRect.Width);
			}
			set
			{
				if (m_locked || (m_boundingRect.Width == value))
					return ;
				// Negative values throw, and zero is accepted. Substring(4) strips the "set_"
				// accessor prefix, leaving the property name.
				if (value < 0)
				{
					if (m_sharedAmbientData != null)
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
					}
					else
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, "Width must be greater than zero.");
					}
				}
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Width, value, m_baseRect.Width);
				base.Width = value;
			}
		}
		[Browsable(false)]
		public override float Width_Internal
		{
			get
			{
				return m_baseRect.Width;
			}
			set
			{
				if (m_locked || (m_boundingRect.Width == value))
					return ;
				if (value < 0)
				{
					if (m_sharedAmbientData != null)
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
					}
					else
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, "Width must be greater than zero.");
					}
				}
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Width, value, m_baseRect.Width);
				base.Width_Internal = value;
			}
		}
		
		[aaRuntimeProperty(false)]
		[Browsable(false)]
		public override int Height
		{
			get
			{
				return aaMath.Round(m_baseRect.Height);
			}
			set
			{
				if (m_locked || (m_boundingRect.Height == value))
					return ;
				if (value < 0)
				{
					if (m_sharedAmbientData != null)
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
					}
					else
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, "Height must be greater than zero.");
					}
				}
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Height, value, m_baseRect.Height);
				base.Height = value;
			}
		}
		public override float Height_Internal
		{
			get
			{
				return m_baseRect.Height;
			}
			set
			{
				if (m_locked || (m_boundingRect.Height == value))
					return ;
				if (value < 0)
				{
					if (m_sharedAmbientData != null)
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
					}
					else
					{
						throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value, "Height must be greater than zero.");
					}
				}
				//If in Design mode, then fire event and record undo operation
				if (DesignMode == aaDesignMode.Design)
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.Height, value, m_baseRect.Height);
				base.Height_Internal = value;
			}
		}
		[Browsable(false)]
		public override string Name
		{
			get
			{
				//Symbol inherit from display container, but it doesn't need another border, so the name
				//is useless and not used. All saved with 0 length
				return m_name;
			}
			set
			{
				//Symbol inherit from display container, but it doesn't need another border, so the name
				//is useless and not used. All saved with 0 length
				base.Name = value;
			}
		}		

		[aaLocalizedCategory("Category.Appearance")]
		[aaLocalizedDescription("SymbolGraphicContainer.AnchorFixedToDescription")]
		[DefaultValue(aaAnchorFixedTo.Relative)]
		[Browsable(true)]
		public aaAnchorFixedTo AnchorFixedTo
		{
			get
			{
				return m_anchorFixedTo;
			}
			set
			{
				// Changing only the mode does not recalculate either anchor. That happens on the
				// next anchor set, load or child resize.
				if (m_anchorFixedTo == value)
					return;
				if (DesignMode == aaDesignMode.Design)
				{
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.AnchorFixedTo, value, m_anchorFixedTo);
					IsModified = true;
				}
				m_anchorFixedTo = value;
			}
		}

		[TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaPointTypeConverter, ElleLix.Visualization.GraphicEditor")]
		[aaLocalizedDescription("SymbolGraphicContainer.AbsoluteAnchorDescription")]
		[Browsable(true)]
		[aaLocalizedCategory("Category.Appearance")]
		public virtual PointF AbsoluteAnchor
		{
			get
			{
				return m_absoluteAnchor;
			}
			set
			{
				if (m_absoluteAnchor == value)
					return;
				// The range check runs before any event or state change, so an out-of-range X or Y
				// throws and leaves the anchor, the mode and the undo record untouched.
				if (value.X < MIN_ELEMENT_VALUE || value.X > 2000f)
				{
					throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value.X,
							string.Format(aaGraphicLibraryResource.GetString("SharedAmbientData.XValidRange"), MIN_ELEMENT_VALUE.ToString(), 2000f.ToString()));
				}
				if (value.Y < MIN_ELEMENT_VALUE || value.Y > 2000f)
				{
					throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value.Y,
							string.Format(aaGraphicLibraryResource.GetString("SharedAmbientData.YValidRange"), MIN_ELEMENT_VALUE.ToString(), 2000f.ToString()));
				}
				if (DesignMode == aaDesignMode.Design)
				{
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.AbsoluteAnchor, value, m_absoluteAnchor);
					IsModified = true;
				}
				// The order matters. The first call repaints the area around the old anchor, then
				// the value and mode are stored, the relative side is derived again, and the
				// second call repaints the area around the new anchor. Moving either invalidate
				// call leaves a stale marker on screen.
				InvalidateAnchorPoint();
				m_absoluteAnchor = value;
				// Setting an absolute anchor always switches the mode to Absolute, so the
				// recalculation below derives the relative offset from this value.
				m_anchorFixedTo = aaAnchorFixedTo.Absolute;
				RecalculateAnchorPoints();
				InvalidateAnchorPoint();
			}
		}		
		[aaLocalizedCategory("Category.Appearance")]
		[aaLocalizedDescription("SymbolGraphicContainer.RelativeAnchorDescription")]
		[Browsable(true)]
		[TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaPointTypeConverter, ElleLix.Visualization.GraphicEditor")]
		public virtual PointF RelativeAnchor
		{
			get
			{
				return m_relativeAnchor;
			}
			set
			{
				if (m_relativeAnchor == value)
					return;
				// If either coordinate is outside MIN_ELEMENT_VALUE to 2000, this throws. Nothing
				// is recorded or changed before it.
				if (value.X < MIN_ELEMENT_VALUE || value.X > 2000f || value.Y < MIN_ELEMENT_VALUE || value.Y > 2000f)
				{
					throw new ArgumentOutOfRangeException(System.Reflection.MethodInfo.GetCurrentMethod().Name.Substring(4), value.Y,
						string.Format(aaGraphicLibraryResource.GetString("SharedAmbientData.YValidRange"), MIN_ELEMENT_VALUE.ToString(), 2000f.ToString()));
				}
				if (DesignMode == aaDesignMode.Design)
				{
					OnGraphicElementPropertyValueChanged(this, aaPropertyName.RelativeAnchor, value, m_relativeAnchor);
					IsModified = true;
				}
				InvalidateAnchorPoint();
				m_relativeAnchor = value;
				// Setting a relative anchor always switches the mode to Relative, so the
				// recalculation below derives the absolute point from this offset.
				m_anchorFixedTo = aaAnchorFixedTo.Relative;
				RecalculateAnchorPoints();
				InvalidateAnchorPoint();
			}
		}

		[Browsable(true)]
		public override aaGraphicAttributeManager CustomProperties
		{
			get { return GraphicAttributeMgr; }
			set { GraphicAttributeMgr = value;}
		}
		#endregion
		#region Methods

		/// <summary>
		/// This repaints a 30x30 square centred on the absolute anchor after zoom scaling. Example:
		/// zoom 2 and an anchor of (100,50) give the rect (185,85,30,30). It does nothing without a
		/// Host.
		/// </summary>
		private void InvalidateAnchorPoint()
		{
			Rectangle rect = new Rectangle((int)(m_absoluteAnchor.X * m_zoomScale) - 15,
				(int)(m_absoluteAnchor.Y * m_zoomScale) - 15, 30, 30);
			if (Host != null)
			{
				Host.Invalidate(rect);
			}
		}
		public override void DrawBackground(System.Drawing.Graphics g)
		{			
		}

		/// <summary>
		/// This returns 0 when the host is not an aaGraphicContainerHost or when the lookup throws.
		/// The error is logged, not rethrown.
		/// </summary>
		public int GetGraphicID()
		{
			int graphicID = 0;
			try
			{
				aaVisualElementReference visualElementReference = new aaVisualElementReference(this.m_visualElementRefernece, OwningObjectTagname);
				if (visualElementReference != null)
				{
					aaGraphicContainerHost containerHost = m_graphicContainerHost as aaGraphicContainerHost;
					if (containerHost != null)
					{
						graphicID = containerHost.GetVisualElementID(visualElementReference);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(String.Format("Error in getting graphic id : {0}", ex.ToString()));
			}
			return graphicID;
		}

		/// <summary>
		/// The symbol can't be resized in its own editor space, so it doesn't have to report the
		/// min width and height
		/// </summary>
		public bool IsSizeChanged()
		{
			// This always returns false because a symbol is not resized in its own editor.
			return false;
		}

		/// <summary>
		/// Symbol can't be resize in its own editing space, so it doesn't need to calculate the
		/// size change percentage.
		/// </summary>
		public void CalculateSizeChangePercent(out float horizontalPercent, out float verticalPercent)
		{
			horizontalPercent = verticalPercent = 0.0f;
		}
	
		/// <summary>
		/// Add the method to set the anchor point. This can override the
		/// anchorfixedto settings and set the fix location with the graphic 
		/// editor.
		/// </summary>
		/// <param name="pt">The point</param>
		public void SetAbsoluteAnchorPoint(PointF pt)
		{
			// This repaints the marker at the old position before the anchor moves.
			InvalidateAnchorPoint();
			//Set the anchor point to pt
			m_absoluteAnchor = pt;
			/*
			 * The relative anchor point is recalculated only when the anchor fixed to property has relative. 
			 * This is to provide the backward compatibility. If there are migrated symbols from version 77 to 112, 
			 * the anchor fixed to property is relative. In this case, the relative anchor info taken from master
			 * symbol is not recalculated every time someone calls the set anchor point method.
			 * If we always recalculate relative anchor point information, the relative anchor point may be off by
			 * few pixels.
			 */
			if (this.m_anchorFixedTo == aaAnchorFixedTo.Relative)
			{
				// The mode is switched to Absolute only for the recalculation, so the relative
				// offset and the ratio are derived from the new absolute point. It is then put
				// back to Relative, so the stored mode does not change.
				m_anchorFixedTo = aaAnchorFixedTo.Absolute;
				// Recalculate the relative anchor to let them synchronized (From absolute).
				RecalculateAnchorPoints();
				m_anchorFixedTo = aaAnchorFixedTo.Relative;
			}
			else
			{
				RecalculateAnchorPoints();
			}
			//Invalidate the new anchor point
			InvalidateAnchorPoint();
		}//SetAbsoluteAnchorPoint		
		
		#region Helper Methods To Save / Load Placement The Binary File.
		/// <summary>
		/// The write order here is the read order of LoadContainerLatestVersion. Any change must be
		/// made in both places.
		/// </summary>
		protected override void SaveContainer(BinaryWriter w)
		{
			// This part of symbol save the anchor point info.
			
			// Base class save the location, size, and version info.
			base.SaveContainer(w);

			w.Write(m_masterSymbolRelativeAnchorRatio.X);
			w.Write(m_masterSymbolRelativeAnchorRatio.Y);
			w.Write(m_absoluteAnchor.X);
			w.Write(m_absoluteAnchor.Y);
			
			//Always save both relative and absolute anchor information
			w.Write(m_relativeAnchor.X);
			w.Write(m_relativeAnchor.Y);

			// The mode is written as Int16 and read back with ReadInt16.
			w.Write((short)m_anchorFixedTo);
		}

		/// <summary>
		/// Versions 112 and above carry both anchors and the mode. Older data goes through the
		/// version 86 path, which derives them.
		/// </summary>
		protected override void LoadContainer(BinaryReader r, uint graphicVersion)
		{
			//The relative anchor point specified in symbol needs additional computation based
			//on where this symbol is instantiated. But before conversion, this computation, the
			//relative location is supposed to be delivered in terms of aspect ratio. If the relative
			//location is specified in fixed coordinates, we cannot guarantee that the relative location
			//refers to the same point on the "master symbol". The user will be able to fix the
			//anchor locations in the symbol graphic editor.  If the load is for version that supports the
			//relative and absolute anchor information, load them.
			if (graphicVersion >= 112)
			{
				LoadContainerLatestVersion(r, graphicVersion);
			}
			else
			{
				LoadContainerVersion86(r, graphicVersion);
			}
		}//LoadContainer

		/// <summary>
		/// The read order must match SaveContainer exactly: base data, ratio X/Y, absolute X/Y,
		/// relative X/Y, then the mode as Int16.
		/// </summary>
		private void LoadContainerLatestVersion(BinaryReader r, uint graphicVersion)
		{
			base.LoadContainer(r, graphicVersion);
			
			//No need to compare the version. The relative ratio is existing in each version
			//after 77, the lowest support version of Symbol.

			m_masterSymbolRelativeAnchorRatio.X = r.ReadSingle();
			m_masterSymbolRelativeAnchorRatio.Y = r.ReadSingle();

			m_absoluteAnchor.X = r.ReadSingle();
			m_absoluteAnchor.Y = r.ReadSingle();

			//Always load the relative and absolute co-ordinates, no matter what the
			//fixedto says.
			m_relativeAnchor.X = r.ReadSingle();
			m_relativeAnchor.Y = r.ReadSingle();

			m_anchorFixedTo = (aaAnchorFixedTo) r.ReadInt16();

			//Version 112 does not allow
			//setting the absolute anchor location on Symbol Editor. But if the symbol
			//is migrated from lower version to version 112, the relative location should
			//be recalculated based on the symbol creation.
			if (m_anchorFixedTo == aaAnchorFixedTo.Relative)
			{
				aaRectangleStruct childRect = ChildBoundingRect;
				if (childRect.Width > 0.0f)
				{
					m_relativeAnchor.X = (childRect.Width / 2.0f) * m_masterSymbolRelativeAnchorRatio.X;
				}
				if (childRect.Height > 0.0f)
				{
					m_relativeAnchor.Y = (childRect.Height / 2.0f) * m_masterSymbolRelativeAnchorRatio.Y;
				}
			}
			// This brings the absolute anchor and the ratio back in line with the mode just
			// loaded.
			RecalculateAnchorPoints();
		}
		private void LoadContainerVersion86(BinaryReader r, uint graphicVersion)
		{
			base.LoadContainer(r, graphicVersion);

			// Data below version 86 has no anchor fields, so the ratio and absolute anchor keep
			// whatever values they already had.
			if (graphicVersion >= 86)
			{
				//Version 77 has no anchor info
				m_masterSymbolRelativeAnchorRatio.X = r.ReadSingle();
				m_masterSymbolRelativeAnchorRatio.Y = r.ReadSingle();

				m_absoluteAnchor.X = r.ReadSingle();
				m_absoluteAnchor.Y = r.ReadSingle();
			}

			aaRectangleStruct childRect = ChildBoundingRect;
			float width = 0.5f * childRect.Width;
			float height = 0.5f * childRect.Height;
			// With an empty child rect in either dimension, no anchor, offset or mode is set here.
			if (childRect.Width > 0.0f && childRect.Height > 0.0f)
			{
				// If the relative location ratios carry zero value in the binary file,
				// the symbol is saved in "Relative" mode. Otherwise, if any of the
				// relative location ratios has nonzero value, the symbol is saved in
				// "Absolute" mode. Affaect the relative anchor point to synchronize
				// the absolute values in master symbol.
				if ((Math.Abs(m_masterSymbolRelativeAnchorRatio.X) < 1e-09) &&
					(Math.Abs(m_masterSymbolRelativeAnchorRatio.Y) < 1e-09))
				{
					m_relativeAnchor.X = 0.0f;
					m_relativeAnchor.Y = 0.0f;
					// If the old absolute coordinates (saved in Version 77) are loaded 
					// in the new instance, no recalculations are necessary to keep the
					// relative anchor point data.
					m_absoluteAnchor.X = childRect.X + width;
					m_absoluteAnchor.Y = childRect.Y + height;
					m_anchorFixedTo = aaAnchorFixedTo.Relative;
				}
				else
				{
					// If new absolute values for the anchor coordinates are calculated
					// and if there is a possibility that they differ from absolute
					// anchor point in the prototype, the new values (not the old ones,
					// which were loaded before. If we don't recalculate them, the symbol
					// based on it will have different behavior.
					// Set the relative anchor coordinates to their values 
					m_relativeAnchor.X = m_absoluteAnchor.X - (childRect.X + width);
					m_relativeAnchor.Y = m_absoluteAnchor.Y - (childRect.Y + height);
					// Recalculate the ratios for to keep the factual ratios (did not work
					// in the previous version).
					m_masterSymbolRelativeAnchorRatio.X = (width == 0.0f) ? 0.0f : (m_relativeAnchor.X / width);
					m_masterSymbolRelativeAnchorRatio.Y = (height == 0.0f) ? 0.0f : (m_relativeAnchor.Y / height);

					m_anchorFixedTo = aaAnchorFixedTo.Absolute;
				}
			}
		}

		/// <summary>
		/// This derives both anchors from a ratio relative to the child's half size. Example: a
		/// child at (0,0) sized 200x80 with ratio (0.5,-1) gives an offset of (50,-40) and an
		/// absolute anchor of (150,0).
		/// </summary>
		internal void LoadAnchorPointRatioForVersion77(float x, float y)
		{
			m_masterSymbolRelativeAnchorRatio.X = x;
			m_masterSymbolRelativeAnchorRatio.Y = y;

			aaRectangleStruct childRect = ChildBoundingRect;
			float width = 0.5f * (childRect.Width);
			float height = 0.5f * (childRect.Height);
			m_relativeAnchor.X = width * m_masterSymbolRelativeAnchorRatio.X;
			m_relativeAnchor.Y = height * m_masterSymbolRelativeAnchorRatio.Y;
			m_absoluteAnchor.X = childRect.X + width + m_relativeAnchor.X;
			m_absoluteAnchor.Y = childRect.Y + height + m_relativeAnchor.Y;
		}

		internal override void OnChildElementDimensionChanged()
		{
			// While child dimension events are suspended, neither the base handling nor the anchor
			// recalculation runs.
			if (m_suspendChildDimensionChangeEvent)
				return;

			base.OnChildElementDimensionChanged();

			/*
			* Recalculate the relative point only when the element is in design mode.
			* This is to provide the backward compatibility. If there are migrated symbols 
			* from version 77 to 112, the mathematical assumption associated with the
			* anchor point logic does not hold good. Instead the relative anchor point 
			* information is recalculated using the resultant parent anchor point value
			* and the registration point value.
			* Hence the recalcualte relative anchor point operation will interfere with the
			* relative anchor point computation.
			*/
			if (DesignMode == aaDesignMode.Design)
				//Always recalculate the anchor points referring to new bounding rectangle
				RecalculateAnchorPoints();
		}//OnChildElementDimensionChanged

		/// <summary>
		/// Always recalculate the both absolute and relative anchor coordinates according to
		/// Absolute location or Relative mode
		/// </summary>
		private void RecalculateAnchorPoints()
		{
			// The anchor is measured from the centre of the child bounding rectangle, and width
			// and height here are half sizes. Example: a child rect at X=100, Y=50 with W=200,
			// H=80 gives a centre of (200,90). An absolute anchor of (250,90) gives a relative
			// offset of (50,0) and a ratio of (0.5,0).
			aaRectangleStruct childRect = ChildBoundingRect;
			//Bounding rectangle is recalculated to fit size of the content containers
			float width = 0.5f * childRect.Width;
			float height = 0.5f * childRect.Height;

			// Two anchoring modes affect the calculation slightly different.
			if (m_anchorFixedTo == aaAnchorFixedTo.Absolute)
			{
				/* 
               * If the calculation is to be done for the absolute anchor point then simply
               * transform to the symbol co-ordinate space.
               */
				m_relativeAnchor.X = m_absoluteAnchor.X - (childRect.X + width);
				m_relativeAnchor.Y = m_absoluteAnchor.Y - (childRect.Y + height);
			}
			else
			{
				/*
               * If the calculation is to be done for the relative location of the anchor point
               * then calculate the absolute co-ordinates using the relative anchor point.
               */
				m_absoluteAnchor.X = childRect.X + width + m_relativeAnchor.X;
				m_absoluteAnchor.Y = childRect.Y + height + m_relativeAnchor.Y;
			}
			
			//Symbol is a container itself of different containers and a host for
			//symbol objects (which in turn are connected to the master symbol).
			//The symbol-wide attributes are convenient to be presented in the relative
			//co-ordinates to represent the anchor point location in other symbol objects.
			//The relative ratio is recalculated here and saved. The binary data for version 112 will
			//contain only the relative ratio, since the relative location can always be generated
			//using the ratio and anchor bounding rectangle.
			m_masterSymbolRelativeAnchorRatio.X = (width == 0.0f) ? 0.0f : (m_relativeAnchor.X / width);
			m_masterSymbolRelativeAnchorRatio.Y = (height == 0.0f) ? 0.0f : (m_relativeAnchor.Y / height);
		}
		#endregion

		#region XML Import Export Methods 
		public override void ExportXML(string strFileName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlNode xmlNode = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", "");
			xmlDocument.AppendChild(xmlNode);
			XmlNode mainNode = xmlDocument.CreateNode(XmlNodeType.Element, Prefix, NodeNameWithoutPrefix, "http://www.graphics-vendor.example/Platform");

			// Every XML has graphic version associated with it
			XmlAttribute versionAttr = xmlDocument.CreateAttribute(m_xmlAttr_GraphicVersion);
			// The version attribute lets ImportXML choose how to read the file.
			versionAttr.Value = aaGraphicVersion.LatestVersion.ToString();
			mainNode.Attributes.SetNamedItem(versionAttr);

			xmlDocument.AppendChild(mainNode);
			// Save writes only when the node name equals NodeName, so the root is built from
			// Prefix and NodeNameWithoutPrefix to match it.
			Save(xmlDocument, mainNode, aaXMLFormat.All);
			xmlDocument.Save(strFileName);
		}

		private XmlNamespaceManager CreateNamespaceManager(XmlNameTable table)
		{
			XmlNamespaceManager NSMgr = new XmlNamespaceManager(table);
			NSMgr.AddNamespace(Prefix, "http://www.graphics-vendor.example/Platform");
			return NSMgr;
		}

		public override void ImportXML(string strFileName)
		{
			DialogResult dr = DialogResult.Yes;
			aaXmlValidator validator = new aaXmlValidator();
			if (validator != null)
			{
				// A positive count means validation errors. The user then chooses whether to
				// continue, and declining skips loading entirely.
				if (validator.Validate(strFileName) > 0)
				{
					dr = MessageBox.Show("There were errors while loading XML File. Check Logger for details. Do you want to continue loading?",
						"Load", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				}
				validator.Dispose();
				validator = null;
			}
			if (dr == DialogResult.Yes)
			{
				XmlDocument xDoc = new XmlDocument();
				if (xDoc != null)
				{
					// With no resolver, external resources referenced by the document are not
					// fetched during Load.
					xDoc.XmlResolver = null;
					xDoc.Load(strFileName);
					XmlNamespaceManager NSMgr = CreateNamespaceManager(xDoc.NameTable);
					if (NSMgr != null)
					{
						// Without the root aa:Symbol node in the namespace registered by
						// CreateNamespaceManager, nothing is loaded.
						XmlNode node = xDoc.SelectSingleNode(NodeName, NSMgr);
						if (node != null)
						{
							// A file without a GraphicVersion attribute is loaded as version 1. A
							// non-numeric value makes UInt32.Parse throw.
							uint gVersion = 1;
							XmlNode versionNode = node.Attributes.GetNamedItem(m_xmlAttr_GraphicVersion);
							if (versionNode != null)
							{
								gVersion = UInt32.Parse(versionNode.Value);
							}
							Load(node, gVersion);
						}
					}
					xDoc.RemoveAll();
					xDoc = null;
				}
			}

		}
		public override void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
		{
			if (doc == null || node == null)
				return;

			// Any other node name is skipped, and the base data is not written either.
			if (node.Name != NodeName)
				return;

			XmlNode subNode = node;
			XmlNode propNode = null;

			// Base class save the location, size, and version info.
			base.Save(doc, node, eFormat);

			propNode = doc.CreateAttribute(m_xmlAttr_AnchorOffsetRatioX);
			if (propNode != null)
			{
				// Written and read with the invariant culture, so export and import may run
				// under different regional settings.
				propNode.Value = m_masterSymbolRelativeAnchorRatio.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			subNode.Attributes.SetNamedItem(propNode);

			propNode = doc.CreateAttribute(m_xmlAttr_AnchorOffsetRatioY);
			if (propNode != null)
			{
				propNode.Value = m_masterSymbolRelativeAnchorRatio.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			subNode.Attributes.SetNamedItem(propNode);
		}
		public override void Load(XmlNode node, uint graphicVersion)
		{
			if (node == null)
				return;

			base.Load(node, graphicVersion);
			// A missing ratio attribute leaves the current ratio unchanged.
			XmlNode xmlNode = node.Attributes.GetNamedItem(m_xmlAttr_AnchorOffsetRatioX);
			if (xmlNode != null)
			{
				m_masterSymbolRelativeAnchorRatio.X = Single.Parse(xmlNode.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			xmlNode = node.Attributes.GetNamedItem(m_xmlAttr_AnchorOffsetRatioY);
			if (xmlNode != null)
			{
				m_masterSymbolRelativeAnchorRatio.Y = Single.Parse(xmlNode.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		#endregion
		#endregion
	}
}
