using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Builds the digital channel pair for a slot, with MenuItemHelper inputs and ResourceService
    /// outputs.
    /// </summary>
    internal sealed class SelectionToken : AudioDeviceIOBuilder<MenuItemHelper, ResourceService>
    {
        public SelectionToken()
        {
        }

        /// <summary>
        /// Allocates InputCount input channels for the slot; zero allocates none.
        /// </summary>
        protected override IEnumerable<MenuItemHelper> BuildInputChannels(Slot slot)
        {
            return MenuItemHelper.AllocateDirectory(slot, InputCount);
        }

        protected override IEnumerable<ResourceService> BuildOutputChannels(Slot slot)
        {
            return ResourceService.AllocateDirectory(slot, OutputCount);
        }
    }
}
