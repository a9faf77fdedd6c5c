using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// A group of functions that follow each other's changes. It tracks which members are touched
    /// so a member being held by the user is not driven by link activity. All set access goes
    /// through _linkGroupLockToken.
    /// </summary>
    public class LinkGroup {
        private readonly HashSet<GenericAssignerFunction> _linkedFunctions = new HashSet<GenericAssignerFunction>();
        private readonly HashSet<GenericAssignerFunction> _touchedFunctions = new HashSet<GenericAssignerFunction>();
        private readonly object _linkGroupLockToken = new object();
        private GenericAssignerFunction? _lastTouchedFunction;
        private readonly int? _linkInputOriginId;
        private bool _suspendLink;

        public LinkGroup(int? inputOriginId = null) {
            _linkInputOriginId = inputOriginId;
        }

        public bool LinkSuspended {
            get { return _suspendLink; }
            set { _suspendLink = value; }
        }

        /// <summary>
        /// A null link origin accepts input from any origin. Otherwise the ids must be equal, and a
        /// null input origin does not match a set link origin.
        /// </summary>
        public static bool ActOnId(int? linkInputOriginId, int? inputOriginId) {
            return linkInputOriginId == null || inputOriginId == linkInputOriginId;
        }

        private bool ThisInputCanAffect(int? inputOriginId) {
            return ActOnId(_linkInputOriginId, inputOriginId);
        }

        private static readonly List<GenericAssignerFunction> EmptyFunctionList = new List<GenericAssignerFunction>();
        public List<GenericAssignerFunction> GetLinkedFunctions(GenericAssignerFunction inputFunction, int? inputOriginId) {
            PriroraAssert.Assert(inputFunction != null);
            // One shared empty list is returned when nothing is linked, so callers must not modify
            // the result.
            List<GenericAssignerFunction> linkedFunctions = EmptyFunctionList;

            if (ThisInputCanAffect(inputOriginId) && !LinkSuspended && !IsSuspended(inputFunction)) {
                // ThisInputCanAffect stops two inputs on different LinkGroup.LinkInputOrigins changing the same
                // linked function in response to the other input. So that inputs on different surfaces aren't linked.
                // Note: null LinkInputOrigins allow all inputs to cause a response in this LinkGroup.
                //
                // LinkSuspended stops the last touched function changing itself in response to link activity.
                // The last touched function has "priority" over the other functions, letting whichever function
                // was last touched determine the link outcome.
                //
                // IsSuspended stops linked functions responding to inputs while the linked function
                // is being deliberately changed by the user. This prevents link activity during
                // f.ex. GenericAssignerFunction.ChangeVal(), e.g. during a fader drag.

                lock (_linkGroupLockToken) {
                    // A new list is built under the lock, so callers can iterate it while the
                    // group changes.
                    linkedFunctions = new List<GenericAssignerFunction>(_linkedFunctions.Count);

                    foreach (GenericAssignerFunction linkedFunction in _linkedFunctions) {
                        if (linkedFunction != inputFunction && !IsSuspended(linkedFunction)) {
                            linkedFunctions.Add(linkedFunction);
                        }
                    }
                }
            }

            PriroraAssert.Assert(linkedFunctions != null);
            return linkedFunctions;
        }

        /// <summary>
        /// A function counts as suspended only if its control is touched and BlocksActions blocks
        /// it.
        /// </summary>
        private bool IsSuspended(GenericAssignerFunction linkedFunction) {
            bool suspended = false;

            if (linkedFunction.GenericFunction.AssignedControlTouched) {
                bool manualTouch;
                suspended = BlocksActions(linkedFunction, out manualTouch);
            }

            return suspended;
        }

        /// <summary>
        /// Blocks a function when some member is touched, that member is not the first-touched one,
        /// and the function itself is touched. The first-touched function is never blocked.
        /// manualTouch reports whether any first-touched function is recorded.
        /// </summary>
        internal bool BlocksActions(GenericAssignerFunction linkedFunction, out bool manualTouch) {
            bool blockActions = false;

            lock (_linkGroupLockToken)
            {
                if (_touchedFunctions.Count > 0 && _lastTouchedFunction != linkedFunction)
                {
                    blockActions = _touchedFunctions.Contains(linkedFunction);
                }

                manualTouch = (_lastTouchedFunction != null);
            }

            return blockActions;
        }

        public void SetTouchState(GenericAssignerFunction touchedFunction, bool touched, int? inputOriginId) {
            if (ThisInputCanAffect(inputOriginId)) {
                lock (_linkGroupLockToken) {
                    if (touched) {
                        // Only the first function touched becomes the last-touched one. Later
                        // touches don't take that priority until it is released.
                        if (_lastTouchedFunction == null) {
                            _lastTouchedFunction = touchedFunction;
                        }

                        _touchedFunctions.Add(touchedFunction);
                    } else {
                        _touchedFunctions.Remove(touchedFunction);

                        if (_lastTouchedFunction == touchedFunction) {
                            _lastTouchedFunction = null;
                        }
                    }
                }
            }
        }

        public void AddFunction(GenericAssignerFunction newLinkedFunction) {
            lock (_linkGroupLockToken) {
                _linkedFunctions.Add(newLinkedFunction);

                // A function added while already touched is recorded as touched straight away.
                // When the group has an origin, only a touch from that origin counts. The origin
                // id is narrowed to short to match TouchedBy.
                if ((newLinkedFunction.TouchedBy() != null) &&
                    ((_linkInputOriginId == null) || newLinkedFunction.TouchedBy().Contains((short)_linkInputOriginId))) {
                    _touchedFunctions.Add(newLinkedFunction);
                }
            }

            // The function's back-reference is set outside the lock, so its own locking never runs
            // inside this group's lock.
            newLinkedFunction.AddLinkGroup(this);
        }

        public void RemoveFunction(GenericAssignerFunction linkedFunction) {
            // The function's back-reference is cleared before the group's sets are changed.
            linkedFunction.RemoveLinkGroup(this);

            lock (_linkGroupLockToken) {
                _linkedFunctions.Remove(linkedFunction);
                _touchedFunctions.Remove(linkedFunction);

                if (_lastTouchedFunction == linkedFunction) {
                    _lastTouchedFunction = null;
                }
            }
        }
    }
}
