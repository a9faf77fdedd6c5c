/*
 * Extension methods that find device I/O collections by name on a host and take their inputs or
 * outputs. They return them whole, by slot kind, or by 1-based I/O number. Lookups by collection
 * name give an empty sequence or null when no collection matches, while an unknown slot or style
 * value throws. Two further helpers gather all I/O across collections and the network parameters
 * of one I/O.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice
{
    public static class DeviceIOExtensions
    {
        public static DeviceIOCollection GetDeviceIOCollection(this IHasDeviceIO deviceIOHost, string collectionName)
        {
            // Matching uses case-sensitive string Equals called on collectionName, so it must not
            // be null; the first collection with that name wins and null is returned when none
            // matches.
            return deviceIOHost.DeviceIOCollections.FirstOrDefault(deviceIOCollection => collectionName.Equals(deviceIOCollection.Name));
        }

        internal static IEnumerable<DeviceIO> GetSlotIO(this IHasDeviceIO deviceIOHost, string collectionName, DeviceIOCollection.IoSlotId ioSlotId)
        {
            // An unknown collection name yields an empty sequence, not null.
            var deviceIOCollection = deviceIOHost.GetDeviceIOCollection(collectionName);
            if (deviceIOCollection != null)
            {
                var deviceIos = deviceIOCollection.ToSlotArray(ioSlotId);
                return deviceIos ?? Enumerable.Empty<DeviceIO>();
            }
            return Enumerable.Empty<DeviceIO>(); 
        }

        /// <summary>
        /// Source maps to the collection's inputs and Destination to its outputs; the sequences are
        /// returned as they are, without the array copy that ToSlotArray makes.
        /// </summary>
        public static IEnumerable<DeviceIO> GetDeviceIO(this DeviceIOCollection deviceIOCollection, RoutingAssignerArgs.IoStyle ioStyle)
        {
            switch (ioStyle)
            {
                case RoutingAssignerArgs.IoStyle.Source:
                    return deviceIOCollection.Inputs;
                case RoutingAssignerArgs.IoStyle.Destination:
                    return deviceIOCollection.Outputs;
                default:
                    // Any style other than Source or Destination is rejected rather than treated as
                    // empty.
                    throw new ArgumentException("ioStyle");
            }
        }

        /// <summary>
        /// ToArray creates a new array on each call, so callers can index it by position and writes
        /// to it do not reach the collection.
        /// </summary>
        internal static DeviceIO[] ToSlotArray(this DeviceIOCollection deviceIOCollection, DeviceIOCollection.IoSlotId ioSlotId)
        {
            switch (ioSlotId)
            {
                case DeviceIOCollection.IoSlotId.Input:
                    return deviceIOCollection.Inputs.ToArray();
                case DeviceIOCollection.IoSlotId.Output:
                    return deviceIOCollection.Outputs.ToArray();
                default:
                    throw new ArgumentOutOfRangeException("ioSlotId");
            }
        }

        internal static DeviceIO GetSlotIO(this IHasDeviceIO deviceIOHost, string collectionName,  DeviceIOCollection.IoSlotId ioSlotId, int ioNumber)
        {
            var deviceIOCollection = deviceIOHost.GetDeviceIOCollection(collectionName);
            if (deviceIOCollection != null)
            {
                var io = deviceIOCollection.ToSlotArray(ioSlotId);
                if (io != null)
                {
                    // ioNumber is 1-based: ioNumber 1 reads io[0]; with 3 entries, ioNumber 4
                    // gives index 3, which is not below Length, so null is returned.
                    var index = ioNumber - 1;
                    if (io.Length <= index)
                        return null;
                    return io[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Provides an enumeration of all the device I/O on the specified <see cref="IHasDeviceIO"/>.
        /// </summary>
        /// <remarks>
        /// This includes the inputs and outputs.
        /// </remarks>
        public static IEnumerable<DeviceIO> SelectAllIO(this IHasDeviceIO deviceIOHost)
        {
        	return deviceIOHost.DeviceIOCollections.SelectMany(deviceIOCollection => Enumerables.Flatten(deviceIOCollection.Inputs, deviceIOCollection.Outputs));
        }

        /// <summary>
        /// Generates a read-only distinct collection of all the non-null network parameters on the I/O.
        /// </summary>
        public static ReadOnlyDistinctCollection<SolraLor.Parameters.Parameter> ExtractNetParameters(this DeviceIO io)
        {
            // I/O parameters without a NetParameter are dropped, and the array is built at once,
            // so later changes to DeviceParameters do not show in the result.
            return new ReadOnlyDistinctCollection<SolraLor.Parameters.Parameter>(io.DeviceParameters.Select(deviceParameter => deviceParameter.NetParameter).WhereNotNull().ToArray());
        }
    }
}
