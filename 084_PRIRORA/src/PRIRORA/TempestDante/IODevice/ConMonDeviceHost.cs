using System;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.UtilsLib;
using DanteFacade;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Utility class for hosts or containers of a <see cref="ConMonDevice"/>.
    /// </summary>
    public abstract class ConMonDeviceHost : DisposableObject
    {
        #region Constructor, factory and destructor

        /// <summary>
        /// Constructs the host; only derived classes may do so.
        /// </summary>
        protected ConMonDeviceHost()
        {
        }

        #endregion

        #region Generate ConMon state

        /// <summary>
        /// Ambiguity is set before IsOnline, so anything reacting to the online change already sees
        /// the matching ambiguity flag.
        /// </summary>
        internal virtual void GenerateConMonState(bool isOnline, bool isOnlineAmbiguous)
        {
            // The property is read once into a local, so the null check and both writes use the
            // same object.
            var conMonDevice = ConMonDevice;

            if (conMonDevice == null)
                return;

            conMonDevice.IsOnlineAmbiguous = isOnlineAmbiguous;
            conMonDevice.IsOnline = isOnline;
        }
        #endregion

        #region public members ...

        /// <summary>
        /// A Dante Driver <see cref="PRIRORA.DanteDotNet.ConMon.ConMonDevice"/> managed by this instance. This
        /// property shall return <see langword="null"/> if <see cref="DeviceImplementsConMonProtocol"/>
        /// is <see langword="false"/>.
        /// </summary>
        public abstract ConMonDevice ConMonDevice { get; }

        /// <summary>
        /// <see langword="true"/> if <see cref="ConMonDevice"/> is exposed
        /// (the container's underlying Dante device advertises ConMon support).
        /// Else <see langword="false"/>.
        /// </summary>
        public abstract bool DeviceImplementsConMonProtocol { get; }

        internal abstract bool BuildConMonDevice(ConMonMessagingGateway conMonMessagingGateway, Client client);

        internal abstract void ComposeConMonDevice();

        /// <summary>
        /// Applies the specified Dante device ID to the ConMon Device subcomponent.
        /// </summary>
        /// <param name="conMonMessagingGateway"/>
        /// <param name="danteDeviceId"/>
        public virtual void ApplyDeviceId(ConMonMessagingGateway conMonMessagingGateway, DeviceId danteDeviceId)
        {
            PriroraAssert.Assert(conMonMessagingGateway != null);
            PriroraAssert.Assert(danteDeviceId != null);

            // Hosts whose device lacks ConMon support ignore the ID. The null check below also
            // covers a device that is not yet exposed.
            if (!DeviceImplementsConMonProtocol)
                return;

            ConMonDevice?.ApplyDeviceId(danteDeviceId);
        }

        /// <summary>
        /// Applies the specified query to the <see cref="ConMonDevice"/>, if there is one.
        /// </summary>
        /// <param name="query">Query to apply to the ConMon device.</param>
        /// <returns>The query's result, or the default value if there is no ConMon device.</returns>
        internal TResult CheckTreeNode<TResult>(Func<ConMonDevice, TResult> query)
        {
            PriroraAssert.Assert(query != null);

            // A null device returns default(TResult): null, zero or false. Callers cannot tell
            // that apart from a real result.
            var conMonDevice = ConMonDevice;

            if (conMonDevice == null)
                return default(TResult);

            return query(conMonDevice);
        }

        #endregion
    }
}
