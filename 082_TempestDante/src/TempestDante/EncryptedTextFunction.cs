using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    using PRIRORA.TalbeVik.Cryptography;

    /// <summary>
    /// Generic function holding an encrypted text value kept in user storage.
    /// </summary>
    internal class EncryptedTextFunction : EncryptedTextGenericFunction
    {
        /// <summary>
        /// Last value seen when the assignment changed.
        /// </summary>
        private string currentValue;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="functionId">FunctionId to use.</param>
        /// <param name="description">String description of function data.</param>
        /// <param name="allowedUserFunctions">An array of userFunctions that can assign to this userFunction</param>
        public EncryptedTextFunction(FunctionId functionId, string description, string[] allowedUserFunctions) : base(new TextValueEventArgs(description), functionId.Name, ProtectionScope.LocalMachine)
        {
            // The description is used as the starting value, so the first UpdateHardware fires
            // ValueChanged only if the stored text differs from the description.
            this.currentValue = description;
            this.SetFunctions(new EncryptedTextGenericAssignerFunction(functionId, allowedUserFunctions, this), new UserStorageGenericStorage(this), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Fired when the assigned value changes.
        /// </summary>
        public event EventHandler<string> ValueChanged;

        /// <summary>
        /// Force a load from user storage.
        /// </summary>
        public void ForceLoad()
        {
            ((this.GenericStorage as UserStorageGenericStorage))?.ForceLoad();
        }

        /// <summary>
        /// Handling for this function when it's assignment changes.
        /// </summary>
        protected override void UpdateHardware()
        {
            var newValue = this.CurrentTextValue.TxtValue;
            // Ordinal string comparison stops repeated assignments of the same text from raising
            // the event again.
            if (newValue != this.currentValue)
            {
                this.currentValue = newValue;
                this.ValueChanged?.Invoke(this, newValue);
            }
        }
    }
}
