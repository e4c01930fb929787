using System;
using ElleLix.Core;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Access to plant model objects, attributes and reference resolution in the configuration
    /// database.
    /// </summary>
    public interface IaaGalaxyConfiguration
    {
        /// <summary>
        /// Exposed as object so callers need not depend on the concrete configuration type.
        /// </summary>
        object GalaxyConfiguration
        {
            get;
        }
        
        #region ElleLix.GR Specific

        /// <summary>
        /// Gets the GObject Info given the ObjectID
        /// </summary>
        /// <param name="objectID"></param>
        /// <returns></returns>
        IGObjectInfo GetGObjectInfoFromID(ref int objectID);

        /// <summary>
        /// Gets the GObjectInfo given the object's name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nSpace"></param>
        /// <returns></returns>
        IGObjectInfo GetGObjectInfoFromName(string name, Namespace nSpace);

        #endregion

        #region IGalaxyConfigurationItem

        /// <summary>
        /// Gets the value of the attribute with the specified handle.
        /// </summary>
        /// <param name="ObjectIdToRetrieve"></param>
        /// <param name="eCodeModule"></param>
        /// <param name="ppgObject"></param>
        /// <param name="status"></param>
        /// <param name="statusMessage"></param>
        /// <param name="ePackageProperty"></param>
        void GetObject(int ObjectIdToRetrieve, // ID of the GObject retrieve. 
            ECODEMODULES eCodeModule, // Name of the code
                                    // module.
            out Object ppgObject, // On return this will contain the 
                                    // object reference on 
            out ERRORCODE status, // Return code.
            out String statusMessage, // On return contains the error 
                                    // description.
            EPACKAGEPROP ePackageProperty);// When this object is used with
                                    // the package system

        #endregion

        #region ReferenceResolver

        /// <summary>
        /// Resolves a variable reference strings used
        /// in attribute expressions.
        /// </summary>
        /// <param name="referenceString">The reference string to resolve.</param>
        /// <param name="contextString">The context in which to resolve the reference string.</param>
        /// <returns></returns>
        IMxReference ResolveReference(string referenceString,
            string contextString);

     
        #endregion

        #region DO_NOT_USE_Until_Rev2

        /// <summary>
        /// Returned as object; callers cast it to the monitor interface they expect.
        /// </summary>
        object GetVisualElementMonitor();
        /// <summary>
        /// Raw stored data keyed by a data type string; the layout is up to each data type's owner.
        /// </summary>
        byte[] GetGalaxyData(string dataType);
        
        /// <summary>
        /// Writes the data stored under this data type; the pair with GetGalaxyData uses the same
        /// key.
        /// </summary>
        void SetGalaxyData(string dataType, byte[] data);

        /// <summary>
        /// Stores graphic data and also places it under the given file name for distribution.
        /// </summary>
        void SetGraphicDataAndDistributeToGDR(string DataType, byte[] data, string FileNameInGDR);
        #endregion
    }
}
