/*
 * Supplies one shared FunctionId named "No Function", with unset regularity and zero regular and
 * index.
 */
using PRIRORA.NetworkTypes;

//
// Definitions common to all applications.
//
namespace PRIRORA.AssignerLib
{
    public static class CommonFunctionIds
    {
        public static readonly FunctionId NoFunctionId
            = new FunctionId("No Function", AssignerRegularity.NotSet, 0, 0);
    }
}
