/*
 * Composes the controller's top-level view model from two children, the Dante environment and the
 * controller settings. It links them so that a domain change reported by the settings' domain view
 * model makes the environment's device registry re-sort its devices.
 */
using System;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOController
{
    internal class ControllerMainViewModel : ContainerViewModel
    {
        private readonly DanteEnvironmentViewModel danteEnvironmentViewModel;
        private readonly ControllerSettingsViewModel settingsViewModel;

        public ControllerMainViewModel()
        {
            AddChildren(new ViewModel[]
            {
                danteEnvironmentViewModel = new DanteEnvironmentViewModel(),
                settingsViewModel = new ControllerSettingsViewModel()
            });

            // Subscribed after AddChildren, because SettingsViewModel reads the field assigned
            // inside that array initializer; before it the field would still be null.
            SettingsViewModel.DanteDomainsViewModel.DomainChanged += OnDanteDomainChanged;
        }

        public DanteEnvironmentViewModel DanteEnvironmentViewModel
        {
            get { return danteEnvironmentViewModel; }
        }

        public ControllerSettingsViewModel SettingsViewModel
        {
            get { return settingsViewModel; }
        }

        private void OnDanteDomainChanged(object sender, EventArgs e)
        {
            DanteEnvironmentViewModel.DanteDevicesRegistry.UpdateSortingAfterDomainChange();
        }
    }
}
