/*
 * Groups two consecutive digital input channels into a pair under the "DigitalInputPair." scope
 * prefix, with Index as its scope index. The pair's only child control is SrcInput, bound to the
 * channel-switch LocalOwnership parameter. First and Second are plain references to channels that
 * DigitalChannelsViewModel has already registered as its own children, and Enabled is fixed at
 * true.
 */
#region using

using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.SB_16_12.ViewModels
{
    [ScopeNamePrefix("DigitalInputPair.")]
    public class DigitalInputChannelPairViewModel : ContainerViewModel, IInputChannelPairVm, IChannelPairVm
    {
        #region Attributes
        private LedSwitchAssignerControlViewModel srcInput;
        private IChannelVm first;
        private IChannelVm second;
        #endregion

        #region Properties
        /// <summary>
        /// Set after construction by DigitalChannelsViewModel, 1-based: pair 2 covers channels 3
        /// and 4.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Index { get; set; }

        [ChannelSwitchInputControl("SrcInput", ChannelSwitchInputParameterId.LocalOwnership)]
        public LedSwitchAssignerControlViewModel SrcInput
        {
            get
            {
                return this.srcInput;
            }
            private set
            {
                this.srcInput = value;
            }
        }

        public IChannelVm First
        {
            get
            {
                return this.first;
            }
            private set
            {
                this.first = value;
            }
        }

        public IChannelVm Second
        {
            get
            {
                return this.second;
            }
            private set
            {
                this.second = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Neither channel is checked for null or registered as a child here.
        /// </summary>
        public DigitalInputChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            AddChildren(this.SrcInput = new LedSwitchAssignerControlViewModel());

            this.First = first;
            this.Second = second;
        }
        #endregion
    }
}
