/*
 * Abstract base for the box's input channels. Each channel passes its base a source-style audio
 * domains builder with width 1 for its slot and index. Every subclass reports the analogue input
 * channel ownership domain.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{

    internal abstract partial class FormSet<TParameterId> : AudioInputChannel<TParameterId>, ITransmittedChannel
        where TParameterId : struct
    {
        /// <summary>
        /// Forwards false as the compensated flag.
        /// </summary>
        protected FormSet(Slot slot, int channelIndex)
            : this(slot, channelIndex, false)
        {
        }

        /// <summary>
        /// An input channel of the box; compensated channels pass true.
        /// </summary>
        protected FormSet(Slot slot, int channelIndex, bool compensated)
            : base(new AudioChannelDomainsBuilder(slot, channelIndex, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source))
        {
        }

        /// <summary>
        /// Sealed, so no subclass can report a different ownership domain.
        /// </summary>
        public sealed override DomainId? OwnershipDomainId
        {
            get
            {
                return DomainId.AnalogueInputChannel;
            }
        }
    }
}
