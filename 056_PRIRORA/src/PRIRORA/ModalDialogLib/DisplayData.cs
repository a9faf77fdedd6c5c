/*
 * Data one display needs to show a dialog, built from a DialogData or copied from another
 * DisplayData.
 */
using System;
using System.Windows.Threading;

namespace PRIRORA.ModalDialogLib
{
	public class DisplayData
	{
		public Guid DataId { get; private set; }

		public DialogType Type { get; private set; }

		public UserPromptButtonType ButtonType { get; private set; }

		public bool HideButtons { get; set; }

		public string TitleText { get; private set; }

		public string BodyText { get; private set; }

		/// <summary>
		/// ModalDialogManager.UpdateDialog clamps this to the range 0 to 1 when it updates a
		/// dialog.
		/// </summary>
		public float Progress { get; private set; }

		/// <summary>
		/// HideButtons is not taken from the DialogData, so it starts false; only the copy
		/// constructor carries it over.
		/// </summary>
		public DisplayData(DialogData dialogData)
		{
			DataId = dialogData.DialogId;
			Type = dialogData.DialogType;
			ButtonType = dialogData.ButtonType;
			TitleText = dialogData.TitleText;
			BodyText = dialogData.BodyText;
			Progress = dialogData.Progress;
		}

		// Copy constructor.
		public DisplayData(DisplayData d)
		{
			DataId = d.DataId;
			Type = d.Type;
			ButtonType = d.ButtonType;
			HideButtons = d.HideButtons;
			TitleText = d.TitleText;
			BodyText = d.BodyText;
			Progress = d.Progress;
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}:{2}:{3}", TitleText, BodyText, Type, Progress);
		}
	}
}
