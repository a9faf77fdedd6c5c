using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;
using Xunit;

namespace NetworkIO.Tests.UIFrameworkAssigner
{
    public enum VersionedPart { Firmware, Fpga }

    public class VersionDataTableTests
    {
        // As DanteVersionDataCache (023): the versions last received, one firmware row each.
        private sealed class FirmwareVersionCache : VersionDataCache
        {
            private List<VersionData> versions = new List<VersionData>();

            public override void AddToTable(VersionDataTable dataTable)
            {
                foreach (VersionData version in versions)
                    dataTable.AddRow(VersionedPart.Firmware, version);
            }

            public void SetVersions(List<VersionData> newVersions)
            {
                versions = newVersions;
                OnDataChanged();
            }
        }

        [Fact]
        public void ReceivedVersionsFillTheTableAndARowGivesTheComponentAndRevisionToUpdate()
        {
            var cache = new FirmwareVersionCache();
            var table = new VersionDataTable();
            cache.DataChanged += (sender, e) => cache.AddToTable(table);

            cache.SetVersions(new List<VersionData>
            {
                new VersionData("Box", "1.0", "1.2", VersionData.UpdateDeviceMessage, true, connector: 12),
                new VersionData("Card", "2.0", "2.0", VersionData.UpToDateMessage, false, connector: 20, card: 1),
            });
            var row = new VersionedComponentSpecifier(table.Rows[0]);

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(VersionedPart.Firmware, VersionDataTable.GetComponent<VersionedPart>(row));
            Assert.True(VersionDataTable.GetSpecifiers(row, out int firmwareRev, out int serverRev, out int controlRev));
            Assert.Equal(12, firmwareRev);
            Assert.Equal(new object[] { true, false }, new[] { table.Rows[0][VersionDataTable.UpdateColumn], table.Rows[1][VersionDataTable.UpdateColumn] });
        }
    }
}
