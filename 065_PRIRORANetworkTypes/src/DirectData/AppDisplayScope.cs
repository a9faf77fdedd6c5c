/*
 * Enumerates two display scopes: every display, or the front panel only.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum AppDisplayScope
    {
        All,
        FrontPanelOnly
    }
}
