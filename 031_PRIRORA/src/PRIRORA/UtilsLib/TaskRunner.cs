using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Runs <see cref="TaskCallback"/> once on a pool thread. The callback polls
    /// <see cref="Cancellation"/> to stop early when AbortTask is called. When it returns, its
    /// result is put in <see cref="PendingResult"/> and <see cref="Completing"/> is raised before
    /// the task completes.
    /// </summary>
    public abstract class TaskRunner<T>
    {
        private readonly string m_name;
        private Task<T> m_task;

        protected TaskRunner(string name)
        {
            m_name = name;
        }

        public event EventHandler Completing;

        protected CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        /// <summary>
        /// The result of the callback, set before Completing is raised.
        /// </summary>
        public T PendingResult { get; private set; }

        protected abstract T TaskCallback();

        /// <summary>
        /// Starts the callback; a second call does nothing.
        /// </summary>
        public void RunTask()
        {
            lock (Cancellation)
            {
                if (m_task != null) return;
                m_task = Task.Run(() => Run());
            }
        }

        /// <summary>
        /// Asks the callback to stop.
        /// </summary>
        public void AbortTask()
        {
            Cancellation.Cancel();
        }

        /// <summary>
        /// The running task, or null before RunTask.
        /// </summary>
        public Task<T> GetTask()
        {
            lock (Cancellation)
            {
                return m_task;
            }
        }

        private T Run()
        {
            ThreadManager.AddAndSetDebugName(m_name);
            try
            {
                PendingResult = TaskCallback();
                Completing?.Invoke(this, EventArgs.Empty);
                return PendingResult;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
