using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace DanteFacade.Runtime
{
    /// <summary>
    /// A Self-Contained Dante Runtime
    /// </summary>
    public abstract partial class DanteRuntime
    {
        /// <summary>
        /// Null until the constructor fetches it from the environment; the event loop passes it to
        /// RuntimeStep unchecked.
        /// </summary>
        unsafe dante_runtime* m_runtime = null; // runtime handle
        TraceSource m_trace;

        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool RuntimeWorkIsAvailable();

        protected abstract void RuntimeSubmitExternalRequests(UInt32 remainingMs);

        /// <summary>
        /// The event loop will trace a message if punctuality checks exceed this millisecond threshold 
        /// </summary>
        static ulong PunctualityWarningThresholdMs = 3000;

        /// <summary>
        /// The minimum value for the Dante API timeout in milliseconds
        /// </summary>
        static UInt32 MinDanteTimeoutMs = 1;
        /// <summary>
        /// The maximum value for the Dante API timeout in milliseconds
        /// </summary>
        static UInt32 MaxDanteTimeoutMs = 10;
               
        /// <summary>
        /// Tick of the previous loop pass, in milliseconds from GetTickCount64; the start of
        /// DanteEventLoop resets it so start-up time is not counted.
        /// </summary>
        ulong m_lastProcessTick = 0;
        /// <summary>
        /// Running maxima, only ever raised, so each warning reports the worst value since
        /// construction.
        /// </summary>
        ulong m_maxProcessInterval = 0;
        ulong m_maxProcessWorkMs = 0;


        /// <summary>
        /// Contructs a DanteRuntime ready for use
        /// </summary>
        /// <param name="dapiEnvironment"></param>
        /// <param name="traceSource"></param>
        public DanteRuntime(DapiEnvironment dapiEnvironment, TraceSource traceSource)
        {
            if (dapiEnvironment == null) throw new ArgumentNullException("dapiEnvironment");
            if (traceSource == null) throw new ArgumentNullException("traceSource");

            m_trace = traceSource;

            unsafe
            {
                dapi* pDapi = (dapi *) dapiEnvironment.Id.ToPointer();
                m_runtime = NativeMethods.dapi_get_runtime(pDapi);
            }
        }       

        /// <summary>
        /// A synchronous event loop for the Dante Runtime to call Dante functionality
        /// </summary>
        /// <param name="RunLoop">The callback to run to indicate if the event loop should continue (true) or exit (false)</param>
        /// <returns></returns>
        public unsafe UInt32 DanteEventLoop(Func<bool> RunLoop)
        {
            m_trace.TraceEvent(TraceEventType.Information, 0, "Dante Event Loop starting");
            // Taken before the first pass so the first interval measures only loop latency.
            m_lastProcessTick = NativeMethods.GetTickCount64();

            try
            {
                // RunLoop is checked once per pass; an exception inside a pass is traced and the
                // loop carries on.
                while (RunLoop())
                {
                    try
                    {
                        // Guard for punctuality
                        CheckPunctuality();

                        // Process API step
                        UInt32 err = RuntimeStep(m_runtime);

                        // On error, trace to the error
                        if (err != 0) m_trace.TraceEvent(TraceEventType.Error,0, "RuntimeStep returned: {0}", new string(NativeMethods.aud_error_message(err, null)));
                    }
                    catch (Exception ex)
                    {
                        // Trace an error
                        m_trace.TraceEvent(TraceEventType.Error, 0, "Dante Event Loop: failed with {0}", ex);
                    }
                } // while (RunLoop())
            }
            finally
            {
                m_trace.TraceEvent(TraceEventType.Information, 0, "Dante Event Loop returning");
            }
            
            // Always zero; errors from steps are traced, never returned.
            return 0;
        }

        /// <summary>
        /// Gets trace for the DanteRuntime
        /// </summary>
        public TraceSource Trace
        {
            get
            {
                return m_trace;
            }
        }

        unsafe void InitRuntime(dapi* dapi)
        {
            m_runtime = NativeMethods.dapi_get_runtime(dapi);
        }

        /// <summary>
        /// Traces if the event loop hasn't been executed for over PunctualityWarningThresholdMs milliseconds
        /// </summary>
        void CheckPunctuality()
        {
            // Current Tick count
            ulong tickCount = NativeMethods.GetTickCount64();

            // Last time since process had been called
            ulong processInterval = tickCount - m_lastProcessTick;

            m_maxProcessInterval = Math.Max(processInterval, m_maxProcessInterval);

            // Example: last pass at tick 10000, now 13500, gives 3500 ms, above the 3000 ms
            // threshold, so a warning is traced.
            if (processInterval > PunctualityWarningThresholdMs)
            {
                m_trace.TraceEvent(TraceEventType.Warning, 0, "{0} ms since last process call (max {1} ms).", processInterval, m_maxProcessInterval);
            }

            // Set after the check, so each interval runs from one pass to the next.
            m_lastProcessTick = tickCount;
        }
                
        /// <summary>
        /// Traces how long the last processing step took, along with the longest one so far.
        /// </summary>
        void ProcessTimingTrace(ulong tickCount)
        {
            ulong processEndTime = NativeMethods.GetTickCount64();

            // Last time it took to process
            ulong processTime = processEndTime - tickCount;

            m_maxProcessWorkMs = Math.Max(processTime, m_maxProcessWorkMs);

            if (processTime > 0)
            {
                m_trace.TraceEvent(TraceEventType.Verbose, 0, "process_with_sockets took {0,4} ms (max {1,4} ms)", processTime, m_maxProcessWorkMs);
            }
        }
    }
}
