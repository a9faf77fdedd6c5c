/*
 * Enumerates sub-host kinds numbered 1 to 9, each with a Description text; no member is zero, so
 * default(SubHostId) names none of them.
 */
using System.ComponentModel;

namespace PRIRORA.TempestDante.IODevice
{
    public enum SubHostId
    {
        [Description("Audio")]
        Audio = 1,

        [Description("GPIO")]
        Gpi = 2,

        [Description("Temperature")]
        Temperature = 3,

        [Description("Fan")]
        Fan = 4,

        [Description("Psu")]
        Psu = 5,

        [Description("AES")]
        Aes = 6,

        /// <summary>
        /// The description text differs from the member name here: "AES Pair" for ChannelSwitch.
        /// </summary>
        [Description("AES Pair")]
        ChannelSwitch = 7,

        [Description("DanteModule")]
        DanteModule = 8,

        [Description("DiagnosticEvents")]
        DiagnosticEvents = 9
    }
}
