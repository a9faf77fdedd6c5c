/*
 * Same pattern, but the first query must be a TemperatureSensorParameterId; the third base
 * argument is always null.
 */
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class ProcessStream: AssignableControlAttribute
    {
        public ProcessStream(string captionList, TemperatureSensorParameterId firstQuery) : base(captionList, firstQuery, null) { }
    }
}
