using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.DisplayNames;
using PRIRORA.TalbeVik.Laws;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// What RealAssignerControlViewModel does with a knob's prepare data (its value view model holds
    /// WPF validation rules, which Mono cannot load): the units shown and the law between the
    /// control's 0..10 travel and the function's value.
    /// </summary>
    [Collection("Console")]
    public class LawsAndUnitsTests
    {
        private sealed class Gain : RealGenericFunction
        {
            public Gain() : base(new RealValueEventArgs(-10), -20, 10)
            {
                SetFunctions(new KnobGenericAssignerFunction("LawGain", AssignerRegularity.PerAssigner, 12, 0, DisplayAs.DisplayAsGain,
                        new[] { "Gain" }, this),
                    new NoGenericStorage(this), new NoGenericGrouping(this));
            }

            protected override void UpdateHardware()
            {
            }
        }

        [Fact]
        public void GainKnobPrepareGivesDecibelsAndALinearLawOverItsTravel()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            new Gain();
            var control = new EventAssignerControl("LawGainControl", AssignerRegularity.PerAutomatic, 12, 0);
            RealPrepareEventArgs prepare = null;
            control.PrepareChanged += (sender, e) => prepare = e as RealPrepareEventArgs ?? prepare;
            AssignerTests.TheAssigner.AssignByName(control, "LawGain", AssignerRegularity.PerAssigner, 12, 0, AssignerFunctionLocation.Here);

            ILaw law = LawBuilder.MakeMeALaw(prepare, 10, 0, 0.25, false, null);

            Assert.Equal("dB", prepare.DisplayAs.GetDefaultUnits(prepare.DisplayUnits));
            Assert.IsType<PositionConverter>(law);
            Assert.Equal(0, law.FunctionToControl(-20), 6);
            Assert.Equal(10, law.FunctionToControl(10), 6);
            Assert.Equal(-5, law.ControlToFunction(5), 6);
        }

        [Theory]
        [InlineData(DisplayAs.DisplayAsTime, DisplayUnits.DisplayUnitsSeconds, "s")]
        [InlineData(DisplayAs.DisplayAsTime, DisplayUnits.DisplayUnitsUnknown, "ms")]
        [InlineData(DisplayAs.DisplayAsFreq, DisplayUnits.DisplayUnitsSeconds, "Hz")]
        [InlineData(DisplayAs.DisplayAsPercent, DisplayUnits.DisplayUnitsUnknown, "%")]
        [InlineData(DisplayAs.DisplayAsReal, DisplayUnits.DisplayUnitsUnknown, "")]
        public void UnitsFollowTheKindAndOnlyTimeTakesTheDisplayUnits(DisplayAs displayAs, DisplayUnits units, string expected)
        {
            Assert.Equal(expected, displayAs.GetDefaultUnits(units));
        }
    }
}
