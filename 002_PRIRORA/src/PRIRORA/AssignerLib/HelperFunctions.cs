namespace PRIRORA.AssignerLib
{
    using System.Linq;

    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Various helper functions
    /// </summary>
    public static class HelperFunctions
    {
        /// <summary>
        /// Handles the passed on prepare event arguments.
        /// </summary>
        /// <param name="e"> The surface prepare event arguments. </param>
        /// <param name="func"> The function to prepare. </param>
        /// <param name="passOnLegends"> If set to <c>true</c> pass on legends. </param>
        /// <param name="passOnBaseColour"> If set to <c>true</c> pass on base colour. </param>
        /// <param name="passOnOutputValidity"> If set to <c>true</c> pass on output validity. </param>
        /// <param name="passOnInputValidity"> If set to <c>true</c> pass on input validity. </param>
        public static void PassOnPrepareData(PrepareEventArgs e, AssignerFunction func, bool passOnLegends = false, bool passOnBaseColour = true, bool passOnOutputValidity = true, bool passOnInputValidity = true)
        {
            if (passOnInputValidity)
            {
                // The false argument is passed to every setter, and the single PrepareAgain at the
                // end follows all of them.
                func.SetInputValidity(e.InputValid, false);
            }

            if (passOnOutputValidity)
            {
                func.SetOutputValidity(e.OutputValid, false);
            }

            func.SetDisplayUnits(e.DisplayUnits, false);

            if (passOnBaseColour)
            {
                func.SetBaseColour(e.BaseColour, false);
            }

            if (passOnLegends)
            {
                // A null legend collection is passed on as a null array.
                func.ReplaceLegends(e.Legends?.ToArray(), false);
            }

            func.PrepareAgain();
        }
    }
}
