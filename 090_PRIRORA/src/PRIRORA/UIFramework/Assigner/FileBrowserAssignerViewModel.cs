/*
 * Turns file-browser actions into assigner commands. Each handler packs its arguments into a
 * FileCmdAssignerArgs with a FileCommand value and passes it to SendAssignerCommand, which a
 * subclass implements. Only the navigation, disk and template commands set PaneType; the other
 * handlers drop their pane arguments.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.UIFramework.Assigner
{
	public abstract class FileBrowserAssignerViewModel : AssignerControlViewModel, IFileSystemCommandHandler
	{
		protected FileBrowserAssignerViewModel()
		{
		}

		protected abstract void SendAssignerCommand(ValueEventArgs arg);

		public void DescendDirectory(BrowserPaneType browserPane, string newdirPath)
		{
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.FileSelected, newdirPath)
			{
				PaneType = browserPane
			});
		}

		/// <summary>
		/// Sends the same FileSelected command as DescendDirectory, differing only in its empty
		/// path.
		/// </summary>
		public void AscendDirectory(BrowserPaneType browserPane)
		{
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.FileSelected, "")
			{
				PaneType = browserPane
			});
		}

		/// <summary>
		/// Path.Combine joins the names, so "Songs" and "Mix" give "Songs\Mix" on Windows, and a
		/// rooted newDir replaces parentDir entirely.
		/// </summary>
		public void MakeDirectory(BrowserPaneType browserPane, string parentDir, string newDir)
		{
			string text = Path.Combine(parentDir, newDir);
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.MakeDirectory, new List<string>
			{
				text
			}));
		}

		/// <summary>
		/// Copy and move share one argument shape and differ only in the command chosen by isMove.
		/// </summary>
		public void CopyOrMove(BrowserPaneType source, BrowserPaneType dest, List<string> sourcePaths, string destPath, bool isMove)
		{
			this.SendAssignerCommand(new FileCmdAssignerArgs(isMove ? FileCommand.Move : FileCommand.Copy, sourcePaths, destPath));
		}

		public void Delete(BrowserPaneType browserPane, List<string> paths)
		{
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.Remove, paths));
		}

		/// <summary>
		/// The old entry goes as a full path built from parentDirPath and oldName, while newName
		/// goes as a bare name.
		/// </summary>
		public void Rename(BrowserPaneType browserPane, string parentDirPath, string oldName, string newName)
		{
			string text = Path.Combine(parentDirPath, oldName);
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.Rename, new List<string>
			{
				text
			}, newName));
		}

		public void SetAttributes(BrowserPaneType browserPane, List<string> sourcePaths, FileAttributes attrs)
		{
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.SetAttributes, sourcePaths, attrs));
		}

		public void SelectDisk(BrowserPaneType browserPane, string diskRoot)
		{
			this.SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.DiskSelected, diskRoot)
			{
				PaneType = browserPane
			});
		}

		/// <summary>
		/// Picks the On or Off command from the flag, then sets the pane on whichever was built, so
		/// both branches carry browserPane.
		/// </summary>
		public void SetSystemTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode)
		{
			FileCmdAssignerArgs fileCmdAssignerArgs = isTemplatesMode ? new FileCmdAssignerArgs(FileCommand.SystemTemplatesOn) : new FileCmdAssignerArgs(FileCommand.SystemTemplatesOff);
			fileCmdAssignerArgs.PaneType = browserPane;
			this.SendAssignerCommand(fileCmdAssignerArgs);
		}

		public void SetUserTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode)
		{
			FileCmdAssignerArgs fileCmdAssignerArgs = isTemplatesMode ? new FileCmdAssignerArgs(FileCommand.UserTemplatesOn) : new FileCmdAssignerArgs(FileCommand.UserTemplatesOff);
			fileCmdAssignerArgs.PaneType = browserPane;
			this.SendAssignerCommand(fileCmdAssignerArgs);
		}
	}
}
