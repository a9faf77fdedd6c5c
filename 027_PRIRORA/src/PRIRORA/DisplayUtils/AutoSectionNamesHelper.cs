/*
 * Extension method that maps AutoSection values to the labels shown for automation sections.
 * Several labels differ from their identifiers. A value not listed falls back to its enum
 * identifier instead of throwing, unlike the AES output pair helpers. There is no reverse lookup
 * here, so labels need not be unique or parseable.
 */
namespace PRIRORA.DisplayUtils
{
    public static class AutoSectionNamesHelper
    {
        public static string FullDisplayName(this NetworkTypes.AutoSection autoSection)
        {
            switch (autoSection)
            {
                case PRIRORA.NetworkTypes.AutoSection.NameColour:
                    return "Name Eyeconix Colour";

                case PRIRORA.NetworkTypes.AutoSection.VcaGrouping:
                    return "VCA Grouping";

                case PRIRORA.NetworkTypes.AutoSection.FX:
                    return "FX";

                case PRIRORA.NetworkTypes.AutoSection.AllPassFilter:
                    return "All Pass Filter";

                case PRIRORA.NetworkTypes.AutoSection.DisplaySettings:
                    return "Display Settings";

                case PRIRORA.NetworkTypes.AutoSection.MuteGroupMaster:
                    return "Mute Group Master";

                case PRIRORA.NetworkTypes.AutoSection.Fader:
                    return "Fader";

                case PRIRORA.NetworkTypes.AutoSection.Mute:
                    return "Mute";

                // Aux, DryAux, Master, DryMaster, Stem and DryStem use the same labels as the
                // matching AssignerRegularity full names.
                case PRIRORA.NetworkTypes.AutoSection.Aux:
                    return "Aux";

                case PRIRORA.NetworkTypes.AutoSection.DryAux:
                    return "Dry Aux";

                case PRIRORA.NetworkTypes.AutoSection.Master:
                    return "Master";

                case PRIRORA.NetworkTypes.AutoSection.DryMaster:
                    return "Dry Master";

                case PRIRORA.NetworkTypes.AutoSection.Stem:
                    return "Stem";

                case PRIRORA.NetworkTypes.AutoSection.DryStem:
                    return "Dry Stem";

                // MixMinusBus drops the word Bus, matching the "Mix Minus" label that
                // AssignerRegularityNamesHelper gives MixMinus.
                case PRIRORA.NetworkTypes.AutoSection.MixMinusBus:
                    return "Mix Minus";

                case PRIRORA.NetworkTypes.AutoSection.TrackBus:
                    return "Track Bus";

                case PRIRORA.NetworkTypes.AutoSection.AutoMixGroupConnection:
                    return "Auto Mix";

                case PRIRORA.NetworkTypes.AutoSection.DynamicsSetting1:
                    return "Dynamics 1";

                case PRIRORA.NetworkTypes.AutoSection.DynamicsSetting2:
                    return "Dynamics 2";

                case PRIRORA.NetworkTypes.AutoSection.BusSettings:
                    return "Bus Settings";

                case PRIRORA.NetworkTypes.AutoSection.BankLayer:
                    return "Layer & Bank";

                case PRIRORA.NetworkTypes.AutoSection.Fader2:
                    return "Fader 2";

                case PRIRORA.NetworkTypes.AutoSection.RemoteControlSurface:
                    return "Fader Remote";
 
                case PRIRORA.NetworkTypes.AutoSection.MgtControlBlock:
                    return "External Control";
            
                case PRIRORA.NetworkTypes.AutoSection.AFV:
                    return "AFV";

                default:
                    // A new AutoSection member shows its identifier text until a case is added
                    // above, so no value makes this method throw.
                    return autoSection.ToString();
            }
        }
    }
}
