/*
 * Defines a display-only function shown as a scrolling text box, valid online for output and
 * ignoring all input, with an optional initial string list and an optional legend.
 */
namespace PRIRORA.AssignerLib
    {
    using NetworkTypes;

    public class StringListDisplayAssignerFunction : AssignerFunction
        {
        public StringListDisplayAssignerFunction(string name,
                                                 AssignerRegularity regularity,
                                                 int regular, int index,
                                                 StringListValueEventArgs
                                                     initialValue = null, string legend = null) : base(name, regularity, regular, index,
                                           DisplayAs.ScrollingTextBox,
                                           initialValue, InputValidity.IgnoreInput,
                                           OutputValidity.Online)
            {
            // A null or empty legend adds no legend, so omitting the argument leaves AddLegend
            // uncalled.
            if (!string.IsNullOrEmpty(legend)) AddLegend(legend);
            }

        protected internal override void Input(ValueEventArgs e) { }
        }
    }
