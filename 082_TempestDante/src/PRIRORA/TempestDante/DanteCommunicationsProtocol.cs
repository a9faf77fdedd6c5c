/*
 * Supplies the single Dante communications protocol, named "Dante", for the SolraLor connection
 * framework. Its private constructor means the static Instance is the only object of this type,
 * and it reports audio, comms and MIDI as the signals Dante supports.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// Common group of settings for Dante.
    /// </summary>
    public class
        DanteCommunicationsProtocol
            : SolraLor.CommunicationsProtocol
    {
        #region Construction and Termination

        /// <summary>
        /// Private, so the static field below holds the only instance and callers reach it through
        /// Instance.
        /// </summary>
        private DanteCommunicationsProtocol(string name)
                : base(name)
        {
        }

        /// <summary>
        /// Dante carries audio, MIDI and (as comms) metering, control and serial signals; this mask is
        /// what SupportedSignals reports.
        /// </summary>
        private const Signals m_supportedIOFormats = Signals.Audio | Signals.Comms | Signals.Midi;

        /// <summary>
        /// Built once when the type is initialized, passing the name "Dante" to the base
        /// CommunicationsProtocol.
        /// </summary>
        private static readonly DanteCommunicationsProtocol m_networkProtocol = new DanteCommunicationsProtocol("Dante");

        #endregion Construction and Termination

        #region Public Properties

        public static DanteCommunicationsProtocol Instance
        {
            get { return m_networkProtocol; }
        }

        #endregion Public Properties

        #region Methods

        public override Signals
            SupportedSignals
        {
            // A fixed mask, so every caller sees the same three signal kinds.
            get { return m_supportedIOFormats; }
        }

        public override Connection
            BuildConnection(
                ConnectionID id,
                NetworkTypes.IODevice.RedundancyRank redundancy = NetworkTypes.IODevice.RedundancyRank.Main)
        {
            return null;
        }

        #endregion Methods
    }
}
