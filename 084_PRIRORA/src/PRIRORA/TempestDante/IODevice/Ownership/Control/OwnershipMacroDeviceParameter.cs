/*
 * Base for macro parameters that act on a set of registered ownership contexts: subclasses decide
 * per context whether it needs action in ShouldConsider and what to request in ModifyOwnership.
 * RegisterOwnershipContexts adds contexts and subscribes to each one's local ownership state, so
 * every state change recomputes the read-only flag. The parameter is read-only when at least one
 * context is registered and none needs action, and Fire then does nothing. One lock guards the
 * context set and the cached flag, and Dispose unsubscribes and clears the set.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.TempestDante.IODevice.Ownership.Control
{
    /// <summary>
    /// Should look at the local ownership state of ownership contexts and suggest whether or not an action should be taken.
    /// </summary>
    public abstract class OwnershipMacroDeviceParameter : MacroDeviceParameter
    {
        #region Abstract

        protected abstract bool ShouldConsider(IOwnershipContext ownershipContext);

        protected abstract void ModifyOwnership(IOwnershipContext ownershipContext);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnershipMacroDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">A <see cref="ParameterContext"/> containing parameter information.</param>
        protected OwnershipMacroDeviceParameter(ParameterContext context)
            : base(context)
        {
        }

        #endregion

        #region Operations

        /// <summary>
        /// The read-only state and the value are refreshed after the lock is released, once every
        /// new context is subscribed.
        /// </summary>
        public void RegisterOwnershipContexts(params IOwnershipContext[] ownershipContexts)
        {
            lock (_Lock)
            {
                _OwnershipContexts.AddRange(ownershipContexts);

                foreach (var ownershipContext in ownershipContexts)
                {
                    ownershipContext.LocalOwnershipStateParameter.ValueUpdated += OnLocalOwnershipStateUpdated;
                }
            }

            UpdateReadOnlyState();
            RefreshValue();
        }

        #endregion

        #region MacroDeviceParameter

        /// <summary>
        /// Does nothing while read-only; otherwise ModifyOwnership runs for each context
        /// ShouldConsider selects, with the filter evaluated lazily while the lock is held.
        /// </summary>
        protected sealed override void Fire()
        {
            lock (_Lock)
            {
                if (_ReadOnlyValue)
                    return;

                foreach (var ownershipContext in _OwnershipContexts.Where(ShouldConsider))
                {
                    ModifyOwnership(ownershipContext);
                }
            }
        }

        private void UpdateReadOnlyState()
        {
            lock (_Lock)
            {
                // An empty set counts as not settled, so with no contexts the parameter stays
                // writable. Example: with two contexts where one still needs action the result is
                // false; when neither does, it is true.
                var areAllOwnersRight
                    = _OwnershipContexts.Count != 0 && _OwnershipContexts.All(IsOwnershipSettled);

                // UpdateReadOnly is called only when the result differs from the cached flag,
                // which is updated afterwards.
                if (areAllOwnersRight != _ReadOnlyValue)
                {
                    UpdateReadOnly(this, areAllOwnersRight, true);
                    _ReadOnlyValue = areAllOwnersRight;
                }
            }
        }

        private void OnLocalOwnershipStateUpdated(object sender, ParameterValueEventArgs<WelveZo.Ownership.OwnershipState> e)
        {
            UpdateReadOnlyState();
        }

        /// <summary>
        /// Unsubscribing and clearing happen only when disposing is true; the finally block runs
        /// base.Dispose in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                    return;

                lock (_Lock)
                {
                    foreach (var ownershipContext  in _OwnershipContexts)
                    {
                        ownershipContext.LocalOwnershipStateParameter.ValueUpdated -= OnLocalOwnershipStateUpdated;
                    }

                    _OwnershipContexts.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// A context is settled exactly when the subclass would not act on it.
        /// </summary>
        private bool IsOwnershipSettled(IOwnershipContext ownershipContext)
        {
            return !ShouldConsider(ownershipContext);
        }

        #endregion

        #region Fields

        private bool _ReadOnlyValue;

        private readonly object _Lock = new object();
        private readonly HashSet<IOwnershipContext> _OwnershipContexts = new HashSet<IOwnershipContext>();

        #endregion
    }
}
