/*
 * Builds file-browser node viewmodels for preset files, labelling each one with a display name for
 * its saved slot type or with a rack preset label.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{

	public class PresetFsNodeViewModelCreator : FsNodeViewModelCreator
	{
		public PresetFsNodeViewModelCreator()
		{

		}

		protected override FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
		{
			var viewModel = new FsNodeMetadataViewModel();

			// Any exception here is only logged, and the viewmodel is still returned with whatever
			// was set before the failure.
			try
			{
				viewModel.Update(dirItem.ItemMetaData);

				var savedSlotTypeToDisplay = "";

				if (dirItem.ItemMetaData is FxSlotPresetFileMetadata fxSlotFileMetadata)
				{
					savedSlotTypeToDisplay =
						EffectsRackTypeNames.FullDisplayName(fxSlotFileMetadata.SavedEffectsRackSlotType);
				}

				// The two checks run one after the other, so metadata matching both types ends up
				// with the rack label, and metadata matching neither keeps an empty label.
				if (dirItem.ItemMetaData is FxRackSlotPresetFileMetadata fxRackFileMetadata)
				{
					_ = fxRackFileMetadata.NumSavedRackPresets;
					_ = fxRackFileMetadata.NumSavedSlotPresets;
					savedSlotTypeToDisplay = "FX Rack Preset";
				}

				// The same text fills both the information field and the summary field.
				viewModel.SetFileInformation(savedSlotTypeToDisplay);
				viewModel.SetFileSummary(savedSlotTypeToDisplay);
			}
			catch (Exception ex)
			{
				Console.WriteLine($"PresetFsNodeViewModelCreator exception during MakeMetaDataVm {ex}");
			}

			return viewModel;
		}
	}
}
