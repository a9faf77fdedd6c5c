/*
 * Extension helpers used by the dispatcher monitors: converting Stopwatch ticks to milliseconds,
 * classifying priorities, and producing short descriptions of timer handlers and stack frames.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Threading;

namespace Diagnostics
{
    internal static class ConnectionHelper
    {
        /// <summary>
        /// Reads the compiler-generated backing field of the Tick event, which holds the multicast
        /// delegate of all attached handlers.
        /// </summary>
        private static readonly FieldInfo TickField = typeof(DispatcherTimer).GetField("Tick", BindingFlags.Instance | BindingFlags.NonPublic);

        public static string DescribeTickHandlers(this DispatcherTimer timer)
        {
            // The field is null when no handler is attached, and the method then returns an empty
            // string.
            MulticastDelegate invocationList = (MulticastDelegate)ConnectionHelper.TickField.GetValue(timer);
            if (invocationList == null) { return String.Empty; }
            Delegate[] methodDelegates = invocationList.GetInvocationList();
            int length = methodDelegates.Length;
            StringBuilder rv = new StringBuilder();
            if (length > 0)
            {
                var d = methodDelegates[0];
                // Only the first handler is spelled out; for three handlers the result looks like
                // "    {MyObj, Void OnTick(System.Object, System.EventArgs)} + 2 more" followed by
                // a newline.
                rv.Append("    {").Append(d.Target).Append(", ").Append(d.Method).Append("}");
                if (length > 1)
                {
                    rv.Append(" + ").Append(length - 1).Append(" more\n");
                }
            }
            return rv.ToString();
        }

        public static long TicksToMilliseconds(this long ticks)
        {
            // Multiplying before dividing keeps precision; with a Frequency of 10,000,000, 250,000
            // ticks become 25 ms, and fractions are truncated.
            return ticks * 1000 / Stopwatch.Frequency;
        }

        public static bool IsValid(this DispatcherPriority priority)
        {
            switch (priority)
            {
                // Only Invalid and Inactive count as invalid, because operations at those
                // priorities are not run by the dispatcher.
                case DispatcherPriority.Invalid:
                case DispatcherPriority.Inactive:
                    return false;
                default:
                    return true;
            }
        }

        public static string GetFullMethodName(this StackFrame frame)
        {
            MethodBase method = frame.GetMethod();
            string name = method.Name;
            Type type = method.DeclaringType;
            // Methods without a declaring type yield only their bare name.
            return type != null ? type.FullName + '.' + name : name;
        }
    }
}
