/*
 * Registers console diagnostic commands under the "MODAL" command level as soon as an instance is
 * constructed. Each command acts on the ModalDialogManager it was given. The test commands build a
 * RequestData and pass it to ShowDialog. Prompt-style tests then start a background task that
 * blocks on the request's response event and prints the result. The progress test instead starts a
 * background loop that raises the dialog's progress and hides it at the end. Every command returns
 * to the interpreter without waiting for the dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ModalDialogLib {
  public class ModalDialogManagerDiags {
    private readonly ModalDialogManager mdm;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModalDialogManagerDiags"/> class.
    /// </summary>
    /// <param name="mdm">The MDM.</param>
    public ModalDialogManagerDiags(ModalDialogManager mdm) {
      this.mdm = mdm;
      // Command registration happens in the constructor, so merely creating an instance installs
      // the commands.
      ModalDialogManagerInit();
    }

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ModalDialogManagerDiags");
    private const string DIALOG_TEXT = "Dialogue test text ABCDEF 1234567890";

    private void ModalDialogManagerInit() {
      // Reuses the existing MODAL level if one is present, so repeated construction adds commands
      // to the same level.
      CmdLevel cmds = Interp.Instance.FindOrAddLevel("MODAL", "Modal dialog diagnostic");

      cmds.AddCmd(new Cmd("SHOWMDM", "Show current state of modal dialog manager", ModalDialogManagerDiag));
      cmds.AddCmd(new Cmd("NEWPROG", "New progress dialog", ModalDialogManagerDiagTestProgress,
                          new MandatoryArgument("title", "title of dialog")));
      cmds.AddCmd(new Cmd("NEWPWD", "New password dialog", ModalDialogManagerDiagTestPasswordPrmpt,
                          new MandatoryArgument("title", "title of dialog")));
      cmds.AddCmd(new Cmd("NEWOK", "New OK dialog", ModalDialogManagerDiagTestOk,
                          new MandatoryArgument("title", "title of dialog"),
                          new MandatoryArgument("type", "button type")));
      cmds.AddCmd(new Cmd("NEWLOCK", "new surface lock window", ModalDialogManagerDiagTestSurfaceLock));
      cmds.AddCmd(new Cmd("HIDE", "Hide a current dialog", ModalDialogManagerDiagHide,
                          new MandatoryArgument("guid", "GUID of dialog")));
    }

    private void ModalDialogManagerDiagTestSurfaceLock() {
      // Uses LocalNetworkGroup for both dialog and button scope and an empty target list, so every
      // application component in the local group is targeted.
      var rd = new RequestData(DialogType.SurfaceLock, "Surface Lock", "Surface Lock", NetworkDisplayScope.LocalNetworkGroup, RequestData.AllAppComponents());

      mdm.ShowDialog(rd);
      WaitForResponseAndShowResults(rd);
    }



    private void ModalDialogManagerDiagTestPasswordPrmpt(UserArgumentValues cmdValues) {
      cmdValues.GetValueForArgument("title", out string title);

      // This constructor defaults both scopes to SystemWide and targets all components.
      var rd = new RequestData(DialogType.PasswordPrompt, title, DIALOG_TEXT);

      mdm.ShowDialog(rd);
      WaitForResponseAndShowResults(rd);
    }

    private void ModalDialogManagerDiagTestOk(UserArgumentValues cmdValues) {
      cmdValues.GetValueForArgument("title", out string title);

      cmdValues.GetEnumValueForArgument("type", out UserPromptButtonType type);
      // The initializer runs after the constructor, replacing the Ok button that the constructor
      // sets for UserPrompt dialogs.
      var rd = new RequestData(DialogType.UserPrompt, title, DIALOG_TEXT) {ButtonType = type};

      mdm.ShowDialog(rd);
      WaitForResponseAndShowResults(rd);
    }

    private void ModalDialogManagerDiagHide(UserArgumentValues cmdValues) {
      cmdValues.GetValueForArgument("guid", out string guidstring);
      // A malformed string only prints an error; the manager is not called.
      if (Guid.TryParse(guidstring, out var guid)) {
        mdm.HideDialog(guid);
      }
      else {
        Console.WriteLine("Bad GUID string.");
      }
    }

    private void ModalDialogManagerDiag() {
      mdm.ShowConfig();
    }

    private void ModalDialogManagerDiagTestProgress(UserArgumentValues cmdValues) {
      cmdValues.GetValueForArgument("title", out string title);

      var rd = new RequestData(DialogType.Progress, title, title);

      // The returned dialog ID is needed so the worker can update and then hide the same dialog.
      Guid dialogId = mdm.ShowDialog(rd);

      WorkerDialogManager(dialogId);
    }

    /// <summary>
    /// Advances the progress of the dialog in the background and
    /// hides the dialog when the progress is complete.
    /// </summary>
    /// <param name="dialogId">The dialog ID.</param>
    private void WorkerDialogManager(Guid dialogId) {
      async Task WorkerAsync() {
        try {
          ThreadManager.AddAndSetDebugName("DoProgressUpdate");
          float val = 0f;

          // Progress starts at 0 and rises by 0.05 every 400 ms, giving about twenty updates,
          // roughly eight seconds, before the dialog is hidden.
          while (val < 1) {
            mdm.UpdateDialog(dialogId, val, "Modal Dialogue test with progress bar");
            val += 0.05f;
            Thread.Sleep(400);
          }
          mdm.HideDialog(dialogId);
        }
        catch (Exception ex) {
          // Errors are traced rather than thrown, because nothing awaits the background task.
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,0,"DoProgressUpdate: {0}",ex);
        }
        finally {
          // Cleared in finally so the pool thread does not keep the debug name after the loop ends
          // or fails.
          ThreadManager.ClearDebugName();
        }
      }
      // Runs on a pool thread so the interpreter command returns at once while the loop continues.
      Task.Run(new Action(async () => await WorkerAsync()));
    }

    /// <summary>
    /// Waits in the background for the response to the request
    /// and writes it to the console.
    /// </summary>
    /// <param name="request">The request of the dialog.</param>
    private void WaitForResponseAndShowResults(RequestData request) {
      async Task ResponseHandlerAsync() {
        try {
          ThreadManager.AddAndSetDebugName("WaitForResponse");
          // With the default timeout this blocks until the request's response callback stores a
          // response and signals the event.
          if (request.WaitForResponseData()) {
            Console.WriteLine("Received response of {0} for {1}", request.Response, request);
          }
          else {
            Console.WriteLine("Request timed out waiting for response");
          }
        }
        catch (Exception ex) {
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "WaitForResponse: {0}", ex);
        }
        finally {
          ThreadManager.ClearDebugName();
        }
      }
      Task.Run(new Action(async () => await ResponseHandlerAsync()));
    }
  }
}
