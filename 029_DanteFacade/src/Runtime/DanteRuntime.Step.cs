using System;

namespace DanteFacade.Runtime
{
    public abstract partial class DanteRuntime
    {
        /// <summary>
        /// One pass of the event loop: waits on the runtime's sockets for at most its timeout (kept
        /// within MinDanteTimeoutMs..MaxDanteTimeoutMs), submits external work when some is waiting,
        /// then lets the runtime process what arrived.
        /// </summary>
        unsafe UInt32 RuntimeStep(dante_runtime* runtime)
        {
            dante_sockets sockets;
            timeval timeout;
            UInt32 result = NativeMethods.dante_runtime_get_sockets_and_timeout(runtime, &sockets, &timeout);
            if (result != 0) return result;

            UInt32 timeoutMs = (UInt32)Math.Min(Math.Max(timeout.tv_sec * 1000L + timeout.tv_usec / 1000, MinDanteTimeoutMs), MaxDanteTimeoutMs);
            if (RuntimeWorkIsAvailable())
            {
                RuntimeSubmitExternalRequests(timeoutMs);
            }
            timeout.tv_sec = 0;
            timeout.tv_usec = (int)timeoutMs * 1000;
            NativeMethods.select(0, &sockets.read_fds, null, null, &timeout);

            ulong tickCount = NativeMethods.GetTickCount64();
            result = NativeMethods.dante_runtime_process_with_sockets(runtime, &sockets);
            ProcessTimingTrace(tickCount);
            return result;
        }
    }
}
