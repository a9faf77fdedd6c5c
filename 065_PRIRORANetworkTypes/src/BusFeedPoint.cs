/*
 * Points a bus can be fed from, with display text in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum BusFeedPoint
    {
        /// <summary>
        /// NoFeedPoint is 0 and shows "----", so an unset value reads as no feed point;
        /// UseDestDefault shows "Default".
        /// </summary>
        [Description( "----" )] NoFeedPoint = 0,
        [Description( "Default" )] UseDestDefault = 1,
        [Description( "Post Trim" )] PostTrim = 2,
        [Description( "Post Ins A" )] PostInsertA = 3,
        [Description( "Post Ins B" )] PostInsertB = 4,
        [Description( "Pre Fader" )] PreFader = 5,
        [Description( "Post Fader" )] PostFader = 6,
        [Description( "Post All" )] PostAll = 7,
        [Description( "Pre EQ" )] PreEQ = 8,
    }
}
