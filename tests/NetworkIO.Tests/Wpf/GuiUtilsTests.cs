using System;
using System.IO;
using PRIRORA.GUIUtils;
using Xunit;

namespace NetworkIO.Tests.Wpf
{
    // GUIUtils' value converters implement System.Windows.Data.IValueConverter (PresentationFramework),
    // which Mono does not have, so they cannot be loaded here; the category scan is the non-visual job.
    public class GuiUtilsTests
    {
        [Fact]
        public void CategoryFoldersAreRenamedBySortTxtAndListedAfterTheWildcard()
        {
            string root = Path.Combine(Path.GetTempPath(), "CategoryNames" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "01_Drums"));
            Directory.CreateDirectory(Path.Combine(root, "Bass"));
            File.WriteAllLines(Path.Combine(root, NameMapper.DefaultMapFileName), new[] { "# folder shown-name", "01_Drums Drums" });
            try
            {
                var names = new CategoryNames();
                names.Init(root);

                Assert.Equal(new[] { CategoryNames.WildcardName, "Bass", "Drums" }, names.UIFilterNames);
                Assert.Equal(Path.Combine(root, "01_Drums"), names.GetDirPathFromMappedCategoryName("Drums"));
                Assert.Throws<InvalidOperationException>(() => names.GetDirPathFromMappedCategoryName("01_Drums"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
