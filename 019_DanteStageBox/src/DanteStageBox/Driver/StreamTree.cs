#region Using

using System.Collections.Generic;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.TempestDante.IODevice.Control;

#endregion 

namespace DanteStageBox.Driver
{
    /// <summary>
    /// This internal utility class adds a method to an enumerable of <see cref="ServerInvoker"/> to
    /// enable simultaneous configuration of all items in the list.
    /// </summary>
    internal static class StreamTree
    {
        #region Functions

        /// <summary>
        /// Configures all the items in the specified <paramref name="currentKeywords"/> list with the gain
        /// modifiers set in the specified <paramref name="activeUserData"/>.
        /// </summary>
        /// <param name="currentKeywords">The list of things which have the gain conditioners.</param>
        /// <param name="activeUserData">The provider of the gain conditioners with which to configure the item in
        /// <paramref name="currentKeywords"/>.</param>
        public static void CloseToolbar(this IEnumerable<ServerInvoker> currentKeywords,
            IProvidesAnalogueGainConditioning activeUserData)
        {
            // Each item is configured with the same pad switch and operating level from the single
            // provider; an empty sequence does nothing.
            foreach (ServerInvoker hasGainAdjustments in currentKeywords)
            {
                // The pad switch is handed to the item before its gain handlers are configured, so
                // any item-level reaction to it is in place first.
                hasGainAdjustments.ClearSelection(activeUserData.AutoPadEnable);

                foreach (GainAdjustmentHandler gainAdjuster in hasGainAdjustments.GenerateClient)
                {
                    // Every gain handler an item exposes gets both modifiers; an item with no
                    // handlers is left with only the call above.
                    gainAdjuster.ConfigureDeviceGainRangeModifiers(activeUserData.AutoPadEnable,
                        activeUserData.OperatingLevel);
                } // end foreach
            } // end foreach
        } // end method

        #endregion 
    } // end static class
} // end namespace
