/*
 * Contract for one named project item. Its versioned data is captured into and restored from a
 * ProjectItemMemento, and it has an unsaved-data flag, clearing and load waiting.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public interface IProjectItem
    {
        string Name();
        string FileName();
        int DataMajorVersion();
        int DataMinorVersion();
        bool UnsavedData();
        void ClearUnsavedDataFlag();
        void Save(out ProjectItemMemento itemMemento);
        void Load(ProjectItemMemento itemMemento);
        void WaitForLoadCompletion();
        void Clear();
        bool CheckValidDataVersion(int dataMajorVer);
    }
}
