/*
 * Defines an assigner function that is not displayed and forwards each generic value it receives
 * to OnCreate subscribers as a T.
 */
namespace Assigner
{
    using System;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    internal class PartitionOptions<T> : AssignerFunction
    {
        public event Action<T> OnCreate;

        public PartitionOptions(string functionId, int category, AssignerRegularity regularity, int regular)
            : base(functionId, regularity, category, regular, DisplayAs.NoDisplay, null, InputValidity.InputOk, OutputValidity.OutputOk, DisplayUnits.NoUnits)
        {
        }

        protected internal override void Input(ValueEventArgs args)
        {
            // Argument types other than GenericValueEventArgs are ignored. If the value is not a
            // T, the cast throws.
            if (args is GenericValueEventArgs value) OnCreate?.Invoke((T)(object)value.Value);
        }
    }
}
