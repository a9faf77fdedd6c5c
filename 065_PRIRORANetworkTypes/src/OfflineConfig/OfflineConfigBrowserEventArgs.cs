/*
 * Adds two lists to the file navigator arguments: the data from the last import, and pairs that
 * link each ClientDataType to a string file extension. Both lists are created empty in the
 * constructor, so they start non-null, though their setters allow replacement.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OfflineConfig
{
	[ProtoContract]
	[DataContract]
	public class OfflineConfigBrowserEventArgs : FileNavigatorAssignerArgs
	{
		public OfflineConfigBrowserEventArgs()
		{
			LastImportData = new List<OfflineConfigCmdData>();
		    ClientTypeFileExtensions = new List<Tuple<ClientDataType, string>>();
        }

	    [DataMember, ProtoMember(1)]
		public List<OfflineConfigCmdData> LastImportData { get; set; }

        [DataMember, ProtoMember(2)]
	    public List<Tuple<ClientDataType, string>> ClientTypeFileExtensions { get; set; }
    }
}
