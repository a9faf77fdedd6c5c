namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// Base for device drivers. Connection forwards every open, close, flush, send and read to one
    /// instance of this class, so implementations decide the blocking and error behaviour seen by
    /// callers.
    /// </summary>
    public abstract class CommsDriver
    {
        #region Public Methods
        /// <summary>
        /// True if the comms channel is running.
        /// </summary>
        public abstract bool IsRunning { get; }

        /// <summary>
        /// Should attempt to open a comms channel to the device with the specified ID.
        /// </summary>
        /// <param name="deviceId">Unique ID of the device e.g. serial number or port used.</param>
        /// <returns>True if device was successfully opened, false otherwise.</returns>
        public abstract bool Open(string deviceId);

        /// <summary>
        /// Should close the comms channel and release resources used by the CommsDriver.
        /// </summary>
        /// <returns>True if open comms channel was successfully closed, false otherwise.</returns>
        public abstract bool Close();

        /// <summary>
        /// Clears the receive queue.
        /// </summary>
        /// <returns>True if cleared, false otherwise.</returns>
        public abstract bool Flush();

        /// <summary>
        /// Writes the message to the comms channel, i.e. sends the message.
        /// </summary>
        /// <param name="txMessage"></param>
        /// <returns>True if all bytes written, false otherwise.</returns>
        public abstract bool SendMessage(TxMessage txMessage);

        /// <summary>
        /// Reads the specified number of bytes into dataBuffer from the comms channel, blocking for the specified timeout.
        /// </summary>
        /// <param name="numBytesToRead"></param>
        /// <param name="dataBuffer"></param>
        /// <param name="timeOutSeconds"></param>
        /// <returns>True if all data was read, false otherwise.</returns>
        protected internal abstract bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutSeconds = 0);
        #endregion
    }
}
