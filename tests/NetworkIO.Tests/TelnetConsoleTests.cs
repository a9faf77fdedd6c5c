using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Telnet;
using PRIRORA.TermMan;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests
{
    /// <summary>
    /// The telnet console joined as Program.Init joins it: the console writer echoes to telnet
    /// clients, and what a client types feeds the interpreter through Console.In.
    /// </summary>
    [Collection("Console")]
    public class TelnetConsoleTests
    {
        private const int Port = 47451;

        [Fact]
        public void TypedCommandRunsAndItsOutputReturnsToTheClient()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("TelnetLevel", "Test level")
                .AddCmd(new Cmd("Greet", "Greets.", args => Console.WriteLine(
                    args.GetValueForArgument("name", out string name) ? "hello " + name : "hello"),
                    new MandatoryArgument("name", "Who to greet.")));

            new TelnetListener(Port);
            var consoleWriter = new MultiWriter("test console");
            consoleWriter.AddWriter(new TelnetWriter());
            var reader = new WriteableReader();
            TelnetListener.SetReader(reader);
            var consoleOut = Console.Out;
            var consoleIn = Console.In;
            Console.SetOut(consoleWriter);
            Console.SetIn(reader);
            Singleton<Interp>.Instance.SetWriter(consoleWriter);
            Singleton<Interp>.Instance.AddExitCommand();
            var loop = new Thread(() => Singleton<Interp>.Instance.CmdInterpLoop(null, null)) { IsBackground = true };
            loop.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    var stream = client.GetStream();
                    // IAC DO ECHO is a telnet command, not typed text; the backspace is applied.
                    var typed = new byte[] { 255, 253, 1 }.Concat(Encoding.ASCII.GetBytes("telnetlevel gx\breet world\r\n"));
                    var received = new StringBuilder();
                    var buffer = new byte[256];
                    // The listener registers the client on its own thread: type until the output arrives.
                    for (int attempt = 0; attempt < 50 && !received.ToString().Contains("hello world"); attempt++)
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
                    Assert.Contains("hello world\r\n", received.ToString());

                    var exit = Encoding.ASCII.GetBytes("exit\r\n");
                    stream.Write(exit, 0, exit.Length);
                    Assert.True(loop.Join(5000));
                }
            }
            finally
            {
                // Should EXIT fail, an empty line wakes the loop, which then finds the end of Console.In.
                Console.SetIn(TextReader.Null);
                reader.WriteLine("");
                loop.Join(5000);
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
                TelnetListener.SetReader(null);
                TelnetListener.StopServer();
                TelnetListener.RemoveAllClients();
            }
        }
    }

    internal static class ByteArrayExtensions
    {
        public static byte[] Concat(this byte[] first, byte[] second)
        {
            var result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }
    }
}
