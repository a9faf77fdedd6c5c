using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Creates nodes for showfiles.
	/// </summary>
	/// <inheritdoc cref="FsNodeViewModelCreator" />
	public class ShowfileFsNodeViewModelCreator : FsNodeViewModelCreator
	{
		/// <inheritdoc />
		public ShowfileFsNodeViewModelCreator()
		{
		}
		
		protected override FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
		{
			var fsUpdate = new FsNodeMetadataViewModel();

			fsUpdate.Update(dirItem.ItemMetaData);

			// Directories keep only the base metadata, with no model, rate or version text.
			if (!dirItem.IsDirectoryType)
			{
				fsUpdate.SetFileInformation(FormatFileInformation(dirItem));
				fsUpdate.SetFileSummary(dirItem.ItemMetaData.ModelStr + "   "
				                        + dirItem.ItemMetaData.SampleRateStr);
			}

			return fsUpdate;
		}

		/// <summary>
		///     Formats the software version, model and sample rate for display.
		/// </summary>
		/// <param name="pane">The item to describe.</param>
		/// <returns>The file information as a string.</returns>
		private string FormatFileInformation(DirItem pane)
		{
			var version = "";
			// System template items show no software version, only model and sample rate.
			if (!pane.ItemMetaData.IsSystemTemplateItem)
			{
				version = FormatSoftwareVersion(pane.ItemMetaData.SystemVersionInfo);
			}

			return version + "   Model: " + pane.ItemMetaData.ModelStr
					+ "   Sample rate: " + pane.ItemMetaData.SampleRateStr;
		}
		
		/// <summary>
		///     Formats the software version for display.
		/// </summary>
		/// <param name="arg">The raw version information.</param>
		/// <returns>The version as a string.</returns>
		private string FormatSoftwareVersion(string arg)
		{
			var displayVersion = "Unknown";
			// Newlines are removed before the search, so a multi-line raw value becomes one line
			// of text.
			arg = arg.Replace("\n", "");
			// Drops any leading text before the first digit; for example "Version V1.2 " gives
			// "1.2". When there is no digit the result stays "Unknown".
			var firstNumberIndex = arg.IndexOfAny("01234567890".ToCharArray());
			
			if (firstNumberIndex > -1)
			{
				displayVersion = arg.Substring(firstNumberIndex);
				displayVersion = displayVersion.TrimEnd();
			}
			
			return "Software Version: " + displayVersion;
		}
	}
}
