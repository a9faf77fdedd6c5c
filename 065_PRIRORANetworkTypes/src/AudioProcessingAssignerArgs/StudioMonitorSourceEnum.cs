/*
 * Defines the studio monitor source choices and the solo source choices. In the first enum, each
 * member's value equals the number in its description, so Src7 is 7 and is shown as "7". None is 0
 * in both enums.
 */
using System;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes.AudioProcessingAssignerArgs
{
    [Serializable]
    public enum StudioMonitorMonitorSource
    {
        /// <summary>
        /// Zero means no source, and it is also the value of a field that has not been set.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("1")]
        Src1 = 1,
        [Description("2")]
        Src2 = 2,
        [Description("3")]
        Src3 = 3,
        [Description("4")]
        Src4 = 4,
        [Description("5")]
        Src5 = 5,
        [Description("6")]
        Src6 = 6,
        [Description("7")]
        Src7 = 7,
        [Description("8")]
        Src8 = 8,
        [Description("9")]
        Src9 = 9,
        [Description("10")]
        Src10 = 10,
        [Description("11")]
        Src11 = 11,
        [Description("12")]
        Src12 = 12,
        [Description("13")]
        Src13 = 13,
        [Description("14")]
        Src14 = 14,
        [Description("15")]
        Src15 = 15,
        [Description("16")]
        Src16 = 16,
        [Description("17")]
        Src17 = 17,
        [Description("18")]
        Src18 = 18,
        [Description("19")]
        Src19 = 19,
        [Description("20")]
        Src20 = 20,
        [Description("21")]
        Src21 = 21,
        [Description("22")]
        Src22 = 22,
        [Description("23")]
        Src23 = 23,
        /// <summary>
        /// Src24 is the top of the range. An int of 25 still casts to this type, but it matches no
        /// named member and has no description.
        /// </summary>
        [Description("24")]
        Src24 = 24
    }

    [Serializable]
    public enum StudioMonitorSoloSource
    {
        [Description("None")]
        None = 0,
        [Description("AFL Bus 1")]
        AflBus1 = 1,
        [Description("AFL Bus 2")]
        AflBus2 = 2,
        /// <summary>
        /// The PFL buses continue the count after the two AFL buses, so the value is not the bus
        /// number: PflBus1 is 3.
        /// </summary>
        [Description("PFL Bus 1")]
        PflBus1 = 3,
        [Description("PFL Bus 2")]
        PflBus2 = 4
    }
}
