using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Runs queued actions one after another on a thread of its own, named after the queue, and
    /// registers itself with <see cref="QueueManager"/> so that its depth can be listed.
    /// </summary>
    public class PcActionQueue : DisposableObject
    {
        private readonly BlockingCollection<Action> m_actions = new BlockingCollection<Action>();
        private readonly TraceSource m_trace;
        private int m_deepestDepth;
        private volatile bool m_running;

        public PcActionQueue(string name, TraceSource trace, ThreadPriority priority = ThreadPriority.Normal)
        {
            ThreadName = name;
            m_trace = trace;
            var thread = new Thread(Run) { Name = name, IsBackground = true, Priority = priority };
            ThreadManager.Add(thread);
            thread.Start();
            QueueManager.Register(this);
        }

        public string ThreadName { get; }

        /// <summary>Actions waiting to run.</summary>
        public int CurrentDepth => m_actions.Count;

        /// <summary>The most actions that have waited at once.</summary>
        public int DeepestDepth => Volatile.Read(ref m_deepestDepth);

        /// <summary>The most actions the queue takes; null when it has no limit.</summary>
        public int? MaxDepth { get; }

        /// <summary>True while an action runs.</summary>
        public bool Running => m_running;

        public void EnqueueTask(Action task)
        {
            m_actions.Add(task);
            int depth = m_actions.Count;
            int deepest;
            while (depth > (deepest = DeepestDepth) && Interlocked.CompareExchange(ref m_deepestDepth, depth, deepest) != deepest)
            {
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            m_actions.CompleteAdding();
            QueueManager.Unregister(this);
            base.Dispose(canDisposeManagedResources);
        }

        private void Run()
        {
            foreach (var action in m_actions.GetConsumingEnumerable())
            {
                m_running = true;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    m_trace?.TraceEvent(TraceEventType.Error, 0, "{0}: queued action failed with {1}", ThreadName, e);
                }
                finally
                {
                    m_running = false;
                }
            }
        }
    }
}
