/*
 * Same pattern for PsuParameterId: the typed constructor limits the first query to that enum type,
 * with null as third base argument.
 */
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class RegistryTree : AssignableControlAttribute
    {
        public RegistryTree(string captionList, PsuParameterId firstQuery) : base(captionList, firstQuery, null) { }
    }
}
