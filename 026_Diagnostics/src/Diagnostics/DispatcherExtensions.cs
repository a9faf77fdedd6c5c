using System;
using System.Linq;

namespace Diagnostics
{
    /// <summary>
    /// Extension methods used by Dispatcher profiling.
    /// </summary>
    internal static class DispatcherExtensions
    {
        /// <summary>
        /// Reads the private Tick backing field by reflection; this is null if the framework has no
        /// field of that name, and GetValue would then throw.
        /// </summary>
        private static readonly System.Reflection.FieldInfo TickEventFieldInfo = typeof(System.Windows.Threading.DispatcherTimer).GetField("Tick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>
        /// Get an indented description of the first Tick handler of this
        /// DispatcherTimer and the count of any further handlers.
        /// </summary>
        /// <param name="dispatcherTimer">Dispatcher timer.</param>
        /// <returns>Handler description, or an empty string if there are no
        /// handlers.</returns>
        public static string GetTickHandlersDescription(this System.Windows.Threading.DispatcherTimer dispatcherTimer)
        {
            MulticastDelegate eventDelegate = (MulticastDelegate)TickEventFieldInfo.GetValue(dispatcherTimer);

            // A timer with no Tick handlers has a null field.
            if (eventDelegate == null)
            {
                return string.Empty;
            }

            var invocationList = eventDelegate.GetInvocationList();
            int invocationCount = invocationList.Length;
            var invocations = new System.Text.StringBuilder();

            if (invocationCount > 0)
            {
                var d = invocationList[0];
                // Only the first handler is named and the rest are counted; with 3 handlers this
                // gives the first one plus "+ 2 more".
                invocations.Append($"    {{{d.Target}, {d.Method}}}");
                if (invocationCount > 1)
                {
                    invocations.Append(" + " + (invocationCount - 1) + " more\n");
                }
            }
            return invocations.ToString();
        }

        /// <summary>
        /// Converts from a number of Stopwatch ticks into a number of 
        /// milliseconds.
        /// </summary>
        /// <param name="ticks">Ticks.</param>
        /// <returns>Milliseconds.</returns>
        public static float TicksToMilliseconds(this long ticks)
        {
            // The tick count is turned into a double before multiplying, so large counts don't
            // overflow a long; at a frequency of 10,000,000, 25,000 ticks give 2.5 ms.
            return (float)(ticks * 1000.0) / System.Diagnostics.Stopwatch.Frequency;
        }

        /// <summary>
        /// Is the provided DispatcherPriority a real one, i.e. neither Invalid
        /// nor Inactive?
        /// </summary>
        public static bool IsRealPriority(this System.Windows.Threading.DispatcherPriority priority)
        {
            return priority != System.Windows.Threading.DispatcherPriority.Invalid && 
                priority != System.Windows.Threading.DispatcherPriority.Inactive;
        }

        /// <summary>
        /// Gets the fully qualified and simplified name of a stack frame.
        /// </summary>
        /// <param name="frame">Stack frame.</param>
        /// <returns>Stack frame method name.</returns>
        public static string GetFullMethodName(this System.Diagnostics.StackFrame frame)
        {
            var method = frame.GetMethod();
            var methodName = method.Name;
            var classType = method.DeclaringType;
            // DeclaringType is null for global methods, so only the bare method name is returned
            // then.
            return (classType != null)
                ? classType.FullName + "." + methodName
                : methodName;
        }
    }
}
