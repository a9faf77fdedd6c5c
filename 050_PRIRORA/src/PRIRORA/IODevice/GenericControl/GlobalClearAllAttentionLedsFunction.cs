using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Universal assigner function that clears the attention LEDs of all registered functions.
    /// </summary>
    public class GlobalClearAllAttentionLedsFunction : AssignerFunction
    {
        /// <summary>
        /// Constant string array containing the legend values for this function.
        /// </summary>
        public static readonly string[] Legends = {"AtCA", "Clear All Att"};

        /// <summary>
        /// Holds the initial value of the LED.
        /// It defaults to Off.
        /// </summary>
        public static readonly LedValueEventArgs DefaultValue = LedValueEventArgs.Off;

        /// <summary>
        /// Every registered function is set to true on each clear; nothing is ever removed from
        /// this list.
        /// </summary>
        private readonly List<BoolGenericFunction> clearingFunctions = new List<BoolGenericFunction>();

        private GlobalClearAllAttentionLedsFunction()
            : base(
                "ClearAllAttentionLeds", AssignerRegularity.PerAssigner, 0,
                0, DisplayAs.DisplayAsSwitch, DefaultValue, InputValidity.InputValid,
                OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.NotSet, true)
        {
            AddLegends(Legends);
        }

        /// <summary>
        /// A single universal instance is created when the type initializes.
        /// </summary>
        private static readonly GlobalClearAllAttentionLedsFunction instance =
            new GlobalClearAllAttentionLedsFunction();

        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        public static GlobalClearAllAttentionLedsFunction Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Registers a BoolGenericFunction object that wishes to be informed when 
        /// the attention LEDs on the device need to be cleared.
        /// </summary>
        /// <param name="boolGenericFunction">
        /// The BoolGenericFunction that wishes to be informed when the attention LEDs on the device need to be cleared.
        /// </param>
        public void RegisterAttentionLedsClearingFunction(BoolGenericFunction boolGenericFunction)
        {
            lock (clearingFunctions)
            {
                clearingFunctions.Add(boolGenericFunction);
            }
        }

        protected override void Input(ValueEventArgs e)
        {
            var eventArgs = e as SwitchValueEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            SwitchEventType value = eventArgs.SwitchValue;

            // Only presses and switching on clear; other switch events do nothing.
            if (value == SwitchEventType.Press || value == SwitchEventType.On)
            {
                ClearAllAttentionLeds();
            }
        }

        /// <summary>
        /// Holding the lock while the functions are set means a registration waits until the clear
        /// has finished.
        /// </summary>
        public void ClearAllAttentionLeds()
        {
            var argument = BoolValueEventArgs.True;
            lock (clearingFunctions)
            {
                foreach (var function in clearingFunctions)
                {
                    // Sends true each time; resetting the value afterwards is left to each
                    // registered function.
                    function.SetValue(argument, false, default(FunctionNewValueOrigin));
                }
            }
        }
    }
}
