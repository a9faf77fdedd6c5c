/*
 * Keeps the dialogs this process has requested, each with its response callback, and drives zero
 * or more displays from that list. ShowDialog, UpdateDialog and HideDialog change the list under
 * Lock and then call the subclass's Update. Subclasses choose the dialog to show and call
 * UpdateDisplay, which sends that dialog to every display or hides the current one when there is
 * none. Responses from displays go to the subclass's DisplayOnResponseCallback, and
 * HandleLocalDialogResponse runs the matching callback and removes the dialog. Public methods log
 * exceptions instead of rethrowing them; ShowDialog then returns Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.ModalDialogLib
{
	public abstract class ModalDialogManager
	{
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ModalDialogManager", SourceLevels.Warning);
		private readonly IModalDialogDisplay[] m_dialogDisplay;
		/// <summary>
		/// The dialog last sent to the displays; HideAnyDisplayedDialog uses its id and then clears
		/// it.
		/// </summary>
		private DialogData m_currentDialog;

		/// <summary>
		/// Guards m_localDialogs. A C# lock is re-entrant, so HandleLocalDialogResponse can call
		/// HideDialog while it already holds the lock.
		/// </summary>
		protected object Lock { get; private set; }
		protected ClientIdentification IdentData { get; set; }
		protected List<Tuple<DialogData, DialogResponse>> LocalDialogs
		{
			get { return m_localDialogs; }
		}

		private readonly List<Tuple<DialogData, DialogResponse>> m_localDialogs = new List<Tuple<DialogData, DialogResponse>>();

		#region DialogManager implementation
		public Guid ShowDialog(RequestData requestData)
		{
			try
			{
				// The new id is written into the caller's RequestData before DialogData is built
				// from it. It is also returned so the caller can update or hide the dialog later.
				requestData.DialogId = Guid.NewGuid();
				var dialogData = new DialogData(requestData, IdentData, DateTime.Now);
				lock (Lock)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "ShowDialog of type {0} with dialog title {1}, ID={2}", requestData.DialogType, requestData.TitleText, requestData.DialogId);
					m_localDialogs.Add(new Tuple<DialogData, DialogResponse>(dialogData, requestData.OnResponseReceived));

					// Update is called while Lock is held, so subclass implementations run inside
					// it.
					Update();
				}

				return requestData.DialogId;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ShowDialog: Exception {0}", e);
				return Guid.Empty;
			}
		}

		public void UpdateDialog(Guid dialogId, float progress, string bodyText)
		{
			try
			{
				lock (Lock)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateDialog ID={0} progress={1}", dialogId, progress);
					var dialogPair = FindDialog(dialogId);
					if (dialogPair == null)
					{
						s_trace.TraceEvent(TraceEventType.Warning, 0, "UpdateDialog couldn't find dialog with ID {0}", dialogId);
						return;
					}

					// Example: progress 1.3 is logged and becomes 1.0, and -0.2 becomes 0.0. NaN
					// fails both comparisons and passes through unchanged.
					if (progress > 1.0f)
					{
						s_trace.TraceEvent(TraceEventType.Warning, 0, "UpdateDialog Id {0} progress {1} was over 1.0", dialogId, progress);
						progress = 1.0f;
					}
					else if (progress < 0.0f)
					{
						s_trace.TraceEvent(TraceEventType.Warning, 0, "UpdateDialog Id {0} progress {1} was under 0.0", dialogId, progress);
						progress = 0.0f;
					}

					dialogPair.Item1.Progress = progress;
					dialogPair.Item1.BodyText = bodyText;

					Update();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDialog: Exception {0}", e);
			}
		}

		public void HideDialog(Guid dialogGuid)
		{
			try
			{
				lock (Lock)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "HideDialog ID={0}", dialogGuid);
					Tuple<DialogData, DialogResponse> dialogTuple = FindDialog(dialogGuid);

					if (dialogTuple == null)
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, "HideDialog: Cannot find dialog for GUID {0}", dialogGuid);
						return;
					}

					m_localDialogs.Remove(dialogTuple);
					Update();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "HideDialog: Exception {0}", e);
			}
		}
		#endregion

		/// <summary>
		/// Subscribes once to each display's ResponseCallback. A null array means there are no
		/// displays, and DisplayDialog and HideAnyDisplayedDialog then do nothing.
		/// </summary>
		protected ModalDialogManager(IModalDialogDisplay[] displays)
		{
			Lock = new object();
			m_dialogDisplay = displays;
			if (m_dialogDisplay != null)
			{
				foreach (var dialogDisplay in m_dialogDisplay)
				{
					dialogDisplay.ResponseCallback += DisplayOnResponseCallback;
				}
			}
		}

		protected abstract void Update();

		protected abstract DisplayData CreateDisplayData(DialogData dialogData);

		protected abstract DialogData GetCurrentDialogToDisplay();
		protected abstract void DisplayOnResponseCallback(object sender, DialogResponseDataEventArgs data);
		public abstract void ShowConfig();

		protected void UpdateDisplay()
		{
			DialogData dialogData = GetCurrentDialogToDisplay();

			s_trace.TraceEvent(TraceEventType.Information, 0, $"UpdateDisplay called: current dialog is {dialogData?.ToString() ?? "NULL"}");

			if (dialogData != null)
			{
				DisplayDialog(dialogData);
			}
			else
			{
				HideAnyDisplayedDialog();
			}
		}

		protected List<DialogData> GetAllLocalDialogData()
		{
			lock (Lock)
			{
				// Builds new DialogData objects and a new list under Lock, so a later Add or
				// Remove on the internal list does not change what the caller holds.
				return m_localDialogs.Select(x => new DialogData(x.Item1)).ToList();
			}
		}

		private Tuple<DialogData, DialogResponse> FindDialog(Guid dialogGuid)
		{
			// Returns null when no entry has that id; every caller treats null as not found.
			return m_localDialogs.Find(x => x.Item1.DialogId.Equals(dialogGuid));
		}

		protected bool HandleLocalDialogResponse(DialogResponseData responseData)
		{
			try
			{
				lock (Lock)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "HandleDialogResponse with response data: {0}", responseData);

					var dialogTuple = FindDialog(responseData.DialogId);
					if (dialogTuple == null)
					{
						return false;
					}

					// The callback runs under Lock before the entry is removed. If it throws, the
					// dialog stays in the list and the method returns false.
					dialogTuple.Item2?.Invoke(responseData);

					// Calling HideDialog again under the same lock removes the entry and calls
					// Update.
					HideDialog(responseData.DialogId);
					return true;
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "HandleDialogResponse: Exception {0}", e);
				return false;
			}
		}

		protected void DisplayDialog(DialogData dialogData)
		{
			if (m_dialogDisplay != null)
			{
				m_currentDialog = dialogData;

				foreach (var dialogDisplay in m_dialogDisplay)
				{
					// Each display gets its own DisplayData from CreateDisplayData.
					dialogDisplay.Display(CreateDisplayData(m_currentDialog));
				}
			}
		}

		protected DialogData GetHighestPriorityDialog(IEnumerable<DialogData> dialogs)
		{
			return OrderByPriority(dialogs).FirstOrDefault();
		}

		private IEnumerable<DialogData> OrderByPriority(IEnumerable<DialogData> dialogs)
		{
			// A higher DialogType value wins, and among equal types the newest CreationTime comes
			// first. Example: of two dialogs of the same type created 5 s apart, the later one is
			// picked. An empty input gives null, which UpdateDisplay treats as nothing to show.
			return dialogs.OrderByDescending(x => x.DialogType).ThenByDescending(x => x.CreationTime);
		}

		protected void HideAnyDisplayedDialog()
		{
			// Does nothing when no dialog has been sent or it is already hidden, so repeated calls
			// send no extra Hide.
			if (m_dialogDisplay != null && m_currentDialog != null)
			{
				foreach (var dialogDisplay in m_dialogDisplay)
				{
					dialogDisplay.Hide(m_currentDialog.DialogId);
				}

				m_currentDialog = null;
			}
		}
	}
}
