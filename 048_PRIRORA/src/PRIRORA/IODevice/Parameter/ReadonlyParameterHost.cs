/*
 * Parameter host that takes its trace source from a card and reports the family it was given, with
 * CanBeWrittenTo always false.
 */
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.Parameter
{
    public sealed class ReadonlyParameterHost : IHostsDeviceParameters
    {
        readonly Families family;
        private SeverityTraceSource m_Trace;

        public ReadonlyParameterHost
        (
            Card card,
            Families family
        )
        {
            // The card's trace is read once here and kept; card must not be null.
            Trace = card.Trace;
            this.family = family;
        }

        public SeverityTraceSource Trace
        {
            get { return m_Trace; }
            private set { m_Trace = value; }
        }

        public bool CanBeWrittenTo
        {
            get { return false; }
        }

        // From IHostsDeviceParameters
        Families IHostsDeviceParameters.Family
        {
            get { return family; }
        }
    }
}
