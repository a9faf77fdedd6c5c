#region Using

using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

#endregion

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Base device driver for DSB analogue input channels with compensated gain controls
    /// </summary>
    internal abstract partial class ActionConverter<TEnum> : AudioInputChannel<TEnum>, ITransmittedChannel
        where TEnum : struct
    {
        #region Construction and Destruction

        /// <summary>
        /// Initialises a new instance of the <see cref="ActionConverter{TEnum}"/> class.
        /// </summary>
        /// <param name="slot">The slot on which the device is implemented.</param>
        /// <param name="indexInSlot">The index of the device within the <paramref name="slot"/>.</param>
        protected ActionConverter(Slot slot, int indexInSlot)
            : this(slot, indexInSlot, false)
        {
        } // end constructor	

        #endregion

        #region Properties

        /// <summary>
        /// Gets this devices <see cref="DomainId"/> for Dante ownership purposes.
        /// </summary>
        /// <value>The enum value whose value is the Dante ownership domain ID.</value>
        public sealed override DomainId? OwnershipDomainId
        {
            // Always the analogue input domain, whatever the derived channel type, because the
            // property is sealed here.
            get { return DomainId.AnalogueIn; }
        } // end property

        #endregion
    } // end class
} // end namespace
