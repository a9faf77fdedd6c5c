using System;
using System.IO;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.GenericFunction
{
    /// <summary>
    /// Console-level generic storage as the programs use it: a knob function kept in
    /// ConsoleStorageGenericStorage, loaded at start and saved and loaded by the CSGS commands.
    /// </summary>
    [Collection("Console")]
    public class GenericStorageTests
    {
        private sealed class Level : RealGenericFunction
        {
            public Level(string name)
                : base(new RealValueEventArgs(0.5), 0, 1)
            {
                SetFunctions(new KnobGenericAssignerFunction(name, AssignerRegularity.PerConsole, 0, 0, DisplayAs.DisplayAsReal,
                        new[] { name }, this),
                    new ConsoleStorageGenericStorage(this),
                    new NoGenericGrouping(this));
            }

            protected override void UpdateHardware()
            {
            }
        }

        private static string Type(string input)
        {
            var output = new StringWriter();
            var consoleOut = Console.Out;
            var consoleIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            try
            {
                Singleton<Interp>.Instance.SetWriter(output);
                Singleton<Interp>.Instance.RootPrompt = "Root";
                Singleton<Interp>.Instance.CmdInterpLoop(null, "-B");
            }
            finally
            {
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
            }
            return output.ToString();
        }

        /// <summary>True once the file holds a complete save naming the function (SAVE writes on a worker).</summary>
        private static bool Saved(string file, string name)
        {
            try
            {
                string text = File.ReadAllText(file);
                return text.Contains(name) && text.TrimEnd().EndsWith("ArrayOfFuncStore>");
            }
            catch (IOException)
            {
                return false;
            }
        }

        [Fact]
        public void CsgsSaveAndLoadBringBackAValue()
        {
            if (!SystemFilePaths.ProductFileStructureKnown)
            {
                SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
            }
            Assert.NotNull(AssignerTests.TheAssigner);
            string file = Path.Combine(SystemFilePaths.ConfigFileDir, ProcessUtil.ExecutableName + "ConsoleStorage.cfg");
            File.Delete(file);

            var level = new Level("CsgsTestLevel");
            ConsoleStorageGenericStorage.LoadValuesFromFile();
            level.SetValue(new RealValueEventArgs(0.25));

            Type("CSGS SAVE\n");
            // Under the 5 s delay of the save a value change schedules, so only SAVE can write it in time.
            for (int i = 0; i < 60 && !Saved(file, "CsgsTestLevel"); i++)
            {
                Thread.Sleep(50);
            }
            level.SetValue(new RealValueEventArgs(0.75));
            string output = Type("CSGS LOAD\nGSstats\n");

            Assert.Equal(0.25, level.CurrentRealValue.RealValue);
            Assert.Contains("Generic function stats", output);
        }
    }
}
