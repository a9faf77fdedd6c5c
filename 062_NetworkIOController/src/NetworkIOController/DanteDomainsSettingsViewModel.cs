/*
 * Groups the Dante domain settings shown on the controller: connection address and port, domain
 * handler state LED and text, user credentials, the list of available domains, the selected and
 * current domain, and a reconnection switch. Load builds each one as an assigner control and binds
 * it to a network function named after its property. Choosing a domain sends it through
 * SelectedDomain. A change in CurrentDomain's displayed string is re-raised as DomainChanged for
 * listeners such as the main view model.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOController
{
    internal class DanteDomainsSettingsViewModel : ContainerViewModel
    {
        private readonly ValueDisplayStringViewModel ddmNameOrIpAddress;
        private readonly ValueDisplayStringViewModel ddmPort;
        private readonly LedAssignerControlViewModel domainHandlerState;
        private readonly ValueDisplayStringViewModel domainHandlerStateDescription;
        private readonly ValueDisplayStringViewModel userName;
        private readonly ValueDisplayStringViewModel userPassword;
        private readonly StringListAssignerControlViewModel availableDomains;
        private readonly StringAssignerControlViewModel selectedDomain;
        private readonly StringAssignerControlViewModel currentDomain;
        private readonly LedSwitchAssignerControlViewModel attemptReconnection;

        public DanteDomainsSettingsViewModel()
        {
            AddChildren(new ViewModel[]
            {
                ddmNameOrIpAddress = new ValueDisplayStringViewModel(),
                ddmPort = new ValueDisplayStringViewModel(),
                domainHandlerState = new LedAssignerControlViewModel(),
                domainHandlerStateDescription = new ValueDisplayStringViewModel(),
                userName = new ValueDisplayStringViewModel(),
                userPassword = new ValueDisplayStringViewModel(),
                availableDomains = new StringListAssignerControlViewModel(),
                selectedDomain = new StringAssignerControlViewModel(),
                currentDomain = new StringAssignerControlViewModel(),
                attemptReconnection = new LedSwitchAssignerControlViewModel()
            });

            // DomainChanged follows CurrentDomain, not SelectedDomain, so listeners react only
            // when the current domain's display string changes, not when a selection is sent.
            CurrentDomain.StringDisplayChanged += OnCurrentDomainChanged;
        }

        public ValueDisplayStringViewModel DdmNameOrIpAddress
        {
            get { return ddmNameOrIpAddress; }
        }

        public ValueDisplayStringViewModel DdmPort
        {
            get { return ddmPort; }
        }

        public LedAssignerControlViewModel DomainHandlerState
        {
            get { return domainHandlerState; }
        }

        public ValueDisplayStringViewModel DomainHandlerStateDescription
        {
            get { return domainHandlerStateDescription; }
        }

        public ValueDisplayStringViewModel UserName
        {
            get { return userName; }
        }

        public ValueDisplayStringViewModel UserPassword
        {
            get { return userPassword; }
        }

        public StringListAssignerControlViewModel AvailableDomains
        {
            get { return availableDomains; }
        }

        public StringAssignerControlViewModel SelectedDomain
        {
            get { return selectedDomain; }
        }

        public StringAssignerControlViewModel CurrentDomain
        {
            get { return currentDomain; }
        }

        public LedSwitchAssignerControlViewModel AttemptReconnection
        {
            get { return attemptReconnection; }
        }

        /// <summary>
        /// Raised with empty arguments from OnCurrentDomainChanged; the main view model uses it to
        /// re-sort the device registry.
        /// </summary>
        public event EventHandler DomainChanged;

        /// <summary>
        /// Controls are built and bound only here, not in the constructor, so they stay unbound
        /// until Load has run.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // All controls share one scope with per-assigner regularity, its minimum index and
            // slot 0; the DanteDomains. prefix and the nameof keys mirror the full function names
            // used in the loop below.
            using (var scope = new AssignerScope()
            {
                Regularity = AssignerRegularity.PerAssigner,
                Regular = AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner),
                Index = 0,
                NamePrefix = "DanteDomains."
            })
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    {DdmNameOrIpAddress, nameof(DdmNameOrIpAddress)},
                    {DdmPort, nameof(DdmPort)},
                    {DomainHandlerState, nameof(DomainHandlerState)},
                    {DomainHandlerStateDescription, nameof(DomainHandlerStateDescription)},
                    {UserName, nameof(UserName)},
                    {UserPassword, nameof(UserPassword)},
                    {AvailableDomains, nameof(AvailableDomains)},
                    {SelectedDomain, nameof(SelectedDomain)},
                    {CurrentDomain, nameof(CurrentDomain)},
                    {AttemptReconnection, nameof(AttemptReconnection)}
                });
            }

            // Each control is bound to a network function whose name is the scope prefix followed
            // by its property name, for example DdmPort to DanteDomains.DdmPort.
            foreach (var kvp in new Dictionary<AssignerControlViewModel, string>()
            {
                {DdmNameOrIpAddress, "DanteDomains.DdmNameOrIpAddress"},
                {DdmPort, "DanteDomains.DdmPort"},
                {DomainHandlerState, "DanteDomains.DomainHandlerState"},
                {DomainHandlerStateDescription, "DanteDomains.DomainHandlerStateDescription"},
                {UserName, "DanteDomains.UserName"},
                {UserPassword, "DanteDomains.UserPassword"},
                {AvailableDomains, "DanteDomains.AvailableDomains"},
                {SelectedDomain, "DanteDomains.SelectedDomain"},
                {CurrentDomain, "DanteDomains.CurrentDomain"},
                {AttemptReconnection, "DanteDomains.AttemptReconnection"}
            })
            {
                // Each function is bound to PerAssigner regularity, its minimum index, slot 0, at
                // this host (Here), where 082 registers the DanteDomains functions.
                kvp.Key.AssignControlToFunction(new NetworkFunctionId(kvp.Value, AssignerRegularity.PerAssigner,
                    AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner), 0, AssignerFunctionLocation.Here));
            }
        }

        /// <summary>
        /// Sends only when the requested domain differs from the current display string by ordinal
        /// comparison. Picking the current domain again sends nothing, and since string.Equals
        /// treats two nulls as equal, a null domain is skipped while the display is null.
        /// </summary>
        public void SelectDomain(string domain)
        {
            if (!string.Equals(domain, CurrentDomain.StringDisplay))
            {
                SelectedDomain.Send(domain);
            }
        }

        private void OnCurrentDomainChanged(object sender, TextValueEventArgs e)
        {
            // The null-conditional call skips raising when no handler is attached; the text
            // payload is dropped and listeners get EventArgs.Empty.
            DomainChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
