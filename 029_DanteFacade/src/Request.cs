using System;
using System.Diagnostics;

namespace DanteFacade
{
    /// <summary>
    /// A request submitted to the Dante API. The native side answers it asynchronously with an
    /// error code (<see cref="Result"/>); until then it is pending.
    /// </summary>
    public abstract class Request
    {
        static long s_lastRequestId;

        readonly Stopwatch m_age = Stopwatch.StartNew();
        const uint Success = (uint)Result.Success, InProgress = (uint)Result.InProgress;

        uint m_result = InProgress;

        protected Request()
        {
            RequestId = System.Threading.Interlocked.Increment(ref s_lastRequestId);
        }

        /// <summary>The id the native request carries; 0 once the response has been handled.</summary>
        internal long RequestId { get; set; }

        /// <summary>The id as the native request handle.</summary>
        internal unsafe void* Id
        {
            get { return (void*)RequestId; }
        }

        /// <summary>The native error code of the response; InProgress while pending.</summary>
        public Result Result
        {
            get { return (Result)m_result; }
        }

        public bool WasSuccessful
        {
            get { return m_result == Success; }
        }

        /// <summary>The native message for <see cref="Result"/>.</summary>
        public unsafe string ErrorString
        {
            get { return new string(NativeMethods.aud_error_message(m_result, null)); }
        }

        public string ResultString
        {
            get { return m_result + " (" + ErrorString + ")"; }
        }

        /// <summary>Milliseconds since the request was made or last reset for resubmission.</summary>
        public long Age
        {
            get { return m_age.ElapsedMilliseconds; }
        }

        /// <summary>Makes the request pending again, so that it can be submitted once more.</summary>
        public void ResetForResubmission()
        {
            m_result = InProgress;
            m_age.Restart();
        }

        /// <summary>Submits the request once more when it has been cancelled (set by whoever queued it); null for none.</summary>
        public Action ReSubmissionCallback { get; set; }

        /// <summary>How many responses the request has had, over all its submissions.</summary>
        public uint ResponseCount { get; private set; }

        internal virtual void ProcessResponse(uint error)
        {
            ResponseCount++;
            m_result = error;
        }

        internal void ProcessResponse(Result result)
        {
            ProcessResponse((uint)result);
        }

        /// <summary>Frees what the request holds for the native side while it is pending; nothing by default.</summary>
        internal virtual void FreeResources()
        {
        }

        public override string ToString()
        {
            return GetType().Name + "#" + RequestId;
        }
    }

    /// <summary>A request whose callback runs when the response has been processed.</summary>
    public class RequestWithCallback<TRequest> : Request where TRequest : Request
    {
        public RequestCallback<TRequest> Callback { get; set; }

        internal override void ProcessResponse(uint error)
        {
            base.ProcessResponse(error);
            Callback?.Invoke(this as TRequest);
        }
    }

    /// <summary>A request that carries nothing but its callback.</summary>
    public class BlankRequest : RequestWithCallback<BlankRequest>
    {
    }

    /// <summary>A request that carries one value to apply.</summary>
    public class ValueRequest<T> : RequestWithCallback<ValueRequest<T>>
    {
        public ValueRequest(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
