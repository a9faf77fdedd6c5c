using System.Collections.Generic;
using System.Linq;
using PRIRORA.SerialFramework;

namespace NetworkIO.Tests.Serial
{
    /// <summary>
    /// Test double of the abstract driver: every frame sent is kept in Sent and handed to Answer,
    /// whose bytes are what the connection reads back (the frame itself by default: a loopback).
    /// </summary>
    internal class InMemoryCommsDriver : CommsDriver
    {
        public readonly SerialDataBuffer Input = new SerialDataBuffer();
        public readonly List<byte[]> Sent = new List<byte[]>();
        private bool running;

        public override bool IsRunning => running;

        public override bool Open(string deviceId) => running = true;

        public override bool Close()
        {
            running = false;
            return true;
        }

        public override bool Flush() => Input.Flush();

        public override bool SendMessage(TxMessage txMessage)
        {
            var frame = txMessage.Buffer.Take(txMessage.Length).ToArray();
            lock (Sent) Sent.Add(frame);
            Input.WriteData(Answer(frame));
            return true;
        }

        protected virtual byte[] Answer(byte[] frame) => frame;

        protected override bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutSeconds = 0)
        {
            return Input.ReadData(numBytesToRead, dataBuffer, (uint)timeOutSeconds);
        }
    }
}
