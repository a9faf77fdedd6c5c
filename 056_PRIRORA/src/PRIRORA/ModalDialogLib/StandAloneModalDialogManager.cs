using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ModalDialogLib {
	/// <summary>
	/// Provides basic GUI instantiation and execution control for Modal dialogs.
	/// This may not be used with a GUI shared between the server and the remote
	/// client.
	///
	/// <seealso cref="PRIRORA.ModalDialogLib.ModalDialogManager" />
	/// </summary>
	public class StandAloneModalDialogManager : ModalDialogManager {
		/// <summary>
		/// Initializes a new instance of the <see cref="StandAloneModalDialogManager"/> class.
		/// </summary>
		/// <param name="displays">The displays.</param>
		public StandAloneModalDialogManager(IModalDialogDisplay[] displays) : base(displays) {
			// The standalone client identifies itself with the default component and a fixed
			// identifier string.
			IdentData = new ClientIdentification(default(ComponentType), "abc123");
		}

		/// <summary>
		/// Updates the display.
		/// </summary>
		protected override void Update() {
			// With no remote side to negotiate, an update only refreshes the local display.
			UpdateDisplay();
		}

		/// <summary>
		/// Gets the current dialog to display.
		/// </summary>
		/// <returns></returns>
		protected override DialogData GetCurrentDialogToDisplay() {
			// find out of any dialogs should be displayed...
			DialogData dialog = GetHighestPriorityDialog(GetAllLocalDialogData());
			// Null means no local dialog should be shown at the moment.
			s_trace.TraceEvent(TraceEventType.Information, 0, "GetCurrentDialogToDisplay returns dialog {0}", (dialog==null)?"NULL":dialog.ToString());
			return dialog;
		}

		/// <summary>
		/// Creates the display data.
		/// </summary>
		/// <param name="dialogData">The dialog data.</param>
		/// <returns></returns>
		protected override DisplayData CreateDisplayData(DialogData dialogData) {
			// Display data is built straight from the dialog data, with no per-client adjustment.
			return new DisplayData(dialogData);
		}

		/// <summary>
		/// Displays the on response callback.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="data">The data.</param>
		protected override void DisplayOnResponseCallback(object sender, DialogResponseDataEventArgs data) {
			// Responses are handled locally, since a standalone client has nothing to forward.
			s_trace.TraceEvent(TraceEventType.Information, 0, "DisplayOnResponseCallback with type {0} from {1}", data.ResponseData.Type, data.ResponseData.DialogId);
			HandleLocalDialogResponse(data.ResponseData);
		}

		/// <summary>
		/// Shows the configuration.
		/// </summary>
		public override void ShowConfig() {
			// Holding Lock keeps LocalDialogs from changing while it is counted and listed.
			lock (Lock) {
				System.Console.WriteLine("{0} Local dialogs:", LocalDialogs.Count);
				foreach (var dialog in LocalDialogs) {
					System.Console.WriteLine("LOCAL: {0} {1}", dialog.Item1, dialog.Item2);
				}
			}
		}
	}
}
