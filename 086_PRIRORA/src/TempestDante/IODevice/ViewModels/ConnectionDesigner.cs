/*
 * Attribute whose sole constructor takes a FanParameterId as first query and always passes null as
 * the base's third argument.
 */
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class ConnectionDesigner : AssignableControlAttribute
    {
        public ConnectionDesigner(string captionList, FanParameterId firstQuery) : base(captionList, firstQuery, null) { }
    }
}
