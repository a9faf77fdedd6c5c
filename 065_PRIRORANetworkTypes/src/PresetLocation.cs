/*
 * Defines the phase scope enums (integration, meter type, peak hold), the physical console model,
 * the preset command and data type, and the UI sections a preset can cover. Values count up from
 * each enum's first member unless set explicitly. PhysicalModel and PresetUISection give every
 * value explicitly and note that outside code or scripting depends on those numbers, so new
 * members go at the end with new numbers.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum PhaseScopeLeqIntegration
    {
        [System.ComponentModel.Description("1 sec")]
        OneSec = 0,
        [System.ComponentModel.Description("2 sec")]
        TwoSec,
        [System.ComponentModel.Description("10 sec")]
        TenSec,
        [System.ComponentModel.Description("30 sec")]
        ThirtySec,
        [System.ComponentModel.Description("1 min")]
        OneMin,
        [System.ComponentModel.Description("2 min")]
        TwoMin,
        [System.ComponentModel.Description("Infinite")]
        Infinite
    }

    [Serializable]
    public enum PhaseScopeMeterType
    {
        [System.ComponentModel.Description("Peak")]
        Peak = 0,
        [System.ComponentModel.Description("RMS")]
        RMS,
    }

    [Serializable]
    public enum PhaseScopePeakHoldTime
    {
        [System.ComponentModel.Description("3 sec")]
        ThreeSec = 0,
        [System.ComponentModel.Description("10 sec")]
        TenSec,
        [System.ComponentModel.Description("Infinite")]
        Infinite,
        /// <summary>
        /// None comes last, at 3, so a field of this type that has not been set reads as ThreeSec,
        /// not None.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None
    }

    [Serializable]
    public enum PhysicalModel
    {
        // NB: Do not change values as external code referrences these
        [System.ComponentModel.Description("Unknown")]
        Unknown = 0,
        [System.ComponentModel.Description("L100")]
        L100 = 1,
        [System.ComponentModel.Description("L200")]
        L200 = 2,
        [System.ComponentModel.Description("L300")]
        L300 = 3,
        /// <summary>
        /// One value, 4, stands for two models, as its description shows.
        /// </summary>
        [System.ComponentModel.Description("L500 / L500Plus")]
        L500L500Plus = 4,
        [System.ComponentModel.Description("Live Expander")]
        LiveExpander = 5,
        [System.ComponentModel.Description("Tempest PC")]
        TempestPC = 6,
        [System.ComponentModel.Description("T500")]
        T500 = 7,
        [System.ComponentModel.Description("Ts300")]
        Ts300 = 8,
        [System.ComponentModel.Description("Tempest Control Rack")]
        TempestRack = 9,
        [System.ComponentModel.Description("L350")]
        L350 = 10,
        [System.ComponentModel.Description("L550")]
        L550 = 11,
    }

    /// <summary>
    /// The preset command
    /// </summary>
    [Serializable]
    public enum PresetCommand
    {
        /// <summary>
        /// Only Load is set explicitly; Save, SaveAs and SetNotes follow as 1, 2 and 3.
        /// </summary>
        Load = 0,
        Save,
        SaveAs,
        SetNotes
    }

    /// <summary>
    /// The data type
    /// </summary>
    [Serializable]
    public enum PresetDataType
    {
        /// <summary>
        /// Unknown is 0, so a data type field that has not been set reads as Unknown.
        /// </summary>
        Unknown = 0,
        PathElem,
        FXSlot,
        FXRack
    }

    [Serializable]
    public enum PresetUISection
    {
        // NB: Do NOT change values as these are built into scripting
        None=0,
        Fader=1,
        Equaliser=2,
        EqualiserBands=3,
        EqualiserFilters=4,
        Dynamics=5,
        Compressor=6,
        Gate=7,
        DelayTime=8,
        DelayFilter=9,
        Flow=10,
        Panner=11,
        Input=12,
        MuteGroupVca=13,
        Inserts=14,
        WholePath=15,
        /// <summary>
        /// Values after WholePath continue from 16 to 20 rather than sitting beside related
        /// sections, such as Dynamics at 5.
        /// </summary>
        Dynamics1=16,
        Dynamics2=17,
        Labels=18,
        Path=19,
        VcaGrouping=20,
    }
}
