/*
 * Keeps at most one blocking-operation dialog open through the shared ModalDialog dialog manager.
 * It stores the returned dialog id under a lock, so a second open call does nothing and a close
 * call with no dialog open does nothing. The file-command subclass opens the dialog for Restore
 * and ImportEdls commands and closes it when it is given null.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ModalDialogLib
{
	/// <summary>
	/// Helps make code that is shared across multiple repos clean
	/// </summary>
	public class BlockingDialogLauncher
	{
		/// <summary>
		/// Id returned by ShowDialog; null means this launcher has no blocking dialog open.
		/// </summary>
		private Guid? m_blockingOperationDialogId;
		private readonly object m_syncObject = new object();

		public void TryOpenBlockingDialog(string message)
		{
			lock (m_syncObject)
			{
				if (!m_blockingOperationDialogId.HasValue)
				{
					var requestData = new RequestData(DialogType.BlockingOperation, message, "Please wait", NetworkDisplayScope.SystemWide, RequestData.SetupMenuAppComponents());
					m_blockingOperationDialogId = Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(requestData);
				}
			}
		}

		public void CloseAnyBlockingDialog()
		{
			lock (m_syncObject)
			{
				if (m_blockingOperationDialogId.HasValue)
				{
					Singleton<ModalDialog>.Instance.DialogManager.HideDialog(m_blockingOperationDialogId.Value);
					m_blockingOperationDialogId = null;
				}
			}
		}
	}

	public class FileCommandBlockingDialogLauncher : BlockingDialogLauncher
	{
		/// <summary>
		/// A non-null command other than Restore or ImportEdls leaves any open dialog as it is;
		/// only null closes it.
		/// </summary>
		public void SetCommandInProgress(FileCommand? cmd)
		{
			if (cmd.HasValue)
			{
				if (cmd == FileCommand.Restore || cmd == FileCommand.ImportEdls)
				{
					TryOpenBlockingDialog($"File {cmd} operation in progress");
				}
			}
			else
			{
				CloseAnyBlockingDialog();
			}
		}
	}
}
