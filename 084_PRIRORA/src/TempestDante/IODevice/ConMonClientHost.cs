/*
 * Holds the ConMon client and messaging gateway for the process and publishes both through the
 * environment's service registry. The gateway and monitoring configurator are created in the
 * constructor. Once MEF has filled the environment import, the gateway is registered; the client
 * is registered later, when it is handed over through IConMonClientUser. SubscribesEachDevice
 * tells the integrator whether each device needs its own subscription.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    [Export(typeof (IConMonClientUser))]
    internal sealed class ConMonClientHost : IPartImportsSatisfiedNotification, IConMonClientUser
    {
        #region MEF Imports

        /// <summary>
        /// Field import, filled by MEF after construction, so it is still null inside the
        /// constructor.
        /// </summary>
        [Import]
        private IEnvironment environment;

        #endregion

        #region Instance variables

        private readonly PriroraConMonMessagingGateway messagingGateway;

        #endregion // Instance variables

        #region Constructor & Destructor

        private ConMonClientHost()
        {
            messagingGateway = new PriroraConMonMessagingGateway();
            deviceMonitoringConfigurator = new DeviceMonitoringConfigurator();
        }

        #endregion // Constructor & Destructor

        #region Instance methods

        /// <summary>
        /// Null until SetConMonClient has been called.
        /// </summary>
        public Client ConMonClient {
            get { return conMonClient; }
            private set { conMonClient = value; }
        }

       /// <summary>
       /// Each device is subscribed only while this process is not the heavyweight controller
       /// (which subscribes all devices at once).
       /// </summary>
       public bool SubscribesEachDevice { get { return !deviceMonitoringConfigurator.IsHeavyweightController; } }


        public PriroraConMonMessagingGateway MessagingGateway {
            get {
                var result = messagingGateway;
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public IEnvironment Environment
        {
            get {
                var result = environment;
                PriroraAssert.Assert(result != null);
                return result;
            }
        }
        #endregion // Instance methods

        #region Instance variables

        private Client conMonClient;

        private readonly DeviceMonitoringConfigurator deviceMonitoringConfigurator;
        #endregion //Instance variables

        #region IPartImportsSatisfiedNotification members

        public void OnImportsSatisfied()
        {
            // Runs after imports are satisfied, the earliest point at which Environment is
            // available.
            Environment.Services.Register(MessagingGateway);
        }
        #endregion // IPartImportsSatisfiedNotification members

        #region IConMonClientUser members

        void IConMonClientUser.SetConMonClient(Client client)
        {
            // The client is stored before it is forwarded, so the configurator, when it also
            // implements IConMonClientUser, receives the same instance; a configurator that does
            // not implement it is skipped by the null-conditional call.
            ConMonClient = client;
            (deviceMonitoringConfigurator as IConMonClientUser)?.SetConMonClient(ConMonClient);
            Environment.Services.Register(client);
        }
    

        #endregion // IConMonClientUser members
    }
}
