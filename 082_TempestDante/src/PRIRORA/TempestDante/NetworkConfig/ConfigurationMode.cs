/*
 * Ways network interfaces may be configured; None is the zero default.
 */
namespace PRIRORA.TempestDante.NetworkConfig
{
    public enum ConfigurationMode
    {
        None,
        CmmDefaults,
        StandardConfigFile,
        ToSpecification
    }
}
