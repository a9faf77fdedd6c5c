/*
 * Wires a generic text function to an assigner, user storage and no grouping, and reports text
 * changes to subscribers through ValueChanged.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    /// <summary>
    /// Text function that remembers its last applied identifier and raises ValueChanged only when the
    /// text value actually changes.
    /// </summary>
    [UsedImplicitly]
    internal class TextFunction : TextGenericFunction
    {
        /// <summary>
        /// Starts as initialId, so a hardware update that still holds the initial text raises no
        /// event.
        /// </summary>
        private string activeId;

        [UsedImplicitly]
        public TextFunction(FunctionId functionId, string initialId, params string[] assignerNames) : base(
            new TextValueEventArgs(initialId), false)
        {
            activeId = initialId;

            SetFunctions(
                new TextGenericAssignerFunction(functionId, assignerNames, this),
                new UserStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        [UsedImplicitly]
        public event EventHandler<string> ValueChanged;

        /// <summary>
        /// Does nothing when the storage is not a UserStorageGenericStorage.
        /// </summary>
        public void ForceLoad()
        {
            (GenericStorage as UserStorageGenericStorage)?.ForceLoad();
        }

        protected override void UpdateHardware()
        {
            var newId = CurrentTextValue.TxtValue;
            // This is string equality by value, so a change from null to empty text still counts
            // as a change and raises the event.
            if (newId == activeId)
            {
                return;
            }

            activeId = newId;
            ValueChanged?.Invoke(this, newId);
        }
    }
}
