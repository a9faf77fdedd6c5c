using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBox.Driver.Models
{
    /// <summary>
    /// Static description of a device which can be used by the Device Manager
    /// </summary>
    public sealed class CompensatedSixteenInClassification : SixteenInClassification
    {
        /// <summary>
        /// Create a new description of a device.
        /// </summary>
        public CompensatedSixteenInClassification()
            : base(@"16 In Dante Stage Box (Compensated)")
        {
        }

        /// <summary>
        /// The default name of this device.
        /// </summary>
        public override string DefaultName
        {
            // This name is used when the device has not been given a name of its own.
            get { return @"PRIRORA-NetIO-SBi16-Comp"; }
        }
    }
}
