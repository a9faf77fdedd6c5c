/*
 * Three save modes: save all data, save only changed data, or copy.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum SaveRequestDataMode
    {
        SaveData,
        SaveOnlyChangedData,
        CopyData
    }
}
