using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.EmbeddedUtils;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.EmbeddedUtils
{
    /// <summary>
    /// The EMBED console level that EmbeddedConfig registers when it is made, run through the
    /// interpreter on typed input. Off Windows Embedded the level still answers.
    /// </summary>
    [Collection("Console")]
    public class EmbedLevelTests
    {
        private static string Type(string input)
        {
            return CmdInterpTests.Type(input);
        }

        [Fact]
        public void InfoReportsWhetherRunningOnWindowsEmbedded()
        {
            EmbeddedConfig config = Singleton<EmbeddedConfig>.Instance;

            Assert.Contains("Running on Windows Embedded: False", Type("EMBED INFO\n"));
        }

        [Fact]
        public void CallCommandsRaiseTheSuspendAndResumeEvents()
        {
            EmbeddedConfig config = Singleton<EmbeddedConfig>.Instance;
            Action onSuspend = () => Console.WriteLine("suspended");
            Action onResume = () => Console.WriteLine("resumed");
            config.OnSuspend += onSuspend;
            config.OnResume += onResume;
            try
            {
                string output = Type("EMBED CALLSUSP\nEMBED CALLRES\n");

                Assert.Matches("suspended[\\s\\S]*resumed", output);
            }
            finally
            {
                config.OnSuspend -= onSuspend;
                config.OnResume -= onResume;
            }
        }
    }
}
