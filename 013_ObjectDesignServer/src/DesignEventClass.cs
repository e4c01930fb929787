using Microsoft.VisualBasic;
using ObjectDesignServerInterop;

namespace ObjectDesignServer
{
    /// <summary>
    /// Raises the design events of __DesignEvent to the host. While EventsEnabled is false the
    /// object events are held back; errors always reach the host.
    /// </summary>
    public class DesignEventClass
    {
        public enum ErrorTypeEnum
        {
            Info,
            Error_Renamed
        }

        public event __DesignEvent_ObjDefinitionAddedEventHandler ObjDefinitionAdded;
        public event __DesignEvent_ObjDefinitionModifiedEventHandler ObjDefinitionModified;
        public event __DesignEvent_AttrInstanceAddedEventHandler AttrInstanceAdded;
        public event __DesignEvent_ErrorEventHandler Error;

        public bool EventsEnabled { get; set; } = true;

        /// <summary>
        /// Hands the message to the host, whose reply comes back in Result. The Error event carries
        /// only the message and the Buttons flags, so ErrorType is not passed on.
        /// </summary>
        public void DesignServerError(string Message, ref MsgBoxResult Result, MsgBoxStyle Buttons, ErrorTypeEnum ErrorType)
        {
            short Reply = (short)Result;
            Error?.Invoke(Message, ref Reply, (short)Buttons);
            Result = (MsgBoxResult)Reply;
        }

        /// <summary>Marks the top-level definition as changed.</summary>
        public void SetDirty()
        {
            ObjectDesign.TopLevelObject?.SetUnsavedChanges(true);
        }

        public void ObjectDefinitionAdded(ObjectDefinition Definition)
        {
            if (EventsEnabled) ObjDefinitionAdded?.Invoke(Definition);
        }

        public void ObjectDefinitionModified(ObjectDefinition Definition)
        {
            if (EventsEnabled) ObjDefinitionModified?.Invoke(Definition);
        }

        public void AttributeInstanceAdded(AttributeInstance Instance)
        {
            if (EventsEnabled) AttrInstanceAdded?.Invoke(Instance);
        }
    }
}
