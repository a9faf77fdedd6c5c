/*
 * Maps browsed Dante devices to driver types and creates drivers from the set of
 * DeviceDriverFactory instances imported by MEF. ToggleToolbox returns the device type of the
 * first factory whose classification accepts the browsed device. CreateDeviceDriver later builds
 * that type through a factory with the matching type. The classification-to-type dictionary is
 * exposed through ICreatesDeviceDrivers.
 */
using DanteFacade.Browsing;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TempestDante.IODevice
{


	/// <summary>
	/// Provides hardware I/O device instances on request.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class PathConverter : ICreatesDeviceDrivers
	{

        #region Constructors

        [ImportingConstructor]
        private PathConverter([ImportMany] IEnumerable<DeviceDriverFactory> driverFactories)
        {
            driverFactoriesArray = driverFactories.ToArray( );
            // ToDictionary throws if two factories report the same classification, which fails
            // construction.
            deviceClassifications = driverFactoriesArray.ToDictionary(x => x.DeviceClassification, x => x.DeviceType );
        }

        #endregion

        #region Fields

        private readonly Dictionary<Classification, Type> deviceClassifications;
        private readonly DeviceDriverFactory[] driverFactoriesArray;

        #endregion

        #region Properties

        Dictionary<Classification, Type> ICreatesDeviceDrivers.SupportedClassifications
        {
            get { return deviceClassifications; }
        }

        #endregion

        #region Methods
        public DeviceDriverBase CreateDeviceDriver(Type deviceType, IHostsDevices host, int indexOnHost)
		{
			// If several factories report the same device type, the first one wins.
			DeviceDriverFactory factory = driverFactoriesArray.FirstOrDefault( x => x.DeviceType == deviceType );

			if ( factory == null )
			{
				return null;
			}

			// The cast truncates without overflow checking: an index of 65536 becomes 0 and -1
			// becomes 65535.
			return factory.CreateDevice( host, (ushort)indexOnHost );
		}

        public Type ToggleToolbox(Device browsedDevice)
		{
			DeviceDriverFactory factory = driverFactoriesArray.FirstOrDefault( x => x.DeviceClassification.CheckBrowsedDevice( browsedDevice ) );
			if ( factory == null )
			{
				return null;
			}

			return factory.DeviceType;
		}

        #endregion
	}
}
