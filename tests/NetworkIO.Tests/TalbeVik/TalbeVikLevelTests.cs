using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The TalbeVik console levels, registered as the programs register them and run on typed input.
    /// </summary>
    [Collection("Console")]
    public class TalbeVikLevelTests
    {
        internal static string Type(string input)
        {
            return CmdInterpTests.Type(input);
        }

        private class TestApp : PriroraApp
        {
            public bool StepRan;

            protected override void ConfigureInitParameters()
            {
                InitParameters.AddParameter("Test.Channels", 42);
            }

            protected override void ConfigureInitOrder()
            {
                TopLevelInitSection.AddLast(CreateInitElement("StepOne", parameters => StepRan = true));
                TopLevelInitSection.AddLast(CreateInitElement("AddInitialisationCommands", parameters => AddInitialisationCommands()));
            }
        }

        [Fact]
        public void InitialisationLevelShowsTheOrderAndParametersOfTheInitThatRan()
        {
            var app = new TestApp();
            app.PerformInit();

            string output = Type("Initialisation ShowInitOrder\nInitialisation ShowInitParams\n");

            Assert.True(app.StepRan);
            Assert.Contains("Init Order:", output);
            Assert.Contains("StepOne", output);
            Assert.Contains("Test.Channels: (System.Int32) 42", output);
        }

        [Fact]
        public void WmiQueryLevelRunsTheTypedQuery()
        {
            WmiQueryCommands.AddCommands();

            string output = Type("WMIQuery RunQuery 'SELECT Caption FROM Win32_OperatingSystem'\n");

            // The results sit between two star lines; under Mono WMI gives none.
            Assert.Contains("***********************************", output);
            Assert.DoesNotContain("Unknown command", output);
            Assert.DoesNotContain("Missing argument", output);
        }
    }
}
