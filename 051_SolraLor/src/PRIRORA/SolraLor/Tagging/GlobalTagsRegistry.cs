/*
 * Keeps the set of global tags behind a lock and announces changes through events. Initialise must
 * run once before any other member, because every operation goes through the lookup object it
 * creates. Register, deregister, reorder, batch load and clear change the lookup inside m_lock,
 * and the matching events are raised only after the lock is released, so handlers never run while
 * it is held. Batch load and clear compare the tag array captured before the change with the one
 * after it to decide which events to raise.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Tagging;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.SolraLor.Tagging
{
    public sealed class GlobalTagsRegistry
    {
        #region Construction

        public GlobalTagsRegistry() { }

        public void Initialise(IGeneratesGlobalTagUids globalTagUidsGenerator)
        {
            // Together with the assert, the lock makes a second call fail the assertion instead of
            // replacing a lookup that other callers may already hold.
            lock (m_lock)
            {
                PriroraAssert.Assert(!m_isInitialised, "!m_isInitialised");

                m_globalTagsLookup = new GlobalTagManagerExtensions(globalTagUidsGenerator);
                m_isInitialised = true;
            }
        }

        #endregion

        #region Properties

        #region DisposeStream

        /// <summary>
        /// Exposes the same lookup object through its mutable-data interface, for internal code
        /// only.
        /// </summary>
        internal IHasMutableData DisposeStream => m_globalTagsLookup;

        #endregion

        #region Lookup

        public ILooksUpGlobalTags Lookup => m_globalTagsLookup;

        #endregion

        #region AllTags

        /// <summary>
        /// Read without taking m_lock, so during a concurrent change a caller may see the state
        /// from just before or just after it.
        /// </summary>
        public GlobalTag[] AllTags => m_globalTagsLookup.CurrentState;

        #endregion

        #endregion

        #region Methods

        #region GetTag overloads

        public GlobalTag GetTag(string name) { return m_globalTagsLookup.GetTagByName(name); }

        #endregion

        #region SetTopLevel overloads

        /// <summary>
        /// Takes no lock. An unknown name gives a null tag, which short-circuits to false without
        /// calling ToggleGlobal.
        /// </summary>
        public bool SetTopLevel(string name, bool isTopLevel)
        {
            var tag = GetTag(name);

            return
                tag != null &&
                m_globalTagsLookup.ToggleGlobal(tag, isTopLevel);
        }

        #endregion

        #region RegisterTag overloads

        public GlobalTag RegisterTag(
            string name,
            bool isTopLevel = false)
        {
            // Null or empty names are rejected by assertion before any locking.
            PriroraAssert.Assert(!String.IsNullOrEmpty(name));

            GlobalTag tag;

            lock(m_lock)
            {
                // A null result from CreateTag means nothing was added, so the top-level flag is
                // not applied and no event is raised.
                tag = m_globalTagsLookup.CreateTag(name, string.Empty);

                if (tag != null)
                {
                    m_globalTagsLookup.ToggleGlobal(tag, isTopLevel);
                }
            }

            if (tag != null)
            {
                // Raised outside the lock, so handlers do not run while m_lock is held.
                RaiseTagRegisteredEvent(new RegistrationEventArgs<GlobalTag>(tag));
            }

            return tag;
        }

        #endregion

        #region DeregisterTag overloads

        public bool DeregisterTag(string name)
        {
            PriroraAssert.Assert(name != null);

            bool wasRemoved;
            GlobalTag tag;

            lock(m_lock)
            {
                tag = GetTag(name);
                // Lookup and removal share one lock section, so no other mutation made through
                // this class can slip between finding the tag and removing it.
                wasRemoved = tag != null && m_globalTagsLookup.RemoveTag(tag);
            }

            if (wasRemoved)
            {
                RaiseTagDeregisteredEvent(new RegistrationEventArgs<GlobalTag>(tag));
            }

            return wasRemoved;
        }

        #endregion

        #region Batch load/clear

        internal bool BatchBuildEmulator(GlobalTag[] batchTags)
        {
            PriroraAssert.Assert(batchTags != null);

            // Captured before the load so that the old set can be compared with the result. If
            // LoadSnapshot fails, false is returned and no events are raised.
            var started = AllTags;

            lock(m_lock)
            {
                if (!m_globalTagsLookup.LoadSnapshot(batchTags))
                {
                    return false;
                }
            }

            var diff = new HashSet<GlobalTag>(AllTags);

            // Tags present before but missing afterwards are announced as deregistered first.
            // Example: before {A, B} and after {B, C} gives a deregistration for A, then
            // registrations for B and C, because every tag in the new set is announced, including
            // ones that were already there.
            foreach(var tag in started.Where(tag => !diff.Contains(tag)))
            {
                RaiseTagDeregisteredEvent(new RegistrationEventArgs<GlobalTag>(tag));
            }

            foreach(var tag in diff)
            {
                RaiseTagRegisteredEvent(new RegistrationEventArgs<GlobalTag>(tag));
            }

            return true;
        }

        internal void DeployCommand()
        {
            // Every tag present before the clear is announced as deregistered, after the lock has
            // been released.
            var started = AllTags;

            lock(m_lock)
            {
                m_globalTagsLookup.ClearSnapshotableData();
            }

            foreach(var tag in started)
            {
                RaiseTagDeregisteredEvent(new RegistrationEventArgs<GlobalTag>(tag));
            }
        }

        #endregion

        #region ReorderTag overloads

        public bool ReorderTag(string name, int newIndex)
        {
            PriroraAssert.Assert(name != null);

            bool wasReordered;
            GlobalTag tag;

            lock(m_lock)
            {
                tag = GetTag(name);
                // The event fires only when MoveTag reports a move. An unknown name returns false.
                wasReordered = tag != null && m_globalTagsLookup.MoveTag(tag, newIndex);
            }

            if (wasReordered)
            {
                RaiseTagReorderedEvent(new RegistrationEventArgs<GlobalTag>(tag));
            }

            return wasReordered;
        }

        #endregion

        #region SortTags
        
        public bool SortTags(bool orderTopLevelTags, bool orderNonTopLevelTags)
        {
            // Returns true whatever CheckOptions yields; only the TagsSorted event depends on its
            // result. No lock is taken.
            if (m_globalTagsLookup.CheckOptions(orderTopLevelTags, orderNonTopLevelTags))
            {
                RaiseTagsSortedEvent();
            }

            return true;
        }

        #endregion

        #endregion

        #region Events

        #region TagRegistered

        public event EventHandler<RegistrationEventArgs<GlobalTag>> TagRegistered;
        private void RaiseTagRegisteredEvent(RegistrationEventArgs<GlobalTag> args)
        {
            // The null-conditional invoke reads the delegate once, so an unsubscribe on another
            // thread between the check and the call cannot cause a null dereference.
            TagRegistered?.Invoke(this, args);
        }

        #endregion

        #region TagDeregistered

        public event EventHandler<RegistrationEventArgs<GlobalTag>> TagDeregistered;
        private void RaiseTagDeregisteredEvent(RegistrationEventArgs<GlobalTag> args)
        {
            TagDeregistered?.Invoke(this, args);
        }

        #endregion

        #region TagReordered

        public event EventHandler<RegistrationEventArgs<GlobalTag>> TagReordered;
        private void RaiseTagReorderedEvent(RegistrationEventArgs<GlobalTag> args)
        {
            TagReordered?.Invoke(this, args);
        }

        #endregion

        #region TagsSorted

        public event EventHandler<EventArgs> TagsSorted;
        private void RaiseTagsSortedEvent()
        {
            TagsSorted?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #endregion

        #region Private

        #region Fields

        /// <summary>
        /// Guards the mutations this class makes to the lookup. Reads through AllTags, Lookup and
        /// direct GetTag calls do not take it.
        /// </summary>
        private readonly object m_lock = new object();
        private GlobalTagManagerExtensions m_globalTagsLookup;
        private bool m_isInitialised;

        #endregion
        
        #endregion
    }
}
