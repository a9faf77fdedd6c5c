/*
 * Holds an Action and an arbitrary context object together, and disposing clears both references
 * so the pair no longer keeps them reachable.
 */
using System;

namespace DanteDotNet
{
    internal sealed class FileQueue : IDisposable
    {
        private Action action;
        private object context;

        public FileQueue(Action action, object context)
        {
            Action = action;
            Context = context;
        }

        public Action Action
        {
            get { return action; }
            private set { action = value; }
        }

        public object Context
        {
            get { return context; }
            private set { context = value; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path clears the fields; with false nothing happens, and a second call
        /// just sets them to null again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Action = null;
                Context = null;
            }
        }
    }
}
