using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Metadata viewmodel for offline configuration files.
	/// </summary>
	/// <inheritdoc cref="FsNodeMetadataViewModel" />
	public class OfflineConfigFsNodeMetadataViewModel : FsNodeMetadataViewModel
	{
		/// <param name="metadata">The offline configuration file metadata.</param>
		public OfflineConfigFsNodeMetadataViewModel(OfflineConfigFileMetadata metadata) : base(metadata)
		{
			// The summary is the display description of the client type.
			SetFileSummary(EnumExtensions.ToDescription(metadata.ClientType));
		}

		/// <summary>
		///     The original metadata as offline configuration metadata.
		/// </summary>
		public OfflineConfigFileMetadata OlcMetadata => OriginalMetadata as OfflineConfigFileMetadata;

		/// <summary>
		///     The type of client the configuration belongs to.
		/// </summary>
		public ClientDataType ClientType => OlcMetadata.ClientType;

		/// <summary>
		///     The name of the client the configuration belongs to.
		/// </summary>
		public string ClientName => OlcMetadata.ClientName;
	}
}
