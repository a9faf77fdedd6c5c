/*
 * Shared MEF part that owns two ConMon messaging gateways and a DirectoryLayout. Once composition
 * has filled the environment field, it registers both gateways in the environment's services. When
 * it is given a client through IconInfo, it stores the client, passes it to the layout and
 * registers it too.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IconInfo))]
    internal sealed class PaneQueue : IPartImportsSatisfiedNotification, IconInfo
    {
        [Import] private IEnvironment environment;
        private readonly PriroraConMonMessagingGateway priroraConMonMessagingGateway;
        private readonly RedNetConMonMessagingGateway redNetConMonMessagingGateway;
        private readonly DirectoryLayout windowLifeTime;
        private Client conMonClient;
 
        private PaneQueue()
        {
            priroraConMonMessagingGateway = new PriroraConMonMessagingGateway();
            redNetConMonMessagingGateway = new RedNetConMonMessagingGateway();
            windowLifeTime = new DirectoryLayout();
        }

        public Client ConMonClient
        {
            get => conMonClient;
            private set => conMonClient = value;
        }

        /// <summary>
        /// True exactly when the layout's ListOptions is false.
        /// </summary>
        public bool SortEditor => !windowLifeTime.ListOptions;

        public IEnvironment SaveBuilder
        {
            get
            {
                // The environment arrives by MEF import, so this property works only after
                // composition; the assert catches earlier use.
                var ground = environment;
                PriroraAssert.Assert(ground != null);
                return ground;
            }
        }

        public void OnImportsSatisfied()
        {
            SaveBuilder.Services.Register(priroraConMonMessagingGateway);
            SaveBuilder.Services.Register(redNetConMonMessagingGateway);
        }

        void IconInfo.UnregisterPage(Client client)
        {
            // The client is stored before forwarding, and the as-cast with ?. skips the forward
            // when the layout does not implement IconInfo.
            ConMonClient = client;
            (windowLifeTime as IconInfo)?.UnregisterPage(ConMonClient);
            SaveBuilder.Services.Register(client);
        }
    }
}
