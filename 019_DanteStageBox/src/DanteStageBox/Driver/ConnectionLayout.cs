/*
 * Builds the numbered inputs or outputs of one slot from two counts that are set before
 * BuildDeviceIO is called. The profile's IoStyle decides which kind of object is created.
 */
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;
using System.Linq;

namespace DanteStageBox.Driver
{
    internal sealed class ConnectionLayout : DeviceIOBuilder
    {
        private UInt16 inputCount;
        private UInt16 outputCount;

        public ConnectionLayout()
        {

        }

        public UInt16 InputCount
        {
            get => inputCount;
            set => inputCount = value;
        }

        public UInt16 OutputCount
        {
            get => outputCount;
            set => outputCount = value;
        }

        public override DeviceIO[] BuildDeviceIO( IoFamilyProfile ioFamilyProfile )
        {
            switch ( ioFamilyProfile.IoStyle )
            {
                case IoStyle.Unspecified:
                    throw new ArgumentException();

                case IoStyle.Inputs:
                    // Indices start at 1. An InputCount of 3 gives MemoryEditor objects for
                    // indices 1, 2 and 3, and a count of 0 gives an empty array.
                    return Enumerable.Range( 1, InputCount ).Select( index => new MemoryEditor( ioFamilyProfile.Slot, index ) ).ToArray<DeviceIO>();

                case IoStyle.Outputs:
                    // Outputs use NetworkInvoker with the same 1-based numbering, driven by
                    // OutputCount.
                    return Enumerable.Range( 1, OutputCount ).Select( index => new NetworkInvoker( ioFamilyProfile.Slot, index ) ).ToArray<DeviceIO>();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
