/*
 * Effect categories numbered from zero in declared order, mixing broad groups with specific effect
 * types, so inserting a member shifts later values.
 */
namespace PRIRORA.DisplayUtils
{
    public enum EffectCategory
    {
        Delay = 0,
        Dynamics,
        EQ,
        Modulation,
        Reverb,
        Other,
        Tools,
        EchoDelay,
        MultiTapDelay,
        Compressor,
        DynamicEQ,
        GFlexEQ,
        ParametricEQ,
        Chorus,
        Flanger,
        ErReverb,
        GuitarAmp,
        BasicDelay
    }
}
