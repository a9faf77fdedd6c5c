/*
 * Holds optional begin and end actions that CallBegin and CallEnd invoke, each doing nothing while
 * its action is unset. Dispose clears both actions, so later calls become no-ops.
 */
using System;

namespace PRIRORA.DanteDotNet
{
    public class TaskCallbacks : IDisposable
    {
        Action beginCallback;
        Action endCallback;

        public TaskCallbacks()
        {
        }

        public Action BeginTaskCallback
        {
            get
            {
                return this.beginCallback;
            }
            set
            {
                this.beginCallback = value;
            }
        }

        public Action EndTaskCallback
        {
            get
            {
                return this.endCallback;
            }
            set
            {
                this.endCallback = value;
            }
        }

        public void CallBegin()
        {
            // Copying to a local means a concurrent set to null between the check and the call
            // cannot cause a NullReferenceException.
            Action action = this.BeginTaskCallback;
            if (action != null)
            {
                action();
            }
        }

        public void CallEnd()
        {
            Action action = this.EndTaskCallback;
            if (action != null)
            {
                action();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Only delegate references are dropped. Dispose is the only caller, always passing
            // true.
            if (disposing)
            {
                this.BeginTaskCallback = null;
                this.EndTaskCallback = null;
            }
        }
    }
}
