/*
 * Resolves the thumbnail creator type once, by loading a library by its strong name in the
 * constructor, and creates a new instance of it on each CreateInstance call.
 */
#region Using directives

using System;
using System.Reflection;

#endregion

namespace ElleLix.Configuration.GraphicHelper
{
    public class aaThumbnailCreatorFactory
    {
        Type m_typeThumbnailCreator;

        public aaThumbnailCreatorFactory()
        {
            Assembly asm = Assembly.Load("ElleLix.Visualization.GraphicLibrary,Version=3.0.0.0,Culture=neutral,PublicKeyToken=23106a86e706d0ae");
            m_typeThumbnailCreator = asm.GetType("ElleLix.Visualization.GraphicLibrary.aaThumbnailCreator");
        }

        public IThumbnailCreator CreateInstance()
        {
            // Returns null if the created object does not implement IThumbnailCreator.
            return Activator.CreateInstance(m_typeThumbnailCreator) as IThumbnailCreator;
        }
    }
}
