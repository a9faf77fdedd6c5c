/*
 * Defines the tree of menu entries used to pick an effect type. A fixed top-level list holds seven
 * categories and five standalone effect types. Two dictionaries, one per depth, map a category to
 * its ordered children, which can be further categories or effect types. Callers start with
 * ChannelModes.GetChildContainers, then descend by calling EffectCategory.GetChildContainers with
 * the depth of the parent: 0 for a top-level category, 1 for one of its subcategories. DisplayName
 * supplies labels. FilterByType and GetEffectTypeData select entries of one rack type from (type,
 * status, int) tuples.
 */
using PRIRORA.DisplayUtils.NRPN;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// All tables are static and built once. Every caller receives the same list objects, so a list
    /// returned by a GetChildContainers overload must not be modified or the menu changes for
    /// everyone.
    /// </summary>
    public static class EffectCategoryFilter
    {
        /**
         * Aggregation of EffectCategory per EffectTypeMenuItemContainer
         */
        private static readonly Dictionary<EffectCategory, List<EffectMenuItemContainer>>[] childContainers =
        {
            new Dictionary<EffectCategory, List<EffectMenuItemContainer>>()
            {
                {
                    // Keys of the first dictionary are the seven top-level categories. The order
                    // within each list is the order in which entries are returned. Delay lists its
                    // two subcategories before its two direct effect types.
                    EffectCategory.Delay,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectCategoryMenuItemContainer(EffectCategory.EchoDelay),
                        new EffectCategoryMenuItemContainer(EffectCategory.MultiTapDelay),
                        new EffectTypeMenuItemContainer(EffectsRackType.BASIC_DELAY),
                        new EffectTypeMenuItemContainer(EffectsRackType.TEMPO_DELAY),
                    }
                },
                {
                    // Dynamics interleaves subcategories with effect types. Compressor and
                    // DynamicEQ are keys in the depth-1 dictionary, so they expand into further
                    // effect types.
                    EffectCategory.Dynamics,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectCategoryMenuItemContainer(EffectCategory.Compressor),
                        new EffectTypeMenuItemContainer(EffectsRackType.BUS_COMPRESSOR),
                        new EffectCategoryMenuItemContainer(EffectCategory.DynamicEQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.MASTERING_COMPRESSOR),
                        new EffectTypeMenuItemContainer(EffectsRackType.DE_ESSER),
                        new EffectTypeMenuItemContainer(EffectsRackType.AUTO_GAIN_RIDE),
                    }
                },
                {
                    // EQ holds two direct types and two subcategories. GFlexEQ and ParametricEQ
                    // each expand at depth 1.
                    EffectCategory.EQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.G_QUALIZER),
                        new EffectCategoryMenuItemContainer(EffectCategory.GFlexEQ),
                        new EffectCategoryMenuItemContainer(EffectCategory.ParametricEQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.ACCENTUATOR),
                    }
                },
                {
                    // Chorus and Flanger are subcategories with their own depth-1 lists. PHASER is
                    // selected directly.
                    EffectCategory.Modulation,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectCategoryMenuItemContainer(EffectCategory.Chorus),
                        new EffectTypeMenuItemContainer(EffectsRackType.PHASER),
                        new EffectCategoryMenuItemContainer(EffectCategory.Flanger),
                    }
                },
                {
                    // Only ErReverb is a subcategory here. The other four entries are direct
                    // effect types.
                    EffectCategory.Reverb,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.IMAGEIRREVERB),
                        new EffectTypeMenuItemContainer(EffectsRackType.MODELING_INIT),
                        new EffectCategoryMenuItemContainer(EffectCategory.ErReverb),
                        new EffectTypeMenuItemContainer(EffectsRackType.INIT_REVERB),
                        new EffectTypeMenuItemContainer(EffectsRackType.DREVERB),
                    }
                },
                {
                    // GuitarAmp is the only subcategory under Other. Its two amplifier types come
                    // from the depth-1 dictionary.
                    EffectCategory.Other,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.RETURN_2),
                        new EffectTypeMenuItemContainer(EffectsRackType.DISTORTION),
                        new EffectTypeMenuItemContainer(EffectsRackType.ADT),
                        new EffectCategoryMenuItemContainer(EffectCategory.GuitarAmp),
                        new EffectTypeMenuItemContainer(EffectsRackType.ROTOVIBE),
                        new EffectTypeMenuItemContainer(EffectsRackType.TREMOLO),
                        new EffectTypeMenuItemContainer(EffectsRackType.PITCH_SHIFT),
                    }
                },
                {
                    // Tools holds only effect types, seventeen of them, so nothing under it
                    // expands further. Every subcategory named at depth 0 has a matching depth-1
                    // key, and depth-1 lists hold only effect types. The tree therefore never goes
                    // deeper than two category levels.
                    EffectCategory.Tools,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.OTT),
                        new EffectTypeMenuItemContainer(EffectsRackType.SPACE_JUMP),
                        new EffectTypeMenuItemContainer(EffectsRackType.RETURN_BALANCE),
                        new EffectTypeMenuItemContainer(EffectsRackType.PSP_VERB),
                        new EffectTypeMenuItemContainer(EffectsRackType.ADVANCED_DELAY_RETURN),
                        new EffectTypeMenuItemContainer(EffectsRackType.TRS_ENCODE),
                        new EffectTypeMenuItemContainer(EffectsRackType.TRS_DECODE),
                        new EffectTypeMenuItemContainer(EffectsRackType.ENERGETICK_3),
                        new EffectTypeMenuItemContainer(EffectsRackType.MULTIMOD),
                        new EffectTypeMenuItemContainer(EffectsRackType.ROLLER_BLADE),
                        new EffectTypeMenuItemContainer(EffectsRackType.SPACE_JUMP_FM),
                        new EffectTypeMenuItemContainer(EffectsRackType.DIRECTION_MIXER),
                        new EffectTypeMenuItemContainer(EffectsRackType.THREE_BAND),
                        new EffectTypeMenuItemContainer(EffectsRackType.BIT_SHIFT),
                        new EffectTypeMenuItemContainer(EffectsRackType.FREQ_SHIFT),
                        new EffectTypeMenuItemContainer(EffectsRackType.REFLECT_REMOVE),
                        new EffectTypeMenuItemContainer(EffectsRackType.MIDSIDE)
                    }
                }
            },
            new Dictionary<EffectCategory, List<EffectMenuItemContainer>>()
            {
                {
                    EffectCategory.EchoDelay,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.ECHO),
                        new EffectTypeMenuItemContainer(EffectsRackType.DELAY_PLUS_DIFFUSION)
                    }
                },
                {
                    EffectCategory.MultiTapDelay,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.MULTI_TAP_3),
                        new EffectTypeMenuItemContainer(EffectsRackType.MULTI_TAP_2),
                        new EffectTypeMenuItemContainer(EffectsRackType.MULTI_TAP_1)
                    }
                },
                {
                    /**
                     * Compressor variations
                     */
                    EffectCategory.Compressor,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.G_MASTER_BUSS_COMP),
                        new EffectTypeMenuItemContainer(EffectsRackType.DUAL_BAND_BUS_COMP),
                        new EffectTypeMenuItemContainer(EffectsRackType.VOICE_CHANNEL),
                        new EffectTypeMenuItemContainer(EffectsRackType.SMOOTH_COMPRESSOR),
                    }
                },
                {
                    /**
                     * DynamicEQ variations
                     */
                    EffectCategory.DynamicEQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.MULTI_BAND),
                        new EffectTypeMenuItemContainer(EffectsRackType.THREE_BAND_DYN_EQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.SINGLE_BAND_DYNAMIC),
                    }
                },
                {
                    /**
                     * G Flex EQ Variations
                     */
                    EffectCategory.GFlexEQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.MONO_HP_MULTI_G_FLEX_EQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.MULTI_G_FLEX),
                        new EffectTypeMenuItemContainer(EffectsRackType.GFLEX_HP_LP),
                        new EffectTypeMenuItemContainer(EffectsRackType.FOUR_BAND),
                    }
                },
                {
                    /**
                     * Parametric EQ Variations
                     */
                    EffectCategory.ParametricEQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.VOCAL_PARAMETRIC),
                        new EffectTypeMenuItemContainer(EffectsRackType.BROADCAST_PARAMETRIC),
                    }
                },
                {
                    /**
                     * Modulation Variations
                     */
                    EffectCategory.Chorus,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.CE_1),
                        new EffectTypeMenuItemContainer(EffectsRackType.CE_2),
                        new EffectTypeMenuItemContainer(EffectsRackType.DIMENSION_D),
                        new EffectTypeMenuItemContainer(EffectsRackType.SOLID_CHORUS),
                    }
                },
                {
                    EffectCategory.Flanger,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.STEREO_FLANGER),
                        new EffectTypeMenuItemContainer(EffectsRackType.FL_1),
                        new EffectTypeMenuItemContainer(EffectsRackType.FL_2),
                        new EffectTypeMenuItemContainer(EffectsRackType.MANDALA),
                    }
                },
                {
                    /**
                     * Reverb Variations
                     */
                    EffectCategory.ErReverb,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.PLATE_PLUS),
                        new EffectTypeMenuItemContainer(EffectsRackType.PLATE),
                        new EffectTypeMenuItemContainer(EffectsRackType.CHAMBER),
                        new EffectTypeMenuItemContainer(EffectsRackType.DUOPLAY),
                        new EffectTypeMenuItemContainer(EffectsRackType.ROOM),
                    }
                },
                {
                    /**
                     * Guitar
                     */
                    EffectCategory.GuitarAmp,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.BASIC_AMP),
                        new EffectTypeMenuItemContainer(EffectsRackType.MEDIUM_GAIN_AMP),
                    }
                }
            }
        };

        /**
         * Contains all the top level categories and effect types
         */
        private static readonly List<EffectMenuItemContainer> topLevelContainers = new List<EffectMenuItemContainer>
        {
            new EffectCategoryMenuItemContainer(EffectCategory.Delay),
            new EffectCategoryMenuItemContainer(EffectCategory.Dynamics),
            new EffectCategoryMenuItemContainer(EffectCategory.EQ),
            new EffectCategoryMenuItemContainer(EffectCategory.Modulation),
            new EffectCategoryMenuItemContainer(EffectCategory.Reverb),
            new EffectCategoryMenuItemContainer(EffectCategory.Other),
            new EffectCategoryMenuItemContainer(EffectCategory.Tools),
            new EffectTypeMenuItemContainer(EffectsRackType.DELAY_PAN),
            new EffectTypeMenuItemContainer(EffectsRackType.LEXICON),
            new EffectTypeMenuItemContainer(EffectsRackType.REF_300),
            new EffectTypeMenuItemContainer(EffectsRackType.CONF_FUSION),
            new EffectTypeMenuItemContainer(EffectsRackType.CONF_FUSION_HOST),
        };

        /// <summary>
        /// Returns the label shown for a category. Several labels differ from the enum names, such
        /// as ParametricEQ showing as "P-EQ" and ErReverb as "ER-Verb".
        /// </summary>
        public static string DisplayName(this EffectCategory effectCategory)
        {
            switch (effectCategory)
            {
                case EffectCategory.Delay:
                    return "Delay";
                case EffectCategory.Dynamics:
                    return "Dynamics";
                case EffectCategory.EQ:
                    return "EQ";
                case EffectCategory.Modulation:
                    return "Modulation";
                case EffectCategory.Reverb:
                    return "Reverb";
                case EffectCategory.Other:
                    return "Other";
                case EffectCategory.Tools:
                    return "Tools";
                case EffectCategory.EchoDelay:
                    return "Echo Delay";
                case EffectCategory.MultiTapDelay:
                    return "Multi-Tap Delay";
                case EffectCategory.Compressor:
                    return "Compressor";
                case EffectCategory.DynamicEQ:
                    return "Dynamic EQ";
                case EffectCategory.GFlexEQ:
                    return "G-Flex EQ";
                case EffectCategory.ParametricEQ:
                    return "P-EQ";
                case EffectCategory.Chorus:
                    return "Chorus";
                case EffectCategory.Flanger:
                    return "Flanger";
                case EffectCategory.ErReverb:
                    return "ER-Verb";
                case EffectCategory.GuitarAmp:
                    return "Guitar Amplifier";
                case EffectCategory.BasicDelay:
                    return "Simple Delay";
                // Any value without a case falls back to the enum's string form, for example
                // "Category: " followed by the member name.
                default:
                    return "Category: " + effectCategory;
            }

        }

        /**
         * Returns all the top level containers, category & type, for a given mode.
         */
        public static List<EffectMenuItemContainer> GetChildContainers(this ChannelModes parent)
        {
            // The mode is not consulted. Every ChannelModes value gets the same shared top-level
            // list.
            return topLevelContainers;
        }

        /**
         * Returns all the child containers for the given EffectCategory
         */
        public static List<EffectMenuItemContainer> GetChildContainers(this EffectCategory parent, int parentLevel)
        {
            // parentLevel must be 0 or 1, because any other index falls outside the two-element
            // array and throws. Example: Compressor at level 1 yields four effect types.
            // Compressor at level 0 is not a key there and yields a new empty list. Delay at level
            // 0 yields four entries.
            return childContainers[parentLevel].TryGetValue(parent, out var effectMenuItemContainers) ? effectMenuItemContainers : Enumerable.Empty<EffectMenuItemContainer>().ToList();
        }

        public static IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> FilterByType(this IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> inputTypeData, EffectsRackType effectType)
        {
            // Deferred LINQ filter that keeps tuples whose first item equals the requested type.
            // It is re-evaluated each time the result is enumerated.
            return inputTypeData.Where(effect => effect.Item1 == effectType);
        }

        public static IEnumerable<Tuple<EffectStatus, int>> GetEffectTypeData(this IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> effects, EffectsRackType requiredEffectType)
        {
            // Same filter as FilterByType, then drops the type and keeps the status and integer of
            // each match, in input order.
            return effects.Where(effect => effect.Item1 == requiredEffectType).Select(effect => new Tuple<EffectStatus, int>(effect.Item2, effect.Item3));
        }

    }
}
