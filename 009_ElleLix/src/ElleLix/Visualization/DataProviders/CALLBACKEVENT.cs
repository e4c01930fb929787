namespace ElleLix.Visualization.DataProviders
{
    /// <summary>
    /// The event codes the CAL client library passes to the connection callback. Where an event
    /// has a name in CALEventType it keeps that code.
    /// </summary>
    public enum CALLBACKEVENT
    {
        CAL_DISCONNECT = CALEventType.DISCONNECTED,
        CAL_CONNECT = CALEventType.CONNECTED,
        CAL_DATACHANGE = CALEventType.DATA,
        CAL_NAKADVISE = CALEventType.ADVNAK,
        CAL_SETDATARESULT = CALEventType.WRITEACK,
        CAL_SETDATAERROR = CALEventType.WRITENAK,
        CAL_REQUESTOK = CALEventType.REQACK,
        CAL_BADPOKE = 13,
        CAL_INVALIDITEM = 14,
        CAL_DELETEITEM = 15,
        CAL_WRONGSOFTWARE = 17
    }
}
