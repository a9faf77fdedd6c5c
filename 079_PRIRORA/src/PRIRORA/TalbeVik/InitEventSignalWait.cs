/*
 * Builds an InitEventSignal and an InitEventWait around one new, unset AutoResetEvent, so
 * performing the signal step lets the wait step continue.
 */
namespace PRIRORA.TalbeVik
{
    using System.Threading;
    using PRIRORA.Severity;

    // Command for waiting on startup
    public static class InitEventSignalWait
    {
        public static void CreateSignalAndWaitPair(SeverityTraceSource initTrace, string eventName, out InitEventSignal initEventSignal, out InitEventWait initEventWait)
        {
            var autoResetEvent = new AutoResetEvent(false);
            initEventSignal = new InitEventSignal(initTrace, eventName, autoResetEvent);
            initEventWait = new InitEventWait(initTrace, eventName, autoResetEvent);
        }
    }
}
