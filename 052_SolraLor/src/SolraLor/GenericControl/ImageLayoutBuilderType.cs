/*
 * Integer parameter controller bound to a `BookmarkConverterBuilderType`; it only passes that
 * control to its base.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal class ImageLayoutBuilderType : ParameterController<int>
    {
        public ImageLayoutBuilderType(BookmarkConverterBuilderType parameterControl)
            : base(parameterControl)
        {
        }
    }
}
