/*
 * Wraps a channel mode, an effect category or an effects rack type in one of three subclasses of a
 * shared abstract base. Menu items can then hold any of these under one type, while code that
 * handles them tells the kinds apart by runtime type and reads the matching property.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public abstract class EffectMenuItemContainer
    {
        protected EffectMenuItemContainer()
        {
        }
    }

    public class ChannelModeMenuItemContainer : EffectMenuItemContainer
    {
        public ChannelModeMenuItemContainer(ChannelModes mode)
        {
            this.Mode = mode;
        }

        public ChannelModes Mode { get; private set; }
    }
    public class EffectCategoryMenuItemContainer : EffectMenuItemContainer
    {
        public EffectCategoryMenuItemContainer(EffectCategory category)
        {
            this.Category = category;
        }

        public EffectCategory Category { get; private set; }
    }
    public class EffectTypeMenuItemContainer : EffectMenuItemContainer
    {
        public EffectTypeMenuItemContainer(EffectsRackType type)
        {
            this.Type = type;
        }

        public EffectsRackType Type { get; private set; }
    }
}
