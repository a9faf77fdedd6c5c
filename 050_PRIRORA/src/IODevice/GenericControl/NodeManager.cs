/*
 * Abstract base that satisfies IBuildsDeviceControlComponent, but its Build always throws
 * NotSupportedException, whatever arguments are passed.
 */
using System;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace IODevice.GenericControl
{
    internal abstract class NodeManager : IBuildsDeviceControlComponent
    {
        protected NodeManager()
        {
        }

        public IDeviceControlComponent Build(AssignerRegularity regularity, int regular)
        {
            throw new NotSupportedException();
        }
    }
}
