namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>Receives a provider's value changes; userData is the value given to Subscribe.</summary>
    public interface IDataChangeCallback
    {
        void OnDataChange(int userData, aaVTQ vtq, ref aaDataStatus status, string description);
    }
}
