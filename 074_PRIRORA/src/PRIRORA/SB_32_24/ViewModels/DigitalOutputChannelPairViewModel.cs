/*
 * Groups two output channel view models as a pair with no child controls and no switch mapping.
 * Enabled is always true, and First and Second are only stored references.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using UIFramework.Assigner;
    using TempestDante.IODevice.ViewModels;

    public class DigitalOutputChannelPairViewModel : ContainerViewModel, IOutputChannelPairVm, IChannelPairVm
    {
        public DigitalOutputChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            First = first;
            Second = second;
        }

        //-------------------------------------------------------------------//
        public bool Enabled => true;

        public IChannelVm First { get; private set; }

        public IChannelVm Second { get; private set; }
    }
}
