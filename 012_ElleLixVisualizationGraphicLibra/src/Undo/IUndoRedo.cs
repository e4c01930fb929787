namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Handed with a client control's property change (WKCCPropertyChangingEventHandler) to the
    /// editor that records it; the library itself calls nothing on it.
    /// </summary>
    public interface IUndoRedo
    {
    }
}
