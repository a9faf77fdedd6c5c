/*
 * Chooses which solo, AFL or PFL bus is fed, with display text in each Description.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The solo bus to feed setting
    /// </summary>
    [Serializable]
    public enum SoloBusToFeed
    {
        /// <summary>
        /// SoloBusAll is 0, so a default value feeds both solo buses rather than none; SoloBusNone
        /// is 3.
        /// </summary>
        [System.ComponentModel.Description("Solo A&B")]
        SoloBusAll = 0,
        [System.ComponentModel.Description("Solo A")]
        SoloBus1,
        [System.ComponentModel.Description("Solo B")]
        SoloBus2,
        [System.ComponentModel.Description("None")]
        SoloBusNone,
        /// <summary>
        /// The AFL and PFL buses follow at 4 to 7, after the solo options.
        /// </summary>
        [System.ComponentModel.Description("AFL Bus 1")]
        AflBus1,
        [System.ComponentModel.Description("AFL Bus 2")]
        AflBus2,
        [System.ComponentModel.Description("PFL Bus 1")]
        PflBus1,
        [System.ComponentModel.Description("PFL Bus 2")]
        PflBus2
    }
}
