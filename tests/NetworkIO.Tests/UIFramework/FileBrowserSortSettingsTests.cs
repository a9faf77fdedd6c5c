using System.IO;
using PRIRORA.UIFramework.Sorter;
using PRIRORA.UIFramework.Sorter.FileBrowser;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.UIFramework
{
    /// <summary>The file browser's sort choice is kept in the per-user settings file and read back.</summary>
    public class FileBrowserSortSettingsTests
    {
        [Fact]
        public void SortOrderIsWrittenToThePerUserFileAndReadBack()
        {
            if (!SystemFilePaths.ProductFileStructureKnown)
            {
                SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
            }
            var utils = FileBrowserSettingsUtils.Instance;
            utils.SetSortingUserProperty(SortingUserSettingProperty.SortOrderCfg, "Presets", (int)SortOrder.DescendingCaseSensitive);

            Assert.True(utils.WriteSortingUserSettingsToConfigurationFile());

            var manager = FileBrowserUserSettingsFileManager.Instance;
            Assert.Equal(Path.Combine(SystemFilePaths.ProductUserDataDir, ProcessUtil.ExecutableName + "UserSettings.cfg"), manager.ConfigFilePath);
            Assert.Equal((int)SortOrder.DescendingCaseSensitive, manager.ReadFromConfigFile().BaseSorterUserSettings.SortOrdersCfg["Presets"]);
        }
    }
}
