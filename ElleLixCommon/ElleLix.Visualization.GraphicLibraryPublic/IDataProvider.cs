using System;

namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>
    /// A data provider plug-in: the graphic library subscribes references through it and reads
    /// and writes their values by the handle it returns (-1 when the subscribe fails).
    /// </summary>
    public interface IDataProvider : IDisposable
    {
        void Initialize(IDataChangeCallback dataChangeCallback, IDataCreator dataCreator, bool readOnly);
        void Subscribe(string reference, string context, int userData, out int refHandle);
        void Unsubscribe(int refHandle);
        void Activate(int refHandle);
        void Suspend(int refHandle);
        void SetValue(int refHandle, aaVTQ vtq, int arrayIndex, ref Guid userId, ref Guid verifierId,
            ISetDataResultsCallback callback, bool isUserVerified, out aaSetDataResult result);
        void GetValue(int refHandle, out aaVTQ vtq, out aaDataStatus status, out string description);
    }
}
