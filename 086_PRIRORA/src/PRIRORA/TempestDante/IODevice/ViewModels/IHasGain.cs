using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels whose gain the focus views step and type in.
    /// </summary>
    public interface IHasGain
    {
        ISelectableRealValue CurrentGain { get; }

        RealValueViewModel RealValVm { get; }
    }
}
