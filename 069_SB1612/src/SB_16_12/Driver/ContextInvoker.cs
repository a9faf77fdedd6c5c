using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Same as SelectionSite, except that input channels are TemplateContext rather than
    /// DomainContext.
    /// </summary>
    internal sealed class ContextInvoker : AudioDeviceIOBuilder<TemplateContext, WindowCollection>
    {
        public ContextInvoker()
        {
        }

        /// <summary>
        /// Allocates InputCount input channels for the slot; zero allocates none.
        /// </summary>
        protected override IEnumerable<TemplateContext> BuildInputChannels(Slot slot)
        {
            return TemplateContext.AllocateDirectory(slot, InputCount);
        }

        protected override IEnumerable<WindowCollection> BuildOutputChannels(Slot slot)
        {
            return WindowCollection.AllocateDirectory(slot, OutputCount);
        }
    }
}
