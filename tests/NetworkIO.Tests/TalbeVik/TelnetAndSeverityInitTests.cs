using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.Telnet;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The programs' console start-up: with telnet always enabled, a client on the port reaches the interpreter.
    /// </summary>
    [Collection("Console")]
    public class TelnetAndSeverityInitTests
    {
        private const int Port = 47450;

        [Fact]
        public void StartUpOpensTheTelnetConsoleOnItsPort()
        {
            var consoleOut = Console.Out;
            var consoleIn = Console.In;
            Thread loop = null;
            try
            {
                // The updater's file structure, as its executable name gives it.
                if (!SystemFilePaths.ProductFileStructureKnown)
                {
                    SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
                }
                TelnetAndSeverityInit.InitTelnetAndSeverity("TalbeVikTest", true, Port);
                Singleton<Interp>.Instance.AddExitCommand();
                Singleton<Interp>.Instance.FindOrAddLevel("TvTelnet", "Test level")
                    .AddCmd(new Cmd("Ping", "Answers.", () => Console.WriteLine("pong from telnet")));
                loop = new Thread(() => Singleton<Interp>.Instance.CmdInterpLoop(null, null)) { IsBackground = true };
                loop.Start();

                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    var stream = client.GetStream();
                    var typed = Encoding.ASCII.GetBytes("tvtelnet ping\r\n");
                    var received = new StringBuilder();
                    var buffer = new byte[256];
                    for (int attempt = 0; attempt < 50 && !received.ToString().Contains("pong from telnet"); attempt++)
                    {
                        if (attempt % 10 == 0)
                        {
                            stream.Write(typed, 0, typed.Length);
                        }
                        Thread.Sleep(100);
                        while (client.Available > 0)
                        {
                            received.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                        }
                    }
                    Assert.Contains("pong from telnet", received.ToString());

                    var exit = Encoding.ASCII.GetBytes("exit\r\n");
                    stream.Write(exit, 0, exit.Length);
                    Assert.True(loop.Join(5000));
                }
            }
            finally
            {
                TelnetListener.SetReader(null);
                TelnetListener.StopServer();
                TelnetListener.RemoveAllClients();
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
            }
        }
    }
}
