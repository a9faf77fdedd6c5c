namespace PRIRORA.TalbeVik.IO {
    using System;

    /// <summary>
    /// Generic class to handle MIDI input.
    /// </summary>
    public abstract class MidiController {
        /// <summary>
        /// The connector number passed at construction; it never changes.
        /// </summary>
        private readonly int index;

        /// <summary>
        /// Initializes a new instance of the <see cref="MidiController" /> class.
        /// </summary>
        /// <param name="connectorNum">The connector number.</param>
        protected MidiController(int connectorNum) {
            this.index = connectorNum;
        }

        /// <summary>
        /// Gets the index of the Midi connector.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index {
            get {
                return this.index;
            }
        }

        /// <summary>
        /// Sends the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="daisyChainIndex">Index of the daisy chain.</param>
        public abstract void SendData(byte[] data, int daisyChainIndex = 0);

        /// <summary>
        /// Receiveds the midi data.
        /// </summary>
        /// <param name="daisyChainIndex">Index of the daisy chain.</param>
        /// <param name="length">The length.</param>
        /// <param name="data">The data.</param>
        public void ReceivedMidiData(int daisyChainIndex, int length, byte[] data) {
            // The length is passed on unchanged, so handlers should read only the first Length
            // bytes of data.
            this.OnReceivedData(new MidiDataEventArgs(data, length, daisyChainIndex));
        }

        #region Received Data handling

        /// <summary>
        /// Occurs when [received data].
        /// </summary>
        public event EventHandler<MidiDataEventArgs> ReceivedData;

        /// <summary>
        /// Called on new data received.
        /// </summary>
        /// <param name="args">The <see cref="MidiDataEventArgs" /> instance containing the event data.</param>
        private void OnReceivedData(MidiDataEventArgs args) {
            // The null-conditional call means data with no subscribers is dropped silently.
            this.ReceivedData?.Invoke(this, args);
        }

        #endregion Received Data handling
    }
}
