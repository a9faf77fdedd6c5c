/*
 * Builds a fixed list of channel-switch inputs, each holding one LED switch, and exposes it
 * read-only under the "Inputs" component name. The container creates every input in its
 * constructor and registers each one as its own child, so the list never grows or shrinks after
 * construction.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class ChannelSwitchesViewModel : ContainerViewModel, IChannelSwitchesVm
    {
        /// <summary>
        /// Backing field for Inputs, set once by the constructor.
        /// </summary>
        private ReadOnlyObservableCollection<IChannelSwitchVm> _enableds;
        
        public ChannelSwitchesViewModel(int inputCount = 0)
        {
            // Indexes run from 1 to inputCount, so 3 gives inputs 1, 2 and 3, and 0 gives an empty
            // list. Because the editable collection stays local, callers can only reach the
            // read-only wrapper.
            var inputs = new ObservableCollection<IChannelSwitchVm>(Enumerable
                .Range(1, inputCount)
                .Select(windowID => new ChannelSwitchInputViewModel {Index = windowID}));

            Inputs = new ReadOnlyObservableCollection<IChannelSwitchVm>(inputs);
            
            // The cast cannot fail, because every element was created as
            // ChannelSwitchInputViewModel just above.
            AddChildren(inputs.Cast<ChannelSwitchInputViewModel>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelSwitchVm> Inputs
        {
            get => _enableds;
            private set => _enableds = value;
        }
    }

    [ScopeNamePrefix("ChannelSwitchInput.")]
    public class ChannelSwitchInputViewModel : ContainerViewModel, IChannelSwitchVm
    {
        private int _index;
        private LedSwitchAssignerControlViewModel _enabled;

        /// <summary>
        /// Enabled is created here, before the object initializer in the parent sets Index.
        /// </summary>
        public ChannelSwitchInputViewModel()
        {
            AddChildren(
                Enabled = new LedSwitchAssignerControlViewModel()
            );
        }

        [ScopeIndexSpecifierProperty]
        public int Index
        {
            get => _index;
            set => _index = value;
        }

        [ChannelSwitchInputControl("Enabled", ChannelSwitchInputParameterId.SourceSelect)]
        public LedSwitchAssignerControlViewModel Enabled
        {
            get => _enabled;
            private set => _enabled = value;
        }
    }
}
