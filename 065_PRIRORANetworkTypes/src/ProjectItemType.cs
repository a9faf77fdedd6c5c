using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The project item type
    /// </summary>
    [Serializable]
    public enum ProjectItemType
    {
        //  To simplify clients, the types are ordered as per how they appear on the screen
        // Flags: Item Type:  Permanent Indexing SOAK? PC Side? Link Type? Has Index?  Expandable?  Deletable?
        PermanentNonIndexing = 0,   //    Permanent     N             N          N       LOCAL     N          N            Y
        PermanentIndexing = 1,      //    Permanent     Y             Y          N       LOCAL     N          N            Y,
        /// <summary>
        /// The order also matches the on-screen order, so new types must go where they appear on
        /// screen.
        /// </summary>
        TemporaryIndexed = 2,       //   Temporary     Y             Y          Y       DB        Y          
    }
}
