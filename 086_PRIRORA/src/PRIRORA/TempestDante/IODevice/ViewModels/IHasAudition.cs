/*
 * Marks a view model that exposes an Audition LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasAudition
    {
        LedSwitchAssignerControlViewModel Audition { get; }
    }
}
