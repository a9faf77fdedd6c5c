/*
 * Defines five small monitor section enums. Each one has explicit values starting at 0 and a
 * Description attribute holding the display text, which System.ComponentModel readers can show in
 * place of the member name.
 */
using System;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes.AudioProcessingAssignerArgs
{
    [Serializable]
    public enum MonitorSectionAFLSource
    {
        /// <summary>
        /// None is 0, which is what a field of this type holds before it is set.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("AFL 1")]
        AFL1 = 1,
        [Description("AFL 2")]
        AFL2 = 2
    }

    [Serializable]
    public enum MonitorSectionFormatComponentSwitchMode
    {
        [Description("Mute")]
        Mute = 0,
        [Description("Solo")]
        Solo = 1,
        [Description("Phase Invert")]
        PhaseInvert = 2
    }

    [Serializable]
    public enum MonitorSectionMainMonitorMode
    {
        [Description("Mono")]
        Mono = 0,
        [Description("Stereo")]
        Stereo = 1,
        /// <summary>
        /// Shown as "5.1" because a C# identifier cannot start with a digit, so the member is named
        /// FiveOne.
        /// </summary>
        [Description("5.1")]
        FiveOne = 2
    }

    [Serializable]
    public enum MonitorSectionMainMonitorSource
    {
        [Description("Primary")]
        Primary = 0,
        [Description("Ext 1")]
        Ext1 = 1,
        [Description("Ext 2")]
        Ext2 = 2
    }

    [Serializable]
    public enum MonitorSectionPFLSource
    {
        [Description("None")]
        None = 0,
        [Description("PFL 1")]
        PFL1 = 1,
        [Description("PFL 2")]
        PFL2 = 2
    }
}
