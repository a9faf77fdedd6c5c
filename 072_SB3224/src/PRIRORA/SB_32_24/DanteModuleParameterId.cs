using PRIRORA.WelveZo;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of a Dante module.
    /// </summary>
    public enum DanteModuleParameterId
    {
        [ParameterId(ParameterId.NetworkSwitchLinkEnable)]
        Switch
    }
}
