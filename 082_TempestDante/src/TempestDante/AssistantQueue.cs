using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;
using System;

namespace TempestDante
{
    /// <summary>
    /// AssistantQueue is a generic function holding an encrypted text value.
    /// </summary>
    class AssistantQueue : EncryptedTextGenericFunction
    {
        /// <summary>
        /// The value being tracked by the function.
        /// </summary>
        private string lastValue;

        /// <summary>
        /// AssistantQueue class constructor
        /// </summary>
        /// <param name="functionId">Type of the function itself.</param>
        /// <param name="initialValue">Value for the function to track.</param>
        /// <param name="parameters">The parameters for invoking the function.</param>
        public AssistantQueue(FunctionId functionId, string initialValue, string[] parameters)
            : base(new TextValueEventArgs(initialValue), functionId.Name, ProtectionScope.LocalSystem)
        {
            // Seeding with the initial value means the first update only raises the event if the
            // value really differs from it.
            lastValue = initialValue;

            //Implements the assigner, storage and grouping behaviors of the function
            SetFunctions(
                new EncryptedTextGenericAssignerFunction(functionId,
                    parameters, this),
                new UserStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Event raised when the TextValue of FunctionValue changes.
        /// </summary>
        public event EventHandler<string> currentColor;

        /// <summary>
        /// Forces the user storage to reload the value of the function.
        /// </summary>
        public void EditTreeNode()
        {
            ((FileStorageGenericStorage)(GenericStorage as UserStorageGenericStorage))?.ForceLoad();
        }

        /// <summary>
        /// Raises the currentColor event when the
        /// function's current value has changed.
        /// </summary>
        protected override void UpdateHardware()
        {  
            string v = CurrentTextValue.TxtValue;

            //Compares the current value with the previous value
            if (v != lastValue)
            {
                // The stored value is updated before handlers run, so a handler that triggers
                // another update sees no change and does not raise the event again.
                lastValue = v;
                // With no subscribers nothing is raised, but the new value is still recorded.
                currentColor?.Invoke(this, v);
            }
        }
    }
}
