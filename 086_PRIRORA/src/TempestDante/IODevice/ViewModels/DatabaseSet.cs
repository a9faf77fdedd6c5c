/*
 * Sealed attribute that pairs a keyword string with a PsuParameterId value.
 */
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace TempestDante.IODevice.ViewModels
{
    internal sealed class DatabaseSet : AssignableControlAttribute
    {
        /// <summary>
        /// Both arguments go to the base unchanged, and its third argument is always null.
        /// </summary>
        public DatabaseSet(string currentKeywords, PsuParameterId activeUserData)
            : base(currentKeywords, activeUserData, null) { }
    }
}
