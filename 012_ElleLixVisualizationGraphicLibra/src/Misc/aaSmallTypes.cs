using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A GUID in the layout of the older binary format: 4-byte, two 2-byte fields and 8 bytes.
    /// </summary>
    public struct VBGUID
    {
        public int Data1;
        public short Data2;
        public short Data3;
        public byte[] Data4;
    }

    /// <summary>
    /// Carries the new attribute connection status of a display (AttributeConnectionStatusEvent).
    /// </summary>
    public class ACStatusEventArgs : EventArgs
    {
        private bool m_connectionStatus;

        public ACStatusEventArgs(bool connectionStatus)
        {
            m_connectionStatus = connectionStatus;
        }

        public bool ConnectionStatus
        {
            get { return m_connectionStatus; }
        }
    }

    /// <summary>
    /// Asks a grid's text area whether one cell may be edited (EnableCellEventHandler); the
    /// handler sets EnableValue.
    /// </summary>
    public class DataGridEnableEventArgs : EventArgs
    {
        private int m_column;
        private int m_row;
        private bool m_enableValue;

        public DataGridEnableEventArgs(int row, int column, bool enableValue)
        {
            m_row = row;
            m_column = column;
            m_enableValue = enableValue;
        }

        public int Column
        {
            get { return m_column; }
        }

        public int Row
        {
            get { return m_row; }
        }

        public bool EnableValue
        {
            get { return m_enableValue; }
            set { m_enableValue = value; }
        }
    }

    /// <summary>
    /// What the container hands to the host when a user-input link runs (ExecuteUserInputLink).
    /// </summary>
    public class aaUserInputLink
    {
        private aaGraphicElement m_element;

        public aaUserInputLink(aaGraphicElement element)
        {
            m_element = element;
        }

        /// <summary>
        /// The element whose user input is linked.
        /// </summary>
        public aaGraphicElement Element
        {
            get { return m_element; }
        }
    }

    /// <summary>
    /// One changed master graphic, given to elements that embed it (MarkAsPendingOnGraphicMasterChanged).
    /// </summary>
    public class aaGraphicChangeItem
    {
        private string m_graphicName;

        public aaGraphicChangeItem(string graphicName)
        {
            m_graphicName = graphicName;
        }

        public string GraphicName
        {
            get { return m_graphicName; }
        }
    }

    /// <summary>
    /// The engine a registered object draws through (aaIReadyableToRegister); the library
    /// itself creates none.
    /// </summary>
    public class aaGraphicManager
    {
    }

    /// <summary>
    /// A display the host found by name (IGraphicContainerHost.FindDisplayHolder); filled by the host.
    /// </summary>
    public class aaDisplayHolder
    {
        public string DisplayName;
        public aaVisualElementReference VisualElementReference;
    }

    /// <summary>
    /// One runtime property of a control or element, as a property provider lists it.
    /// </summary>
    public class aaControlPropertyInfo
    {
        private PropertyDescriptor m_descriptor;

        public aaControlPropertyInfo(PropertyDescriptor descriptor)
        {
            m_descriptor = descriptor;
        }

        public string Name
        {
            get { return m_descriptor.Name; }
        }

        public Type PropertyType
        {
            get { return m_descriptor.PropertyType; }
        }

        public bool IsBrowsable
        {
            get { return m_descriptor.IsBrowsable; }
        }

        public bool IsReadOnly
        {
            get { return m_descriptor.IsReadOnly; }
        }

        public object GetValue(object component)
        {
            return m_descriptor.GetValue(component);
        }

        public void SetValue(object component, object value)
        {
            m_descriptor.SetValue(component, value);
        }
    }

    /// <summary>
    /// A custom configuration an embedded client control offers, shown as an animation
    /// (aaCustomAnimation). Implemented by the client controls.
    /// </summary>
    public interface ICustomConfigurationData
    {
        string DisplayName { get; }
        string Description { get; }
        bool HasErrors { get; }
        Image SmallIcon { get; }
        Image SmallIcon_Error { get; }
        Image LargeIcon { get; }
        Image LargeIcon_Error { get; }
        ICustomConfigurationControl Control { get; }
    }

    /// <summary>
    /// The editor panel of a custom configuration; implemented by the client controls.
    /// </summary>
    public interface ICustomConfigurationControl
    {
    }

    /// <summary>
    /// The small window that shows a slider's value next to the pointer while it is dragged.
    /// </summary>
    public class aaToolTipWindow : Label
    {
        public aaToolTipWindow()
        {
            AutoSize = true;
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
            Visible = false;
        }

        /// <summary>
        /// Shows the text with its top left at the given point of the host.
        /// </summary>
        public void ShowText(string text, Point location)
        {
            Text = text;
            Location = location;
            Visible = true;
            BringToFront();
        }

        public void HideText()
        {
            Visible = false;
        }
    }
}
