/*
 * Root view model that OnStartup binds to the main window. Its constructor creates and registers
 * two children: a Dante environment view model and the settings view model. Both children are
 * exposed for binding.
 */
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
namespace NetworkIOController
{
    internal class FunctionStream : ContainerViewModel
    {
        private readonly DanteEnvironmentViewModel m_danteEnvironmentViewModel;
        private readonly ContextSerializer m_settingsViewModel;

        public FunctionStream()
        {
            AddChildren(new ViewModel[]
            {
                m_danteEnvironmentViewModel = new DanteEnvironmentViewModel(),
                m_settingsViewModel = new ContextSerializer()
            });
        }

        public DanteEnvironmentViewModel DanteEnvironmentViewModel => m_danteEnvironmentViewModel;
        public ContextSerializer SettingsViewModel => m_settingsViewModel;
    }
}
