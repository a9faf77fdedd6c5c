/*
 * Groups fixed size counts; two of them are properties that read Options flags on every access
 * rather than constants.
 */
namespace PRIRORA.NetworkTypes.Constants
{
  public static class Sizes
  {
    public const int MaxMatrixInputs = 32;

    public const int NumSoloChannelExtInputs = 6;

    public const int NumDynamicsSectionLinkBusses = 32;

    public const int NumGroupRehearsalModeFunctions = 4;

    /// <summary>
    /// When IsControlRoomCoreFamily is set the count is 12, otherwise NumIpMidiPorts, which is 20.
    /// </summary>
    public static int NumMidiPorts => Options.Options.IsControlRoomCoreFamily ? 12 : NumIpMidiPorts;

    public const int NumIpMidiPorts = 20;

    public static int NumQuickLoadShowfiles => Options.Options.HasQuickLoadShowfiles ? 5 : 0;

    public const int NumDawChannelsPerMidiPort = 8;

    public const int NumStripsPerNucleusXTile = 8;
  }
}
