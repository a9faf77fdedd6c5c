using System;
using System.Collections;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DanteFacade;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Device;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.DanteStageBox
{
    /// <summary>
    /// 019's drivers, composed as the controller composes them (DriverComposer.ComposeDriver() registering
    /// with the global Dante driver factory), and its STAGEbox level under the Dante devices' level.
    /// </summary>
    [Collection("Console")]
    public class StageBoxDriverTests
    {
        /// <summary>
        /// The STAGEbox level joins the Dante devices' IODevice level (084's DanteDevicesTopCmdLevelComponent
        /// imports it as a device command) and lists its commands.
        /// </summary>
        [Fact]
        public void TheStageBoxLevelRunsUnderTheDanteDevicesLevel()
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new TypeCatalog(typeof(global::TempestDante.IODevice.DanteDevicesTopCmdLevelComponent)),
                new AssemblyCatalog(typeof(PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand).Assembly)));
            foreach (var command in container.GetExportedValues<ICommand>())
                command.AddToLevel(Singleton<Interp>.Instance.FindOrAddLevel("SBIO", "Stage box devices"));

            string output = CmdInterpTests.Type("SBIO IODevice STAGEbox ?\n");

            Assert.Contains("SHOWdevices", output);
        }
    }
}
