namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Input a function gives itself when its control is touched while automation snap mode is
    /// active: the function's automation record enters replay. Carries no value.
    /// </summary>
    public class AutomationReplayValueEventArgs : ValueEventArgs
    {
    }

    /// <summary>
    /// Input a function gives itself when its control is released while write-on-touch is
    /// active: the function's automation record enters write. Carries no value.
    /// </summary>
    public class AutomationWriteValueEventArgs : ValueEventArgs
    {
    }
}
