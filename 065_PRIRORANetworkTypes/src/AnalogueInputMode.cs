/*
 * Analogue input mode; Mic is 0, so it is the default value.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AnalogueInputMode
    {
        Mic  = 0,
        Line = 1
    }
}
