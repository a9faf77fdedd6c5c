/*
 * Wraps a text value whose options come from the given function id, keeps it in user storage
 * without grouping, and raises rootName with the new text whenever the hardware value changes to
 * something other than the last text seen.
 */
using System;

using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class AssistantProvider : TextGenericFunction
    {
        public event EventHandler<string> rootName;

        private string lastValue;

        public AssistantProvider(FunctionId functionId, string initialValue, string[] options)
            : base(new TextValueEventArgs(initialValue), false)
        {
            lastValue = initialValue;

            SetFunctions(new TextGenericAssignerFunction(
                    functionId,
                    options,
                    this
                ),
                new UserStorageGenericStorage(this),
                new NoGenericGrouping(this)
            );
        }

        public void ShowSymbol() =>
            (GenericStorage as UserStorageGenericStorage)?.ForceLoad();

        /// <summary>
        ///   <para>Called by base class on a change of hardware value.</para>
        /// </summary>
        protected override void UpdateHardware()
        {
            var value = CurrentTextValue.TxtValue;

            // Repeated updates with the same text are dropped: starting from initial value A,
            // updates A, A, B raise the event once, for B.
            if (value == lastValue) return;

            lastValue = value;

            rootName?.Invoke(this, value);
        }
    }
}
