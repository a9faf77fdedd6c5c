using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    /// <summary>
    /// Holds the trackers of methods whose call stacks are recorded when
    /// Dispatcher operations are posted.
    /// </summary>
    internal sealed class CallStackTracker
    {
        #region Public methods

        /// <summary>
        /// Gets all trackers in use by this call stack tracker.
        /// </summary>
        public IEnumerable<CallOutCallStackTracker> Trackers
        {
            get
            {
                // A snapshot is fine here, used for interrogation.
                CallOutCallStackTracker[] snapshot = _trackers;
                // Readers take the array without the lock; writers always replace it with a new
                // array and never change it in place, so a snapshot never changes under a reader.
                return snapshot ?? new CallOutCallStackTracker[0];
            }
        }

        /// <summary>
        /// Gets the CallOutCallStackTracker being used for the provided
        /// fully-qualified name, or null if there isn't one.
        /// </summary>
        public CallOutCallStackTracker GetTracker(string fullyQualifiedName)
        {
            return Trackers.OfType<MethodNameCallStackTracker>().FirstOrDefault(cocst =>
                cocst.MethodName.Contains(fullyQualifiedName));
        }

        /// <summary>
        /// Registers a method to be tracked.
        /// </summary>
        /// <param name="fullyQualifiedName">Fully qualified method name.</param>
        /// <returns>True if the registration succeeded, else false if it
        /// failed because the method was already registered.</returns>
        public bool Register(string fullyQualifiedName)
        {
            var method = new MethodNameCallStackTracker(fullyQualifiedName);

            lock (_syncObject)
            {
                if (_trackers == null)
                {
                    // Null stands for no trackers, so the first registration creates the array.
                    _trackers = new CallOutCallStackTracker[] { method };
                }
                else
                {
                    // Don't register anything that's already in the list (i.e.,
                    // things we're already tracking)
                    if (_trackers.Any(currMethod => currMethod.Equals(method)))
                    {
                        return false;
                    }

                    // Copy on write: a new array is built so readers holding the old snapshot are
                    // not disturbed.
                    var newMethodList = _trackers.ToList();
                    newMethodList.Add(method);
                    _trackers = newMethodList.ToArray();
                }

            }
            return true;
        }

        /// <summary>
        /// Removes all CallOutCallStackTrackers for the given fully-qualified
        /// class name.  (If they don't already exist, this is a no-op.)
        /// </summary>
        /// <param name="fullyQualifiedClassName">Fully qualified class name.</param>
        /// <returns>False if no trackers were registered at all, else true.</returns>
        public bool Unregister(string fullyQualifiedClassName)
        {
            lock (_syncObject)
            {
                if (_trackers == null)
                {
                    return false;
                }

                var toBeRemoved = _trackers.OfType<MethodNameCallStackTracker>()
                    .Where(currTracker =>
                        currTracker.MethodName.Contains(fullyQualifiedClassName))
                    .ToArray();

                var newCollection = _trackers.Except(toBeRemoved).ToArray();
                // An empty result is stored as null, matching the initial state that Trackers
                // turns into an empty sequence.
                _trackers = (newCollection.Length == 0) ? null : newCollection;
            }

            return true;
        }

        /// <summary>
        /// Removes all registrations for call stack trackers.
        /// </summary>
        public void UnregisterAll()
        {
            lock (_syncObject)
            {
                _trackers = null;
            }
        }
        #endregion


        #region Private data

        private CallOutCallStackTracker[] _trackers;

        private readonly object _syncObject = new object();

        #endregion
    }
}
