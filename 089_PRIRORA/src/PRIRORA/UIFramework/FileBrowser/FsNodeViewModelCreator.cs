using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Provides converter logic to instantiate a <see cref="FileSystemNodeViewModel" />
	///     or <see cref="CheckableFileSystemNodeViewModel" /> from a <see cref="DirItem" />.
	/// </summary>
	public class FsNodeViewModelCreator
	{
		#region Methods

		/// <summary>
		///     Makes a list of nodes from from an array of dir items.
		/// </summary>
		/// <param name="dirItems">Some directory items.</param>
		/// <returns>The list of <see cref="FileSystemNodeViewModel" />s for each item.</returns>
		public List<FileSystemNodeViewModel> MakeFsNodeVms(IEnumerable<DirItem> dirItems)
		{
			// Creates one node per item in input order; an empty sequence gives an empty list, and
			// a null one throws.
			return dirItems.Select(MakeFsNodeViewModel).ToList();
		}

		/// <summary>
		///     Makes a list of nodes from from an array of dir items.
		/// </summary>
		/// <param name="dirItems">Some directory items.</param>
		/// <returns>The list of <see cref="CheckableFileSystemNodeViewModel" />s for each item.</returns>
		public List<CheckableFileSystemNodeViewModel> MakeSelectableFsNodeVms(IEnumerable<DirItem> dirItems)
		{
			return dirItems.Select(MakeSelectableFsNodeViewModel).ToList();
		}

		/// <summary>
		///     Converts a dir item to an fs node viewmodel.
		/// </summary>
		/// <param name="dirItem">The item.</param>
		/// <returns>The viewmodel.</returns>
		public FileSystemNodeViewModel MakeFsNodeViewModel(DirItem dirItem)
		{
			// Metadata is built through the virtual MakeMetaDataVm, so subclasses decide the
			// metadata type for both the plain and the checkable nodes.
			return new FileSystemNodeViewModel(dirItem, MakeMetaDataVm(dirItem));
		}

		/// <summary>
		///     Converts a dir item to an selectable fs node viewmodel.
		/// </summary>
		/// <param name="dirItem">The item.</param>
		/// <returns>The viewmodel.</returns>
		public CheckableFileSystemNodeViewModel MakeSelectableFsNodeViewModel(DirItem dirItem)
		{
			return new CheckableFileSystemNodeViewModel(dirItem, MakeMetaDataVm(dirItem));
		}

		/// <summary>
		///     Gets the metadata viewmodel.
		///     Can be overridden to assign different metadata viewmodels based on dir item type.
		/// </summary>
		/// <param name="dirItem">The dir item.</param>
		/// <returns>The viewmodel.</returns>
		protected virtual FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
		{
			// Default used for any item a subclass does not handle itself.
			return new FsNodeMetadataViewModel(dirItem.ItemMetaData);
		}

		#endregion
	}
}
