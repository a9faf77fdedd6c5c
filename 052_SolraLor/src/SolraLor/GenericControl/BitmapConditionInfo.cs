/*
 * Integer parameter controller bound to the DialogSiteConditionInfo it is given, adding nothing to
 * the base constructor.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal class BitmapConditionInfo : ParameterController<int>
    {
        public BitmapConditionInfo(DialogSiteConditionInfo meterSelector)
            : base(meterSelector)
        { }
    }
}
