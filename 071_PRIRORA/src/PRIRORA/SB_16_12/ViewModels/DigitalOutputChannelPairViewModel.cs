/*
 * Holds two digital output channels as First and Second for DigitalChannelsViewModel's output pair
 * list. Unlike the input pair, it has no child controls, no scope prefix and no Index, and Enabled
 * is fixed at true. The constructor stores both references without checking them for null or
 * registering them as children.
 */
#region using

using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.SB_16_12.ViewModels
{
    public class DigitalOutputChannelPairViewModel : ContainerViewModel, IOutputChannelPairVm, IChannelPairVm
    {
        #region Attributes
        private IChannelVm first;
        private IChannelVm second;
        #endregion

        #region Properties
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
        public DigitalOutputChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            this.First = first;
            this.Second = second;
        }
        #endregion
    }
}
