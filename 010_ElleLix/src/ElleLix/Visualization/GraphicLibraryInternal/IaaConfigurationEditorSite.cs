using System;
using ElleLix.Core;


namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Lets a configuration editor resolve attribute names or references to integer cookies, then
    /// read attribute properties by cookie.
    /// </summary>
    public interface IaaConfigurationEditorSite
    {
        /// <summary>
        /// Retrieves the attribute cookie.
        /// </summary>
        /// <param name="attributeFullName">The full name of the attribute.</param>
        /// <returns></returns>
        int GetAttributeCookie(string attributeFullName);

        /// <summary>
        /// Gets the value of the attribute with the specified cookie value.
        /// gets all of the attributes attributes like locked quality status, and access level
        /// </summary> 
        /// <param name="attributeCookie">The attribute cookie.</param>
        /// <param name="sPropertyID">The ID of the attributes property.</param>
        /// <param name="pMxValue">On return the MxValue object will contain the desired data.</param>
        void GetAttribute(int attributeCookie, // Attribute cookie.
            short sPropertyID,                  // Attribute property ID.
            IMxValue pMxValue);                 // Returns data.
                                                // The MxValue object contains the 
                                                // attribute data.

        /// <summary>
        ///  Gets a unique cookie based on MxReference structure
        /// </summary>
        int GetCookieWithMxReference( IMxReference pMxReference );

    }
  
}
