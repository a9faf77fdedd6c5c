/*
 * Holds the list of QueueToken processors that the operation monitor notifies. Writers lock _lock,
 * build a new array and swap it in, so readers enumerate Processors without locking and always see
 * a complete snapshot. A null array stands for "no processors".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Diagnostics
{
    internal sealed class DiskSettings
	{
        // Lock this before changing the processors.
        private readonly object _lock = new object();

        /// <summary>
        /// Replaced as a whole and never modified in place; null means the list is empty.
        /// </summary>
        private QueueToken[] _processors;

        public DiskSettings()
        {
        }

        public IEnumerable<QueueToken> Processors
        {
            get
            {
                // Readers receive either the current array or an empty sequence, never null.
                return _processors ?? Enumerable.Empty<QueueToken>();
            }
        }

        public QueueToken Find(string name)
        {
            // Look for a matching processor, if one exists.
            return Processors.OfType<DriveResolver>().FirstOrDefault(resolver => resolver.DisposeToolbox.Contains(name));
        }

        public bool Add(string name)
        {
            // Make a new processor, if an equal one does not already exist.
            DriveResolver toolboxContext = new DriveResolver(name);
            lock (_lock)
            {
                if (_processors == null)
                {
                    _processors = new QueueToken[] { toolboxContext };
                    return true;
                }
                // Duplicates are judged by the processors' Equals, so adding an equal resolver
                // twice returns false and leaves the array unchanged.
                if (_processors.Any(processor => processor.Equals(toolboxContext)))
                {
                    return false;
                }
                List<QueueToken> queueProcessorsList = _processors.ToList();
                queueProcessorsList.Add(toolboxContext);
                _processors = queueProcessorsList.ToArray();
            }
            return true;
        }

        public bool Remove(string name)
        {
            // Remove the matching processors, if any.
            lock (_lock)
            {
                if (_processors == null)
                {
                    return false;
                }
                // Removes every DriveResolver whose DisposeToolbox contains the name, not only the
                // first one found.
                DriveResolver[] queueProcessors = _processors.OfType<DriveResolver>().Where(resolver =>
                                                                   resolver.DisposeToolbox.Contains(name)).ToArray();
                QueueToken[] queueProcessorsExceptThose = _processors.Except(queueProcessors).ToArray();
                // The field goes back to null when nothing is left, keeping the "empty means null"
                // rule. The method returns true whenever a list existed, even if no processor
                // matched.
                this._processors = queueProcessorsExceptThose.Length > 0 ? queueProcessorsExceptThose : null;
            }
            return true;
        }

        public void Clear()
        {
            lock (_lock)
            {
                _processors = null;
            }
        }
    }
}
