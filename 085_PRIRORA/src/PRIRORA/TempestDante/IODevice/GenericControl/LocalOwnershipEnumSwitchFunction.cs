using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Ownership;
using TempestDante.IODevice.GenericControl;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    /// <summary>
    /// Maps the ownership enum to a panel switch; the LED is on only for OwnedByMe.
    /// </summary>
    public class LocalOwnershipEnumSwitchFunction : EnumToSwitch<OwnershipState>
    {
        /// <summary>
        /// OwnedByMe and NotOwnable are the listed states for this switch.
        /// </summary>
        public LocalOwnershipEnumSwitchFunction(FunctionId enumFunctionId, string switchFunctionName) : base(enumFunctionId, switchFunctionName,
            new[] { "OwnS", "Ownership Switch" }, new List<OwnershipState>
            {
                OwnershipState.OwnedByMe,
                OwnershipState.NotOwnable
            },
            new Dictionary<OwnershipState,LedValueEventArgs>
                {
                    {OwnershipState.OwnedByMe, LedValueEventArgs.On} 
                }, AssignerFunctionLocation.Here, default(LedColourType?), default(OwnershipState?), default(OwnershipState?), true, false)
        {
        }

        protected override void EnumValueChanged(OwnershipState newValue)
        {
            base.EnumValueChanged(newValue);
            // Legends follow the state, so the button label matches what a press will do.
            SwitchAssignerFunction.ReplaceLegends(newValue.ToLegends(), true);
        }
    }
}
