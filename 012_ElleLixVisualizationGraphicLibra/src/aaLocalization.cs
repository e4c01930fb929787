namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Describes if a translation is for an element text or for an animation.
    /// </summary>
    public enum aaTranslationType
    {
        /// <summary>
        /// Translate text for an element.
        /// </summary>
        Element,

        /// <summary>
        /// Translate text for a string animation.
        /// </summary>
        Animation,

        /// <summary>
        /// Static text, the element's own: the same as Element.
        /// </summary>
        Static = Element,

        /// <summary>
        /// Every translation, the element's and its animations'.
        /// </summary>
        All = Animation + 1
    }

    /// <summary>
    /// Specific element types that can be translated
    /// </summary>
    public enum aaTextElementLocalizedTypes : byte
    {
        /// <summary>
        /// A text element's text
        /// </summary>
        Text = 0,

        /// <summary>
        /// A text element's mask
        /// </summary>
        Mask,
    }    
    /// <summary>
    /// Valid Push Button animation localized element types
    /// </summary>
    internal enum aaPushButtonAnimationLocalizedTypes : byte
    {
        /// <summary>
        /// Push button value 1
        /// </summary>
        Value1 = 0,

        /// <summary>
        /// Push button value 2
        /// </summary>
        Value2,
    }

    /// <summary>
    /// Valid Value Display animation localized element types. 
    /// </summary>
    public enum aaValueDisplayAnimationLocalizedTypes : byte
    {
        /// <summary>
        /// Value Display true message
        /// </summary>
        TrueMessage = 0,

        /// <summary>
        /// Value Display false message
        /// </summary>
        FalseMessage = 1
    }

    /// <summary>
    /// User input animation localized element types 
    /// </summary>
    public enum aaUserInputAnimationLocalizedTypes : byte
    {
        /// <summary>
        /// User input true message
        /// </summary>
        TrueMessage = 0,
        
        /// <summary>
        /// User input false message
        /// </summary>
        FalseMessage,

        /// <summary>
        /// User input message
        /// </summary>
        Message,

        /// <summary>
        /// User input true prompt
        /// </summary>
        TruePrompt,

        /// <summary>
        /// User input false prompt
        /// </summary>
        FalsePrompt
    }

    /// <summary>
    /// Show symbol animation localized element types
    /// </summary>
    internal enum aaShowSymbolAnimationLocalizedTypes : byte
    {
        /// <summary>
        /// Show symbol window title
        /// </summary>
        WindowTitle = 0
    }    

    /// <summary>
    /// Tooltip animation localized element types
    /// </summary>
    public enum aaTooltipAnimationLocalizedTypes : byte
    {
        /// <summary>
        /// Tooltip string
        /// </summary>
        TooltipString = 0
    }
}
