/*
 * Mutable holder that pairs a channel mode with a sequence of effect entries, each a rack type, an
 * effect status and an integer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.DisplayUtils
{
    public class ChannelEffects
    {
        private ChannelModes mode;

        /// <summary>
        /// Stays null until the setter runs; mode likewise stays ChannelModes.None, the zero value,
        /// until assigned.
        /// </summary>
        private IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> effects;

        public ChannelEffects()
        {
            
        }

        public ChannelModes ChannelMode
        {
            get { return mode; }
            set { mode = value; }
        }

        public IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> Effects
        {
            get { return effects; }
            set { effects = value; }
        }
    }
}
