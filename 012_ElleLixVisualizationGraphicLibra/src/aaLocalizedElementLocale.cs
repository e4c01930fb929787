using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Diagnostics;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
	///aaLocalizedElementLocale
	/// <summary>
	/// Holds <see cref="aaGraphicContainer"/> specific translations.
	/// </summary>
	[DebuggerDisplay("{m_LCID} {aaLocaleManager.GetShortLanguageNameFromID(m_LCID)}: with {m_values.Count} items.")]
	[DebuggerTypeProxy(typeof(aaLocalizedElementLocale.aaDictionaryDebugView))]
	public class aaLocalizedElementLocale : aaGenericKeyGenericBaseContainer<aaLocalizedElementTypes, byte, aaByteType, aaGenericBase>
	{
		/// <summary>
		/// The locale ID.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected int m_LCID;

		#region Overrides

		/// <summary>
		/// <see cref="aaGenericBase.Dispose()" lang="cs"/>		
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// <see cref="aaGenericKeyGenericBaseContainer.Create(T)" lang="cs"/>		
		/// </summary>		
		internal override aaGenericBase Create(aaLocalizedElementTypes key)
		{
			aaGenericBase genericBase = null;
			try
			{
				switch (key)
				{
					case aaLocalizedElementTypes.TextElement:
						genericBase = new aaTextElementLocalizations();
						break;
					case aaLocalizedElementTypes.ElementFont:
						genericBase = new aaElementFontLocalizations();
						break;
					case aaLocalizedElementTypes.ValueDisplayAnimation:
						genericBase = new aaValueDisplayAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.UserInputAnimation:
						genericBase = new aaUserInputAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.ToolTipAnimation:
						genericBase = new aaTooltipAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.ShowSymbolAnimation:
						genericBase = new aaShowSymbolAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.PushButtonAnimation:
						genericBase = new aaPushButtonAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.RadioButtonAnimation:
						genericBase = new aaRadioButtonAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.CheckBoxAnimation:
						genericBase = new aaCheckboxAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.EditBoxAnimation:
						genericBase = new aaEditboxAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.ComboBoxAnimation:
						genericBase = new aaComboBoxAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.ListBoxAnimation:
						genericBase = new aaListBoxAnimationLocalizations();
						break;
					case aaLocalizedElementTypes.WellKnownClientControl:
						genericBase = new aaWellKnownClientControlLocalizations();
						break;
					case aaLocalizedElementTypes.StringSubstitution:
						genericBase = new aaStringSubstitutionLocalizations();
						break;
					case aaLocalizedElementTypes.CustomProperty:
						genericBase = new aaGraphicAttributeLocalizations();
						break;
					default:
						// The throw is caught just below, so an unknown key only logs an error and
						// Create returns null. It never raises an exception to the caller.
						throw new Exception("Missing enum on switch statement.");
				}
				// The name is the key's byte value as text, for example "3" for a key whose byte
				// value is 3. LoadLatestVersion sets the same form again after loading.
				genericBase.Name = ((byte) key).ToString();//not meant to be shown to user.
			}
			catch (Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}

			return genericBase;
		}	
		/// <summary>
		/// <see cref="aaGenericKeyGenericBaseContainer.Values" lang="cs"/>		
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public override Dictionary<aaLocalizedElementTypes, aaGenericBase> Values
		{
			get
			{
				return m_values;
			}
		}
		/// <summary>
		/// <see cref="aaGenericKeyGenericBaseContainer.AutoCreateValues" lang="cs"/>		
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected override bool AutoCreateValues
		{
			get
			{
				return true;
			}
		}
		#endregion
		#region Internal Props

		/// <summary>
		/// The locale ID.
		/// </summary>
		internal int LCID
		{
			get { return m_LCID; }
			set { m_LCID = value; }
		}

		/// <summary>
		/// The primary locale ID.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int PrimaryLCID
		{
			get
			{				
				aaLocalizedElement parent = m_parent as aaLocalizedElement;
				if(parent == null)
				{
					return m_LCID;
				}
				return parent.PrimaryLCID;
			}
		}
		/// <summary>
		/// The parent.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal aaLocalizedElement LocalizedElement
		{
			get
			{
				return m_parent as aaLocalizedElement;
			}
		}
		/// <summary>
		/// The parent's primary locale.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal aaLocalizedElementLocale PrimaryLocale
		{
			get
			{
				aaLocalizedElement parent = m_parent as aaLocalizedElement;
				return parent[parent.PrimaryLCID];
			}
		}
		/// <summary>
		/// Gets the locale manager associated with this localized element locale.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal aaLocaleManager LocaleManager
		{
			get
			{
				aaLocalizedElement parent = m_parent as aaLocalizedElement;
				return parent.LocaleManager;
			}
		}
		/// <summary>
		/// Gets the graphic element associated with this localized element locale.
		/// </summary>
		public aaGraphicElement GraphicElement
		{
			get
			{
				aaLocalizedElement parent = m_parent as aaLocalizedElement;
				return parent.GraphicElement;
			}
		}
		/// <summary>
		/// Is this the primary item.
		/// </summary>
		internal bool IsPrimaryLocaleItem
		{
			get
			{
				return m_LCID == PrimaryLCID;
			}
		}
		#endregion

		#region Inherited funcs

		/// <summary>
		/// <see cref="aaGenericKeyGenericBaseContainer.Create" lang="cs"/>		
		/// </summary>
		internal override aaGenericBase Create()
		{
			return new aaLocalizedElementLocale();
		}
		/// <summary>
		/// <see cref="aaGenericBase.Clone" lang="cs"/>		
		/// </summary>
		public override object Clone()
		{
			aaLocalizedElementLocale retval = base.Clone() as aaLocalizedElementLocale;
			retval.m_LCID = this.m_LCID;		
			return retval;
		}

		#endregion

		#region Helper funcs

		/// <summary>
		/// Lookup an element contained in this locale element using an element's hierarchical display name.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The <paramref name="hierarchialName"/> parameter has a specific format (see below).
		/// </para>
		/// <para>
		/// The format is: <symbolname 'Symbol');LocalizedElementLocale:LCIDString:StringIntoContainer, e.g.: "Symbol;LocalizedElementLocale;1081;path0PercentageFill;fillAnimation;stringTable".
		/// </para>
		/// <para>
		/// Please see <see cref="ReferenceEquals.Object.ToString()"/> for an explanation of how this mechanism works.
		/// </para>
		/// </remarks>
		/// <param name="hierarchialName">Contains the hierarchical path of the sibling element.</param>
		/// <returns>Null if not found.</returns>
		/// <example>
		/// <code>
		/// Translation: Symbol;LocalizedElementLocale;1081;path0PercentageFill;fillAnimation;stringTable;
		/// Sibling: Symbol;LocalizedElementLocale;1041;path0PercentageFill;fillAnimation;stringTable;
		///  
		/// aaInterface<aaGenericBase> localizedElementLocale = foundInSibling as aaInterface<aaGenericBase>;
		/// //find the localized element directly from the above two variables.
		/// aaGenericBase base = localizedElementLocale.SiblingFind("Symbol;LocalizedElementLocale;1041;path0PercentageFill;fillAnimation;stringTable;");
		/// </code>
		/// </example>
		public aaGenericBase SiblingFind(string hierarchialName)
		{	
			try
			{
				// The first two segments (the symbol name and the LocalizedElementLocale tag) are
				// dropped, and the rest is rejoined with ';'. For example,
				// "Symbol;LocalizedElementLocale;1041;a;b" becomes "1041;a;b". The LCID segment is
				// kept, so Find resolves the path relative to this locale. A null name throws,
				// which is logged, and null is returned.
				string[] splitDottedName = hierarchialName.Split(new char[]{ ';' });

				// One part.
				if(splitDottedName.Length <= 2)
				{
					return null;
				}
				string reconstructedString = splitDottedName[2];
				for(int i = 3; i < splitDottedName.Length; i++)
				{
					reconstructedString += ';' + splitDottedName[i];
				}
				return this.Find(reconstructedString);
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				return null;
			}
		}
		/// <summary>
		/// Lookup an element contained in this locale element using an element's hierarchical display name. 
		/// If the object doesn't exist, it is magically created.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The <paramref name="hierarchialName"/> parameter has a specific format (see below).
		/// </para>
		/// <para>
		/// The format is: <symbolname 'Symbol');LocalizedElementLocale:LCIDString:StringIntoContainer, e.g.: "Symbol;LocalizedElementLocale;1081;path0PercentageFill;fillAnimation;stringTable".
		/// </para>
		/// <para>
		/// Please see <see cref="ReferenceEquals.Object.ToString()"/> for an explanation of how this mechanism works.
		/// </para>
		/// </remarks>
		/// <param name="hierarchialName">Contains the hierarchical path of the sibling element.</param>
		/// <returns>Null if not created.</returns>
		/// <example>
		/// <code>
		/// Translation: Symbol;LocalizedElementLocale;1081;path0PercentageFill;fillAnimation;stringTable;
		/// Sibling: Symbol;LocalizedElementLocale;1041;path0PercentageFill;fillAnimation;stringTable;
		///  
		/// aaInterface<aaGenericBase> localizedElementLocale = foundInSibling as aaInterface<aaGenericBase>;
		/// //find the localized element directly from the above two variables.
		/// aaGenericBase base = localizedElementLocale.SiblingCreate("Symbol;LocalizedElementLocale;1041;path0PercentageFill;fillAnimation;stringTable;");
		/// </code>
		/// </example>
		public aaGenericBase SiblingCreate(string hierarchialName)
		{			
			try
			{
				// This parses the path the same way as SiblingFind but calls CreateItem, so any
				// missing nodes along the path are created instead of returning null.
				string[] splitDottedName = hierarchialName.Split(new char[]{ ';'});

				// One part.
				if(splitDottedName.Length <= 2)
				{
					return null;
				}
				string reconstructedString = splitDottedName[2];
				for(int i = 3; i < splitDottedName.Length; i++)
				{
					reconstructedString += ';' + splitDottedName[i];
				}
				return this.CreateItem(reconstructedString);
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				return null;
			}
		}
		/// <summary>
		/// Locate this localized element's sibling based on the locale. 
		/// If the sibling doesn't exist, it is magically created.
		/// </summary>
		/// <param name="LCID">The locale for the sibling.</param>
		/// <returns>Null if not found or not created.</returns>
		public aaLocalizedElementLocale GetSiblingLocalizedElementLocale( int LCID)  
		{			
			try
			{
				aaLocalizedElement parent = m_parent as aaLocalizedElement;

				aaLocalizedElementLocale retVal;				

				// Despite the summary, nothing is created here. A locale the parent lacks gives
				// null. A parent that is not an aaLocalizedElement throws, which is logged, and
				// null is returned.
				if(parent.TryGetValue(LCID, out retVal))
				{
					return retVal;
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			return null;
		}
		/// <summary>
		/// Functionality performed if the primary locale has changed.
		/// </summary>
		/// <param name="primaryLocale">The new primary locale ID.</param>
		internal void OnPrimaryLocaleChanged(int primaryLocale)
		{
			try
			{
				//when the primary locale changes, we need to fake out the flags and put the previous primary
				//into the new primary. This way the new primary will get the content and the old primary won't
				//have to go find it via the state change event.
				if(m_LCID == primaryLocale)
				{
					//since the primary is going to change, make sure to use the correct function.
					InitializeHoldsTranslationState(false, true);
					InitializeRequiresTranslationState(false);
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
		}
		/// <summary>
		/// Recursively go after all the objects that implement <see cref="ILocaleItemList"/> .
		/// </summary>
		/// <returns>The locale items.</returns>
		internal aaLocaleItemSingleValueList GetLocaleItems()
		{
			aaLocaleItemSingleValueList retVal = null;
            try
			{
				retVal = new aaLocaleItemSingleValueList();
				//Actually go after the items item.
				foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
				{
					ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
					if(localeItem != null)
					{
						localeItem.GetLocaleItems(retVal);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				// On failure the caller gets null rather than a partly filled list, so callers
				// must check for null.
				if(retVal != null)
				{
					retVal.Clear();
					retVal = null;
				}
			}
			return retVal;
		}
		/// <summary>
		/// Only called by an appropriate send.
		/// </summary>
		/// <param name="bValue">If the <see cref="aaLocaleItemSingleValue{T}.PrimaryHoldsTranslation"/> should be true/false.</param>
		internal void InitializeHoldsTranslationState(bool bValue)
		{
			InitializeHoldsTranslationState(bValue, false);
		}
		/// <summary>
		/// Initialize the holds translation state of all child values.
		/// </summary>
		/// <param name="bValue">If value should be <see langword="true"/> or <see langword="false"/>.</param>
		/// <param name="bOnPrimaryChanged">If should take care of empty string. Should only be called from primary locale changed.</param>
		internal void InitializeHoldsTranslationState(bool bValue, bool bOnPrimaryChanged)
		{
			aaLocaleItemSingleValueList localeItems = null;
			try
			{
				localeItems = GetLocaleItems();
				if(localeItems != null)
				{
					//Actually go after the items item.
					foreach(aaLocaleItemSingleValue<aaGenericBase> localeItem in localeItems)
					{
						localeItem.PrimaryHoldsTranslation = bValue;

						// This runs after the assignment above so that empty items end up held by
						// the primary even when bValue is false.
						if(bOnPrimaryChanged && localeItem.IsEmpty())
						{
							localeItem.PrimaryHoldsTranslation = true;
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				// The list is only a gathered view. Clearing it drops the references but does not
				// dispose the items, which still belong to their containers.
				if(localeItems != null)
				{
					localeItems.Clear();
					localeItems = null;
				}
			}
		}
		/// <summary>
		/// Only called by an appropriate send.
		/// </summary>
		/// <param name="bValue">If the <see cref="aaLocaleItemSingleValue{T}.RequiresTranslation"/> should be true/false.</param>
		internal void InitializeRequiresTranslationState(bool bValue)
		{
			aaLocaleItemSingleValueList localeItems = null;
			try
			{
				localeItems = GetLocaleItems();
				if(localeItems != null)
				{
					//Actually go after the items item.
					foreach(aaLocaleItemSingleValue<aaGenericBase> localeItem in localeItems)
					{
						localeItem.RequiresTranslation = bValue;
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				if(localeItems != null)
				{
					localeItems.Clear();
					localeItems = null;
				}
			}
		}
		/// <summary>
		/// Go ask the primary locale, what items require translation. Used after an import from GT3.1.
		/// </summary>
		internal void UpdateRequiresTranslationState()
		{
			//let this thing create a new item for now.
			aaLocalizedElementLocale primaryLocale = null;
			aaLocaleItemSingleValueList primaryLocaleItems = null;
			try
			{
				primaryLocale = GetSiblingLocalizedElementLocale(this.PrimaryLCID);
				if(primaryLocale != null)
				{
					//Actually go after the items item.
					primaryLocaleItems = primaryLocale.GetLocaleItems();
					// GetLocaleItems can return null. That makes this foreach throw, and the catch
					// block logs it.
					foreach(aaLocaleItemSingleValue<aaGenericBase> primaryItem in primaryLocaleItems)
					{
						//if the primary locale says its needs translation, 
						//it means that the other locales need to hide the check
						//box and translate it
						if(primaryItem.RequiresTranslation == true)
						{
							aaLocaleItemSingleValue<aaGenericBase> translationItem = 
								this.SiblingFind(primaryItem.HierarchicalName) as aaLocaleItemSingleValue<aaGenericBase>;
							if(translationItem != null)
							{
								translationItem.RequiresTranslation = true;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				if(primaryLocaleItems != null)
				{
					primaryLocaleItems.Clear();
					primaryLocaleItems = null;
				}
				primaryLocale = null;
			}
		}

		/// <summary>
		/// Only called if the string is empty or doesn't exist inside the PrimaryLocale.
		/// Go find the parent of the item specified.
		/// </summary>
		/// <param name="identifier">The locale identifier <see cref="aaLocaleItemIdentifier"/>.</param>
		internal void ResetParentHoldsTranslationState(aaLocaleItemIdentifier identifier)
		{
			try
			{
				// CreateItem builds the item path if it is missing, so this locale always ends up
				// with an entry that defers to the primary.
				aaLocaleItemSingleValue<aaGenericBase> retVal = this.CreateItem(identifier.IdentifierStringScopeLocalizedElement) as aaLocaleItemSingleValue<aaGenericBase>;

				if(retVal != null)
				{
					retVal.PrimaryHoldsTranslation = true;
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
		}
		/// <summary>
		/// Only called if the item has a parent that exists in the PrimaryLocale.
		/// Resynchronizes the items where the PrimaryholdsTranslation hasn't been set and its empty.
		/// </summary>
		internal void SynchronizeLocale()
		{
			//if its equal to the primary locale, skip it since this locale is the primary one.
			if(IsPrimaryLocaleItem)
			{
				return;
			}
			//let this thing create a new item for now.
			aaLocalizedElementLocale primaryLocale = null;
			aaLocaleItemSingleValueList primaryLocaleItems = null;
			aaLocaleItemSingleValue<aaGenericBase> translationItem = null;

			try
			{
				primaryLocale = GetSiblingLocalizedElementLocale(this.PrimaryLCID);
				if(primaryLocale != null)
				{
					//Actually go after the items item.
					primaryLocaleItems = primaryLocale.GetLocaleItems();
					foreach(aaLocaleItemSingleValue<aaGenericBase> primaryItem in primaryLocaleItems)
					{
						// SiblingCreate makes sure this locale has an entry for every primary
						// item. If it returns null, the next line throws and the rest of the loop
						// is abandoned through the catch block.
						translationItem = this.SiblingCreate(primaryItem.HierarchicalName) as aaLocaleItemSingleValue<aaGenericBase>;
						//some logic was put here to check and see if the holds translation state
						//was set or if the entire thing was empty
						if(translationItem.PrimaryHoldsTranslation || translationItem.IsEmpty())
						{
							// The old value is disposed before being replaced by a clone of the
							// primary's value. If the primary value is null, the disposed value
							// stays in place and is only flagged as held.
							if(translationItem.Value != null)
							{
								translationItem.Value.Dispose();
							}
							if(primaryLocale != null)
							{
								if(primaryItem != null)
								{
									if(primaryItem.Value != null)
									{
										translationItem.Value = primaryItem.Value.Clone() as aaGenericBase;	
									}
								}
								//let it know that the primary locale has the translation.
								translationItem.PrimaryHoldsTranslation = true;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				if(primaryLocaleItems != null)
				{
					primaryLocaleItems.Clear();
					primaryLocaleItems = null;
				}
				primaryLocale = null;
				translationItem = null;
			}
		}
		/// <summary>
		/// Removes the items in a localized element locale.
		/// </summary>
		/// <param name="type">The type of removal that should be done. <see cref="aaTranslationType{T}"/></param>
		/// <example>
		/// <para>
		/// The first parameter requires a specific enum. <see cref="aaTranslationType{T}"/>
		/// Today, only three values are supported:
		/// </para>
		/// <code>
		/// aaTranslationType.Static
		/// aaTranslationType.Animation
		/// aaTranslationType.All
		/// </code>
		/// </example>
		internal void ClearTranslations(aaTranslationType type)
		{
			List<aaLocalizedElementTypes> keys = null;
			try
			{
				keys = new List<aaLocalizedElementTypes>();
				foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
				{
					ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
					if(localeItem != null)
					{
						// The All value matches every entry.
						if( type == aaTranslationType.All ||
							(type == aaTranslationType.Static && localeItem.AnimationType == aaAnimationType.None) || 
							(type == aaTranslationType.Animation && localeItem.AnimationType != aaAnimationType.None) )
						{
							// Keys are collected first and removed after the loop, because
							// removing entries while enumerating m_values would invalidate the
							// enumerator.
							keys.Add(kvPair.Key);
						}
					}
				}
				//remove the items where the type match.
				foreach(aaLocalizedElementTypes key in keys)
				{
					this.Remove(key);
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				if(keys != null)
				{
					keys.Clear();
					keys = null;
				}
			}
		}

		/// <summary>
		/// Removes the items in a localized element locale.
		/// </summary>
		/// <param name="animType">The type of removal that should be done. <see cref="aaAnimationType{T}"/>. 
		/// There's an overload for <see cref="aaAnimationType.None"/>. <see cref="ClearTranslations(ElleLix.Visualization.GraphicLibrary.aaTranslationType)"/></param>
		/// <example>
		/// <para>
		/// The first parameter requires a specific enum. <see cref="aaAnimationType{T}"/>
		/// Today, only three values are supported:
		/// </para>
		/// <code>
		/// aaAnimationType.FillAnimation
		/// aaAnimationType.ToolTip
		/// aaAnimationType.Etc. //see the link above for the actual animations.
		/// </code>
		/// </example>
		internal void ClearTranslations(aaAnimationType animType)
		{
			List<aaLocalizedElementTypes> keys = null;
			try
			{
				keys = new List<aaLocalizedElementTypes>();
				{
					foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
					{
						ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
						if(localeItem != null)
						{
							// This is a bitwise test, so a flag combination removes every entry
							// whose animation type shares any bit with it. An argument of None
							// matches nothing.
							if( (localeItem.AnimationType & animType) != aaAnimationType.None )
							{
								keys.Add(kvPair.Key);
							}
						}
					}
				}
				//remove the items where the bits match.
				foreach(aaLocalizedElementTypes key in keys)
				{
					this.Remove(key);
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				if(keys != null)
				{
					keys.Clear();
					keys = null;
				}
			}
		}


		/// <summary>
		/// Clones the translations from a localized element locale.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The <paramref name="type"/> parameter has a specific format (see below).
		/// </para>
		/// </remarks>
		/// <param name="type">The type of clone that should be done, <see cref="aaTranslationType{T}"/></param>
		/// <returns>The new object to work with.</returns>
		/// <example>
		/// <para>
		/// The first parameter requires a specific enum. <see cref="aaTranslationType{T}"/>
		/// Today, only three values are supported:
		/// </para>
		/// <code>
		/// aaTranslationType.Static
		/// aaTranslationType.Animation
		/// aaTranslationType.All
		/// </code>
		/// </example>
		internal aaLocalizedElementLocale CloneTranslations(aaTranslationType type)
		{
			aaLocalizedElementLocale retVal = null;
			try
			{
				// The copy starts from an empty locale with the same LCID. It is filled with deep
				// clones, so changing it leaves this locale untouched.
				retVal = this.Create() as aaLocalizedElementLocale;
				retVal.m_LCID = this.m_LCID;

				{
					foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
					{
						ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
						if(localeItem != null)
						{
							// As in ClearTranslations, the All value selects every entry.
							if( type == aaTranslationType.All ||
								(type == aaTranslationType.Static && localeItem.AnimationType == aaAnimationType.None) || 
								(type == aaTranslationType.Animation && localeItem.AnimationType != aaAnimationType.None) )
							{
								retVal.Add(kvPair.Key, kvPair.Value.Clone() as aaGenericBase);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				if(retVal != null)
				{
					// A clone that fails partway is disposed and null is returned, so callers
					// never receive a half-filled copy.
					retVal.Dispose();
					retVal = null;
				}
			}
			return retVal;
		}
		/// <summary>
		/// Clones the translations from a localized element locale.
		/// </summary>
		/// <param name="animType">The type of clone that should be done, <see cref="aaAnimationType{T}"/>. 
		/// There's an overload for <see cref="aaAnimationType.None"/>. <see cref="CloneTranslations(ElleLix.Visualization.GraphicLibrary.aaTranslationType)"/></param>
		/// <remarks>
		/// <para>
		/// The <paramref name="animType"/> parameter has a specific format (see below).
		/// </para>
		/// </remarks>
		/// <returns>The new object to work with.</returns>
		/// <example>
		/// <para>
		/// The first parameter requires a specific enum. <see cref="aaAnimationType{T}"/>
		/// Today, only three values are supported:
		/// </para>
		/// <code>
		/// aaAnimationType.FillAnimation
		/// aaAnimationType.ToolTip
		/// aaAnimationType.Etc. //see the link above for the actual animations.
		/// </code>		
		/// </example>
		internal aaLocalizedElementLocale CloneTranslations(aaAnimationType animType)
		{
			aaLocalizedElementLocale retVal = null;
			try
			{
				retVal = this.Create() as aaLocalizedElementLocale;
				retVal.m_LCID = this.m_LCID;

				{
					foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
					{
						ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
						if(localeItem != null)
						{
							if( (localeItem.AnimationType & animType) != aaAnimationType.None )
							{
								retVal.Add(kvPair.Key, kvPair.Value.Clone() as aaGenericBase);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				if(retVal != null)
				{
					retVal.Dispose();
					retVal = null;
				}
			}
			return retVal;
		}		
		/// <summary>
		/// Only called internally from runtime.
		/// </summary>
		/// <param name="incoming">The localized element's locale that should be merged.</param>
		internal void MergeFontTranslations(aaLocalizedElementLocale incoming)
		{
			if(incoming == null)
			{
				return;
			}

			try
			{
				foreach(KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in incoming)
				{
					//only copy fonts
					if(kvPair.Key == aaLocalizedElementTypes.ElementFont)
					{
						// Only the ElementFont entry is cloned in. Every other key in the incoming
						// locale is ignored.
						this.Add(kvPair.Key, incoming[kvPair.Key].Clone() as aaGenericBase);

						aaLocaleItemSingleValueList localeItems = null;
						try
						{
							//when the incoming font animation has its strings that are contained inside other items such as
							//the font name, size, etc. make sure the primaryholds translation state resets these so the primary
							//gets the translations and as of 61143 this is set to.
							localeItems = this.GetLocaleItems();
							if(localeItems != null)
							{
								foreach(aaLocaleItemSingleValue<aaGenericBase> localeItem in localeItems)
								{
									// Only items whose direct parent is the font localizations are
									// marked as held by the primary. Other items keep their flags.
									if(localeItem.Parent != null && localeItem.Parent as aaElementFontLocalizations != null)
									{
										localeItem.PrimaryHoldsTranslation = true;
									}
								}
							}
						}
						catch(Exception ex)
						{
							Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
						}
						finally
						{
							if(localeItems != null)
							{
								localeItems.Clear();
								localeItems = null;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
		}
		/// <summary>
		/// Only called internally from runtime.
		/// </summary>
		/// <param name="incoming">The localized element's locale that should be merged.</param>
		/// <param name="key">The type that runtime need to merge the properties.</param>
		internal void MergeTranslations(aaLocalizedElementLocale incoming, aaLocalizedElementTypes key)
		{
			// The enum cannot be null, so the only real guard here is the incoming null check. If
			// incoming lacks the key, the indexer result decides what happens, and any throw is
			// logged.
			if(incoming == null || key == null)
			{
				return;
			}
			try
			{
				this.Add(key, incoming[key].Clone() as aaGenericBase);

				//if the item happens to be this thing set primary holds translation to true.
				if(key == aaLocalizedElementTypes.ElementFont)
				{
					aaLocaleItemSingleValueList localeItems = null;
					try
					{
						//when the incoming font animation has its strings that are contained inside other items such as
						//the font name, size, etc. make sure the primaryholds translation state resets these so the primary
						//gets the translations and as of 61143 this is set to.
						localeItems = this.GetLocaleItems();
						if(localeItems != null)
						{
							foreach(aaLocaleItemSingleValue<aaGenericBase> localeItem in localeItems)
							{
								if(localeItem.Parent != null && localeItem.Parent as aaElementFontLocalizations != null)
								{
									localeItem.PrimaryHoldsTranslation = true;
								}
							}
						}
					}
					catch(Exception ex)
					{
						Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
					}
					finally
					{
						if(localeItems != null)
						{
							localeItems.Clear();
							localeItems = null;
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}			
		}
		/// <summary>
		/// Only called internally from runtime to update animation translations during 
		/// switching locales.
		/// </summary>
		/// <param name="incoming">The localized element's locale that should be merged.</param>
		/// <param name="animType">The type of merge that should be done.</param>
		internal void MergeTranslations(aaLocalizedElementLocale incoming, aaAnimationType animType)
		{
			if(incoming == null)
			{
				return;
			}
			try
			{
				foreach(KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in incoming)
				{
					ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
					if(localeItem != null)
					{
						if( (localeItem.AnimationType & animType) != aaAnimationType.None )
						{
							this.Add(kvPair.Key, incoming[kvPair.Key].Clone() as aaGenericBase);
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}			
		}
		/// <summary>
		/// Only used internally from runtime to update localized custom translations
		/// </summary>
		/// <param name="incoming">The localized element's locale that should be merged.</param>
		internal void MergeTranslationsForCustomProperties(aaLocalizedElementLocale incoming)
		{
			if(incoming == null)
			{
				return;
			}
			try
			{
				foreach(KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in incoming)
				{
					ILocaleItemList localeItem = kvPair.Value as ILocaleItemList;
					if(localeItem != null)
					{
						// Every entry that is an ILocaleItemList is copied, whatever its animation
						// type.
						this.Add(kvPair.Key, incoming[kvPair.Key].Clone() as aaGenericBase);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}			
		}
		/// <summary>
		/// Go handle to the <see cref="aaLocalizedElement"/> and let it know would be the key.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The key list <see cref="aaGenericBaseList"/>.</returns>
		internal List<aaGenericBase> GetTranslationsOfType(aaGenericBase value)
		{
			if(value == null)
			{
				return null;
			}
			try
			{
				//go after the sender and see if we can find this thing
				aaLocalizedElementTypes key = aaLocalizedElementTypes.TextElement;
				foreach(KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
				{
					if(kvPair.Value == value)
					{
						key = kvPair.Key;
						break;
					}
				}

				// 'cast' to localized element.
				aaLocalizedElement localizedElement = m_parent as aaLocalizedElement;
				if(localizedElement != null)
				{
					return localizedElement.GetTranslationsOfType(key);
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			return null;
		}		
		/// <summary>
		/// Get the substitutable strings on this element locale. 
		/// Augments an aaGraphicContainer's currently-known stringlist.
		/// </summary>
		/// <param name="baseElementLocale">The locale element that should be finding this instance's strings.</param>
		/// <param name="stringList">The list that should contain the substitution strings.</param>
		internal void GetSubstitutableStrings(aaLocalizedElementLocale baseElementLocale, aaSubstitutableStringsList stringList)
		{
			this.GetSubstitutableStrings(baseElementLocale, stringList, false);
		}

		/// <summary>
		/// Get the substitutable strings on this element locale. 
		/// Augments an aaGraphicContainer's currently-known stringlist.
		/// </summary>
		/// <param name="baseElementLocale">The locale element that should be finding this instance's strings.</param>
		/// <param name="stringList">The list that should contain the substitution strings.</param>
		/// <param name="bHasGetLocalizedContent">True if graphic container is doing a get localized content.</param>
		internal void GetSubstitutableStrings(aaLocalizedElementLocale baseElementLocale, aaSubstitutableStringsList stringList, bool bHasGetLocalizedContent)
		{
			if(baseElementLocale == null || stringList == null)
			{
				return;
			}
			try
			{
				aaLocalizedElementLocale primaryLocale = this.PrimaryLocale;
				// A category counts when either this locale or the primary has it. The indexer on
				// this locale is then used to fetch the entry, which depends on values being
				// auto-created. Only the first matching category is used, in this order: text,
				// checkbox, edit box, well-known control.
				if(this.Contains(aaLocalizedElementTypes.TextElement) || primaryLocale.Contains(aaLocalizedElementTypes.TextElement))
				{
					aaTextElementLocalizations textLocalizations = this[aaLocalizedElementTypes.TextElement] as aaTextElementLocalizations;
					if(textLocalizations != null)
					{
						aaLocaleItemSingleValue<aaGenericBase> localizedItem;
						// During a get-localized-content pass the indexer is used. Otherwise
						// GetSingleValue is called.
						if (bHasGetLocalizedContent)
						{
							localizedItem = textLocalizations[aaTextElementLocalizedTypes.Text];
						}
						else
						{
						    localizedItem = textLocalizations.GetSingleValue(aaTextElementLocalizedTypes.Text);
						}
						AddSubstitutionItem(baseElementLocale, stringList, localizedItem);
					}
				}
				else if(this.Contains(aaLocalizedElementTypes.CheckBoxAnimation) || primaryLocale.Contains(aaLocalizedElementTypes.CheckBoxAnimation))
				{
					aaCheckboxAnimationLocalizations checkboxAnimationLocalizations = this[aaLocalizedElementTypes.CheckBoxAnimation] as aaCheckboxAnimationLocalizations;
					if(checkboxAnimationLocalizations != null)
					{
						aaLocaleItemSingleValue<aaGenericBase> localizedItem;
						if (bHasGetLocalizedContent)
						{
							localizedItem = checkboxAnimationLocalizations[aaCheckBoxAnimationLocalizedTypes.CheckBoxString];
						}
						else
						{
						    localizedItem = checkboxAnimationLocalizations.GetSingleValue(aaCheckBoxAnimationLocalizedTypes.CheckBoxString);
						}
						AddSubstitutionItem(baseElementLocale, stringList, localizedItem);
					}
				}
				else if (this.Contains(aaLocalizedElementTypes.EditBoxAnimation) || primaryLocale.Contains(aaLocalizedElementTypes.EditBoxAnimation))
				{
					aaEditboxAnimationLocalizations editBoxAnimationLocalizations = this[aaLocalizedElementTypes.EditBoxAnimation] as aaEditboxAnimationLocalizations;
					if(editBoxAnimationLocalizations != null)
					{
						aaLocaleItemSingleValue<aaGenericBase> localizedItem;
						if (bHasGetLocalizedContent)
						{
							localizedItem = editBoxAnimationLocalizations[aaEditBoxAnimationLocalizedTypes.EditBoxString];
						}
						else
						{
						    localizedItem = editBoxAnimationLocalizations.GetSingleValue(aaEditBoxAnimationLocalizedTypes.EditBoxString);
						}
						AddSubstitutionItem(baseElementLocale, stringList, localizedItem);					
					}
				}
				else if (this.Contains(aaLocalizedElementTypes.WellKnownClientControl) || primaryLocale.Contains(aaLocalizedElementTypes.WellKnownClientControl))
				{
					aaWellKnownClientControlLocalizations wckcLocalizations = this[aaLocalizedElementTypes.WellKnownClientControl] as aaWellKnownClientControlLocalizations;
					if(wckcLocalizations != null)
					{
						// The control's substitutable keys are fetched once from the embedded
						// client control and cached on the localizations. Later calls reuse that
						// list.
						if(wckcLocalizations.m_substituablestrings == null)
						{
							aaEmbeddedClientControl ecc = this.GraphicElement as aaEmbeddedClientControl;
							if(ecc != null)
							{
								wckcLocalizations.m_substituablestrings = ecc.GetStringsForSubstitution();
							}
						}
						//now figure out if we need to go get any more substitutable strings, the list that the wckc localizations
						//have gotten should be set by now.
						if(wckcLocalizations.m_substituablestrings != null)
						{
							foreach(int key in wckcLocalizations.m_substituablestrings)
							{
								aaLocaleItemSingleValue<aaGenericBase> localizedItem;
								if (bHasGetLocalizedContent)
								{
									localizedItem = wckcLocalizations[key];
								}
								else
								{
								    localizedItem = wckcLocalizations.GetSingleValue(key);
								}
								AddSubstitutionItem(baseElementLocale, stringList, localizedItem);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
		}
		/// <summary>
		/// Formats a string substitution that has a correct ElementID into the string substitution localizations
		/// in this element locale.
		/// </summary>
		/// <param name="baseElementLocale">Element locale being examined.</param>
		/// <param name="stringList">List of substitutable strings.</param>
		/// <param name="item">String substitution localization item.</param>
		private void AddSubstitutionItem(aaLocalizedElementLocale baseElementLocale, aaSubstitutableStringsList stringList, aaLocaleItemSingleValue<aaGenericBase> item)
		{
            if (baseElementLocale == null || stringList == null)
            {
                return;
            }
			// If locked, don't allow expose to display string substitution
			// or allow substitution to work.
			if (baseElementLocale.GraphicElement != null && baseElementLocale.GraphicElement.Locked)
			{
				return;
			}

			try
			{
				// If the item is found, create an item and load it into the list
				if (item != null)
				{
					// Create a new item for the display.
					aaStringType value = item.Value as aaStringType;

                    //GR 3.7 shows empty string
                    string text = value.Value;
                    // Empty texts are never listed. Non-empty texts are grouped under the text
                    // itself, so two elements showing the same text share one list entry.
                    if (text != string.Empty)
                    {
						aaLocaleItemIdentifier identifier = new aaLocaleItemIdentifier();
						identifier.IdentifierString = item.HierarchicalName;
						identifier.LocaleID = baseElementLocale.LCID;

						// Create a string item
						aaStringSubstitutionItem newItem = new aaStringSubstitutionItem(baseElementLocale, this, identifier, text);

						// See if there's a list item
						aaStringSubstitutionItemList testList;
						
						// Create a new string substitution item
						if (stringList.ContainsKey(text))
						{
							testList = stringList[text];
						}
						else
						{
							testList = new aaStringSubstitutionItemList();
							stringList.Add(text, testList);
						}

						testList.Add(newItem);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
		}


		/// <summary>
		/// Applies a new string translation onto an element. This is called when the set string substitution function
		/// in GraphicElement is called.  See <see cref="ElleLix;Visualization;GraphicElement;aaGraphicElement.SetStringSubstitution"/> for details.
		/// </summary>
		/// <param name="newString">The new string.</param>
		/// <param name="ssItem">The string substitution item from the string list.</param>
		public void ApplyStringSubstitution(string newString, aaStringSubstitutionItem ssItem)
		{
			// We're applying a string substitution to this element, so turn on this lock so that
			// incoming content events will not cause more string substitution protocol.
			bool dynamicSS = true;
			if(this.GraphicElement != null)
			{
				// This flag stops content events raised during the update from starting another
				// substitution. The finally block always clears it.
				this.GraphicElement.m_applyingSS = true;
			}
			try
			{
				aaLocaleItemSingleValue<aaGenericBase> value = null;

				// Set the new string to the element's string
				if(this.Contains(aaLocalizedElementTypes.TextElement))
				{
					aaTextElementLocalizations textLocalizations = this[aaLocalizedElementTypes.TextElement] as aaTextElementLocalizations;
					if(textLocalizations != null)
					{
						textLocalizations.SetValue(aaTextElementLocalizedTypes.Text, newString);
						value = textLocalizations[aaTextElementLocalizedTypes.Text];
					}
				}
				else if(this.Contains(aaLocalizedElementTypes.CheckBoxAnimation))
				{
					aaCheckboxAnimationLocalizations checkboxAnimationLocalizations = this[aaLocalizedElementTypes.CheckBoxAnimation] as aaCheckboxAnimationLocalizations;
					if(checkboxAnimationLocalizations != null)
					{
						checkboxAnimationLocalizations.SetValue(aaCheckBoxAnimationLocalizedTypes.CheckBoxString, newString);
						value = checkboxAnimationLocalizations[aaCheckBoxAnimationLocalizedTypes.CheckBoxString];
					}
				}
				else if (this.Contains(aaLocalizedElementTypes.EditBoxAnimation))
				{
					aaEditboxAnimationLocalizations editBoxAnimationLocalizations = this[aaLocalizedElementTypes.EditBoxAnimation] as aaEditboxAnimationLocalizations;
					if(editBoxAnimationLocalizations != null)
					{
						editBoxAnimationLocalizations.SetValue(aaEditBoxAnimationLocalizedTypes.EditBoxString, newString);
						value = editBoxAnimationLocalizations[aaEditBoxAnimationLocalizedTypes.EditBoxString];
					}
				}
				else if (this.Contains(aaLocalizedElementTypes.WellKnownClientControl))
				{
					aaWellKnownClientControlLocalizations wckcLocalizations = this[aaLocalizedElementTypes.WellKnownClientControl] as aaWellKnownClientControlLocalizations;
					if(wckcLocalizations != null)
					{
						// Get the actual key
						int key = Int32.Parse(ssItem.LocaleItemIdentifier.LocaleItemID);
						wckcLocalizations.SetValue(key, newString);
						value = wckcLocalizations[key];
					}
				}
				else
				{
					// This is a new string at runtime. 
					// The string isn't recognized as one of our object types.
					// Put it in the value for dynamic object scan results list.
					aaStringSubstitutionLocalizations stringSubLocalizations =
						this[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
					if(stringSubLocalizations != null)
					{
						// ssItem is the OLD string - we need a new string
						string elementID = ssItem.ElementLocale.GraphicElement.HierarchicalElementIDFromTopMostSymbol;
						aaLocaleItemIdentifier itemIdentifier = ssItem.LocaleItemIdentifier;
						string itemID = aaStringSubstitutionLocalizations.GenerateStringSubstitutionID(elementID, itemIdentifier);

						aaLocaleItemSingleValue<aaGenericBase> lisv = stringSubLocalizations[itemID];
						if(lisv != null)
						{
							aaStringSubstitutionSingleValue existingSingleValue = lisv.Value as aaStringSubstitutionSingleValue;
							if(existingSingleValue != null)
							{
								//if this is a newly-modified element, set the OldString to match where we know we need to put
								//the NewString
								if(existingSingleValue.OldString == string.Empty || lisv.PrimaryHoldsTranslation == true)
								{
									existingSingleValue.OldString = ssItem.OldString;
								}
								// replace newstring
								existingSingleValue.NewString = newString;

								// backfill in elemnent id and item identifier - this is how we locate the actual containers at runtime
								existingSingleValue.ElementID = elementID;
								existingSingleValue.ItemIdentifier = itemIdentifier;
							}
							// Indicate the item is not the primary translation because runtime updates should go through stringsub list
							lisv.PrimaryHoldsTranslation = false;
							// set string into the immediate runtime element that we matched
							SetSubstitutionIntoElement(existingSingleValue, true);
						}

						// Done, now merge in the results to the stringsublocalization
						// ConsolidateListItems will merge with underlying cached structure
						stringSubLocalizations.ConsolidateListItems();
					}
					// The dynamic path applies its result itself, so the SetLocalizedContent step
					// below is skipped.
					dynamicSS = false;
				}
				if(dynamicSS == true)
				{
					// Reset holds translation for the language item so it won't try and roll it back to the original
					if(value != null)
					{
						value.PrimaryHoldsTranslation = false;
					}

					// The rectangle is captured before the content changes, so UpdateDefaultFont
					// receives the old bounds.
					aaRectangleStruct r = this.GraphicElement.BaseRect;
					// Set the strings into the elements themselves
					GraphicElement.SetLocalizedContent(this);

					// Reset the default font in case this has changed position
					if(Contains(aaLocalizedElementTypes.TextElement) || 
						Contains(aaLocalizedElementTypes.CheckBoxAnimation) || 
						Contains(aaLocalizedElementTypes.EditBoxAnimation))
					{
						GraphicElement.UpdateDefaultFont(r);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			finally
			{
				if(this.GraphicElement != null)
				{
					this.GraphicElement.m_applyingSS = false;
				}
			}
		}
		

		/// <summary>
		/// Set the string substitutions referenced in a localized element locale to the target elements on the surface.
		/// </summary>
		/// <param name="refreshElement">If the element should be locked while the translation is put in. When calling aaGraphicsContainer.RefreshAllLocalizedElements,
		/// the items are already locked.</param>
		/// <returns>True if value has been set into one or more elements.</returns>
		internal bool SetSubstitutionsIntoElements(bool refreshElement)
		{
			// Keep track of whether we're setting any string substitutions
			bool setSometing = false;

			try
			{
				// First thing, see if it's a set of translations
				if(this.Contains(aaLocalizedElementTypes.StringSubstitution))
				{
					aaStringSubstitutionLocalizations stringSubLocalizations =
						this[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
					aaStringSubstitutionSingleValue singleValue = null;

					// Keep track of any strings that CAN'T be set
					List<string> missingKeys = null;

					// Start with the primary element locale
					aaStringSubstitutionLocalizations primaryStringSubLocalizations = null;

					// First, let's make sure there's a parallel primary entry.
					if(this.PrimaryLocale != null)
					{
						primaryStringSubLocalizations = this.PrimaryLocale[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
					}

					if(stringSubLocalizations != null)
					{
						// See if there's something where the primary element locale has more items (watch out for 40TC)
						if(primaryStringSubLocalizations != null && stringSubLocalizations.Count < primaryStringSubLocalizations.Count)
						{
							foreach(KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> newLocalizationAdd in primaryStringSubLocalizations)
							{
								if(stringSubLocalizations.Values.ContainsKey(newLocalizationAdd.Key) == false)
								{
									stringSubLocalizations.Add(newLocalizationAdd.Key, newLocalizationAdd.Value.Clone() as aaLocaleItemSingleValue<aaGenericBase>);
								}
							}
						}

						// For each locale item and string substitution localizations...
						aaLocaleItemSingleValue<aaGenericBase> crossCheckValue = null;
						foreach (KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> kvPair in stringSubLocalizations)
						{
							crossCheckValue = stringSubLocalizations[kvPair.Key];
							if(crossCheckValue != null)
							{
								singleValue = crossCheckValue.Value as aaStringSubstitutionSingleValue;
							}
							if(singleValue != null)
							{
								// Add the string to the primary list if it isn't there.
								if(singleValue.ElementID == string.Empty || singleValue.ItemIdentifier.LocaleID != this.LCID)
								{
									//only non-primary items should ever have stuff go through here since the 
									//rest of it is already set in properly
									if(primaryStringSubLocalizations != null)
									{
										// We need some more information from the primary locale
										aaStringSubstitutionSingleValue primarySingleValue = null;
										aaLocaleItemSingleValue<aaGenericBase> retVal = primaryStringSubLocalizations[kvPair.Key];
										if(retVal != null)
										{
											primarySingleValue = retVal.Value as aaStringSubstitutionSingleValue;
										}
										if(primarySingleValue != null && primarySingleValue.ElementID == string.Empty)
										{
											// In this scenario - the string substitution was typed with all-keyboard commands - so the 
											// string would be left blank in all non-primary locales.  Need to fill them back in like a synchronize.
											int oldLocaleRuntime = this.LocaleManager.m_lastLCID;
											aaLocalizedElementLocale eltLocale = this.GetSiblingLocalizedElementLocale(oldLocaleRuntime);
											if(eltLocale != null)
											{
												aaStringSubstitutionLocalizations stringSubs = eltLocale[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
												if(stringSubs != null)
												{
													aaStringSubstitutionSingleValue eltString = stringSubs.GetValue(kvPair.Key) as aaStringSubstitutionSingleValue;
													if(eltString != null)
													{
														primarySingleValue.ElementID = eltString.ElementID;
														primarySingleValue.ItemIdentifier = eltString.ItemIdentifier;
														primarySingleValue.NewString = eltString.NewString;
														primarySingleValue.OldString = eltString.OldString;
														primarySingleValue.ItemIdentifier.LocaleID = this.PrimaryLCID;
													}
												}
											}
										}
										// Fill missing data in the non-primary locales.  If this was the result of an edit,
										// and NOT a non-primary load, then this should be only a "backfill" action of any items missing
										// important data.  backfill should be fine.

										// If this was a non-primary load, we need to bring in the missing data but still stay the right
										// string overall.
										if(primarySingleValue != null)
										{
											singleValue.ElementID = primarySingleValue.ElementID;
											// aaLocaleItemIdentifier is a struct, so this copies it;
											// setting this locale's LCID below leaves the primary's alone.
											singleValue.ItemIdentifier = primarySingleValue.ItemIdentifier;
											singleValue.NewString = primarySingleValue.NewString;
											singleValue.OldString = primarySingleValue.OldString;
											singleValue.ItemIdentifier.LocaleID = this.LCID;
										}
									}
								}
								else if(this.GraphicElement != null)
								{
									//is the incoming thing nested, if yes then go search for the element directly
									aaGraphicContainer container = this.GraphicElement.RootContainer;
									// Element IDs are only remapped for graphic versions 121 to
									// 127, and only when this element's owning container is the
									// root.
									if(container != null && container.GraphicVersion > 120 && container.GraphicVersion < 128)
									{
										//since we're inside a container, just check to make sure we're really a container
										//because if the container item is an instance we need to go after the real thing.
										aaGraphicContainer localContainer = this.GraphicElement as aaGraphicContainer;
										if(localContainer != null)
										{
											//we have to be the direct owner otherwise we only want to go up to our direct owners.
											if(localContainer.OwningContainer == container)
											{
												aaGraphicElement testLocaleItem = localContainer.GetElementbyHierarchicalID(singleValue.ElementID);
												if(testLocaleItem != null)
												{
													singleValue.ElementID = testLocaleItem.HierarchicalElementIDFromTopMostSymbol;
												}
											}
										}
									}
								}
							}
							//if the value is set, we didn't have a match
							if(SetSubstitutionIntoElement(singleValue, refreshElement))
							{
								// At least one item was set
								setSometing = true;
							}
							else
							{
								//overload if we need to create the list or not.
								if(missingKeys == null)
								{
									missingKeys = new List<string>();
								}
								missingKeys.Add(kvPair.Key);
							}
						}
					}
					// Remove item from translations image since they're highly suspect strings
					if(missingKeys != null)
					{
						foreach(string key in missingKeys)
						{
							// Keys that could not be set are removed, then ConsolidateListItems
							// merges the remaining entries into the underlying cached structure.
							stringSubLocalizations.Remove(key);
						}
						stringSubLocalizations.ConsolidateListItems();
					}
				}
				return setSometing;
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				return false;
			}
		}
		/// <summary>
		/// Set a single string substitution value into the language element loaded on the surface.
		/// </summary>
		/// <param name="ssSingleValue">Single string substitution value to set into an element.</param>
		/// <param name="refreshElement">If the element should be locked while the translation is put in. When calling aaGraphicsContainer.RefreshAllLocalizedElements,
		/// the items are already locked.</param> 
		/// <returns>True if the substitution was set in the element.</returns>
		internal bool SetSubstitutionIntoElement(aaStringSubstitutionSingleValue ssSingleValue, bool refreshElement)
		{
			// Abort if there's no single value
			if(ssSingleValue == null)
			{
				return false;
			}

			try
			{
				// If the element ID is blank, keep it in translations state -
				// It's a terminated string.
				if(ssSingleValue.ElementID == string.Empty)
				{
					// A blank element ID marks a terminated string. This counts as success, so the
					// entry is kept instead of being dropped as missing.
					return true;
				}

				// Get the element - always start at the root container
				aaGraphicContainer localContainer = this.GraphicElement as aaGraphicContainer;
				if(localContainer == null)
				{
					return false;
				}

				aaGraphicElement testLocaleItem = localContainer.GetElementbyHierarchicalID(ssSingleValue.ElementID);
				if(testLocaleItem == null)
				{
					return false;
				}

				// Get the locale manager - this is kind of silly and hinky but it allows us
				// to use a common call for doing string substitutions.
				aaLocaleManager locManager = testLocaleItem.LocaleManager;
				if(locManager == null)
				{
					return false;
				}

				bool bHolds = false;
				aaLocaleItemSingleValue<aaGenericBase> lisv = ssSingleValue.Parent as aaLocaleItemSingleValue<aaGenericBase>;
				if(lisv != null)
				{
					// The item's held-by-primary flag is passed on to UpdateStringSubstitution.
					bHolds = lisv.PrimaryHoldsTranslation;
				}
				// Set the string - it's in there since we found the Locale Manager
				return locManager.UpdateStringSubstitution(ssSingleValue.ItemIdentifier, ssSingleValue.NewString, refreshElement, bHolds);
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
				return false;
			}
		}

		/// <summary>
		/// Handles deleted/deleted/inserted events to clean up string substitution localizations.
		/// It does a one time apply of the string substitution to all localized elements and then once its done, it clears
		/// all of the old strings out.
		/// </summary>
		internal void FixupStringSubstitutions()
		{
			if(IsPrimaryLocaleItem)
			{
				//when locale is primary, need to loop over all the string values to 
				//set the specific fields
				if(this.Contains(aaLocalizedElementTypes.StringSubstitution))
				{
					aaStringSubstitutionLocalizations stringSubLocalizations =
						this[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;

					aaLocalizedElement localizedElement = this.LocalizedElement;
					foreach(KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> kvPair in stringSubLocalizations)
					{
						aaStringSubstitutionSingleValue singleValue = kvPair.Value.Value as aaStringSubstitutionSingleValue;
						//only when the old string is set to something we want to go look for the localized element
						//that context the new string
						if(singleValue.OldString != string.Empty) 
						{
							foreach(KeyValuePair<int, aaLocalizedElementLocale> localeKVPair in localizedElement)
							{
								if(localeKVPair.Value.IsPrimaryLocaleItem == false)
								{
									if(localeKVPair.Value.Contains(aaLocalizedElementTypes.StringSubstitution))
									{
										aaStringSubstitutionLocalizations stringLocSubLocalizations =
											localeKVPair.Value[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
										if(stringLocSubLocalizations.Contains(kvPair.Key))
										{
											aaStringSubstitutionSingleValue sv = stringLocSubLocalizations[kvPair.Key].Value as aaStringSubstitutionSingleValue;
											//change this thing into the old string where the new string existed
											//only do this if the sv isn't empty.
											if(sv.OldString != string.Empty)
											{
												sv.OldString = singleValue.NewString;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				if(this.Contains(aaLocalizedElementTypes.StringSubstitution))
				{
					aaStringSubstitutionLocalizations primaryStringSubLocalizations = null;
					aaStringSubstitutionLocalizations currentStringSubLocalizations =
						this[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;

					if(this.PrimaryLocale != null)
					{
						primaryStringSubLocalizations = this.PrimaryLocale[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
					}

					foreach(KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> kv in currentStringSubLocalizations)
					{
						//figure out what to do with the primary and revert versus a secondary take the old value, copy it into the primary
						//move the new string into the new string.
						aaStringSubstitutionSingleValue singleValue = kv.Value.Value as aaStringSubstitutionSingleValue;

						// Without a primary locale there is no primary value; a missing entry or key
						// in the primary is created empty by the indexers.
						aaLocaleItemSingleValue<aaGenericBase> retVal = primaryStringSubLocalizations != null ? primaryStringSubLocalizations[kv.Key] : null;
						aaStringSubstitutionSingleValue primarySingleValue = retVal != null ? retVal.Value as aaStringSubstitutionSingleValue : null;

						//if the primary contains an empty string, that means that this item was edited and deleted
						//at runtime. this condition checks to see if the primary needs to get filled in the special case
						//where its really empty
						if(primarySingleValue != null && primarySingleValue.OldString == string.Empty)
						{
							aaLocaleItemSingleValue<aaGenericBase> newItem = kv.Value.Clone() as aaLocaleItemSingleValue<aaGenericBase>;
							aaStringSubstitutionSingleValue newSv = newItem.Value as aaStringSubstitutionSingleValue;
							newSv.ItemIdentifier.LocaleID = this.PrimaryLCID;
							if(singleValue.NewString == string.Empty)
							{
								//we can have a condition where the primary is really empty/terminated and
								//this makes us set the current item into the element once.
								newSv.NewString = " ";
								singleValue.NewString = " ";
							}
							else
							{
								//this is a very tricky code path. today, XOGraphicLibrary always shows whatever we think the
								//primary has. So in many cases, if the titles are in different languages, GetLocalizedContent
								//always pick the primary to be visible and this wouldn't get processed. If there is a list,
								//this also sets the list text to be the primary.
								aaGraphicContainer container = this.GraphicElement as aaGraphicContainer;
								if(container != null) 
								{
									aaGraphicElement localItem = container.GetElementbyHierarchicalID(newSv.ElementID);
									if(localItem != null)
									{
										aaLocaleManager localeManager = localItem.LocaleManager;
										if(localeManager != null)
										{
											//here we should translate this thing. In the olden days it was impossible to go back and 
											//restore english unless you set the primary locale to english. So the only valuable heuristic we 
											//have now is to set the primary back into where it was last seen.
											aaLocaleItemSingleValue<aaGenericBase> item = localeManager.Find(newSv.ItemIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
											if(item != null)
											{
												//let this thing fall through and copy
												newSv.OldString = item.ToString();
											}
											//update the custom string. this is important since the osf custom string could be empty and the primary locale
											//needs to have an entry such that runtime can retrieve the double translated strings
											SetSubstitutionIntoElement(newSv, false);
										}
									}
								}
							}
							// If kv.Key is already there, this goes through the container's Add
							// and its handling of duplicate keys.
							primaryStringSubLocalizations.Add(kv.Key, newItem);
						}
						else if(singleValue.NewString == string.Empty)
						{
							// An empty translation in a non-primary locale falls back to the
							// primary's text.
							kv.Value.PrimaryHoldsTranslation = true;
						}
					}
				}
			}
		}		
		/// <summary>
		/// Only called internally to export an element into a new format.
		/// </summary>
		/// <param name="writer">Xml Writer</param>
		/// <param name="bDeltaStrings">Export delta strings, flag only used for ScriptHelper</param>
		/// <param name="visualElementName">The graphic element's friendly name.</param>		
		/// <param name="visualElementId">The outermost element's unique instance id.</param>		
		/// <param name="strInternalVisualElementName">The graphic element's friendly name.</param>		
		/// <param name="nInternalVisualElementId">The innermoset element's unique instance id.</param>		
		internal int ExportLocalizedXML(XmlWriter writer, bool bDeltaStrings, string visualElementName, int visualElementId, string strInternalVisualElementName, int nInternalVisualElementId)
		{
			int retval = 0;
			try
			{
				//go after the locale items that should exist and replace them with any existing strings.
				foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
				{
					ILocaleItemList localeItems = kvPair.Value as ILocaleItemList;
					if(localeItems != null)
					{
						// The friendly name is set to the key's enum name just before export.
						kvPair.Value.FriendlyName = kvPair.Key.ToString();
						retval += localeItems.ExportLocalizedXML(writer, bDeltaStrings, visualElementName, visualElementId, strInternalVisualElementName, nInternalVisualElementId);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
			}
			return retval;
		}

		#endregion	
		#region File IO
		/// <summary>
		/// <see cref="aaGenericBase.Save" lang="cs"/>		
		/// </summary>
		public override void Save(BinaryWriter w)
		{
			// The locale ID is written ahead of the base container data, and LoadLatestVersion
			// reads it back in the same order. Changing either side alone would misread every
			// saved locale.
			w.Write(m_LCID);
			base.Save(w);
		}
		/// <summary>
		/// <see cref="aaGenericBase.Load" lang="cs"/>		
		/// </summary>
		public override void Load(BinaryReader r, uint graphicVersion)
		{
			// Version 0 data is not read at all, so the LCID and values stay at their defaults.
			if(graphicVersion >= 1)
			{
				LoadLatestVersion(r, graphicVersion);
			}
		}
		/// <summary>
		/// Load the latest version of the data structure.
		/// </summary>
		/// <param name="r">The binary reader.</param>
		/// <param name="graphicVersion">The graphic version number.</param>
		private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
		{
			// This must be read before base.Load because the base load needs this locale's own ID.
			// The comment below depends on that order.
			m_LCID = r.ReadInt32();
			//Must be called after the m_LCID is set since this call requires self knowledge.
			base.Load(r, graphicVersion);

			//set the friendly names of the values
			foreach(KeyValuePair<aaLocalizedElementTypes, aaGenericBase> kvPair in m_values)
			{
				// Each value's Name is the numeric value of its key, as in Create(key). For
				// example, a key whose byte value is 3 gets the Name "3". Load rebuilds these
				// names instead of trusting what was stored.
				byte type = (byte) kvPair.Key;
				kvPair.Value.Name = type.ToString();//not meant to be shown to user.
			}
		}
		#endregion
		#region Debugging infrastructure
		// This class implements the debugger view/debugger type proxy infrastructure for a generic dictionary
		// collection. VS2005 does provide this for some built-in classes but it does it via mechanisms not
		// available to us, so we do it ourselves. Documentation on this can be found in the VS2005 documentation
		// and from this article: http://msdn.microsoft.com/msdnmag/issues/05/09/DebuggerVisualizers/default.aspx
		public class aaDictionaryDebugView
		{
			public aaDictionaryDebugView(aaLocalizedElementLocale inDictionary)
			{
				dictionary = inDictionary;
			}
	
			[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
			public aaLocalizedElementLocale.KeyValuePairs[] Values
			{
				get
				{
					// The array is sized from Count and filled from GetKeys, so both must report
					// the same number of entries.
					aaLocalizedElementLocale.KeyValuePairs[] theValues = new KeyValuePairs[dictionary.Count];
					int index = 0;
		
					// Fill the array.
					List<aaLocalizedElementTypes> keys = dictionary.GetKeys();
					foreach(aaLocalizedElementTypes key in keys)
					{
						theValues[index] = new aaLocalizedElementLocale.KeyValuePairs(key, dictionary[key]);
						index++;
					}
					return theValues;				
				}
			}
	
			private aaLocalizedElementLocale dictionary;
		}
	
		[DebuggerDisplay("{key.ToString()} translations.")]
		public class KeyValuePairs
		{
			private aaLocalizedElementTypes key;
			private aaGenericBase value;
	
			public KeyValuePairs(aaLocalizedElementTypes key, aaGenericBase value)
			{
				this.key = key;
				this.value = value;
			}
		}
		#endregion

	}
}
