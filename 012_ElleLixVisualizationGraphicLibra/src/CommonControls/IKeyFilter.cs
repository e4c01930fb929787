using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// IKeyFilter 
    /// This interface allows the children controls to simulate behaviors of specific keys.
    /// </summary>
    internal interface IKeyFilter
    {   /// <summary>
        /// IsInputKey 
        /// Checks if a specific key event should be handled within WPF.
        /// </summary>
        bool IsInputKey(Keys keydata, Keys modifiers);
    }
}
