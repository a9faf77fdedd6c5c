namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Base class for metadata used when dealing with legacy files
    /// </summary>
    public abstract class UpgradeDowngradeMetadata
    {
    }
}
