/*
 * Keeps the animations configured on one graphic element, keyed by animation type, and mirrors the
 * dictionary's values into a cached array that nearly every member walks instead of the
 * dictionary. Add, Remove and the Clear methods rebuild that array at once, while bulk builders
 * (the constructor, Clone, FilterClone and both Load methods) raise m_loading so Add skips the
 * rebuild and then rebuild once at the end. CanAdd combines the element's supported-type mask, a
 * width/height check and the static exclusion table in GetExcludedTypes to decide whether a type
 * may join the list. Binary and XML persistence, compilation, localization, runtime
 * start/show/hide/shutdown, status queries and key handling each fan out to every animation in the
 * cached array.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using ElleLix;
using ElleLix.Visualization.GraphicLibrary.CommonControls;


/// <summary>
/// Each value is stored under its own Type, and Add only accepts animations whose GraphicElement is
/// this list's element by reference, so every entry belongs to the same owner.
/// </summary>
public class aaAnimationList : Dictionary<aaAnimationType, aaAnimation>, ICloneable
{
   
    /// <summary>
    /// Owning element, set once by the constructor, which refuses null. It is passed to every
    /// animation CreateAnimation builds, and its SupportedAnimations mask drives the checks in Add,
    /// CanAdd, State and HasErrors.
    /// </summary>
    protected aaGraphicElement m_graphicElement;
    /// <summary>
    /// While true, Add stores entries without calling ResetAnimationArray. Whoever sets it must
    /// clear it and call ResetAnimationArray afterwards; otherwise m_animations lags behind the
    /// dictionary and every loop over it misses the new entries.
    /// </summary>
    bool m_loading;

    /// <summary>
    /// Passes addrequired as true, so a new list starts out holding the element's required
    /// animations.
    /// </summary>
    public aaAnimationList(aaGraphicElement graphicElement) : this(graphicElement, true)
    {
    }
    /// <summary>
    /// Snapshot of the dictionary's Values in enumeration order, rebuilt as a new array by
    /// ResetAnimationArray. It starts empty rather than null so loops work before anything is
    /// added. Dispose sets it to null, and ClearAllAnimations is the only member here that checks
    /// for that.
    /// </summary>
    internal aaAnimation[] m_animations = new aaAnimation[0];

    /// <summary>
    /// With addrequired false the list starts empty; Clone and FilterClone use this to get a blank
    /// list bound to the same element before filling it with copies.
    /// </summary>
    private aaAnimationList(aaGraphicElement graphicElement, bool addrequired)
    {
        // The element is needed by every later check, so a null one is rejected up front with an
        // ArgumentException.
        if (graphicElement == null)
        {
            throw new ArgumentException("GraphicElement cannot be null");
        }

        m_graphicElement = graphicElement;

        // RequiredAnimation is a flag mask; when it is None nothing is seeded and m_animations
        // stays the initial empty array.
        if (addrequired)
        {
            if (m_graphicElement.RequiredAnimation != aaAnimationType.None)
            {
                // Every Add below would otherwise rebuild the array once per required type; the
                // single ResetAnimationArray after the loop replaces all of them.
                m_loading = true;

                // Each declared enum value is tested for full containment in the required mask.
                // For example, a mask of Tooltip | Blink matches Tooltip and Blink, and each is
                // created with default values through Add(type).
                foreach (aaAnimationType animationType in Enum.GetValues(typeof(aaAnimationType)))
                {
                    // None is skipped explicitly because (mask & None) == None holds for every
                    // mask and would otherwise always match.
                    if (animationType != aaAnimationType.None && (m_graphicElement.RequiredAnimation & animationType) == animationType)
                    {
                        // The Custom bit is not created as an animation of its own: for an
                        // embedded client control it expands into that control's
                        // CustomAnimationTypes, and for any other element it adds nothing.
                        if (animationType == aaAnimationType.Custom)
                        {
                            if (m_graphicElement is aaEmbeddedClientControl)
                            {
                                aaEmbeddedClientControl clientControlElement = m_graphicElement as aaEmbeddedClientControl;
                                if ((clientControlElement != null) && (clientControlElement.CustomAnimationTypes != null))
                                {
                                    foreach (aaAnimationType customAnimationType in (clientControlElement.CustomAnimationTypes))
                                    {
                                        Add(customAnimationType);
                                    }
                                }
                            }
                        }
                        else
                        {
                            Add(animationType);
                        }
                    }

                }

                // Loading ends before the rebuild so that later single Adds resume updating the
                // array themselves.
                m_loading = false;
                ResetAnimationArray();
            }
        }
    }


    /// <summary>
    /// Dispose suppresses finalization, so this only runs for a list that was never disposed, and
    /// all it does is log that fact for this type.
    /// </summary>
    ~aaAnimationList()
    {
        aaVisLogger.LogDisposeError(this.GetType());
    }

    /// <summary>
    /// Disposes every cached animation, drops the array and empties the dictionary, then suppresses
    /// the finalizer so the dispose-error log entry is not written.
    /// </summary>
    public virtual void Dispose()
    {
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.Dispose();
            }
        }
        m_animations = null;
        // The base Clear is called on purpose: the hiding Clear of this class would keep required
        // animations alive and re-add custom ones.
        base.Clear();

        // Indicate to the garbage collector that this object has been handled
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Clear all animations but ensure required animations exist
    /// </summary>

    public new void Clear()
    {
        // Required animations are set aside rather than disposed so they survive the clear with
        // their current configuration; every other animation is disposed here.
        ArrayList requiredAnimations = new ArrayList();
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                if (animation.State == aaAnimationState.Required)
                {
                    requiredAnimations.Add(animation);
                }
                else
                {
                    animation.Dispose();
                }
            }
        }

        // The dictionary is emptied only after the required animations have been collected from
        // the cached array, which still holds them at this point.
        base.Clear();

        // Each kept animation goes back in through Add(animation), which applies the
        // supported-type checks again; one that Add turns down with false is disposed, since
        // nothing references it any more.
        foreach (aaAnimation animation in requiredAnimations)
        {

            if (!Add(animation))
            {
                animation.Dispose();
            }
        }

        // Custom animation types of an embedded client control are restored too. Add(type) returns
        // the existing entry when the key is already present, so a custom type kept as required is
        // not created twice.
        if (m_graphicElement is aaEmbeddedClientControl)
        {
            aaEmbeddedClientControl localClientControlElement = m_graphicElement as aaEmbeddedClientControl;
            if ((localClientControlElement != null) && (localClientControlElement.CustomAnimationTypes != null))
            {
                foreach (aaAnimationType customAnimationType in localClientControlElement.CustomAnimationTypes)
                {
                    Add(customAnimationType);
                }
            }

        }
        // With m_loading false the Adds above already rebuilt the array; this call also covers the
        // case where nothing was re-added and the array must shrink to empty.
        ResetAnimationArray();
    }

    /// <summary>
    /// Unlike Clear this disposes required animations as well and leaves the list empty. The null
    /// check makes it a no-op after Dispose.
    /// </summary>
    public void ClearAllAnimations()
    {
        if (m_animations != null)
        {
            foreach (aaAnimation animation in m_animations)
            {
                if (animation != null)
                {
                    animation.Dispose();
                }
            }
            base.Clear();
            ResetAnimationArray();
        }
    }

    public aaGraphicElement GraphicElement
    {
        get
        {
            return m_graphicElement;
        }
    }

    /// <summary>
    /// An animation counts only when it is active and its whole type lies inside the element's
    /// supported mask; configured animations whose type the element no longer supports never make
    /// the list report errors.
    /// </summary>
    public bool HasErrors
    {
        get
        {

            foreach (aaAnimation animation in m_animations)
            {
                if (animation.IsActive && (animation.Type & m_graphicElement.SupportedAnimations) == animation.Type && animation.HasErrors)
                {
                    return true;
                }
            }
            return false;

        }
    }

    /// <summary>
    /// Reports AnimationsNotConfigured when no cached animation has a type the element supports,
    /// even if unsupported ones remain in the dictionary; otherwise HasErrors decides between the
    /// two error states.
    /// </summary>
    public aaAnimationsState State
    {
        get
        {

            int configureCount = 0;
            for (int i = 0; i < m_animations.Length; i++)
            {
                aaAnimation animation = m_animations[i];

                // count configured animations
                if (animation != null && m_graphicElement != null && (animation.Type & m_graphicElement.SupportedAnimations) == animation.Type)
                {
                    configureCount++;
                }
            }

            if (configureCount == 0)
            {
                return aaAnimationsState.AnimationsNotConfigured;
            }
            else if (HasErrors)
            {
                return aaAnimationsState.AnimationsWithErrors;
            }
            else
            {
                return aaAnimationsState.AnimationsWithoutErrors;
            }

        }
    }

    /// <summary>
    /// Hides the dictionary indexer so a missing key yields null instead of throwing
    /// KeyNotFoundException. It has no setter, so assignment through this type does not compile and
    /// entries must go through Add.
    /// </summary>
    public aaAnimation this[aaAnimationType type]
    {
        get
        {
            if (!ContainsKey(type))
            {
                return null;
            }
            else
            {
                return base[type];
            }
        }
    }

    /// <summary>
    /// True as soon as one animation both handles mouse events and is active; inactive animations
    /// never make the element react to the mouse.
    /// </summary>
    public bool SupportsMouseEvents
    {
        get
        {

            foreach (aaAnimation animation in m_animations)
            {
                if (animation.SupportsMouseEvents && animation.IsActive)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Same rule as SupportsMouseEvents, applied to mouse-down handling.
    /// </summary>
    public bool SupportsMouseDownEvents
    {
        get
        {

            foreach (aaAnimation animation in m_animations)
            {
                if (animation.SupportsMouseDownEvents && animation.IsActive)
                {
                    return true;
                }
            }

            return false;

        }
    }

    /// <summary>
    /// Same rule as SupportsMouseEvents, applied to keyboard handling; OnKeyUp uses
    /// SupportsKeyboardEvents on each animation but does not check IsActive there.
    /// </summary>
    public bool SupportsKeyboardEvents
    {
        get
        {

            foreach (aaAnimation animation in m_animations)
            {
                if (animation.SupportsKeyboardEvents && animation.IsActive)
                {
                    return true;
                }
            }

            return false;

        }
    }    

    /// <summary>
    /// Unlike the Supports properties, this ignores IsActive: an inactive animation with
    /// localizable text still counts.
    /// </summary>
    internal bool HasLocalizableText
    {
        get
        {

            foreach (aaAnimation animation in m_animations)
            {
                if (animation != null && animation.HasLocalizableText)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the cached array itself, not a copy. Because ResetAnimationArray allocates a new
    /// array, a reference taken earlier keeps the old contents after any later Add, Remove or
    /// Clear.
    /// </summary>
    public aaAnimation[] ValueArray
    {
        get
        {

            return m_animations;

        }
    }


    /// <summary>
    /// Builds an unseeded list for the same element and adds a clone of each cached animation under
    /// its type. Add accepts a clone only if its GraphicElement is this element and its type passes
    /// the supported check; any exception during cloning or adding is swallowed and that animation
    /// is left out.
    /// </summary>
    public object Clone()

    {

        aaAnimationList cloneList;

        cloneList = new aaAnimationList(m_graphicElement, false);
        // Adds run in loading mode so the clone's array is rebuilt once at the end instead of per
        // animation.
        cloneList.m_loading = true;

        foreach (aaAnimation animation in m_animations)
        {
            try
            {
                cloneList.Add(animation.Type, animation.Clone() as aaAnimation);
            }
            catch
            {
            }
        }

        cloneList.m_loading = false;
        cloneList.ResetAnimationArray();

        return cloneList;

    }

    /// <summary>
    /// Splits cloned animations into two new lists: those passing the one-argument CanAdd go into
    /// the returned clone, the rest into filterList, which stays null when nothing is filtered out.
    /// </summary>
    public object FilterClone(out aaAnimationList filterList)
    {

        filterList = null;

        aaAnimationList cloneList;
        cloneList = new aaAnimationList(m_graphicElement, false);
        cloneList.m_loading = true;

        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                aaAnimation tempAnim = animation.Clone() as aaAnimation;

                // CanAdd runs against this source list, where each type is already configured, so
                // it returns true through the already-exists branch whenever the element supports
                // the type and, for Width and Height, the size can change. The exclusion table
                // therefore never filters here.
                if (CanAdd(animation.Type))
                {
                    // The kept copies are added with the supported-type check; the filtered copies
                    // below skip it, since they are the ones the element rejected.
                    cloneList.Add(animation.Type, tempAnim, true);
                }
                else
                {
                    if (filterList == null)
                    {
                        // Created lazily so that a null out value tells the caller every animation
                        // was kept.
                        filterList = new aaAnimationList(m_graphicElement, false);
                    }

                    filterList.Add(animation.Type, tempAnim, false);
                }
            }
        }

        cloneList.m_loading = false;
        cloneList.ResetAnimationArray();

        return cloneList;
    }

    /// <summary>
    /// Shorthand that discards the excluded types and message and includes the width/height check.
    /// </summary>
    public bool CanAdd(aaAnimationType typeToAdd)
    {
        aaAnimationType excludedTypes;
        string errorMessage;
        return CanAdd(typeToAdd, out excludedTypes, out errorMessage, true);
    }

    /// <summary>
    /// Lets callers skip the width/height check; the binary Load passes false so a stored Width or
    /// Height animation is not refused because of the element's current size state.
    /// </summary>
    public bool CanAdd(aaAnimationType typeToAdd, out string errorMessage, bool checkWidthHeight)
    {
        aaAnimationType excludedTypes;
        return CanAdd(typeToAdd, out excludedTypes, out errorMessage, checkWidthHeight);
    }

    /// <summary>
    /// Checks in order: element and None, supported mask, optional width/height, then the types
    /// already configured. An already-present type returns true with the already-exists message
    /// set, so callers must not read a non-empty message as failure. For example, adding PushButton
    /// while ActionScript is configured sets excludedTypes to ActionScript and returns false.
    /// </summary>
    public bool CanAdd(aaAnimationType typeToAdd, out aaAnimationType excludedTypes, out string errorMessage, bool checkWidthHeight)
    {

        errorMessage = string.Empty;
        excludedTypes = aaAnimationType.None;

        // A None type has no bits to test, so it is refused before the mask check, which would
        // otherwise pass it.
        if (m_graphicElement == null || typeToAdd == aaAnimationType.None)
        {
            return false;
        }

        // All bits of typeToAdd must be in the supported mask; a combined type with one
        // unsupported bit fails here.
        if ((typeToAdd & m_graphicElement.SupportedAnimations) != typeToAdd)
        {
            errorMessage = aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationNotSupportedMsg");
            return false;
        }

        if (checkWidthHeight)
        {
            // Cannot support scaling if the element is locked
            if (typeToAdd == aaAnimationType.Width)
            {
                // IgnoreLocked is raised only around the CanChangeWidth query so the element's
                // lock state does not decide the answer, and it is lowered again on both the
                // failure and success paths.
                m_graphicElement.IgnoreLocked = true;
                if (!m_graphicElement.CanChangeWidth)
                {
                    m_graphicElement.IgnoreLocked = false;
                    errorMessage = aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationNotSupportedMsg");
                    return false;
                }
                m_graphicElement.IgnoreLocked = false;
            }

            if (typeToAdd == aaAnimationType.Height)
            {
                // Same bracketing as the width case, applied to CanChangeHeight.
                m_graphicElement.IgnoreLocked = true;
                if (!m_graphicElement.CanChangeHeight)
                {
                    m_graphicElement.IgnoreLocked = false;
                    errorMessage = aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationNotSupportedMsg");
                    return false;
                }
                m_graphicElement.IgnoreLocked = false;
            }

        }

        // Configured types include inactive animations, so an inactive animation still blocks
        // types that cannot coexist with it.
        aaAnimationType currentAnimations = GetConfiguredTypes();

        // An empty list has nothing to conflict with, so any supported type is accepted.
        if (currentAnimations == aaAnimationType.None)
        {
            return true;
        }

        if ((typeToAdd & currentAnimations) == typeToAdd)
        {
            errorMessage = aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationAlreadyExistMsg");
            return true;
        }

        // Only exclusions that are actually configured are reported. For example, adding
        // VerticalLocation while VerticalSlider and Tooltip are configured yields excludedTypes =
        // VerticalSlider.
        excludedTypes = currentAnimations & GetExcludedTypes(typeToAdd);

        if (excludedTypes == aaAnimationType.None)
        {
            return true;
        }

        errorMessage = aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationCannotCoexistMsg");

        return false;

    }

    /// <summary>
    /// Static table of which types cannot coexist with the given one. Every pair is listed in both
    /// directions, and CanAdd consults only the new type's entry, so an edit that adds a pair on
    /// one side must add it on the other. Types without a case return None and conflict with
    /// nothing.
    /// </summary>
    public static aaAnimationType GetExcludedTypes(aaAnimationType type)
    {

        aaAnimationType excludedTypes = aaAnimationType.None;

        switch (type)
        {
            // UserInput conflicts with every other interactive type in this table, and also with
            // ValueDisplay.
            case aaAnimationType.UserInput:

                excludedTypes = aaAnimationType.ValueDisplay |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.ActionScript |
                                aaAnimationType.VerticalSlider |
                                aaAnimationType.HorizontalSlider |
                                aaAnimationType.ShowSymbol |
                                aaAnimationType.HideSymbol |
                                aaAnimationType.PushButton;
                break;

            // ActionScript conflicts only with UserInput, ShowDisplay and PushButton; it may
            // coexist with sliders and symbol animations.
            case aaAnimationType.ActionScript:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.PushButton;
                break;

            case aaAnimationType.ShowDisplay:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ActionScript |
                                aaAnimationType.VerticalSlider |
                                aaAnimationType.HorizontalSlider |
                                aaAnimationType.ShowSymbol |
                                aaAnimationType.HideSymbol |
                                aaAnimationType.PushButton;
                break;

            case aaAnimationType.ShowSymbol:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.VerticalSlider |
                                aaAnimationType.HorizontalSlider |
                                aaAnimationType.HideSymbol |
                                aaAnimationType.PushButton;

                break;

            case aaAnimationType.HideSymbol:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.VerticalSlider |
                                aaAnimationType.HorizontalSlider |
                                aaAnimationType.ShowSymbol |
                                aaAnimationType.PushButton;
                break;

            // Sliders conflict with the location animation on the same axis but not with the
            // slider on the other axis.
            case aaAnimationType.HorizontalSlider:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.HorizontalLocation |
                                aaAnimationType.ShowSymbol |
                                aaAnimationType.HideSymbol |
                                aaAnimationType.PushButton;
                break;

            case aaAnimationType.VerticalSlider:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.VerticalLocation |
                                aaAnimationType.ShowSymbol |
                                aaAnimationType.HideSymbol |
                                aaAnimationType.PushButton;

                break;
            // Location animations exclude only the slider that drives the same axis.
            case aaAnimationType.VerticalLocation:

                excludedTypes = aaAnimationType.VerticalSlider;

                break;

            case aaAnimationType.HorizontalLocation:

                excludedTypes = aaAnimationType.HorizontalSlider;

                break;

            // ValueDisplay's only conflict is with UserInput.
            case aaAnimationType.ValueDisplay:

                excludedTypes = aaAnimationType.UserInput;

                break;

            case aaAnimationType.PushButton:

                excludedTypes = aaAnimationType.UserInput |
                                aaAnimationType.ShowDisplay |
                                aaAnimationType.ActionScript |
                                aaAnimationType.VerticalSlider |
                                aaAnimationType.HorizontalSlider |
                                aaAnimationType.ShowSymbol |
                                aaAnimationType.HideSymbol;
                break;
        }

        return excludedTypes;

    }

    /// <summary>
    /// ORs the type bits of every cached animation, active or not; the result is None for an empty
    /// list.
    /// </summary>
    public aaAnimationType GetConfiguredTypes()
    {

        aaAnimationType configuredTypes = aaAnimationType.None;

        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                configuredTypes |= animation.Type;
            }
        }

        return configuredTypes;

    }

    /// <summary>
    /// Same as GetConfiguredTypes but limited to animations whose IsActive is true.
    /// </summary>
    public aaAnimationType GetActiveTypes()
    {
        aaAnimationType activeAnimations = aaAnimationType.None;

        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null && animation.IsActive)
            {
                activeAnimations |= animation.Type;
            }
        }
        return activeAnimations;
    }


    /// <summary>
    /// False both for a type that is not configured and for one configured but inactive.
    /// </summary>
    public bool IsActive(aaAnimationType type)
    {

        aaAnimation animation = this[type];
        return (animation != null && animation.IsActive);

    }

    /// <summary>
    /// Builds a new, unregistered animation for the type; the caller decides whether to store it.
    /// Values above the threshold constant always become aaCustomAnimation, types without a case
    /// return null, and initializeDefaultValues reaches only the constructors that take it.
    /// </summary>
    public aaAnimation CreateAnimation(aaAnimationType animationType, bool initializeDefaultValues)
    {
        aaAnimation animation = null;
        // The threshold comparison uses the unsigned 64-bit value of the enum.
        if ((UInt64)animationType > 68719476736UL)
        {
            return new aaCustomAnimation(animationType, m_graphicElement);
        }

        switch (animationType)
        {
            case aaAnimationType.UserInput:

                animation = new aaUserInputAnimation(m_graphicElement);

                break;

            case aaAnimationType.TextChangeColor:

                animation = new aaColorChangeTextAnimation(m_graphicElement, initializeDefaultValues);

                break;

            case aaAnimationType.FillChangeColor:

                animation = new aaColorChangeFillAnimation(m_graphicElement, initializeDefaultValues);

                break;

            case aaAnimationType.LineChangeColor:

                animation = new aaColorChangeLineAnimation(m_graphicElement, initializeDefaultValues);

                break;

            case aaAnimationType.VerticalPercentFill:

                animation = new aaPercentFillVerticalAnimation(m_graphicElement);

                break;

            case aaAnimationType.HorizontalPercentFill:

                animation = new aaPercentFillHorizontalAnimation(m_graphicElement);

                break;

            case aaAnimationType.Visibility:

                animation = new aaVisibilityAnimation(m_graphicElement);

                break;

            case aaAnimationType.Disable:

                animation = new aaDisableAnimation(m_graphicElement);

                break;

            case aaAnimationType.ShowDisplay:

                animation = new aaShowDisplayAnimation(m_graphicElement);

                break;

            case aaAnimationType.ShowSymbol:

                animation = new aaShowSymbolAnimation(m_graphicElement);

                break;

            case aaAnimationType.HideSymbol:

                animation = new aaHideSymbolAnimation(m_graphicElement);

                break;

            case aaAnimationType.ValueDisplay:

                animation = new aaValueDisplayAnimation(m_graphicElement);

                break;

            case aaAnimationType.VerticalLocation:

                animation = new aaLocationVerticalAnimation(m_graphicElement);

                break;

            case aaAnimationType.HorizontalLocation:

                animation = new aaLocationHorizontalAnimation(m_graphicElement);

                break;

            case aaAnimationType.VerticalSlider:

                animation = new aaSliderVerticalAnimation(m_graphicElement);

                break;

            case aaAnimationType.HorizontalSlider:

                animation = new aaSliderHorizontalAnimation(m_graphicElement);

                break;

            case aaAnimationType.Height:

                animation = new aaSizeHeightAnimation(m_graphicElement);

                break;

            case aaAnimationType.Width:

                animation = new aaSizeWidthAnimation(m_graphicElement);

                break;

            case aaAnimationType.Orientation:

                animation = new aaOrientationAnimation(m_graphicElement);

                break;

            case aaAnimationType.ActionScript:

                animation = new aaActionScript(m_graphicElement);

                break;

            case aaAnimationType.Tooltip:

                animation = new aaTooltipAnimation(m_graphicElement);

                break;

            case aaAnimationType.PushButton:

                animation = new aaPushButtonAnimation(m_graphicElement);

                break;

            case aaAnimationType.Blink:

                animation = new aaBlinkAnimation(m_graphicElement);

                break;

            case aaAnimationType.DataStatus:

                animation = new aaDataStatusAnimation(m_graphicElement, initializeDefaultValues);

                break;

            case aaAnimationType.RadioButtonGroup:

                animation = new aaRadioButtonGroupAnimation(m_graphicElement, initializeDefaultValues);

                break;

            case aaAnimationType.CheckBox:

                animation = new aaCheckBoxAnimation(m_graphicElement);

                break;

            case aaAnimationType.ListBox:

                animation = new aaListBoxAnimation(m_graphicElement, initializeDefaultValues);

                break;

            case aaAnimationType.EditBox:

                animation = new aaEditBoxAnimation(m_graphicElement);

                break;

            case aaAnimationType.ComboBox:

                animation = new aaComboBoxAnimation(m_graphicElement, initializeDefaultValues);
                break;

            case aaAnimationType.Calendar:

                animation = new aaCalendarAnimation(m_graphicElement);

                break;

            case aaAnimationType.DateTimePicker:

                animation = new aaDateTimePickerAnimation(m_graphicElement);

                break;

            case aaAnimationType.DataBinding:

                animation = new aaDataBindingAnimation(m_graphicElement);

                break;

            case aaAnimationType.Events:

                animation = new aaEventAnimation(m_graphicElement);

                break;
        }

        return animation;
    }

    /// <summary>
    /// Core insertion that every other Add overload reaches. It refuses null animations, a missing
    /// element and animations owned by a different element, then applies the optional support
    /// check, and replaces any existing entry of the same type.
    /// </summary>
    public bool Add(aaAnimationType type, aaAnimation animation, bool checkSupportedTypes)

    {

        if (animation == null)
        {

            return false;

        }

        if (m_graphicElement == null)
        {
            return false;
        }

        // Reference identity is required, not equality, so an animation built for another element
        // instance cannot be stored here.
        if (!object.ReferenceEquals(animation.GraphicElement, m_graphicElement))
        {
            return false;
        }

        if (checkSupportedTypes)
        {
            // Unlike CanAdd, this passes a type sharing any bit with the supported mask; it also
            // requires the key to match the animation's own Type.
            if (((m_graphicElement.SupportedAnimations & type) == 0) || (type!=animation.Type))
            {
                // Custom types at or above the threshold fail quietly with false; every other
                // unsupported type throws ArgumentException.
                if ((UInt64)type >= 68719476736UL)   // don't throw in Shell for custom animations because we can't get the custom descriptor files at that point
                {
                    return false;
                }
                else
                {
                    throw new ArgumentException(aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationTypeNotSupportedMsg"));
                }
            }
        }

        aaAnimation tempAnimation = this[type];

        // Adding the instance that is already stored is a no-op returning false, so it is not
        // disposed by the replacement step below.
        if (tempAnimation != null && object.ReferenceEquals(tempAnimation, animation))
        {
            return false;
        }

        if (tempAnimation != null)
        {

            // A different animation of the same type replaces the old one, which is disposed
            // before removal since the list owns it.
            tempAnimation.Dispose();
            tempAnimation = null;
            base.Remove(type);


        }
        // Stored under animation.Type rather than the type argument; with checkSupportedTypes true
        // the two are equal, but FilterClone's unchecked adds rely on the animation's own type.
        base.Add(animation.Type, animation);

        // In loading mode the rebuild is left to the bulk operation that set the flag.
        if (!m_loading)
        {
            ResetAnimationArray();
        }

        return true;
    }

    /// <summary>
    /// Always applies the supported-type check, so it may throw for unsupported non-custom types.
    /// </summary>
    public bool Add(aaAnimationType type, aaAnimation animation)

    {
        return Add(type, animation, true);

    }

    /// <summary>
    /// A null animation returns false without reaching the core Add.
    /// </summary>
    public bool Add(aaAnimation animation)

    {
        if (animation != null)
        {

            return Add(animation.Type, animation);

        }

        return false;
    }


    /// <summary>
    /// Returns the animation stored for the type, creating and adding one only when the key is
    /// absent. Loaders pass false so default values are not set before the stored ones are read.
    /// </summary>
    public aaAnimation Add(aaAnimationType animationType, bool initializeDefaultValues)
    {
        if (m_graphicElement == null)
        {
            return null;
        }
        // Any overlap with the supported mask is enough here; only a type with no supported bit
        // throws.
        if ((m_graphicElement.SupportedAnimations & animationType) == 0)
        {
            throw new ArgumentException(aaGraphicLibraryResource.GetString("SharedAmbientData.AnimationTypeNotSupportedMsg"));
        }

        if (!ContainsKey(animationType))
        {

            // If CreateAnimation returns null for an unknown type, the Add below returns false and
            // null is returned to the caller.
            aaAnimation animation = CreateAnimation(animationType, initializeDefaultValues);

            Add(animationType, animation);

            return animation;

        }
        else
        {
            // An existing animation is returned untouched, so the binary and XML loaders read
            // stored data into the instance already present rather than replacing it.
            return this[animationType];
        }
    }

    public aaAnimation Add(aaAnimationType animationType)
    {
        // Call other function always with initializeDefaultValues = true;
        return Add(animationType, true);
    }

    /// <summary>
    /// Returns false for a missing type and for a required animation, which stays in place;
    /// otherwise the animation is disposed, removed and the array rebuilt, and the dictionary's
    /// removal result is returned.
    /// </summary>
    public bool Remove(aaAnimationType type)
    {

        if (ContainsKey(type))
        {

            aaAnimation animation = this[type];

            // Can't delete a required animation
            if (animation.State == aaAnimationState.Required)
            {
                return false;
            }

            if (animation != null)
            {

                animation.Dispose();
                bool ret =  base.Remove(type);
                ResetAnimationArray();
                return ret;
                
            }
        }
        return false;
    }

    /// <summary>
    /// Reallocates the snapshot at exactly Count elements and copies Values in dictionary
    /// enumeration order, the order in which Save writes animations and every loop visits them.
    /// </summary>
    private void ResetAnimationArray()
    {
        m_animations = new aaAnimation[Count];
        if (Count > 0)
            Values.CopyTo(m_animations, 0);
    }

    /// <summary>
    /// Compiles with a fresh aaCompiledData built with false, so the display and symbol lists it
    /// collects are not returned to the caller.
    /// </summary>
    public void Compile(aaExpressionClientScriptCompiler compiler)
    {
        Compile(compiler, new aaCompiledData(false));
    }

    // This will look at all the configured animations and compile them if appropriate.
    // Currently this is only Show Display animations and Show Symbol animations
    // We need to do this because we need to add a reference for the display or symbol.
    // ie:  if someone configures a ShowDisplay animation we should make sure the
    //  the display gets translated as a reference (unless it's a literal).
    // We only do this for displays and symbols.. which should be validated by
    // the designer at design time
    // Pass in null for the compiler if you don't need the client scripts
    internal void Compile(aaExpressionClientScriptCompiler compiler, aaCompiledData compiledData)
    {

        // Without an element there is nothing to resolve attribute references against, so
        // compilation does nothing.
        if (m_graphicElement == null)
        {
            return;
        }

        // loop through all the animation and start building the lists of things we need to compile
        foreach (aaAnimation animation in m_animations)
        {

            // Inactive animations are skipped entirely and add nothing to compiledData.
            if (animation.IsActive)
            {
                if (animation is aaActionScript)  // action script needs to be handled differently because it
                // compiles its client scripts.
                {
                    // ActionScript compiles its client scripts through CompileClientScripts
                    // instead of going through Compile.
                    animation.CompileClientScripts(compiler, m_graphicElement, compiledData);
                }
                else if (animation.Compile(compiler, m_graphicElement, true, compiledData))
                {
                    // the animation compile was handled
                    if (animation is aaShowDisplayAnimation)
                    {
                        // different kind of animation that we need to handle specially because we have to add a reference
                        // We actually use the passed array because we need to add the expression to the list so we can know
                        // which ones failed when we're done.
                        aaShowDisplayAnimation showDisplayAnimationToRef = animation as aaShowDisplayAnimation;
                        // When the display expression resolves to a graphic attribute of the
                        // element no reference is needed; only unresolved displays are recorded,
                        // and only if compiledData has a list to record them in.
                        aaGraphicAttribute displayAttribute = m_graphicElement.GraphicAttributeMgr.Get(showDisplayAnimationToRef.Display);
                        if ((displayAttribute == null) && (compiledData.ShowDisplayAnimations != null))
                        {
                            compiledData.ShowDisplayAnimations.Add(animation);
                        }
                    }
                    else if (animation is aaShowSymbolAnimation)
                    {
                        aaShowSymbolAnimation showSymbolAnimationToRef = animation as aaShowSymbolAnimation;
                        // Same rule as for ShowDisplay, using the symbol expression.
                        aaGraphicAttribute symbolAttribute = m_graphicElement.GraphicAttributeMgr.Get(showSymbolAnimationToRef.Symbol);
                        if ((symbolAttribute == null) && (compiledData.ShowSymbolAnimations != null))
                        {
                            compiledData.ShowSymbolAnimations.Add(animation);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Writes each cached animation in array order. No count is written here; Load takes
    /// animationCount from its caller.
    /// </summary>
    public virtual void Save(System.IO.BinaryWriter w)
    {

        foreach (aaAnimation animation in m_animations)
        {

            SaveAnnimation(w, animation);

        }

    }

    /// <summary>
    /// An animation that CanAdd now refuses, for example after the element's supported set changed,
    /// has its in-memory State set to Inactive before it is written, so saving changes the live
    /// object too.
    /// </summary>
    public virtual void SaveAnnimation(System.IO.BinaryWriter w, aaAnimation animation)
    {
        if (animation != null)
        {
            // verify animation list state before setting it since we don't update the list when we change supported manager
            if (!CanAdd(animation.Type))
            {
                animation.State = aaAnimationState.Inactive;
            }
            // Animation needs to be read/written as unsigned 64 bit integer
            w.Write((UInt64)animation.Type);
            // The type is written first as a UInt64 and then the animation's own payload, the
            // order Load reads back.
            animation.Save(w);
        }
        else
        {
            // A null entry writes nothing at all, neither type nor payload, and is only logged.
            ElleLix.Diagnostics.Logger.LogError("aaAnimationsList::Save - A null animation was in the list during the save.");
        }

    }

    /// <summary>
    /// Loads with no compiled binaries, overwriting existing animations.
    /// </summary>
    public virtual int Load(System.IO.BinaryReader r, uint graphicVersion, int animationCount, bool isCloning) 
    {
        return Load(r, graphicVersion, animationCount, isCloning, null);
    }

    /// <summary>
    /// Overwrite is fixed to true and the loaded types and skipped-animation messages are
    /// discarded.
    /// </summary>
    public virtual int Load(System.IO.BinaryReader r, uint graphicVersion, int animationCount, bool isCloning, aaCompiledBinaries compiledBinaries)
    {
        aaAnimationType typesLoaded;
        List<string> existingAnimationsList; 
        return Load(r,graphicVersion,animationCount,true,isCloning,compiledBinaries, out typesLoaded, out existingAnimationsList);
    }

    /// <summary>
    /// Reads animationCount records of type plus payload. Accepted types are loaded into the list;
    /// every other record is still consumed by a throwaway animation so the reader stays positioned
    /// at the next record. Returns the number of animations loaded and reports their combined types
    /// and one message per skipped animation.
    /// </summary>
    public virtual int Load(System.IO.BinaryReader r, uint graphicVersion, int animationCount, bool overwriteExistingAnimation, bool isCloning, aaCompiledBinaries compiledBinaries, out aaAnimationType typesLoaded, out List<string> sExistingAnimationList)
    {

        int count = 0;

        typesLoaded = aaAnimationType.None;
        sExistingAnimationList = new List<string>();

        // Adds below run in loading mode; the single rebuild happens after the loop.
        m_loading = true;

        for (int x = 0; x < animationCount; x++)
        {
            aaAnimation animation = null;

            // Animation needs to be read/written as unsigned 64 bit integer
            aaAnimationType type = aaAnimationType.None;
            string sExistingMessage = String.Empty;
            try
            {
                type = (aaAnimationType)r.ReadUInt64();

                // Files may have been modified and contain animations X not contained in updated symbol
                if (CanAdd(type, out sExistingMessage, false) == true && (overwriteExistingAnimation || this[type] == null))
                {
                    // Do not add default parameters. We will deserialize all the parameters right after
                    animation = Add(type, false);
                }
                else
                {
                    // The temporary animation exists only to supply DisplayName for the message;
                    // sExistingMessage is formatted with it as argument {0} and the animation is
                    // disposed at once.
                    aaAnimation tempAnimation = CreateAnimation(type, false);
                    sExistingAnimationList.Add(String.Format(sExistingMessage, tempAnimation.DisplayName));
                    tempAnimation.Dispose();
                }

            }
            catch
            {
                // A failed read or add drops to the skip path below rather than aborting the whole
                // load.
                animation = null;
            }

            if (animation != null)
            {
                // IsCloning is raised only for the duration of this animation's Load and reset
                // afterwards.
                animation.IsCloning = isCloning;
                animation.Load(r, graphicVersion, compiledBinaries);
                animation.IsCloning = false;
                count++;
                // Example: loading Tooltip then Blink leaves count at 2 and typesLoaded at Tooltip
                // | Blink.
                typesLoaded |= type;
            }
            else
            {
                // The payload of a skipped record must still be read; this dummy consumes it and
                // is disposed, and nothing is read when CreateAnimation cannot build the type.
                aaAnimation dummyAnimation = CreateAnimation(type, false);

                if (dummyAnimation != null)
                {
                    dummyAnimation.Load(r, graphicVersion, compiledBinaries);
                    dummyAnimation.Dispose();
                    dummyAnimation = null;
                }
            }
        }
        m_loading = false;
        ResetAnimationArray();
        return count;
    }

    /// <summary>
    /// Lets each animation append the references it uses, passing this list's element as owner; the
    /// list is passed by ref so animations may replace it.
    /// </summary>
    internal void GetConfiguredReferences(ref aaReferenceList ReferenceList)
    { 
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.GetConfiguredReferences(ref ReferenceList, m_graphicElement);
            }
        }
    }
    
    /// <summary>
    /// Pushes the given translation into every animation.
    /// </summary>
    internal void SetLocalizedText(aaLocalizedElementLocale translation)
    {
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.SetLocalizedText(translation);
            }
        }
    }

    /// <summary>
    /// Removes p_animationKey from every locale of the element unless the primary locale holds a
    /// non-empty entry for that key and an animation of p_animationType is configured. For example,
    /// a tooltip entry with values but no Tooltip animation configured is dropped from all locales,
    /// and so is a key the primary locale lacks.
    /// </summary>
    internal void UpdateAnimation(aaLocalizedElement element, aaLocalizedElementTypes p_animationKey, aaAnimationType p_animationType)
    {
        aaLocalizedElementLocale primaryLocale = element.Values[element.PrimaryLCID];

        if (primaryLocale != null)
        {
            bool bAnimationsExist = false;

            // bAnimationsExist starts false, so a key missing from the primary locale also leads
            // to its removal everywhere below.
            if (primaryLocale.Contains(p_animationKey))
            {
                switch (p_animationKey)
                {
                    case aaLocalizedElementTypes.ValueDisplayAnimation:

                        aaValueDisplayAnimationLocalizations valueDisplayAnimation = primaryLocale[p_animationKey] as aaValueDisplayAnimationLocalizations;
                        // Each case casts the entry to its own localization type; a failed cast, a
                        // null Values or an empty Values leaves bAnimationsExist false.
                        if (valueDisplayAnimation != null && valueDisplayAnimation.Values != null && valueDisplayAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }                            
                        }
                        break;
                    case aaLocalizedElementTypes.UserInputAnimation:
                        aaUserInputAnimationLocalizations userInputAnimation = primaryLocale[p_animationKey] as aaUserInputAnimationLocalizations;

                        if (userInputAnimation != null && userInputAnimation.Values != null && userInputAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }                            
                        }
                        break;
                    case aaLocalizedElementTypes.ToolTipAnimation:
                        aaTooltipAnimationLocalizations toolTipAnimation = primaryLocale[p_animationKey] as aaTooltipAnimationLocalizations;
                        if (toolTipAnimation != null && toolTipAnimation.Values != null && toolTipAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.ShowSymbolAnimation:
                        aaShowSymbolAnimationLocalizations showSymbolAnimation = primaryLocale[p_animationKey] as aaShowSymbolAnimationLocalizations;
                        if (showSymbolAnimation != null && showSymbolAnimation.Values != null && showSymbolAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.PushButtonAnimation:
                        aaPushButtonAnimationLocalizations pushButtonAnimation = primaryLocale[p_animationKey] as aaPushButtonAnimationLocalizations;
                        if (pushButtonAnimation != null && pushButtonAnimation.Values != null && pushButtonAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.RadioButtonAnimation:
                        aaRadioButtonAnimationLocalizations radioButtonAnimation = primaryLocale[p_animationKey] as aaRadioButtonAnimationLocalizations;
                        if (radioButtonAnimation != null && radioButtonAnimation.Values != null && radioButtonAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.CheckBoxAnimation:
                        aaCheckboxAnimationLocalizations checkboxAnimation = primaryLocale[p_animationKey] as aaCheckboxAnimationLocalizations;
                        if (checkboxAnimation != null && checkboxAnimation.Values != null && checkboxAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.EditBoxAnimation:
                        aaEditboxAnimationLocalizations editboxAnimation = primaryLocale[p_animationKey] as aaEditboxAnimationLocalizations;
                        if (editboxAnimation != null && editboxAnimation.Values != null && editboxAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.ComboBoxAnimation:
                        aaComboBoxAnimationLocalizations comboboxAnimation = primaryLocale[p_animationKey] as aaComboBoxAnimationLocalizations;
                        if (comboboxAnimation != null && comboboxAnimation.Values != null && comboboxAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                    case aaLocalizedElementTypes.ListBoxAnimation:
                        aaListBoxAnimationLocalizations listboxAnimation = primaryLocale[p_animationKey] as aaListBoxAnimationLocalizations;
                        if (listboxAnimation != null && listboxAnimation.Values != null && listboxAnimation.Values.Count > 0)
                        {
                            foreach (aaAnimation item in m_animations)
                            {
                                if (item.Type == p_animationType)
                                {
                                    bAnimationsExist = true;
                                }
                            }
                        }
                        break;
                }
            }

            if (!bAnimationsExist)
            {
                // Removal walks every locale, not just the primary one, so all languages stay in
                // step with the configured animations.
                foreach (KeyValuePair<int, aaLocalizedElementLocale> localeItem in element.Values)
                {
                    localeItem.Value.Remove(p_animationKey);
                }
            }
        }
    }

    /// <summary>
    /// Prunes stale localization entries for the ten text-bearing animation types first, then lets
    /// each remaining animation resynchronize its own entries.
    /// </summary>
    internal void ResyncLocale(aaLocalizedElement element)
    {
        // select all types relevant to text
        UpdateAnimation(element, aaLocalizedElementTypes.ToolTipAnimation, aaAnimationType.Tooltip);
        UpdateAnimation(element, aaLocalizedElementTypes.ValueDisplayAnimation, aaAnimationType.ValueDisplay);
        UpdateAnimation(element, aaLocalizedElementTypes.UserInputAnimation, aaAnimationType.UserInput);            
        UpdateAnimation(element, aaLocalizedElementTypes.ShowSymbolAnimation, aaAnimationType.ShowSymbol);
        UpdateAnimation(element, aaLocalizedElementTypes.PushButtonAnimation, aaAnimationType.PushButton);
        UpdateAnimation(element, aaLocalizedElementTypes.RadioButtonAnimation, aaAnimationType.RadioButtonGroup);
        UpdateAnimation(element, aaLocalizedElementTypes.CheckBoxAnimation, aaAnimationType.CheckBox);
        UpdateAnimation(element, aaLocalizedElementTypes.EditBoxAnimation, aaAnimationType.EditBox);
        UpdateAnimation(element, aaLocalizedElementTypes.ComboBoxAnimation, aaAnimationType.ComboBox);
        UpdateAnimation(element, aaLocalizedElementTypes.ListBoxAnimation, aaAnimationType.ListBox);

        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.ResyncLocale(element);
            }
        }
    }
        

    /// <summary>
    /// Collects localizable text from every animation into the given translation.
    /// </summary>
    internal void GetLocalizedText(aaLocalizedElementLocale translation)
    {
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.GetLocalizedText(translation);
            }
        }

    }

    /// <summary>
    /// Writes every animation when the format includes NonLocalizable or LocalizableProperties; a
    /// LocalizableText-only format writes only animations with localizable text.
    /// </summary>
    public void Save(XmlDocument doc, XmlNode animNode, aaXMLFormat eFormat)
    {
        foreach (aaAnimation animation in m_animations)
        {
            if( (eFormat & aaXMLFormat.NonLocalizable) != 0 || (eFormat & aaXMLFormat.LocalizableProperties) != 0 || ( (eFormat & aaXMLFormat.LocalizableText) != 0 && animation.HasLocalizableText) )
                animation.Save(doc, animNode, eFormat);  
        }
    }

    /// <summary>
    /// Each child node's name is parsed case-insensitively as an animation type name; types with no
    /// bit in the supported mask are skipped, and stored data is loaded into the animation that Add
    /// returns.
    /// </summary>
    public void Load(XmlNode animationNodes, uint graphicVersion)
    {
        // Adds run in loading mode; the array is rebuilt once after all child nodes are processed.
        m_loading = true;
        for (int i = 0; i < animationNodes.ChildNodes.Count; i++)
        {
            string teststring = animationNodes.ChildNodes[i].Name;
            
                // Enum.Parse throws for a node name that is not an animation type name.
                aaAnimationType type = (aaAnimationType)Enum.Parse(typeof(aaAnimationType),
                            teststring, true);

                if ((m_graphicElement.SupportedAnimations & type) != 0)
                {
                    //Do not add default parameters. We will deserialize all the parameters right after
                    aaAnimation animation = Add(type, false);
                    if (animation != null)
                    {
                        animation.Load(animationNodes.ChildNodes[i], graphicVersion);
                    }
                }
        }
        m_loading = false;
        ResetAnimationArray();
    }

    /// <summary>
    /// Starts every animation, logging any exception with the element name and animation class and
    /// carrying on with the next one. The first blink animation seen with a parent container is
    /// registered with that container by speed.
    /// </summary>
    internal void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer l_aaParentContainer, aaGraphicContainer l_aaOwningContainer, aaGraphicElement graphicElement, string l_owningObject)
    {
        if (Count > 0)
        {
            foreach (aaAnimation animation in m_animations)
            {
                if (animation != null)
                {
                    try
                    {
                        animation.Startup(p_aaSubscriptionManager, l_aaParentContainer, l_aaOwningContainer, graphicElement, l_owningObject);
                    }
                    catch (Exception exp)
                    {
                        if (m_graphicElement != null)
                        {
                            // The message format includes the element name when an element is
                            // available.
                            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, animation.GetType().FullName, exp.ToString()));
                        }
                        else
                        {
                            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", animation.GetType().FullName, exp.ToString()));
                        }
                    }

                    // Registration happens even when that animation's Startup threw, and once
                    // m_bAddedBlinkAnimation is true later Startup calls register no further blink
                    // animation.
                    if (l_aaParentContainer != null && animation is aaBlinkAnimation && m_bAddedBlinkAnimation == false)
                    {
                        aaBlinkAnimation blinkAnimation = animation as aaBlinkAnimation;

                        // Fast and Medium map to their own container slots; every other speed is
                        // registered as slow.
                        if (blinkAnimation.BlinkSpeed == aaBlinkSpeed.Fast)
                        {
                            l_aaParentContainer.AddFastBlinkAnimation = blinkAnimation;
                        }
                        else if (blinkAnimation.BlinkSpeed == aaBlinkSpeed.Medium)
                        {
                            l_aaParentContainer.AddMediumBlinkAnimation = blinkAnimation;
                        }
                        else
                        {
                            l_aaParentContainer.AddSlowBlinkAnimation = blinkAnimation;
                        }

                        m_bAddedBlinkAnimation = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nothing in this class sets it back to false, so the list registers a blink animation with a
    /// parent container at most once in its lifetime.
    /// </summary>
    private bool m_bAddedBlinkAnimation = false;

    /// <summary>
    /// Shuts down each animation; unlike Startup and OnShow, an exception here is not caught.
    /// </summary>
    internal void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
    {
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
            }
        }
    }

    /// <summary>
    /// Exceptions from one animation's OnShow are logged and do not stop the others.
    /// </summary>
    internal void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
    {
        if (Count > 0)
        {
            foreach (aaAnimation animation in m_animations)
            {
                if (animation != null)
                {
                    try
                    {
                        animation.OnShow(p_aaSubscriptionManager);
                    }
                    catch (Exception exp)
                    {
                       if (m_graphicElement != null)
                        {
                            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, animation.GetType().FullName, exp.ToString()));
                        }
                        else
                        {
                            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", animation.GetType().FullName, exp.ToString()));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls OnHide on each animation without catching exceptions.
    /// </summary>
    internal void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
    {
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                animation.OnHide(p_aaSubscriptionManager);
            }
        }
    }

    // Brief Retrieves the animation status.
    // Return True if the status is bad
    // False otherwise
    //
    // Here a simple means an error state, otherwise it' the error description
    public bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
    {
        // Each animation writes into the shared status object by ref. The loop stops at the first
        // animation reporting bad status, so the object holds what the animations up to that one
        // wrote.
        bool returnStatus = false;
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                returnStatus |= animation.GetStatus(ref p_aaErrorStatus, p_simple);
            }
            if (returnStatus == true)
            {
                // no need to iterate all animation to find out if we have 
                // one of them in bad state.
                break;
            }
        }
        return returnStatus;
    }

    // Brief Retrieves the simple animation status.
    // Return True if at least one of the animations has bad status
    // False otherwise
    // Param: p_aaErrorState will be updated with the strongest error state from the container list
    public bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref ElleLix.Visualization.GraphicLibraryPublic.aaQuality p_quality)
    {
        // Each animation receives the running error state by ref, as left by the previous one, and
        // the highest value seen is kept. For example, if the state after three animations is 1, 3
        // and 2 in turn, the caller gets 3, while the returned flag is true if any animation
        // reported bad status.
        bool returnStatus = false;
        aaErrorState largestErrorState = aaErrorState.None;
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                returnStatus |= animation.GetStatusSimple(ref p_aaErrorState, ref p_quality);
                if (p_aaErrorState > largestErrorState)
                {
                    largestErrorState = p_aaErrorState;
                }
            }
        }
        // The maximum replaces whatever the last animation left in the state.
        p_aaErrorState = largestErrorState;
        return returnStatus;
    }
    #region Expression handling
    // Brief Retrieves the animation status.
    // Return True if the status is bad
    // False otherwise
    //
    // Here a simple means an error state, otherwise it' the error description
    public bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple)
    {
        // Same early stop as GetStatus: once one animation reports a bad expression status the
        // rest are not queried.
        bool returnStatus = false;
        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                returnStatus |= animation.GetExpressionStatus(ref p_aaExpressionStatus, p_simple);
            }
            if (returnStatus == true)
            {
                // no need to iterate all animation to find out if we have 
                // one of them in bad state.
                break;
            }
        }
        return returnStatus;
    }

    #endregion

    /// <summary>
    /// Passes the key-up event to each animation that handles keyboard events, holding ActionScript
    /// back so it runs after all the others. The result is overwritten by each call, so the caller
    /// gets the last handler's answer; for example, a PushButton returning true followed by
    /// ActionScript returning false yields false.
    /// </summary>
    public bool OnKeyUp(Form parentForm, KeyEventArgs e)
    {
        // Without an element there is no container to pass to the handlers, so the event is
        // reported as not consumed.
        if (m_graphicElement == null)
        {
            return false;
        }

        // Action script animation needs to load at last
        aaAnimation actionScriptAnimation = null;
        bool hasConsumedKeyEvent = false;

        foreach (aaAnimation animation in m_animations)
        {
            if (animation != null)
            {
                aaAnimationType type = animation.Type;

                if (animation.SupportsKeyboardEvents)
                {
                    // If actionscript animation is configured then do not call OnKeyUp() now because the OnKeyUp() of the 
                    // actionScript animation needs to be called after all other animations have their OnKeyUp() handled.
                    if (type == aaAnimationType.ActionScript)
                    {
                        // Only the reference is kept here; the deferred call after the loop is
                        // what makes ActionScript run last.
                        actionScriptAnimation = animation;
                    }
                    else
                    {
                        hasConsumedKeyEvent = animation.OnKeyUp(m_graphicElement.m_container, m_graphicElement, parentForm, e);
                    }
                }
            }
        }

        if (actionScriptAnimation != null)
        {
            // ActionScript's result replaces any earlier one as the final return value.
            hasConsumedKeyEvent = actionScriptAnimation.OnKeyUp(m_graphicElement.m_container, m_graphicElement, parentForm, e);
        }

        return hasConsumedKeyEvent;
    }

   
}
}
