/*
 * A display-only integer function: input is invalid and ignored, and the shown value changes only
 * when code calls SendValue.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class ReadonlyIntAssignerFunction : DisableableAssignerFunction
    {
        public ReadonlyIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            int initialValue, LedColourType baseColour = LedColourType.DefaultColour, string[] legends = null)
            : base(name, regularity, regular, index, DisplayAs.ValueOnly, new IntValueEventArgs(initialValue),
                InputValidity.Invalid, OutputValidity.Valid, baseColour: baseColour)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        /// Sends the new value straight to displays without passing through Input.
        /// </summary>
        public void SendValue(int newValue)
        {
            SendToDisplays(new IntValueEventArgs(newValue));
        }
    }
}
