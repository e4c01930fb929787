/*
 * Wraps one custom configuration object supplied by an embedded client control so that it behaves
 * as an animation of the graphic library. The animation type encodes a slot index, and the
 * constructor uses that index to pick the matching entry from the control's configuration array.
 * Display texts, icons, error state and the editing control are forwarded to that entry, and
 * exceptions are logged and turned into null or the last known value. Compiling and clearing do no
 * work of their own; they only raise events for listeners.
 */
using System;
using System.Drawing;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Diagnostics;
using System.IO;
using ElleLix.MessageExchange;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
	internal class aaCustomAnimation : aaAnimation
	{
		private aaAnimationType      m_type;
		private ICustomConfigurationData  m_customAnimation = null;
		private System.Type          m_typeControl = null;

		/// <summary>
		/// Retrieve the animation type from an index
		/// </summary>
        /// <param name="index">Index.</param>
        /// <returns>aaAnimationType.</returns>
		internal static aaAnimationType AnimationTypeFromIndex(int index)
		{
			// Shifts the fixed base value left by index plus one bits, so index 0 gives twice the
			// base and index 2 gives eight times it; AnimationTypeToIndex reverses this.
			ulong nPosition = ((ulong)68719476736L) << (index + 1);
			return (aaAnimationType)nPosition;
		}

		/// <summary>
		/// Retrieve the index from animation type
		/// </summary>
        /// <param name="type">Animation Type.</param>
		/// <returns>int.</returns>
		internal static int AnimationTypeToIndex(aaAnimationType type)
		{
			// Reverses AnimationTypeFromIndex: for index 2 the type is eight times the base, so
			// the division gives 8, its base-2 logarithm is 3, and subtracting one yields 2.
			ulong nPosition = ((ulong)type) / 68719476736UL;
			double dValue = Math.Log(nPosition, 2);
			return (int)dValue - 1;
		}

		public delegate void StatusEventHandler(object sender, StatusEventArgs args);

		public class StatusEventArgs : EventArgs
		{
			/// <summary>
			/// UpdateStatus handlers set this flag on a shared instance, and HasErrors reads it
			/// after all handlers have run, so the value left by the last handler wins.
			/// </summary>
			public bool  HasErrors = false;
		}

		/// <summary>
		/// Occurs when [update status].
		/// </summary>
		public event StatusEventHandler UpdateStatus;
		/// <summary>
		/// Occurs when [compiling].
		/// </summary>
		public event EventHandler Compiling;
		/// <summary>
		/// Occurs when [clearing].
		/// </summary>
		public event EventHandler Clearing;

        /// <summary>
        /// Full type name of the selected custom configuration; stays empty when no entry exists
        /// for this animation type.
        /// </summary>
        public string QualifiedName = string.Empty;

		public aaCustomAnimation(aaAnimationType type, aaGraphicElement graphicElement) :
			base(graphicElement)
		{
			// Only embedded client controls carry the custom configuration array, so any other
			// element is rejected.
			if (!(graphicElement is aaEmbeddedClientControl))
				throw new ArgumentException();

			this.m_typeControl			= (graphicElement as aaEmbeddedClientControl).InnerControlType;
			this.m_type					= type;
			this.m_animationDataType	= aaAnimationDataType.Static;

			ICustomConfigurationData[] rCustom = (graphicElement as aaEmbeddedClientControl).CustomConfigurations;
			if (rCustom != null)
			{
				// A null array or an index at or beyond its length leaves m_customAnimation null,
				// and the forwarding members then return null or the base value.
				int nIndex = AnimationTypeToIndex(this.m_type);
				if (nIndex < rCustom.Length)
				{
					this.m_customAnimation = rCustom[nIndex];
                    QualifiedName = this.m_customAnimation.GetType().FullName;
				}
			}
		}

		protected override aaAnimation CreateAnimation()
		{
			// The copy repeats the configuration lookup from the same type and element; handlers
			// attached to this instance's events are not carried over.
			return new aaCustomAnimation(m_type, m_graphicElement);
		}

        public override void Dispose()
        {
            m_customAnimation   = null;
            m_typeControl       = null;

            base.Dispose();
        }
        
		public override string DisplayName
		{
			get
			{
				// Exceptions thrown by the custom configuration are logged and handled like a
				// missing one, so callers get null instead of an exception.
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.DisplayName;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving DisplayName from {0}-{1}", m_typeControl, exp));
				}
				return null;
			}
		}

		public override aaAnimationType Type
		{
			get { return m_type; }
		}

		public override string DescriptionText
		{
			get
			{
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.Description;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving DescriptionText from {0}-{1}", m_typeControl, exp));
				}
				return null;
			}
		}

		public override bool HasErrors
		{
			get
			{
				// When listeners are attached, they alone decide the result, and the custom
				// configuration is not consulted.
				if (this.UpdateStatus != null)
				{
					StatusEventArgs rEventArgs = new StatusEventArgs();
					this.UpdateStatus(this, rEventArgs);
					return rEventArgs.HasErrors;
				}
				else
				{
					try
					{
						// The answer is stored in the base value so that, if the configuration
						// later throws, the last known state is returned instead.
						if (m_customAnimation != null)
							base.HasErrors = m_customAnimation.HasErrors;
					}
					catch (Exception exp)
					{
						Logger.LogTrace(String.Format("Exception when retrieving HasErrors from {0}-{1}", m_typeControl, exp));
					}
					return base.HasErrors;
				}
			}
		}

		public System.Drawing.Image SmallIcon
		{
			get
			{
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.SmallIcon;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving SmallIcon from {0}-{1}", m_typeControl, exp));
				}
				return null;
			}
		}

		public System.Drawing.Image SmallIcon_Error
		{
			get
			{
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.SmallIcon_Error;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving SmallIcon_Error from {0}-{1}", m_typeControl, exp));
				}
				return null;
			}
		}

		public System.Drawing.Image LargeIcon
		{
			get
			{
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.LargeIcon;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving LargeIcon from {0}-{1}", m_typeControl, exp));
				}          
				return null;
			}
		}

		public System.Drawing.Image LargeIcon_Error
		{
			get
			{
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.LargeIcon_Error;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving LargeIcon_Error from {0}-{1}", m_typeControl, exp));
				}
				return null;
			}
		}

		/// <summary>
		/// Editing control supplied by the custom configuration, or null when there is none or
		/// retrieving it throws.
		/// </summary>
		public ICustomConfigurationControl CustomControl
		{
			get
			{
				try
				{
					if (m_customAnimation != null)
						return m_customAnimation.Control;
				}
				catch (Exception exp)
				{
					Logger.LogTrace(String.Format("Exception when retrieving Control from {0}-{1}", m_typeControl, exp));
				}
				return null;
			}
		}

		public override aaExpression[] Expressions
		{
			// Custom animations expose no expressions for the compiler to process.
			get { return null; }
		}

        public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants, aaCompiledData compiledData)
		{
			// Compilation is left to Compiling listeners, and the method reports success whether
			// or not any are attached.
			if (this.Compiling != null)
				this.Compiling(this, EventArgs.Empty);         
			return true;
		}

		public override void ClearConfigurationAndResetDefaultValues()
		{
			// Resetting is left to Clearing listeners; with none attached the call has no effect.
			if (this.Clearing != null)
			{
				this.Clearing(this, EventArgs.Empty);
			}
		}

		public override void Save(BinaryWriter w)
		{
		}

		public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
		{
		}

		public override void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode node, aaXMLFormat eFormat)
		{

		}
		public override void Load(System.Xml.XmlNode node, uint graphicVersion)
		{
		}
	}
}
