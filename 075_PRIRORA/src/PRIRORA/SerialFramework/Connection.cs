using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// A comms object that refers to a CommsDriver.
    /// </summary>
    public class Connection
    {
        #region Constructors
        /// <summary>
        /// Constructs a Comms object for sending and receiving data with the device.
        /// </summary>
        /// <param name="serial">The serial number comms are with.</param>
        /// <param name="commsDriver">Comms driver to wrap.</param>
        protected Connection(string serial, CommsDriver commsDriver)
        {
            // A null driver would make every later member fail, since none of them check it again.
            PriroraAssert.Assert(commsDriver != null);
            Serial = serial;
            CommsDriver = commsDriver;
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// Returns serial number used to connect the comms object.
        /// </summary>
        public string Serial { get; }

        /// <summary>
        /// Returns the comms driver.
        /// </summary>
        public CommsDriver CommsDriver { get; }

        /// <summary>
        /// Returns true if comms driver is open.
        /// </summary>
        public bool ConnectionOpen()
        {
            return CommsDriver.IsRunning;
        }

        /// <summary>
        /// Commands the driver to open a connection.
        /// </summary>
        public virtual bool Open()
        {
            // Serial is passed unchanged as the device ID, so it must be whatever form the
            // driver's Open expects.
            return CommsDriver.Open(Serial);
        }

        /// <summary>
        /// Commands the driver to close the connection.
        /// </summary>
        public virtual void Close()
        {
            // The driver's result is dropped, so callers cannot tell whether closing succeeded.
            CommsDriver.Close();
        }

        /// <summary>
        /// Commands the connection to send a message.
        /// </summary>
        /// <param name="txMessage"></param>
        /// <returns></returns>
        public virtual bool Send(TxMessage txMessage)
        {
            return CommsDriver.SendMessage(txMessage);
        }

        /// <summary>
        /// Clears the comms channel receive queue 
        /// </summary>
        /// <returns>True if cleared, false otherwise.</returns>
        public bool Flush()
        {
            return CommsDriver.Flush();
        }
        #endregion

        #region Private Methods
        //Reads the specified number of bytes into dataBuffer from the comms channel, blocking for the specified timeout.
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, int timeOutSeconds)
        {
            // The argument order differs from ReadData: the buffer comes first here and second
            // there.
            return (CommsDriver.ReadData(numBytesToRead, dataBuffer, timeOutSeconds));
        }
        #endregion

        /// <summary>
        /// For debug displays.
        /// </summary>
        /// <param name="preamble"></param>
        public virtual void Show(string preamble)
        {
            Console.WriteLine("{0}Serial Number: {1}", preamble, Serial);
            // Calls into the driver, so the output reflects the live state when shown.
            Console.WriteLine("{0}Connection Open: {1}", preamble, ConnectionOpen());
        }
    }
}
