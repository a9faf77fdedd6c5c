using System;
using System.IO;
using System.Linq;
using PRIRORA.TalbeVik.FileSystem;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The file system commands (FileSystemDiags over FileSystemFuncs) run on typed input.
    /// </summary>
    [Collection("Console")]
    public class FileSystemTests
    {
        [Fact]
        public void LsListsTheBrowsedFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "FsDiagLs" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "take10.txt"), "x");
            File.WriteAllText(Path.Combine(dir, "take2.txt"), "x");
            try
            {
                new FileSystemDiags(dir, "FsDiag", "File system test level");

                string output = TalbeVikLevelTests.Type("FsDiag LS\n");

                if (Path.DirectorySeparatorChar == '\\')
                {
                    // Folders first, then files in natural order.
                    Assert.Contains("dir: " + dir + Environment.NewLine + "D: sub" + Environment.NewLine +
                                    " : take2.txt" + Environment.NewLine + " : take10.txt", output);
                }
                else
                {
                    // The disk manager behind FileSystemFuncs needs a C: drive, which Mono on Linux
                    // does not list: the command reports the failure and the loop goes on.
                    Assert.Contains("LS failed:", output);
                    Assert.EndsWith("Root>", output);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NaturalSortOrdersNumbersByValue()
        {
            var names = new[] { "Slot10", "slot2", "Slot1", "Slot02", "Slot" };

            Assert.Equal(new[] { "Slot", "Slot1", "slot2", "Slot02", "Slot10" },
                names.OrderBy(n => n, NaturalSortComparer.Ascending));
            Assert.Equal(new[] { "Slot10", "Slot02", "slot2", "Slot1", "Slot" },
                names.OrderBy(n => n, NaturalSortComparer.Descending));
        }
    }
}
