/*
 * Sealed attribute that pairs a keyword string with a TemperatureSensorParameterId value.
 */
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class TreeNodeToken : AssignableControlAttribute
    {
        /// <summary>
        /// Both arguments go to the base unchanged, with null fixed as its third argument.
        /// </summary>
        public TreeNodeToken(string currentKeywords, TemperatureSensorParameterId activeUserData)
            : base(currentKeywords, activeUserData, null) { }
    }
}
