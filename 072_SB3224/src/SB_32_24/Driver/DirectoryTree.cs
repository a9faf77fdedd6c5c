/*
 * Audio IO builder that creates ImageFactory inputs and DatabaseResolver outputs for a slot, sized
 * by the base InputCount and OutputCount.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    sealed class DirectoryTree : AudioDeviceIOBuilder< ImageFactory , DatabaseResolver >
    {
        protected override IEnumerable< ImageFactory > BuildInputChannels( Slot slot )
        {
            return ImageFactory.PublishImage( slot, InputCount );
        }
        protected override IEnumerable< DatabaseResolver > BuildOutputChannels( Slot slot )
        {
            return DatabaseResolver.PublishImage( slot, OutputCount );
        }
    }
}
