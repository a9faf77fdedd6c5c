/*
 * Contract for saving to and loading from a file-system path, plus a details string.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public interface IProjectFile
    {
        void SaveToFileSystem(string path);
        void LoadFromFileSystem(string path);
        string ItemDetails();
    }
}
