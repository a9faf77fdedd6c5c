using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Says where the functions a view model assigns its controls to are to be found.
    /// </summary>
    public interface IProvidesFunctionsLocation
    {
        AssignerFunctionLocation GetFunctionsLocation(FunctionId functionId);
    }
}
