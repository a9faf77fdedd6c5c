using System;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.SerialFramework;
using PRIRORA.SerialUpdate;
using Xunit;
using TxMessage = PRIRORA.TempestSerialProtocol.TxMessage;

namespace NetworkIO.Tests.Serial
{
    /// <summary>
    /// A firmware update run by the Programmer through a registered device handler against a fake
    /// device that echoes every command and answers the save command with "program done".
    /// </summary>
    public class ProgrammingSessionTests
    {
        private sealed class FakeDevice : InMemoryCommsDriver
        {
            public bool IgnoresPages;

            protected override byte[] Answer(byte[] frame)
            {
                if (IgnoresPages && frame[1] == MessageCodes.USB_SEND_BLOCK_CMD) return new byte[0];
                var code = frame[1] == MessageCodes.USB_SAVE_DOWNLOAD_CMD ? MessageCodes.USB_PROGRAM_DONE : frame[1];
                var reply = TxMessage.Allocate(code);
                reply.AddBuffer(frame, 3, frame[2]);
                reply.End();
                var bytes = reply.Buffer.Take(reply.Length).ToArray();
                TxMessage.Return(reply);
                return bytes;
            }
        }

        private sealed class Session : ProgrammingSession
        {
            private readonly CommsDriver driver;
            public Session(MemoryBlockProgrammingSpecification spec, CommsDriver driver) : base(spec) { this.driver = driver; }
            public override CommsDriver CommsDriver => driver;
        }

        private sealed class Handler : ProgrammableDeviceHandler
        {
            private readonly CommsDriver driver;
            public Handler(CommsDriver driver) { this.driver = driver; }
            public override bool HandlesDevice(DeviceProxy deviceProxy) => deviceProxy.Connection.CommsDriver == driver;
            public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification spec) => new Session(spec, driver);
        }

        private sealed class Status : IProgrammingStatus
        {
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
            public readonly System.Collections.Generic.List<string> Said = new System.Collections.Generic.List<string>();
            public string StatusString { get => null; set { lock (Said) Said.Add(value); } }
            public void UpdateProgress(bool inProgress, int percent) { if (!inProgress) Finished.Set(); }
        }

        private static Programmer Program(FakeDevice device, Status status, string flashFile, string[] lines = null)
        {
            File.WriteAllLines(flashFile, lines ?? new[] { "S107010001020304ED", "S107010405060708D9", "S9030000FC" });
            ProgrammableDeviceHandlerRegistry.Instance.Register(new Handler(device));
            var connection = DeviceProxy.OpenAndInitConnection("fake", device, out _);
            var port = new SerialPort(new DeviceProxy(connection, new UIntSoftwareVersionExtractor()));
            var programmer = new Programmer { ProgrammingStatus = status };

            programmer.StoreSpecification(new NiosProgrammingSpecification(port, flashFile, 0) { ConfirmPages = true });
            Assert.True(programmer.Start());
            Assert.True(status.Finished.Wait(TimeSpan.FromSeconds(20)));
            return programmer;
        }

        [Fact]
        public void Programmer_sends_the_flash_file_data_in_pages_and_ends_on_program_done()
        {
            var flashFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".flash");
            var device = new FakeDevice();
            var programmer = Program(device, new Status(), flashFile);

            Assert.False(programmer.LastRunFailed);
            Assert.Equal(0x100u, programmer.CurrentSession.ProgramStartAddress);
            byte[][] pages;
            lock (device.Sent) pages = device.Sent.Where(f => f[1] == MessageCodes.USB_SEND_BLOCK_CMD).ToArray();
            // Page payload: offset, size, then the bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, pages.SelectMany(p => p.Skip(3 + 8).Take(p[2] - 8)));
            File.Delete(flashFile);
            File.Delete(Path.ChangeExtension(flashFile, ".bin"));
        }

        [Fact]
        public void Programmer_ends_on_program_done_for_a_flash_file_without_data()
        {
            var flashFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".flash");
            var device = new FakeDevice();
            var programmer = Program(device, new Status(), flashFile, new[] { "S9030000FC" });

            Assert.False(programmer.LastRunFailed);
            lock (device.Sent) Assert.DoesNotContain(device.Sent, f => f[1] == MessageCodes.USB_SEND_BLOCK_CMD);
            File.Delete(flashFile);
            File.Delete(Path.ChangeExtension(flashFile, ".bin"));
        }

        [Fact]
        public void Programmer_fails_without_saving_when_the_device_does_not_confirm_a_page_in_time()
        {
            var flashFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".flash");
            var device = new FakeDevice { IgnoresPages = true };
            var status = new Status();
            var programmer = Program(device, status, flashFile);

            Assert.True(programmer.LastRunFailed);
            lock (device.Sent) Assert.Single(device.Sent, f => f[1] == MessageCodes.USB_SEND_BLOCK_CMD);
            lock (device.Sent) Assert.DoesNotContain(device.Sent, f => f[1] == MessageCodes.USB_SAVE_DOWNLOAD_CMD);
            lock (status.Said) Assert.Contains(status.Said, s => s.Contains("aborting program data page 1 of "));
            File.Delete(flashFile);
            File.Delete(Path.ChangeExtension(flashFile, ".bin"));
        }
    }
}
