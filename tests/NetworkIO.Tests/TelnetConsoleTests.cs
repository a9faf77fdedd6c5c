using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PRIRORA.Telnet;
using PRIRORA.TermMan;
using Xunit;

namespace NetworkIO.Tests
{
    public class TelnetConsoleTests
    {
        private const int Port = 47451;

        [Fact]
        public async Task TelnetConsole_RelaysOutputToClients_AndClientLinesToTheReader()
        {
            new TelnetListener(Port);
            var reader = new WriteableReader();
            TelnetListener.SetReader(reader);
            var console = new MultiWriter("test console");
            console.AddWriter(new TelnetWriter());
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    client.ReceiveTimeout = 5000;
                    var stream = client.GetStream();

                    // The listener registers the client on its own thread; write until it arrives.
                    var received = new StringBuilder();
                    var buffer = new byte[256];
                    for (int attempt = 0; attempt < 50 && !received.ToString().Contains("ready"); attempt++)
                    {
                        console.WriteLine("ready");
                        Assert.True(console.WaitForOutputToBeWritten(2000));
                        while (client.Available > 0)
                        {
                            received.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                        }
                        System.Threading.Thread.Sleep(50);
                    }
                    Assert.Contains("ready\r\n", received.ToString());

                    // IAC DO ECHO is a telnet command, not typed text.
                    var typed = new byte[] { 255, 253, 1 }.Concat(Encoding.ASCII.GetBytes("lisx\bt\r\n"));
                    stream.Write(typed, 0, typed.Length);
                    var line = Task.Run(() => reader.ReadLine());
                    Assert.Same(line, await Task.WhenAny(line, Task.Delay(5000)));
                    Assert.Equal("list", await line);
                }
            }
            finally
            {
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
