/*
 * Base monitor that applies a predicate to each operation passed to ChangeOptions and, for every
 * match, records the stack of the calling thread. The traces sit in a list guarded by locking it;
 * InsertPlugin returns a copy, ProcessTemplate the count and ReduceDomain empties it.
 * GenerateSolution does nothing here and is a virtual hook for derived monitors.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Diagnostics
{
    // Base class for all monitors. Each monitor type is derived from this class.
    // But under normal circumstances it is not to be instantiated.
    internal class MenuTree
    {
        /// <summary>
        /// Called with each operation; a true result counts as a hit.
        /// </summary>
        private readonly PluginDesigner condition;
        private readonly List<StackTrace> stackTraces = new List<StackTrace>();
        public MenuTree(PluginDesigner condition)
        {
            this.condition = condition;
        }

        private PluginDesigner Condition
        {
            get { return condition; }
        }

        public IEnumerable<StackTrace> InsertPlugin
        {
            get
            {
                lock (stackTraces)
                    return stackTraces.ToArray();
            }
        }

        public virtual void ChangeOptions(MethodEventArgs operation)
        {
            if (Condition(operation))
                RecordHit();
        }

        public virtual void GenerateSolution(MethodEventArgs operation)
        {
        }

        private void RecordHit()
        {
            lock (stackTraces)
                stackTraces.Add(new StackTrace());
        }

        public int ProcessTemplate
        {
            get
            {
                lock (stackTraces)
                    return stackTraces.Count;
            }
        }

        public void ReduceDomain()
        {
            lock (stackTraces)
                stackTraces.Clear();
        }

        public override string ToString()
        {
            // For example, three hits print as Operations monitor [hitcount: 3].
            return string.Format("Operations monitor [hitcount: {0}]", ProcessTemplate);
        }
    }
}
