/*
 * Wraps a text value as a generic function with a text assigner, user-storage-backed storage and
 * no grouping. On each hardware update it raises lockCache with the new text, but only when the
 * text differs from the last value it saw.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class EditorTable : TextGenericFunction
    {
        private string variableHandle;

        public EditorTable(FunctionId currentKeywords, string activeUserData, string[] categoryInstance)
            : base(new TextValueEventArgs(activeUserData), false)
        {
            variableHandle = activeUserData;

            SetFunctions(
                new TextGenericAssignerFunction(currentKeywords, categoryInstance, this),
                new UserStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        public event EventHandler<string> lockCache;

        /// <summary>
        /// Forces a load only when the storage is a UserStorageGenericStorage; otherwise the call
        /// does nothing.
        /// </summary>
        public void JoinAction() => (GenericStorage as UserStorageGenericStorage)?.ForceLoad();

        protected override void UpdateHardware()
        {
            var value = CurrentTextValue.TxtValue;

            // Comparing with the cached value stops repeated updates that carry the same text from
            // raising the event again.
            if (value != variableHandle)
            {
                variableHandle = value;

                lockCache?.Invoke(this, value);
            }
        }
    }
}
