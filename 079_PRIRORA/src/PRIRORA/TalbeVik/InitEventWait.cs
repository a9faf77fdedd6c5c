/*
 * An init step that blocks its thread, with no timeout, until the paired InitEventSignal sets
 * their shared event. The signal must run on another thread, such as inside a section started on a
 * separate thread, or earlier on this one; otherwise the wait never returns.
 */
namespace PRIRORA.TalbeVik
{
    using System.Text;
    using System.Threading;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    // https://msdn.microsoft.com/en-us/library/system.threading.autoresetevent.aspx
    public class InitEventWait : IPerformsInit
    {
        #region Variables

        private readonly SeverityTraceSource initTrace;
        private readonly string name;
        private readonly AutoResetEvent autoResetEvent;

        #endregion

        #region Construction
        internal InitEventWait(SeverityTraceSource initTrace, string eventName, AutoResetEvent autoResetEvent)
        {
            this.initTrace = initTrace;
            name = "InitEventWait: " + eventName;
            this.autoResetEvent = autoResetEvent;
        }

        #endregion

        #region Properties

        private SeverityTraceSource InitTrace => initTrace;

        public string Name => name;

        private AutoResetEvent AutoResetEvent => autoResetEvent;

        #endregion

        #region IPerformsInit implementation

        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation("'" + Name + "': waiting");
            AutoResetEvent.WaitOne();
            InitTrace.TraceInformation("'" + Name + "': continuing");
            // The auto-reset wait has already cleared the event; this also drops any extra Set
            // that arrived after the release, so a later wait on the same event blocks again.
            AutoResetEvent.Reset();
        }

        public void Print(StringBuilder stringBuilder, string prefix = "") => stringBuilder.Append(prefix).AppendLine(Name);

        #endregion
    }
}
