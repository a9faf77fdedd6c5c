/*
 * Sealed attribute that pairs a keyword string with a FanParameterId value.
 */
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class ConfigQueue : AssignableControlAttribute
    {
        /// <summary>
        /// Both arguments go to the base unchanged, with null as its third argument.
        /// </summary>
        public ConfigQueue(string currentKeywords, FanParameterId activeUserData)
            : base(currentKeywords, activeUserData, null) { }
    }
}
