using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using Xunit;
using Version = PRIRORA.WelveZo.Version;

namespace NetworkIO.Tests.DanteStageBox
{
    public class StageBoxParameterIdTests
    {
        /// <summary>
        /// The parameter builders keep an id only where its history resolves present in the device's
        /// contract: stage boxes report none, 1.0, 1.1 or 2.0.
        /// </summary>
        [Fact]
        public void StageBoxFeaturesArePresentFromTheirDeviceContractVersionOn()
        {
            var inputs = VersioningExtensions.GetVersionedActionHistories<AnalogueInputParameterId>();
            var events = VersioningExtensions.GetVersionedActionHistories<DiagnosticEventParameterId>();

            Assert.True(inputs[AnalogueInputParameterId.MicGain].ResolveVersion(Version.None));
            Assert.False(inputs[AnalogueInputParameterId.LimiterIn].ResolveVersion(Version.None));
            Assert.True(inputs[AnalogueInputParameterId.LimiterIn].ResolveVersion(new Version(1, 0)));
            Assert.False(inputs[AnalogueInputParameterId.CompensatedSignalClipFlag].ResolveVersion(new Version(1, 0)));
            Assert.True(inputs[AnalogueInputParameterId.CompensatedSignalClipFlag].ResolveVersion(new Version(1, 1)));
            Assert.False(events[DiagnosticEventParameterId.Count].ResolveVersion(new Version(1, 1)));
            Assert.True(events[DiagnosticEventParameterId.Count].ResolveVersion(new Version(2, 0)));
        }

        /// <summary>
        /// The drivers find the reset macros by their resetter attribute; each reset names its gain
        /// and compensation point, and the mic reset's offset is the mic trim's null offset.
        /// </summary>
        [Fact]
        public void GainCompensationResettersNameTheirGainAndPointWithTheTrimsNullOffset()
        {
            var resetters = AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, GainCompensationResetterAttribute>()
                .Where(entry => entry.Value != null)
                .ToDictionary(entry => entry.Key, entry => (ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>)entry.Value);
            var trimOffsets = AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, GainCompensationNullOffsetAttribute>();

            Assert.Equal(2, resetters.Count);
            var mic = resetters[AnalogueInputParameterId.ResetMicGainCompensation];
            var line = resetters[AnalogueInputParameterId.ResetLineGainCompensation];
            Assert.Equal(AnalogueInputParameterId.MicGain, mic.CompensatedGainParameterId);
            Assert.Equal(AnalogueInputParameterId.MicGainCompensationPoint, mic.CompensationPointParameterId);
            Assert.Equal(AnalogueInputParameterId.LineGain, line.CompensatedGainParameterId);
            Assert.Equal(AnalogueInputParameterId.LineGainCompensationPoint, line.CompensationPointParameterId);
            Assert.Equal(((ISpecifiesGainCompensationNullOffset)trimOffsets[AnalogueInputParameterId.MicGainCompensatingTrim]).DefaultNullOffset,
                mic.DefaultNullOffset);
            Assert.Equal(0f, line.DefaultNullOffset);
            Assert.Null(trimOffsets[AnalogueInputParameterId.LineGainCompensatingTrim]);
        }
    }
}
