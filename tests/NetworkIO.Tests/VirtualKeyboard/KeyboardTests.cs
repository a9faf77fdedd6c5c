using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.VirtualKeyboard;
using Xunit;

namespace NetworkIO.Tests.VirtualKeyboard
{
    [Collection("Console")]
    public class KeyboardTests
    {
        // KeyboardWindow.Init's language control, built as KeyboardWindowViewModel builds it (its
        // ViewModel base needs WPF's Application, absent under Mono): the window reads the culture
        // name from StringDisplayChanged's text.
        [Fact]
        public void KeyboardLanguageControlReportsTheLanguageFunctionsCultureName()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var function = new ReadonlyStringAssignerFunction("KeyboardInputLanguage", AssignerRegularity.PerAssigner, 0, 0, "en-GB");
            var culture = (StringAssignerControlViewModel)FormatterServices.GetUninitializedObject(typeof(StringAssignerControlViewModel));
            var shown = new List<string>();
            culture.StringDisplayChanged += (sender, e) => shown.Add(e.TxtValue);

            culture.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.PerAssigner }, "KeyboardInputLanguageCulture");
            culture.AssignControlToFunction(new NetworkFunctionId("KeyboardInputLanguage", AssignerRegularity.PerAssigner, 0, 0, AssignerFunctionLocation.Here));
            function.SendValue("de-DE");

            Assert.Equal(new[] { "en-GB", "de-DE" }, shown);
        }

        [Fact]
        public void KeyTextBecomesTheKeyPressesThatTypeIt()
        {
            var presses = SendKeysParser.Parse("aB#{Back}7").Select(p => p.ToString());

            Assert.Equal(new[] { "A", "Shift + B", "Shift + D3", "Back", "D7" }, presses);
        }
    }
}
