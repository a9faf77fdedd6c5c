using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;
using Xunit;

namespace NetworkIO.Tests.DanteUpdate
{
    /// <summary>
    /// The two controls 023's DanteUpdater joins to the update server's DanteVersions and
    /// DanteUpdate functions (DanteUpdater itself needs WPF's Application, which Mono lacks).
    /// </summary>
    [Collection("Console")]
    public class UpdaterControlsTests
    {
        private sealed class ServerFunction : AssignerFunction
        {
            public readonly List<ValueEventArgs> Received = new List<ValueEventArgs>();

            public ServerFunction(string name, DisplayAs displayAs) : base(name, AssignerRegularity.PerAssigner, 23, 0, displayAs)
            {
            }

            protected override void Input(ValueEventArgs e) => Received.Add(e);
        }

        private sealed class Progress : IHandlesProgress
        {
            public ProgressPopupValueEventArgs Last;

            public void HandleProgress(ProgressPopupValueEventArgs progressArgs) => Last = progressArgs;
        }

        [Fact]
        public void VersionsComeInThroughTheListControlAndTheUpdateRequestGoesOutWithItsProgressComingBack()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var versionsFunction = new ServerFunction("DanteVersions", DisplayAs.DisplayAsVersionData);
            var updateFunction = new ServerFunction("DanteUpdate", DisplayAs.DisplayAsUpdateProgress);
            var listControl = (VersionListAssignerControlViewModel)FormatterServices.GetUninitializedObject(typeof(VersionListAssignerControlViewModel));
            List<VersionData> received = null;
            listControl.ReceivedVersions += (sender, e) => received = e.Versions;
            var progress = new Progress();
            var updateControl = new DoUpdateAssignerControl("DoUpdate", 0, progress);

            listControl.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.PerAssigner, Regular = 23, NamePrefix = "DanteUpdate" }, "VersionsList");
            listControl.AssignControlToFunction(new NetworkFunctionId("DanteVersions", AssignerRegularity.PerAssigner, 23, 0, AssignerFunctionLocation.Here));
            AssignerTests.TheAssigner.AssignById(updateControl, updateFunction.Id, AssignerFunctionLocation.Here);
            versionsFunction.SendToDisplays(new VersionListValueEventArgs(new VersionData("SB 16.12", "1.0", "1.2", VersionData.UpdateDeviceMessage, true)));
            updateControl.Send(new VersionListValueEventArgs(new VersionData(string.Empty, string.Empty, string.Empty, string.Empty, true, "Update", 12)));
            updateFunction.SendToDisplays(new ProgressPopupValueEventArgs(true, "Sending", 40));

            Assert.Equal("1.2", Assert.Single(received).RequiredVersion);
            Assert.Equal(12, Assert.Single(((VersionListValueEventArgs)Assert.Single(updateFunction.Received)).Versions).Connector);
            Assert.Equal(40, progress.Last.PercentageProgress);
        }
    }
}
