using System;
using System.Windows.Forms;
using ElleLix.Configuration.GraphicHelper;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Tells the configuration helper, which loads this class by name, which client controls are
    /// well known: those deriving from a control that one of this library's own elements hosts.
    /// The toolbox info is the name of that element type.
    /// </summary>
    public class aaWKCCHelper : IWKCCHelper
    {
        private static readonly Type[] s_hostedControls = { typeof(CheckBox), typeof(TextBox), typeof(ComboBox), typeof(ListBox), typeof(MonthCalendar), typeof(DateTimePicker) };
        private static readonly aaGraphicElementType[] s_elementTypes = { aaGraphicElementType.CheckBox, aaGraphicElementType.Editbox, aaGraphicElementType.ComboBox, aaGraphicElementType.ListBox, aaGraphicElementType.Calendar, aaGraphicElementType.DateTimePicker };

        public bool IsWellKnownControl(Type typeClientControl, out string toolboxInfo)
        {
            toolboxInfo = null;
            for (int i = 0; i < s_hostedControls.Length; i++)
            {
                if (typeClientControl != null && s_hostedControls[i].IsAssignableFrom(typeClientControl))
                {
                    toolboxInfo = s_elementTypes[i].ToString();
                    return true;
                }
            }
            return false;
        }
    }
}
