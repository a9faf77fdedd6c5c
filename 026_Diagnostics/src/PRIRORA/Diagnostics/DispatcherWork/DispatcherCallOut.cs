using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace PRIRORA.Diagnostics.DispatcherWork
{
    /// <summary>
    /// Helper methods for analyzing a dispatcher call operation.
    /// </summary>
    public static class DispatcherCallOut
    {
        /// <summary>
        /// The name of the method through which the dispatcher calls out to the dispatched work.
        /// </summary>
        public const string DispatcherWorkMethodCallName =  "InternalRealCall";

        /// <summary>
        /// Get the stack frame representing the current method that is in the process of being dispatched.
        /// 
        /// i.e. find the stack frame before we reached the dispatcher invoke and starts the proper callout.
        /// </summary>
        public static StackFrame GetCurrent()
        {
            StackTrace stackTrace = new StackTrace();
            StackFrame[] stackFrames = stackTrace.GetFrames();
            if (stackFrames == null)
            {
                return null;
            }

            // Frames are walked from the innermost outward and stop at the first frame whose
            // method name contains the dispatcher call-out name. Reverse then puts the frame just
            // inside that call-out first. If no frame matches, the whole stack is kept, and the
            // outermost frame is returned.
            StackFrame[] selectedFrames = stackFrames.TakeWhile(s => !s.GetMethod().Name.Contains(DispatcherWorkMethodCallName)).Reverse().ToArray();
            if (selectedFrames.Length == 0)
            {
                return null;
            }

            // use the method immediately above
            return selectedFrames[0];
        }
    }
}
