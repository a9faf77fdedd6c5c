/*
 * Marks a view model that exposes a Dante modules view model.
 */
namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasDanteModules
    {
        IDanteModulesVm DanteModules { get; }
    }
}
