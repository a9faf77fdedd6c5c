/*
 * Maps each PresetPathElem value to the readable label shown for it, through an extension method
 * on the enum.
 */
namespace PRIRORA.DisplayUtils
{
  using NetworkTypes;

  public static class PresetPathElemNames
  {
    /// <summary>
    /// Values not listed here, including a number cast to the enum that has no member name, go to
    /// the default branch, so the result is never null.
    /// </summary>
    public static string FullDisplayName(this PresetPathElem pathElem)
    {
      switch (pathElem)
      {
        case PresetPathElem.Cha_Fader:
          return "Fader";
        case PresetPathElem.Cha_FilterBlock:
          return "EQ+Filters";
        case PresetPathElem.Cha_EQ:
          return "EQ Bands";
        case PresetPathElem.Cha_Filters:
          return "Filters";
        case PresetPathElem.Cha_DynamicsSwitch:
          return "Dynamics";
        case PresetPathElem.Cha_Dyn_Comp:
          return "Compressor";
        case PresetPathElem.Cha_Dyn_Gate:
          return "Gate";
        case PresetPathElem.Cha_DelayTime:
          return "Delay Time";
        case PresetPathElem.Cha_DelayAllPass:
          return "Delay AllPass";
        case PresetPathElem.Cha_DynDelayOrder:
          return "Proc Order";
        case PresetPathElem.Cha_Pan:
          return "Pan";
        case PresetPathElem.Cha_Input:
          return "Input";
        case PresetPathElem.Cha_GroupsVCA:
          return "Mute group VCA";
        case PresetPathElem.Cha_Insert:
          return "Inserts";
        case PresetPathElem.Cha_All:
          return "All";
        default:
          // String concatenation calls the enum's ToString, so a named member adds its member name
          // and an unnamed value adds its digits, for example "Unknown:42".
          return "Unknown:" + pathElem;
      }
    }
  }
}
