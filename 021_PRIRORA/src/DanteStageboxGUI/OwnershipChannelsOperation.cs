#region using


#endregion

namespace DanteStageboxGUI
{
    /// <summary>
    /// Values are set explicitly, so reordering the members keeps each one's number.
    /// </summary>
    internal enum OwnershipChannelsOperation
    {
        // No actions allowed but all output Dante network channels are owned by this device
        OwnAll = 0,

        // Allow actions & all output Dante network channels are owned by this device
        TakeAll = 1,

        // Allow actions & all current non-owned output Dante network channels are cleared so that can be owned by this device
        ReleaseAll = 2
    }
}
