namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Custom attribute that is attached to the elements declaration to
    /// use the localized string resources instead of the hard coded strings
    /// assigned to the description attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class aaLocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Whether DescriptionValue already holds the looked-up text; the lookup happens only once.
        /// </summary>
        private bool m_localized = false;
        private string m_descriptionStringID = string.Empty;

        /// <summary>
        /// Description attribute.
        /// </summary>
        /// <param name="messageIdentifier">String that defines which string
        /// from the string resources.</param>
        public aaLocalizedDescriptionAttribute(string messageIdentifier)
            : base(messageIdentifier)
     	{
            // Save the current description to return it if there are no 
            // matching string resources.
            m_localized = false;
            // Kept separately because DescriptionValue is overwritten on first access, while this
            // still returns the resource key.
            m_descriptionStringID = messageIdentifier;
     	}
 
        /// <summary>
        /// Returns the localized version of the attribute's description.
        /// </summary>
        public override string Description
        {
            get
        	{  
                // Call aaGraphicLibraryResource.GetString to get the
                // localized string in the current culture.
                if (!m_localized)
                {
                    // The text is resolved in the culture current at first access and then cached,
                    // so later culture changes are not reflected.
                    m_localized = true;
                    
                    this.DescriptionValue = 
                        aaGraphicLibraryResource.GetString(DescriptionValue);
                }
        		
        		return base.Description;
            }
        }
        
        /// <summary>
        /// Returns the name of the string resource for the description.
        /// </summary>
        public string DescriptionStringID
        {
           get
            { 
                return m_descriptionStringID;
            }
        }
    }
}
