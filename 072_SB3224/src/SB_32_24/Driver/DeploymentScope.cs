/*
 * Audio IO builder that creates DatabaseLayout inputs and DatabaseResolver outputs for a slot, in
 * the numbers given by the base class's InputCount and OutputCount.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    sealed class DeploymentScope : AudioDeviceIOBuilder< DatabaseLayout , DatabaseResolver >
    {
        protected override IEnumerable< DatabaseLayout > BuildInputChannels( Slot slot )
        {
            return DatabaseLayout.PublishImage( slot, InputCount );
        }
        protected override IEnumerable< DatabaseResolver > BuildOutputChannels( Slot slot )
        {
            return DatabaseResolver.PublishImage( slot, OutputCount );
        }
    }
}
