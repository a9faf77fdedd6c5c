/*
 * Exposes a clear-all switch and an AnyAttentionEngaged LED for channel attentions.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasChannelAttentions
    {
        LedSwitchAssignerControlViewModel ClearAllChannelAttentions { get; }

        LedAssignerControlViewModel AnyAttentionEngaged { get; }
    }
}
