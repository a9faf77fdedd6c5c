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
            public Level(string name, Func<Level, GenericStorage> storage, Func<Level, GenericGrouping> grouping = null)
                : base(new RealValueEventArgs(0.5), 0, 1)
            {
                SetFunctions(new KnobGenericAssignerFunction(name, AssignerRegularity.PerConsole, 0, 0, DisplayAs.DisplayAsReal,
                        new[] { name }, this),
                    storage(this),
                    grouping == null ? new NoGenericGrouping(this) : grouping(this));
            }

            protected override void UpdateHardware()
            {
            }
        }

        private static string Type(string input)
        {
            return CmdInterpTests.Type(input);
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

        /// <summary>
        /// Loads the level's file as the programs do at start, then sets a value, types SAVE,
        /// changes the value and types LOAD; returns the value LOAD brought back and the output.
        /// </summary>
        private static double SaveChangeLoad(string levelName, string file, Func<Level, GenericStorage> storage, Action loadAtStart, out string output)
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            File.Delete(file);
            var level = new Level(levelName + "TestLevel", storage);
            loadAtStart();
            level.SetValue(new RealValueEventArgs(0.25));

            Type(levelName + " SAVE\n");
            // Under the 5 s delay of the save a value change schedules, so only SAVE can write it in time.
            for (int i = 0; i < 60 && !Saved(file, levelName + "TestLevel"); i++)
            {
                Thread.Sleep(50);
            }
            level.SetValue(new RealValueEventArgs(0.75));
            output = Type(levelName + " LOAD\nGSstats\n");
            return level.CurrentRealValue.RealValue;
        }

        [Fact]
        public void CsgsSaveAndLoadBringBackAValue()
        {
            if (!SystemFilePaths.ProductFileStructureKnown)
            {
                SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
            }
            string file = Path.Combine(SystemFilePaths.ConfigFileDir, ProcessUtil.ExecutableName + "ConsoleStorage.cfg");

            double loaded = SaveChangeLoad("CSGS", file, f => new ConsoleStorageGenericStorage(f), ConsoleStorageGenericStorage.LoadValuesFromFile, out string output);

            Assert.Equal(0.25, loaded);
            Assert.Contains("Generic function stats", output);
        }

        [Fact]
        public void UsgsSaveAndLoadUseThePerUserFile()
        {
            if (!SystemFilePaths.ProductFileStructureKnown)
            {
                SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
            }
            string file = Path.Combine(SystemFilePaths.ProductUserDataDir, ProcessUtil.ExecutableName + "UserStorage.cfg");

            Assert.Equal(0.25, SaveChangeLoad("USGS", file, f => new UserStorageGenericStorage(f), UserStorageGenericStorage.LoadValuesFromFile, out _));
        }

        [Fact]
        public void AFactorGroupedSlaveMovedWhileItsMasterIsDownKeepsTheValueItWasGiven()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var master = new Level("FactorMasterTestLevel", f => new NoGenericStorage(f), f => new FactorRelativeMasterSlaveGenericGrouping(f));
            var slave = new Level("FactorSlaveTestLevel", f => new NoGenericStorage(f), f => new FactorRelativeMasterSlaveGenericGrouping(f));
            ((MasterSlaveGenericGrouping)slave.GenericGrouping).AddMaster(master, true);

            master.SetValue(new RealValueEventArgs(0));
            slave.SetValue(new RealValueEventArgs(0.3));
            master.SetValue(new RealValueEventArgs(0.5));

            Assert.Equal(0.3, slave.CurrentRealValue.RealValue, 9);
        }

        [Fact]
        public void AnOffsetGroupedSlaveMovedWhileItsMasterIsAtMinusInfinityKeepsTheValueItWasGiven()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var master = new Level("OffsetMasterTestLevel", f => new NoGenericStorage(f), f => new OffsetRelativeMasterSlaveGenericGrouping(f));
            var slave = new Level("OffsetSlaveTestLevel", f => new NoGenericStorage(f), f => new OffsetRelativeMasterSlaveGenericGrouping(f));
            master.SetGroupedMinMax(double.NegativeInfinity, 1);
            ((MasterSlaveGenericGrouping)slave.GenericGrouping).AddMaster(master, true);

            master.SetValue(new RealValueEventArgs(double.NegativeInfinity));
            slave.SetValue(new RealValueEventArgs(0.3));
            master.SetValue(new RealValueEventArgs(0.5));

            Assert.Equal(0.3, slave.CurrentRealValue.RealValue, 9);
        }
    }
}
