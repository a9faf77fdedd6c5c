using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.DanteDotNet
{
    /// <summary>
    /// The DANTE console level as the program builds it: 008's server bootstrap components are
    /// composed by MEF and typed input runs through the interpreter.
    /// </summary>
    [Collection("Console")]
    public class DanteDiagnosticsTests
    {
        [Fact]
        public void TheDanteLevelIsComposedByMefAndEntered()
        {
            // A container of its own over the 008 assembly, as BootstrapComposition would compose it.
            var container = new CompositionContainer(new AssemblyCatalog(
                typeof(PRIRORA.DanteDotNet.Diagnostics.ICommand).Assembly));
            container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());

            var output = new StringWriter();
            var consoleOut = Console.Out;
            var consoleIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader("DANTE\n..\n"));
            try
            {
                Singleton<Interp>.Instance.SetWriter(output);
                Singleton<Interp>.Instance.CmdInterpLoop(null, "-B");
            }
            finally
            {
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
            }

            // The prompt of the entered level; an unknown level would be refused instead.
            Assert.Contains(">DANTE>", output.ToString());
            Assert.DoesNotContain("Unknown command", output.ToString());
        }
    }
}
