/*
 * A standalone Assigner that looks up every function in this process. FindFunction logs an error
 * when it is given any location other than Here, but it still does the local lookup.
 * AssignByIdOrByReference wraps the base assignment, logs any failure, rethrows only when
 * ProcessUtil.UnhandledExceptionsTerminateProcess is set, and records timing metrics whether or
 * not the assignment succeeded.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.AssignerLib
{

    public class LocalAssigner : Assigner
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("LocalAssigner", SourceLevels.Information);

        /// <summary>
        /// The constructor is protected, so instances come only from derived types.
        /// </summary>
        protected LocalAssigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null, bool singleThreadInput = false)
            : base(controlDictionarySize, functionDictionarySize, latencyManager, singleThreadInput)
        {

        }

        public override NetworkTypes.ServerLocation Location { get { return NetworkTypes.ServerLocation.Standalone; } }

        protected internal override AssignableFunction FindFunction(NetworkTypes.FunctionId functionId, NetworkTypes.AssignerFunctionLocation functionLocation)
        {
            if (functionLocation != NetworkTypes.AssignerFunctionLocation.Here)
                TraceSource.TraceEvent(TraceEventType.Error, 0, "FindFunction for function [{0}] passed location [{1}] but expected [{2}].", functionId, functionLocation, NetworkTypes.AssignerFunctionLocation.Here);
            // The cast reaches FindFunctionLocally through the IAssignerInternals interface, which
            // this type implements through the Assigner base.
            return ((IAssignerInternals)this).FindFunctionLocally(functionId);
        }

        protected override void AssignByIdOrByReference(NetworkTypes.ControlId controlId, NetworkTypes.AssignerControlLocation controlLocation,
            NetworkTypes.FunctionId functionId, NetworkTypes.AssignerFunctionLocation functionLocation, AssignableControl control = null, AssignableFunction assignableFunction = null)
        {
            // The start time is taken before the try, so the finally block always has a value to
            // measure from.
            var stopwatch = Stopwatch.GetTimestamp();
            try
            {
                base.AssignByIdOrByReference(controlId, controlLocation, functionId, functionLocation, control, assignableFunction);
            }
            catch (Exception exc)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "AssignByIdOrByReference FAILED assigning Function:[{0} {1}] -> Control:[{2} {3}]",
                    functionId, functionLocation, controlId, NetworkTypes.AssignerControlLocation.Here);
                TraceSource.TraceEvent(TraceEventType.Error, 0, "{0}", exc);
                // When the flag is false, the exception is swallowed and the caller sees a normal
                // return.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                // This runs on success, on a swallowed failure, and on a rethrow alike.
                RecordAssignMetrics(stopwatch);
            }
        }
    }
}
