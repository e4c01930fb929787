using System;
using System.Text;

using System.Resources;
using System.Reflection;

using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing;
using System.IO;

using System.Windows.Forms;

using ElleLix.Visualization.GraphicLibrary;
using ElleLix.MessageExchange;


namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Utility class that loads graphic resources locally
    /// </summary>
    internal sealed class aaGraphicLibraryResource
    {
        /// <summary>
        /// Disable this class' instantiate by declaring this class sealed and declaring the ctor
        /// to be private.
        /// </summary>
        private aaGraphicLibraryResource()
        {
        }

        /// <summary>
        /// Resources here are looked up by full manifest name; the requested name is appended after
        /// a dot.
        /// </summary>
        private const string LocaleIndependentImageResourceName = @"ElleLix.Visualization.GraphicLibrary.Resources.LocaleIndependentImages";
        private const string LocaleDependentImageResourceName = @"ElleLix.Visualization.GraphicLibrary.Resources.LocaleDependentImages.LocaleDependentImages";
        private const string StringResourceName = @"ElleLix.Visualization.GraphicLibrary.Resources.Strings";
        /// <summary>
        /// Both managers are created on first use and then kept for the life of the process.
        /// </summary>
        private static ResourceManager m_localeDependentImageResourceManager = null;
        private static ResourceManager m_stringResourceManager = null;

        /// <summary>
        /// Get a single image from within the current resource assembly.  For Scripting.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        internal static Image GetLocaleIndependentImage(string resourceName)
        {
            Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(LocaleIndependentImageResourceName + "." + resourceName);

            if (resourceStream != null)
            {
                // The stream stays open because a Bitmap built from a stream needs it for as long
                // as the image is used.
                return new Bitmap(resourceStream);
            }
            return null;
        }

        /// <summary>
        /// Get a single image from within the current resource assembly.  For Scripting. The LocaleDependentImage could still be locale independent. 
        /// This API checks the current cultural info and return accordingly.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        internal static Image GetLocaleDependentImage(string resourceName)
        {
            //Create a locale dependent resource manager when a locale dependent bitmap/icon is requested
            if (m_localeDependentImageResourceManager == null)
            {
                CreateLocaleDependentImageResourceManager();
            }

            if (m_localeDependentImageResourceManager != null)
            {
                // The manager picks the resource for the current UI culture and falls back to the
                // neutral one.
                return (m_localeDependentImageResourceManager.GetObject(resourceName) as Image);
            }
            return null;
        }

        /// <summary>
        /// For Scripting.  Returns an image list from within the current resource assembly.
        /// </summary>
        /// <returns></returns>
        internal static ImageList GetLocaleIndependentImageList(int imageWidth, int imageHeight, String resourceName)
        {
            // The list is built before the image is read; when the image is missing it is dropped
            // and null is returned.
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(imageWidth, imageHeight);

            Image failImage = null; //image to use if fail to load image sources

            imageList.ColorDepth = ColorDepth.Depth32Bit;

            failImage = GetLocaleIndependentImage(resourceName);

            if (failImage != null)
            {
                // AddStrip cuts the image into pieces of the set size; a 64 by 16 image with a 16
                // by 16 size gives four images.
                imageList.Images.AddStrip(failImage);
                return imageList;
            }

            return null;
        }

        /// <summary>
        /// For Scripting.  Returns a locale-dependent image list from within the current resource assembly - culture info
        /// is determined at run-time.
        /// </summary>
        /// <returns></returns>
        internal static ImageList GetLocaleDependentImageList(int imageWidth, int imageHeight, String resourceName)
        {
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(imageWidth, imageHeight);

            Image failImage = null; //image to use if fail to load image sources

            imageList.ColorDepth = ColorDepth.Depth32Bit;

            failImage = GetLocaleDependentImage(resourceName);

            if (failImage != null)
            {
                imageList.Images.AddStrip(failImage);
                return imageList;
            }

            return null;
        }

        /// <summary>
        /// Create a ResourceManager for the LocaleDependentImage.resx located in 
        /// .\Resources\LocaleDependentImages folder.
        /// </summary>
        private static void CreateLocaleDependentImageResourceManager()
        {
            // Double-checked locking: the outer check avoids the lock once the manager exists, the
            // inner one stops two threads creating it.
            lock (typeof(aaGraphicLibraryResource))
            {
                if (m_localeDependentImageResourceManager == null)
                {
                    m_localeDependentImageResourceManager = new System.Resources.ResourceManager(LocaleDependentImageResourceName, System.Reflection.Assembly.GetExecutingAssembly());
                }
            }
        }

        /// <summary>
        /// Get an icon from within the current assembly
        /// </summary>
        internal static Icon GetLocaleIndependentIcon(String resourceName)
        {
            Icon icon = null;

            Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(LocaleIndependentImageResourceName + "." + resourceName);
            if (resourceStream != null)
            {
                icon = new Icon(resourceStream);
                // The stream can be closed because the icon has already read what it needs.
                resourceStream.Close();
            }
            return icon;
        }

        /// <summary>
        /// Get an icon from within the current assembly. The icon could still be locale independent.
        /// This API checks the current cultural info and return accordingly.
        /// </summary>
        internal static Icon GetLocaleDependentIcon(String resourceName)
        {
            //Create a locale dependent resource manager when a locale dependent bitmap/icon is requested. 
            //Pass in culture info to select icon appropriately at runtime.
            if (m_localeDependentImageResourceManager == null)
            {
                CreateLocaleDependentImageResourceManager();
            }

            if (m_localeDependentImageResourceManager != null)
            {
                return (m_localeDependentImageResourceManager.GetObject(resourceName) as Icon);

            }
            return null;
        }

        /// <summary>
        /// Get a cursor from within the current resource assembly.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        internal static Cursor GetLocaleIndependentCursor(String resourceName)
        {
            Cursor cursor = null;

            Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(LocaleIndependentImageResourceName + "." + resourceName);
            if (resourceStream != null)
            {
                cursor = new Cursor(resourceStream);
                // The cursor is built from the stream first, so the stream is only closed
                // afterwards.
                resourceStream.Close();
            }
            return cursor;
        }

        /// <summary>
        /// Get a locale dependent cursor from within the current resource assembly. The cursor could still be locale independent.
        /// This API checks the current cultural info and return accordingly.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        internal static Cursor GetLocaleDependentCursor(String resourceName)
        {
            //Create a locale dependent resource manager when a locale dependent bitmap/icon is requested. 
            //Pass in culture info to select icon appropriately at runtime.
            if (m_localeDependentImageResourceManager == null)
            {
                CreateLocaleDependentImageResourceManager();
            }

            if (m_localeDependentImageResourceManager != null)
            {
                return (m_localeDependentImageResourceManager.GetObject(resourceName) as Cursor);
            }
            return null;
        }

        /// <summary>
        /// Retrieves a string based on the id passed from ResourceManager.  
        /// </summary>
        internal static string GetString(string id)
        {
            if (m_stringResourceManager == null)
            {
                CreateStringResourceManager();
            }

            if (m_stringResourceManager != null)
            {
                string localizedResourceString = m_stringResourceManager.GetString(id);

                // A missing id gives an empty string, never null.
                if (localizedResourceString != null)
                {
                    return localizedResourceString;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Create string ResourceManager
        /// </summary>
        static void CreateStringResourceManager()
        {
            // Same double-checked locking as the image manager, guarding against two creations at
            // once.
            lock (typeof(aaGraphicLibraryResource))
            {
                if (m_stringResourceManager == null)
                {
                    m_stringResourceManager = new System.Resources.ResourceManager(StringResourceName, System.Reflection.Assembly.GetExecutingAssembly());
                }
            }
        }


    }
}
