/*
 * Holds an Action together with a context object and drops both references when disposed. The
 * properties can only be set by the constructor and by Dispose, so after Dispose both read as
 * null.
 */
using System;

namespace DanteDotNet
{
    internal sealed class RegistryConverter : IDisposable
    {
        private Action action;
        private object context;

        public RegistryConverter(Action action, object context)
        {
            Action = action;
            Context = context;
        }

        public Action Action
        {
            get
            {
                return action;
            }

            private set
            {
                action = value;
            }
        }

        public object Context
        {
            get
            {
                return context;
            }

            private set
            {
                context = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path clears anything, and the public Dispose always passes true.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            Action = null;
            Context = null;
        }
    }
}
