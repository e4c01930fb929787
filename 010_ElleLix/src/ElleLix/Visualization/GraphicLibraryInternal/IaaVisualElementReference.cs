/*
 * Describes a reference to a visual element through settable context object, id, name and type,
 * plus its reference string and an object form; IaaGalaxyGraphics creates these and takes them for
 * data, description and circular-embed queries.
 */
using System;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Reference to a visual element
    /// </summary>
    public interface IaaVisualElementReference
    {

        #region Public Members

        string ContextObject
        {
            get;
            set;
        }

        int Id
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Type
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the visual element reference.
        /// </summary>
        /// <returns></returns>
        string GetVisualElementReferenceString();

        #endregion

        #region Public Properties
        object VisualElementReference { get;}
        #endregion
    }
}
