/*
 * Holds an action and a context object side by side; disposing drops both references through the
 * private helper, and they can only be set by the constructor.
 */
using System;

namespace DanteDotNet
{
    internal sealed class ActivatorSet : IDisposable
    {
        private Action action;
        private object context;

        public ActivatorSet(Action action, object context)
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
            BatchBuildPackage(true);
        }

        private void BatchBuildPackage(bool disposing)
        {
            // Only the disposing path clears anything; a call with false leaves both references in
            // place.
            if (disposing)
            {
                Action = null;
                Context = null;
            }
        }
    }
}
