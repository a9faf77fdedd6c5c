/*
 * Automation modes, with display text in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AutomationMode
    {
        /// <summary>
        /// Invalid is 0, so a default or uninitialised field never holds a real mode.
        /// </summary>
        [Description( "Invalid" )] Invalid = 0,

        [Description("Mix End")]
        MixEnd = 1,
        [Description("Snap")]
        Snap = 2,
        [Description("Rollback")]
        Rollback = 3,
        [Description("Mix Fill")]
        MixFill = 4,
        [Description("Section Fill")]
        SectionFill = 5,
        [Description("Safe")]
        Safe = 6,
    }
}
