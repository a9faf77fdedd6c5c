/*
 * Chorus voice counts stored as indexes: Two is 0 and Eight is 3.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ChorusVoices
    {
        Two = 0,
        Four = 1,
        Six = 2,
        Eight = 3,
    }
}
