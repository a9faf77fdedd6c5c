/*
 * Event value describing an export: format, target file path and the path data to write,
 * serializable by both protobuf-net and DataContract. The parameterless constructor starts
 * ExportData as an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class ConfigExportValueEventArgs : ValueEventArgs
	{
		public ConfigExportValueEventArgs( ExportFormatType formatType, string filePath, List<PathExportData> exportData )
		{
			FormatType = formatType;
			FilePath = filePath;
			ExportData = exportData;
		}

		public ConfigExportValueEventArgs( )
		{
			ExportData = new List<PathExportData>( );
		}

		[DataMember ]
		[ProtoMember(1)]
		public ExportFormatType FormatType
		{
			get;
			private set;
		}

		[DataMember ]
		[ProtoMember(2)]
		public string FilePath
		{
			get;
			private set;
		}

		[DataMember ]
		[ProtoMember(3)]
		public List<PathExportData> ExportData
		{
			get;
			private set;
		}

		/// <summary>
		/// Encoded by numeric value, so reordering or inserting members changes the meaning of
		/// values already sent or stored.
		/// </summary>
		public enum ExportFormatType
		{
			Csv,
			Html
		}
	}
}
