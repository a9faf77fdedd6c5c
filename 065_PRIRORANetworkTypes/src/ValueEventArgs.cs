using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    // The value counterpart of PrepareEventArgs. Each ProtoInclude tag is the protobuf field
    // number that marks which subclass is on the wire, so a tag must never be changed or reused
    // once peers exchange it; a new subclass takes the next free tag. Subclasses registered at run
    // time (AddKnownType, then the network utilities' ProtoBufTypeModelUtils) get numbers above
    // the highest tag here.
    [ProtoContract]
    [DataContract]
    [KnownType("GetKnownTypes")]
    [ProtoInclude(100, typeof(PRIRORA.NetworkTypes.AccessControlArgs.AccessControlLevelEventArgs))]
    [ProtoInclude(101, typeof(PRIRORA.NetworkTypes.AccessControlArgs.AccessLevelDescriptorsEventArgs))]
    [ProtoInclude(102, typeof(PRIRORA.NetworkTypes.AccessControlArgs.ActiveAccessControlLevelEventArgs))]
    [ProtoInclude(103, typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs))]
    [ProtoInclude(104, typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewDisplayListValueEventArgs))]
    [ProtoInclude(105, typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewSelectListValueEventArgs))]
    [ProtoInclude(106, typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewValueEventArgs))]
    [ProtoInclude(107, typeof(BoolListValueEventArgs))]
    [ProtoInclude(108, typeof(BoolValueEventArgs))]
    [ProtoInclude(109, typeof(ConsoleConfigPathInfoListEventArgs))]
    [ProtoInclude(110, typeof(CrossfadeFilterValueEventArgs))]
    [ProtoInclude(111, typeof(DeltaValueEventArgs))]
    [ProtoInclude(112, typeof(PRIRORA.NetworkTypes.OfflineConfig.ExportValueEventArgs))]
    [ProtoInclude(113, typeof(FileCmdAssignerArgs))]
    [ProtoInclude(114, typeof(PRIRORA.NetworkTypes.FileAssignerArgs.Display.FileSystemEntryListValueEventArgs))]
    [ProtoInclude(115, typeof(GenericValueEventArgs))]
    [ProtoInclude(116, typeof(PRIRORA.NetworkTypes.OfflineConfig.ImportValueEventArgs))]
    [ProtoInclude(117, typeof(IntFloatDictionaryValueEventArgs))]
    [ProtoInclude(118, typeof(IntHashSetValueEventArgs))]
    [ProtoInclude(119, typeof(IntValueEventArgs))]
    [ProtoInclude(120, typeof(IpSettingsValueEventArgs))]
    [ProtoInclude(121, typeof(JellyfishSelectedLegsValueEventArgs))]
    [ProtoInclude(122, typeof(KeyCommandValueEventArgs))]
    [ProtoInclude(123, typeof(LayerBankEventArgs))]
    [ProtoInclude(124, typeof(LayerPositionValueEventArgs))]
    [ProtoInclude(125, typeof(LedValueEventArgs))]
    [ProtoInclude(126, typeof(PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceDetailsListValueEventArgs))]
    [ProtoInclude(127, typeof(PRIRORA.NetworkTypes.LicenceManagerArgs.LicensedFeaturesValueEventArgs))]
    [ProtoInclude(128, typeof(MatrixBankValueEventArgs))]
    [ProtoInclude(129, typeof(MatrixCrosspointValueEventArgs))]
    [ProtoInclude(130, typeof(NullableIntValueEventArgs))]
    [ProtoInclude(131, typeof(PathDisplayNumMapValueEventArgs))]
    [ProtoInclude(132, typeof(ProcessingOrderValueEventArgs))]
    [ProtoInclude(133, typeof(ProgressPopupValueEventArgs))]
    [ProtoInclude(134, typeof(ProtectFilterValueEventArgs))]
    [ProtoInclude(135, typeof(RemoteMachineCommandValueEventArgs))]
    [ProtoInclude(136, typeof(RemoteMachineListValueEventArgs))]
    [ProtoInclude(137, typeof(SceneFilterValueEventArgs))]
    [ProtoInclude(138, typeof(PRIRORA.NetworkTypes.IODevice.SdpDeviceListValueEventArgs))]
    [ProtoInclude(139, typeof(PRIRORA.NetworkTypes.Project.Commands.ServerCommandInfoListValueEventArgs))]
    [ProtoInclude(140, typeof(ServerConnectionChangeValueEventArgs))]
    [ProtoInclude(141, typeof(PRIRORA.NetworkTypes.Connectivity.ServerToClientSlotAssignmentValueEventArgs))]
    [ProtoInclude(142, typeof(StringListValueEventArgs))]
    [ProtoInclude(143, typeof(SwitchValueEventArgs))]
    [ProtoInclude(144, typeof(TextValueEventArgs))]
    [ProtoInclude(145, typeof(TileListValueEventArgs))]
    [ProtoInclude(146, typeof(TileNamesValueEventArgs))]
    [ProtoInclude(147, typeof(TileValueEventArgs))]
    [ProtoInclude(148, typeof(VersionListValueEventArgs))]
    [ProtoInclude(149, typeof(MsgValueEventArgs))]
    [ProtoInclude(150, typeof(DoubleListValueEventArgs))]
    [ProtoInclude(151, typeof(FunctionIdValueEventArgs))]
    [ProtoInclude(152, typeof(IntListValueEventArgs))]
    [ProtoInclude(153, typeof(LayerCueEventArgs))]
    [ProtoInclude(154, typeof(LongNameSetValueEventArgs))]
    [ProtoInclude(155, typeof(MatrixInputValueEventArgs))]
    [ProtoInclude(156, typeof(NameDisplayValueEventArgs))]
    [ProtoInclude(157, typeof(NameValueEventArgs))]
    [ProtoInclude(158, typeof(PathListValueEventArgs))]
    [ProtoInclude(159, typeof(RealValueEventArgs))]
    [ProtoInclude(160, typeof(RegularityRegularValueEventArgs))]
    [ProtoInclude(200, typeof(DriveSpaceInfoValueEventArgs))]
    [ProtoInclude(201, typeof(FileNavigatorAssignerArgs))]
    [ProtoInclude(202, typeof(PRIRORA.NetworkTypes.TimecodeLib.TimecodeValueEventArgs))]
    [ProtoInclude(203, typeof(PRIRORA.NetworkTypes.TimecodeLib.TimecodeSourceValueEventArgs))]
    [ProtoInclude(204, typeof(PRIRORA.NetworkTypes.IODevice.ClassificationsValueEventArgs))]
    public class ValueEventArgs : AssignerArgs
    {
        // The known-type list that DataContractSerializer reaches through the
        // KnownType("GetKnownTypes") attribute; it also names every value type the protobuf model
        // must hold.
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type>
        {
            typeof(PRIRORA.NetworkTypes.AccessControlArgs.AccessControlLevelEventArgs),
            typeof(PRIRORA.NetworkTypes.AccessControlArgs.AccessLevelDescriptorsEventArgs),
            typeof(PRIRORA.NetworkTypes.AccessControlArgs.ActiveAccessControlLevelEventArgs),
            typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs),
            typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewDisplayListValueEventArgs),
            typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewSelectListValueEventArgs),
            typeof(PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewValueEventArgs),
            typeof(BoolListValueEventArgs),
            typeof(BoolValueEventArgs),
            typeof(ConsoleConfigPathInfoListEventArgs),
            typeof(CrossfadeFilterValueEventArgs),
            typeof(DeltaValueEventArgs),
            typeof(PRIRORA.NetworkTypes.OfflineConfig.ExportValueEventArgs),
            typeof(FileCmdAssignerArgs),
            typeof(PRIRORA.NetworkTypes.FileAssignerArgs.Display.FileSystemEntryListValueEventArgs),
            typeof(GenericValueEventArgs),
            typeof(PRIRORA.NetworkTypes.OfflineConfig.ImportValueEventArgs),
            typeof(IntFloatDictionaryValueEventArgs),
            typeof(IntHashSetValueEventArgs),
            typeof(IntValueEventArgs),
            typeof(IpSettingsValueEventArgs),
            typeof(JellyfishSelectedLegsValueEventArgs),
            typeof(KeyCommandValueEventArgs),
            typeof(LayerBankEventArgs),
            typeof(LayerPositionValueEventArgs),
            typeof(LedValueEventArgs),
            typeof(PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceDetailsListValueEventArgs),
            typeof(PRIRORA.NetworkTypes.LicenceManagerArgs.LicensedFeaturesValueEventArgs),
            typeof(MatrixBankValueEventArgs),
            typeof(MatrixCrosspointValueEventArgs),
            typeof(NullableIntValueEventArgs),
            typeof(PathDisplayNumMapValueEventArgs),
            typeof(ProcessingOrderValueEventArgs),
            typeof(ProgressPopupValueEventArgs),
            typeof(ProtectFilterValueEventArgs),
            typeof(RemoteMachineCommandValueEventArgs),
            typeof(RemoteMachineListValueEventArgs),
            typeof(SceneFilterValueEventArgs),
            typeof(PRIRORA.NetworkTypes.IODevice.SdpDeviceListValueEventArgs),
            typeof(PRIRORA.NetworkTypes.Project.Commands.ServerCommandInfoListValueEventArgs),
            typeof(ServerConnectionChangeValueEventArgs),
            typeof(PRIRORA.NetworkTypes.Connectivity.ServerToClientSlotAssignmentValueEventArgs),
            typeof(StringListValueEventArgs),
            typeof(SwitchValueEventArgs),
            typeof(TextValueEventArgs),
            typeof(TileListValueEventArgs),
            typeof(TileNamesValueEventArgs),
            typeof(TileValueEventArgs),
            typeof(VersionListValueEventArgs),
            typeof(MsgValueEventArgs),
            typeof(DoubleListValueEventArgs),
            typeof(FunctionIdValueEventArgs),
            typeof(IntListValueEventArgs),
            typeof(LayerCueEventArgs),
            typeof(LongNameSetValueEventArgs),
            typeof(MatrixInputValueEventArgs),
            typeof(NameDisplayValueEventArgs),
            typeof(NameValueEventArgs),
            typeof(PathListValueEventArgs),
            typeof(RealValueEventArgs),
            typeof(RegularityRegularValueEventArgs),
            typeof(DriveSpaceInfoValueEventArgs),
            typeof(FileNavigatorAssignerArgs),
            typeof(PRIRORA.NetworkTypes.TimecodeLib.TimecodeValueEventArgs),
            typeof(PRIRORA.NetworkTypes.TimecodeLib.TimecodeSourceValueEventArgs),
            typeof(PRIRORA.NetworkTypes.IODevice.ClassificationsValueEventArgs)
        };

        /// <summary>
        /// Registers an extra subclass for DataContract serialization and for the protobuf model.
        /// </summary>
        public static void AddKnownType(Type type)
        {
            PriroraAssert.Assert(type != null, "type != null");

            lock (s_knownTypes)
            {
                s_knownTypes.Add(type);
            }
        }

        // The KnownType attribute names this method by string, so renaming it breaks DataContract
        // serialization with no compile error.
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                return new List<Type>(s_knownTypes);
            }
        }

        /// <summary>
        /// The value as shown to the user; subclasses that carry a value override it.
        /// </summary>
        public virtual string ToDisplayString()
        {
            return string.Empty;
        }
    }
}
