using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using PRIRORA.UIFramework;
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

        // A list filled in one go (as the device lists are) tells views bound to its Count and
        // indexer that they changed, as well as resetting the items.
        [Fact]
        public void RangeFillTellsBoundCountAndIndexerOfTheChange()
        {
            var list = new RangeEnabledObservableCollection<string>();
            var changed = new List<string>();
            ((INotifyPropertyChanged)list).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            list.AddRange(new[] { "a", "b" });
            list.ClearAndAddRange(new[] { "c" });

            Assert.Equal(new[] { "Count", "Item[]", "Count", "Item[]" }, changed);
        }
    }
}
