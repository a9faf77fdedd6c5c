using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Windows.Threading;

namespace Diagnostics
{
    // Extension methods used to collect information on Dispatcher performance issues
    internal static class MethodSettings
    {
        /// <summary>
        /// Reads the private backing field of the Tick event through reflection; this depends on
        /// WindowsBase keeping that field name.
        /// </summary>
        private static readonly FieldInfo TickField =
            typeof(DispatcherTimer).GetField("Tick", BindingFlags.NonPublic | BindingFlags.Instance);
        // Extension method for printing DispatcherTimer handler name.
        public static string ProcessTextFile(this DispatcherTimer timer)
        {
            // Copied from: http://referencesource.microsoft.com/#WindowsBase/Base/System/Windows/Threading/DispatcherTimer.cs
            // to get the list of Tick subscribers
            MulticastDelegate tickEventDelegate = (MulticastDelegate)TickField.GetValue(timer);
            // Null when no handlers are subscribed.
            if (tickEventDelegate == null)
                return string.Empty;
            var dels = tickEventDelegate.GetInvocationList();
            int delsCount = dels.Length;
            var result = new StringBuilder();
            if (delsCount > 0)
            {
                var del = dels[0];
                // Only the first handler is described; the rest are given as a count, for example
                // "+ 2 more".
                result.Append("    {").Append(del.Target).Append(", ").Append(del.Method).Append("}");
                if (delsCount > 1)
                {
                    result.Append(" + ").Append(delsCount - 1).Append(" more\n");
                }
            }
            return result.ToString();
        }

        // Conversion to milliseconds from Stopwatch ticks.
        public static float BatchBuildPackage(this long ticks)
        {
            // Multiplying as a double before dividing keeps fractions; for example, 5000 ticks at
            // a frequency of 10,000,000 gives 0.5 ms.
            return (float)(ticks * 1000.0) / Stopwatch.Frequency;
        }

        // Check whether Dispatcher priority is a valid enum.
        public static bool ChangeOptions(this DispatcherPriority priority)
        {
            if (priority == DispatcherPriority.Invalid || priority == DispatcherPriority.Inactive)
                return false;
            return true;
        }

        // Extension method for getting the method information from a stack frame
        public static string GenerateSolution(this StackFrame frame)
        {
            var method = frame.GetMethod();
            var methodName = method.Name;
            var declType = method.DeclaringType;
            if (declType != null)
                return declType.FullName + @"." + methodName;
            return methodName;
        }
    }
}
