using PRIRORA.TempestSerialProtocol;
using Xunit;

namespace NetworkIO.Tests.Serial
{
    /// <summary>
    /// Tempest framing: sync 0xFF, code, length, payload, additive checksum of all but the sync.
    /// </summary>
    public class SerialProtocolTests
    {
        private static readonly byte[] Frame = { 0xFF, 0x10, 0x04, 0x78, 0x56, 0x34, 0x12, 0x28 };

        [Fact]
        public void A_message_is_framed_on_send_and_unframed_by_Receive()
        {
            var driver = new InMemoryCommsDriver();
            var connection = new Connection("loop", driver);
            var tx = TxMessage.Allocate(0x10);
            tx.AddUInt(0x12345678);
            tx.End();
            Assert.True(connection.Send(tx));
            TxMessage.Return(tx);

            Assert.Equal(Frame, driver.Sent[0]);
            var rx = connection.Receive(0);
            Assert.NotNull(rx);
            Assert.Equal(0x10, rx.Code);
            Assert.Equal(4, rx.PayloadLength);
            Assert.Equal(0x12345678u, rx.GetUInt());
            RxMessage.Return(rx);
        }

        [Fact]
        public void Receive_drops_a_frame_with_a_bad_checksum()
        {
            var driver = new InMemoryCommsDriver();
            var bad = (byte[])Frame.Clone();
            bad[7] ^= 1;
            driver.Input.WriteData(bad);

            Assert.Null(new Connection("loop", driver).Receive(0));
        }

        [Fact]
        public void Receive_skips_bytes_until_the_sync_byte_and_gives_null_without_one()
        {
            var driver = new InMemoryCommsDriver();
            var connection = new Connection("loop", driver);
            driver.Input.WriteData(new byte[] { 0x10, 0x04, 0x01 });
            driver.Input.WriteData(Frame);

            var rx = connection.Receive(0);
            Assert.Equal(0x12345678u, rx.GetUInt());
            RxMessage.Return(rx);

            driver.Input.WriteData(new byte[] { 0x10, 0x00, 0x10 });
            Assert.Null(connection.Receive(0));
        }

        [Fact]
        public void Receive_reads_a_frame_with_the_largest_payload()
        {
            var connection = new Connection("loop", new InMemoryCommsDriver());
            var tx = TxMessage.Allocate(0x20);
            tx.AddBuffer(new byte[255]);
            tx.End();
            connection.Send(tx);
            TxMessage.Return(tx);

            var rx = connection.Receive(0);
            Assert.NotNull(rx);
            Assert.Equal(255, rx.PayloadLength);
            RxMessage.Return(rx);
        }
    }
}
