using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// Common group of settings for Dante.
    /// </summary>
    public class
        CommunicationsProtocol
            : SolraLor.CommunicationsProtocol
    {
        #region Construction and Termination

        private CommunicationsProtocol(string name)
                : base(name)
        {
        }

        /// <summary>
        /// Dante carries audio, metering, MIDI, control and serial signals; this mask is what
        /// SupportedSignals reports.
        /// </summary>
        private const Signals m_supportedIOFormats = Signals.SINGLE_CHANNEL_AUDIO | Signals.METER_PROTOCOL | Signals.MIDI | Signals.CONTROL_PROTOCOL | Signals.SERIAL;

        /// <summary>
        /// Single shared instance; the private constructor means Instance is the only way to get
        /// one.
        /// </summary>
        private static readonly CommunicationsProtocol m_networkProtocol = new CommunicationsProtocol("Dante");

        #endregion Construction and Termination

        #region Public Properties

        public static CommunicationsProtocol Instance
        {
            get { return m_networkProtocol; }
        }

        #endregion Public Properties

        #region Methods

        public override Signals
            SupportedSignals
        {
            get { return m_supportedIOFormats; }
        }

        public override Connection
            BuildConnection(
                ConnectionID id,
                IODevice.RedundancyRank redundancy = IODevice.RedundancyRank.Primary)
        {
            // Always returns null; callers must handle a null connection for Dante.
            return null;
        }

        #endregion Methods
    }
}
