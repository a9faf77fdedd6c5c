/*
 * Chooses how a save request treats data, with explicit values 0 to 2.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The SaveRequestdataMode
    /// </summary>
    [Serializable]
    public enum SaveRequestDataMode
    {
        SaveData = 0,
        SaveOnlyChangedData = 1,
        CopyData = 2,
    }
}
