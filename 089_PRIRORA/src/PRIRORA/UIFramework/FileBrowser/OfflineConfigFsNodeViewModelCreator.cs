/*
 * Builds file-browser node viewmodels for offline configuration files, using the offline metadata
 * viewmodel when the item's metadata is offline configuration metadata.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Creates nodes for offline configuration files.
	/// </summary>
	/// <inheritdoc cref="FsNodeViewModelCreator" />
	public class OfflineConfigFsNodeViewModelCreator : FsNodeViewModelCreator
	{
		/// <inheritdoc />
		public OfflineConfigFsNodeViewModelCreator()
		{
		}

		protected override FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
		{
			if (dirItem.ItemMetaData is OfflineConfigFileMetadata omdf)
			{
				return new OfflineConfigFsNodeMetadataViewModel(omdf);
			}

			// Any other metadata gets the base creator's default viewmodel.
			return base.MakeMetaDataVm(dirItem);
		}
	}
}
