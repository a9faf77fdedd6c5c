/*
 * An init step that releases a matching InitEventWait by setting the AutoResetEvent both share. If
 * no wait is blocked yet, the event stays set and the next wait passes straight through. Setting
 * it twice before a wait still releases only one wait.
 */
namespace PRIRORA.TalbeVik
{
    using System.Text;
    using System.Threading;
    using PRIRORA.Severity;

    public class InitEventSignal : IPerformsInit
    {
        private readonly SeverityTraceSource initTrace;
        private readonly AutoResetEvent autoResetEvent;
        private readonly string name;

        internal InitEventSignal(SeverityTraceSource initTrace, string eventName, AutoResetEvent autoResetEvent)
        {
            this.initTrace = initTrace;
            name = "InitEventSignal: " + eventName;
            this.autoResetEvent = autoResetEvent;
        }

        #region Properties

        private SeverityTraceSource InitTrace => initTrace;

        private AutoResetEvent AutoResetEvent => autoResetEvent;

        public string Name => name;

        #endregion

        #region IPerformsInit implementation

        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation(Name + ": signalling");
            // Returns at once, so it never blocks the section that runs it.
            AutoResetEvent.Set();
        }

        public void Print(StringBuilder stringBuilder, string prefix = "") => stringBuilder.Append(prefix).AppendLine(Name);

        #endregion
    }
}
