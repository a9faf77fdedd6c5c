/*
 * Captures and restores device state as snapshots: parameter values from an
 * EnumeratedParametersCollection, and per-channel settings from DeviceIOCollections keyed by
 * sub-host, IO style and channel number. Parameter capture keeps only non-null, snapshottable,
 * writable parameters and returns null when none qualify. Channel capture merges each channel's
 * non-empty snapshot into a nested Lookup through three levels of Update calls. Restoring runs the
 * other way: parameters get RequestSetValue for matching ids, and channels are found by walking
 * every value of the sub-host enum and reaching each stored snapshot through nested Access calls.
 */
namespace PRIRORA.IODevice.Snapshotting {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Control;
    using NetworkTypes;
    using Parameter;
    using UtilsLib;
    using IoStyle = NetworkTypes.RoutingAssignerArgs.IoStyle;

    public static class IoDeviceSnapshottingExtensions {
        /// <summary>
        /// Both capture and restore walk the channels of these two styles, in this order.
        /// </summary>
        private static readonly IoStyle[] AllIoStyles = {
            IoStyle.Source,
            IoStyle.Destination,
        };

        /// <summary>
        /// Entries with a null parameter are dropped first, so the second Where can read
        /// IsSnapshottable without a null check.
        /// </summary>
        public static IEnumerable<KeyValuePair<TParameterId, DeviceParameter>> GetSnapshottableParameters<TParameterId>(
            this EnumeratedParametersCollection<TParameterId> enumeratedParametersCollection)
            where TParameterId : struct =>
            enumeratedParametersCollection
                .Where(pair => pair.Value != null)
                .Where(pair => pair.Value.IsSnapshottable && !pair.Value.IsReadOnly);

        public static void AddSnapshotsOfChannels<TSubHostId>(
                this Lookup<TSubHostId, ChannelsSnapshotLookup> channelsSettings,
                Dictionary<TSubHostId, DeviceIOCollection> deviceIoCollectionBySubHostId) {
            foreach (var pair in deviceIoCollectionBySubHostId) {
                // Builds a map from IO style to that style's channel snapshots and leaves out
                // styles with no usable snapshot; for example, if only destination channels return
                // data, the map has one key.
                var ioSettingsByStyle = AllIoStyles.Select(
                    ioStyle => new KeyValuePair<IoStyle, Dictionary<ushort, Dictionary<object, object>>>(
                        ioStyle,
                        TakeSnapshotsOfChannels(pair.Value, ioStyle)))
                    .Where(pair1 => pair1.Value.Count > 0)
                    .ToDictionary(x => x.Key, x => x.Value);
                // A sub-host with nothing captured skips the Update call entirely.
                if (ioSettingsByStyle.Count != 0) {
                    channelsSettings.Update(
                        pair.Key,
                        settings => {
                            foreach (var ioSettingsByIndex in ioSettingsByStyle) {
                                settings.Update(
                                    ioSettingsByIndex.Key,
                                    indexedSettings => {
                                        foreach (var valuesByIndex in ioSettingsByIndex.Value) {
                                            indexedSettings.Update(
                                                valuesByIndex.Key,
                                                snapshot => {
                                                    // Each captured key and value is written one at a
                                                    // time with UpdateValue into the snapshot reached by
                                                    // sub-host, then IO style, then channel number.
                                                    foreach (var valuesByKey in valuesByIndex.Value) {
                                                        snapshot.UpdateValue(valuesByKey.Key, valuesByKey.Value);
                                                    }
                                                });
                                        }
                                    });
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Only channels that implement ISnapshottable count, and a channel whose snapshot is null
        /// or empty is dropped; ToDictionary throws if two channels of one style share a Number.
        /// </summary>
        static Dictionary<ushort, Dictionary<object, object>> TakeSnapshotsOfChannels(
            DeviceIOCollection deviceIoCollection,
            IoStyle ioStyle) {
            return DeviceIOExtensions.GetDeviceIO(deviceIoCollection, ioStyle)
                .OfType<ISnapshottable>()
                .Select(x => new { number = x.Number, snapshot = x.TakeSnapshot() })
                .Where(channel => channel.snapshot != null && channel.snapshot.Count != 0)
                .ToDictionary(keySelector: channel => channel.number, elementSelector: channel => channel.snapshot);
        }

        public static Snapshot TakeSnapshotOfParameters<TParameterId>(
            this EnumeratedParametersCollection<TParameterId> enumeratedParametersCollection)
            where TParameterId : struct {
            // ToArray runs the filter once, so the Length check and the loop see the same entries.
            var parametersById = enumeratedParametersCollection.GetSnapshottableParameters().ToArray();
            if (parametersById.Length == 0) {
                // With nothing snapshottable the result is null rather than an empty Snapshot, so
                // callers must check for null.
                return null;
            }

            var snapshot = new Snapshot();
            foreach (var pair in parametersById) {
                snapshot.UpdateValue(pair.Key, pair.Value.Value);
            }

            return snapshot;
        }

        public static Dictionary<object, object> TakeSnapshotOfParameterStates<TParameterId>(
            this EnumeratedParametersCollection<TParameterId> enumeratedParametersCollection)
            where TParameterId : struct {
            // Holds the same content as TakeSnapshotOfParameters, but as a plain dictionary with
            // boxed keys; it is also null when empty.
            var snapshot = enumeratedParametersCollection
                .GetSnapshottableParameters()
                .ToDictionary(x => (object)x.Key, x => x.Value.Value);
            if (snapshot.Count > 0) {
                return snapshot;
            }

            return null;
        }

        public static bool ApplySnapshot<TParameterId>(
            this IEnumerable<KeyValuePair<TParameterId, DeviceParameter>> parametersById,
            Snapshot snapshot) where TParameterId : struct {
            // If any key's runtime type differs from TParameterId, such as a key of another enum,
            // the method returns false before changing anything, which also keeps the cast in the
            // Join from failing.
            var parameterType = typeof(TParameterId);
            var mismatchingEntries = snapshot.ValuesByKey
                .Where(x => x.Key.GetType() != parameterType);
            if (mismatchingEntries.Any()) {
                return false;
            }

            // Parameter ids and snapshot keys are matched by equality, and ids found on only one
            // side are ignored; ToArray finishes all matching before any value is requested.
            var parametersToChange = parametersById.Join(
                    snapshot.ValuesByKey,
                    pair => pair.Key,
                    pair => (TParameterId)pair.Key,
                    (pair, snapshotPair) => new { param = pair.Value, value = snapshotPair.Value })
                .ToArray();
            foreach (var paramValue in parametersToChange) {
                paramValue.param.RequestSetValue(paramValue.value);
            }

            // True means the key types matched, not that any parameter was actually changed.
            return true;
        }

        /// <summary>
        /// Every declared value of the TSubHostId enum is tried, and sub-hosts whose getter returns
        /// null are skipped.
        /// </summary>
        public static void ApplySnapshotToChannels<TSubHostId>(
                Func<TSubHostId, DeviceIOCollection> getDeviceIoCollection,
                Lookup<TSubHostId, ChannelsSnapshotLookup> channelRangeSnapshot) where TSubHostId : struct =>
            EnumExtensions.GetEnumEntries<TSubHostId>()
                .Select(subHostId => new {
                    subHostId,
                    deviceIoCollection = getDeviceIoCollection(subHostId),
                })
                .Where(x => x.deviceIoCollection != null)
                .ToList()
                .ForEach(x => channelRangeSnapshot.Access(
                    x.subHostId,
                    snapshotBySubHostId => {
                        foreach (var ioStyle in AllIoStyles) {
                            var channels = DeviceIOExtensions.GetDeviceIO(x.deviceIoCollection, ioStyle)
                                .OfType<ISnapshottable>()
                                .ToArray();
                            // A style with no snapshottable channels does not open its level of
                            // the lookup.
                            if (channels.Length == 0) {
                                continue;
                            }

                            snapshotBySubHostId.Access(
                                ioStyle,
                                ioNumbers => {
                                    foreach (var channel in channels) {
                                        // Each channel reads the entry stored under its own
                                        // Number, the key used when the channel was captured.
                                        ioNumbers.Access(
                                            channel.Number,
                                            snapshot => channel.ApplySnapshot(snapshot));
                                    }
                                });
                        }
                    }));
    }
}
