using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Project assertions. A failed assertion is always traced as an error with its stack trace
    /// and then handed to Debug.Fail, so it stops only builds and hosts where Debug.Fail does;
    /// elsewhere execution carries on after the trace.
    /// </summary>
    public static class PriroraAssert
    {
        public static readonly TraceSource Trace = new TraceSource("PriroraAssert", SourceLevels.Warning);

        public static void Assert(bool condition)
        {
            if (!condition) Fail("Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition) Fail(message);
        }

        /// <summary>
        /// Checks <paramref name="condition"/> only when <paramref name="when"/> holds: a true
        /// <paramref name="when"/> must come with a true condition.
        /// </summary>
        public static void EXPECT(bool condition, bool when)
        {
            if (when && !condition) Fail("Expectation failed");
        }

        /// <summary>
        /// True when every item satisfies the predicate (also for an empty sequence). A null
        /// sequence gives false, so Assert(ForAll(null, ...)) fails.
        /// </summary>
        public static bool ForAll<T>(IEnumerable<T> items, Func<T, bool> predicate)
        {
            return items != null && items.All(predicate);
        }

        public static void Fail(string message)
        {
            Trace.TraceEvent(TraceEventType.Error, 0, "PriroraAssert: {0}\n{1}", message, new StackTrace(1, true));
            Debug.Fail(message);
        }
    }
}
