using System;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// A piece of work queued on the ConMon client: the action that submits a request, and the
    /// name of the call that queued it (for traces).
    /// </summary>
    internal sealed class RequestWork : IDisposable
    {
        public RequestWork(Action action, string context)
        {
            Action = action;
            Context = context;
        }

        public Action Action { get; private set; }
        public string Context { get; }

        public void Dispose()
        {
            Action = null;
        }
    }
}
