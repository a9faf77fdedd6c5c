namespace PRIRORA.TalbeVik.IO {
    using System;

    /// <summary>
    /// Event args for received midi data.
    /// </summary>
    public class MidiDataEventArgs : EventArgs {
        /// <summary>
        /// The buffer is held by reference, not copied, so changes the sender makes after raising
        /// the event are seen by handlers.
        /// </summary>
        private readonly byte[] data;

        /// <summary>
        /// The count of valid bytes, kept apart from the buffer size.
        /// </summary>
        private readonly int length;

        private readonly int daisyChainIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="MidiDataEventArgs" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="length">The length.</param>
        /// <param name="daisyChainIndex">Index of the daisy chain.</param>
        public MidiDataEventArgs(byte[] data, int length, int daisyChainIndex = 0) {
            this.length = length;
            this.daisyChainIndex = daisyChainIndex;
            this.data = data;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data {
            get {
                return this.data;
            }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public int Length {
            get {
                return this.length;
            }
        }

        /// <summary>
        /// Gets the index of the daisy chain.
        /// </summary>
        /// <value>
        /// The index of the daisy chain.
        /// </value>
        public int DaisyChainIndex {
            get {
                return this.daisyChainIndex;
            }
        }
    }
}
