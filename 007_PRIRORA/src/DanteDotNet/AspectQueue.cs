/*
 * Holds an action together with a context object until disposed; Dispose clears both references,
 * so the properties read null afterward.
 */
using System;

namespace DanteDotNet
{
    internal sealed class AspectQueue : IDisposable
    {
        public Action Action { get; private set; }
        public object Context { get; private set; }

        public AspectQueue(Action action, object context)
        {
            Action = action;
            Context = context;
        }

        public void Dispose()
        {
            ReplaceMemory(true);
        }

        private void ReplaceMemory(bool disposing)
        {
            // Only the disposing path clears the properties; a false argument leaves them
            // unchanged.
            if (!disposing)
            {
                return;
            }

            Action = null;
            Context = null;
        }
    }
}
