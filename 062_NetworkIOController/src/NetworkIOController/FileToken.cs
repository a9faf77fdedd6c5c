/*
 * View model for the Dante domain settings, with ten child controls. They cover the domain manager
 * address and port, handler state and its description, user credentials, the available, selected
 * and current domains, and a reconnection switch. Load first builds an assigner control for each
 * child inside a network-regularity scope with the "DanteDomains." prefix. It then assigns each
 * child to a server-side network function whose name is that prefix plus the same key.
 * ToggleBuilder sends a chosen domain name through SelectedDomain.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOController
{
    internal class FileToken : ContainerViewModel
    {
        private readonly ValueDisplayStringViewModel m_ddmNameOrIpAddress;
        private readonly ValueDisplayStringViewModel m_ddmPort;
        private readonly LedAssignerControlViewModel m_domainHandlerState;
        private readonly ValueDisplayStringViewModel m_domainHandlerStateDescription;
        private readonly ValueDisplayStringViewModel m_userName;
        private readonly ValueDisplayStringViewModel m_userPassword;
        private readonly StringListAssignerControlViewModel m_availableDomains;
        private readonly StringAssignerControlViewModel m_selectedDomain;
        private readonly StringAssignerControlViewModel m_currentDomain;
        private readonly LedSwitchAssignerControlViewModel m_attemptReconnection;

        /// <summary>
        /// Each field is assigned inside the array initializer, so the field and the registered
        /// child are the same instance.
        /// </summary>
        public FileToken()
        {
            AddChildren(new ViewModel[]
            {
                m_ddmNameOrIpAddress = new ValueDisplayStringViewModel(),
                m_ddmPort = new ValueDisplayStringViewModel(),
                m_domainHandlerState = new LedAssignerControlViewModel(),
                m_domainHandlerStateDescription = new ValueDisplayStringViewModel(),
                m_userName = new ValueDisplayStringViewModel(),
                m_userPassword = new ValueDisplayStringViewModel(),
                m_availableDomains = new StringListAssignerControlViewModel(),
                m_selectedDomain = new StringAssignerControlViewModel(),
                m_currentDomain = new StringAssignerControlViewModel(),
                m_attemptReconnection = new LedSwitchAssignerControlViewModel()
            });
        }

        public ValueDisplayStringViewModel DdmNameOrIpAddress => m_ddmNameOrIpAddress;
        public ValueDisplayStringViewModel DdmPort => m_ddmPort;
        public LedAssignerControlViewModel DomainHandlerState => m_domainHandlerState;
        public ValueDisplayStringViewModel DomainHandlerStateDescription => m_domainHandlerStateDescription;
        public ValueDisplayStringViewModel UserName => m_userName;
        public ValueDisplayStringViewModel UserPassword => m_userPassword;
        public StringListAssignerControlViewModel AvailableDomains => m_availableDomains;
        public StringAssignerControlViewModel SelectedDomain => m_selectedDomain;
        public StringAssignerControlViewModel CurrentDomain => m_currentDomain;
        public LedSwitchAssignerControlViewModel AttemptReconnection => m_attemptReconnection;

        public override void Load()
        {
            // The base Load runs before any assigner control is built.
            base.Load();
            // Regular is the minimum for Network regularity and Index is 0, the same values used
            // for the function ids below; the scope is disposed once building ends.
            using (var scope = new AssignerScope { Regularity = AssignerRegularity.Network, Regular = AssignerRegularityHelper.Min(AssignerRegularity.Network), Index = 0, NamePrefix = "DanteDomains." })
            {
                // Keys are the bare names, and the scope supplies the "DanteDomains." prefix.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { DdmNameOrIpAddress, "DdmNameOrIpAddress" },
                    { DdmPort, "DdmPort" },
                    { DomainHandlerState, "DomainHandlerState" },
                    { DomainHandlerStateDescription, "DomainHandlerStateDescription" },
                    { UserName, "UserName" },
                    { UserPassword, "UserPassword" },
                    { AvailableDomains, "AvailableDomains" },
                    { SelectedDomain, "SelectedDomain" },
                    { CurrentDomain, "CurrentDomain" },
                    { AttemptReconnection, "AttemptReconnection" }
                });
            }
            {
                // The second map spells the prefix out by hand, so renaming a key on one side
                // requires the same change on the other; a collection initializer uses Add, so two
                // entries for the same child would throw.
                foreach (var entry in new Dictionary<AssignerControlViewModel, string>
                         {
                             { DdmNameOrIpAddress, "DanteDomains.DdmNameOrIpAddress" },
                             { DdmPort, "DanteDomains.DdmPort" },
                             { DomainHandlerState, "DanteDomains.DomainHandlerState" },
                             { DomainHandlerStateDescription, "DanteDomains.DomainHandlerStateDescription" },
                             { UserName, "DanteDomains.UserName" },
                             { UserPassword, "DanteDomains.UserPassword" },
                             { AvailableDomains, "DanteDomains.AvailableDomains" },
                             { SelectedDomain, "DanteDomains.SelectedDomain" },
                             { CurrentDomain, "DanteDomains.CurrentDomain" },
                             { AttemptReconnection, "DanteDomains.AttemptReconnection" }
                         })
                {
                    // Every function id uses Network regularity, its minimum regular value, index
                    // 0 and the server location, matching the scope above.
                    entry.Key.AssignControlToFunction(new NetworkFunctionId(entry.Value, AssignerRegularity.Network, AssignerRegularityHelper.Min(AssignerRegularity.Network), 0, AssignerFunctionLocation.Server));
                }
            }
        }

        /// <summary>
        /// Called from ProjectSet when a domain entry is picked; the name is sent unchanged.
        /// </summary>
        public void ToggleBuilder(string domain)
        {
            SelectedDomain.Send(domain);
        }
    }
}
