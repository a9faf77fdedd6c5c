using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Extension methods used in the IODevice namespace.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Determines whether the collection can be paired for stereo.
        /// </summary>
        /// <typeparam name="T">The type of the item in the collection.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <returns>
        /// 	<c>true</c> if the collection can be paired for stereo; 
        /// 	otherwise, <c>false</c>.
        /// </returns>
        public static bool CanBePaired<T>(this ICollection<T> collection)
        {
            // An empty collection counts as pairable, since zero is even.
            return collection.Count%2 == 0;
        }

        /// <summary>
        /// <para>Creates audio IODomains for each item in enumerable.  The key for each IODomain is determined by the Func key, and each IODomain has the specified slot.</para>
        /// </summary>
        /// <typeparam name="T">The key type</typeparam>
        /// <param name="enumerable">Generic enumerable </param>
        /// <param name="slot">The audio IODomains' slot.</param>
        /// <param name="ioStyle">The audio IODomains' ioStyle.</param>
        /// <returns>A dictionary of audio IODomains, where each IODomain has a unique, deliberate key.</returns>
        public static Dictionary<T, Io> MakeAudioIO<T>
            (this IEnumerable<T> enumerable, Slot slot, RoutingAssignerArgs.IoStyle ioStyle)
        {
            const int numChannels = 1;

            return enumerable.Select((item, index) =>
            {
                // We're going to use the index for the IODomain - the index is already zero-based.  Format
                // will always be "1", "2", etc. so one channel IODomains will be done.
                var number = (UInt16)(index + 1);
                var name = number.ToString(CultureInfo.InvariantCulture);
                // Every item produces a single-channel domain.
                return Tuple.Create(item, new Io(slot, number, ioStyle, name, Signals.Audio, numChannels));
            }
                         ).ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }
        
        public static IEnumerable<Component> MakeAudioComponent(this IEnumerable<Io> ioDomains)
        {
            return ioDomains.Select(ioDomain=>new Component(ioDomain,1,"1",Signals.Audio,1));
        }

        public static void ConfigureIODomainConnections<TKey>(this Dictionary<TKey, Io> io, IList<TKey> connectedKeys)
        {
            foreach (var key in connectedKeys)
            {
                // A connected key that is missing from the dictionary throws KeyNotFoundException.
                io[key].IsConnected = true;
            }

            // Every key not listed is explicitly marked disconnected, so the call sets the full
            // state rather than applying only additions.
            foreach (var key in io.Keys.Except(connectedKeys))
            {
                io[key].IsConnected = false;
            }
        }
        #region Conversions

        public static IEnumerable<DeviceSettings> Settings(this IEnumerable<DeviceDriverBase> deviceDrivers)
        {
            return deviceDrivers.Select(x => x.Settings);
        }
        #endregion
    }
}
