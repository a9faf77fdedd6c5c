namespace Diagnostics
{
    /// <summary>
    /// Callback method for the loading of a profile.
    /// </summary>
    internal delegate bool ProfileLoadCallback(NodeType profile);
}
