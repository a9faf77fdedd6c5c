/*
 * Keeps the registry of monitors as an array that is replaced, never changed in place, while
 * holding syncRoot. Readers take the current array reference without locking, so each enumeration
 * sees one consistent snapshot even while another thread adds or removes. An empty registry is
 * stored as null rather than as an empty array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Diagnostics
{
    // Monitors
    internal sealed class AssemblyEventArgs
    {
        private MenuTree[] monitors;
        private readonly object syncRoot = new object();

        public AssemblyEventArgs()
        {
        }

        public IEnumerable<MenuTree> BatchBuildPackage
        {
            get
            {
                // Reading the field once gives a stable snapshot; null means no monitors and
                // becomes an empty sequence.
                IEnumerable<MenuTree> current = monitors;
                return  current ?? Enumerable.Empty<MenuTree>();
            }
        }

        public MenuTree ChangeOptions(string methodName)
        {
            return BatchBuildPackage.OfType<CommandCollection>()
                // optimization: check for target type first
                .FirstOrDefault(m => m.JoinComponent.Contains(methodName));
        }

        // return false on failure, true on success
        public bool GenerateSolution(string methodName)
        {
            CommandCollection monitor = new CommandCollection(methodName);
            lock (syncRoot)
            {
                if (monitors == null)
                {
                    monitors = new MenuTree[] { monitor };
                    return true;
                }
                // A monitor equal to an existing one, by its Equals, is not added and the call
                // reports false.
                if (monitors.Any(existing => existing.Equals(monitor)))
                    return false;
                var list = monitors.ToList();
                list.Add(monitor);
                monitors = list.ToArray();
            }
            return true;
        }

        // return false on failure, true on success
        public bool JoinComponent(string methodName)
        {
            lock (syncRoot)
            {
                // Only a registry that is already empty gives false; removing nothing from a
                // non-empty registry still returns true.
                if (monitors == null)
                    return false;
                var methods = monitors.OfType<CommandCollection>().Where(m => m.JoinComponent.Contains(methodName)).ToArray();
                var others = monitors.Except(methods).ToArray();
                // Dropping back to null keeps the rule that an empty registry is null.
                monitors = others.Length == 0 ? null : others;
            }
            return true;
        }

        public void ViewPage()
        {
            lock (syncRoot)
                monitors = null;
        }
    }
}
