using System.Windows;
using PRIRORA.UIFramework.Sorter;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// A file manager definition specific for the <see cref="DanteUserSettings"/>.
    /// </summary>
    public sealed class DanteUserSettingsFileManager : UserSettingsFileManager<DanteUserSettings>
    {
        private DanteUserSettingsFileManager()
        {
        }

        /// <summary>
        /// Created once when the type is first used; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static readonly DanteUserSettingsFileManager _instance = new DanteUserSettingsFileManager();
        /// <summary>
        /// Gets the instance of the <see cref="DanteUserSettingsFileManager"/>
        /// </summary>
        public static DanteUserSettingsFileManager Instance
        {
            get { return _instance; }
        }
    }
}
