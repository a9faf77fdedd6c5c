using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Parameter identifiers here are internal keys, so the class is marked as not for
    /// localisation.
    /// </summary>
    [Localizable( false )]
    static class NodeSet
    {
        /// <remarks>
        /// Named Channels are Device Parameters that control user Named Channels
        /// Indicated to the Ownership Enforcement System using annotations on the Parameters within the DeviceParameterId enum
        /// </remarks>
        static readonly DeviceParameterId[] namedChannelParameterIds =
                ( from pair in AttributeHelpers.GetFromEnumEntries<DeviceParameterId,ChannelOwnershipMacroAttribute>()
                  where pair.Value != null
                  select pair.Key ).ToArray();
    }
}
