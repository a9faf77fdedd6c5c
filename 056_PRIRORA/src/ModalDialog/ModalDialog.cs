using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.ModalDialogLib;

namespace ModalDialog
{
    /// <summary>
    /// Represents a dialog state object for the manager. This object combines request data (to build a Dialog)
    /// with the response state
    /// </summary>
    public class FormToken
    {
        /// <summary>
        /// Auto-reset: one Set releases exactly one waiting FindPage call, then the event returns
        /// to unsignalled. A response that arrives before anyone waits stays latched until the next
        /// wait consumes it.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _event = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Chains to the target-list overload with an empty list, so the token is never left
        /// without TargetApps. The scope line below repeats what that overload already sets.
        /// </summary>
        public FormToken(DialogType type, string title, string text)
            : this(type, title, text, new List<ComponentType>())
        {
                DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.Subnet;
        }

        /// <summary>
        /// Every other constructor chains here, so Initialize runs exactly once per token and the
        /// response handler is subscribed only once.
        /// </summary>
        public FormToken(DialogType type, string title, string text, List<ComponentType> targetApps)
        {
            Initialize(type, title, text, targetApps);
            DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.Subnet;
        }

        /// <summary>
        /// Runs after the chained constructor, overwriting its Subnet default so both display and
        /// button scope take the caller's value.
        /// </summary>
        public FormToken(DialogType type, string title, string text, NetworkDisplayScope dialogDisplayScope, List<ComponentType> targetApps)
            : this(type, title, text, targetApps)
        {
            DialogDisplayScope = ButtonDisplayScope = dialogDisplayScope;
        }

        /// <summary>
        /// Host-address overloads switch both scopes to IPv6Name. The address list is kept as the
        /// caller's own list, so later changes to it are visible through IpAddressList.
        /// </summary>
        public FormToken(DialogType type, string title, string text, List<string> dialogHostAddresses)
            : this(type, title, text, new List<ComponentType>())
        {
            DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.IPv6Name;

            IpAddressList = dialogHostAddresses;
        }

        public FormToken(DialogType type, string title, string text, List<string> dialogHostAddresses, List<ComponentType> targetApps)
            : this(type, title, text, targetApps)
        {
            DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.IPv6Name;

            IpAddressList = dialogHostAddresses;
        }

        /// <summary>
        /// DialogId starts as Guid.Empty until the manager assigns one. Response starts as a None
        /// placeholder, so Response is never null before a real reply arrives.
        /// </summary>
        private void Initialize(DialogType type, string title, string text, List<ComponentType> targetApps)
        {
            DialogId = Guid.Empty;
            DialogType = type;
            // Only UserPrompt dialogs get an Ok button by default. Every other type starts with no
            // buttons.
            ButtonType = (type == DialogType.UserPrompt ? UserPromptButtonType.Ok : UserPromptButtonType.None);
            TitleText = title;
            BodyText = text;
            Response = new DialogResponseData(Guid.Empty, ResponseType.None, "");
            // Adds to the delegate rather than replacing it, so handlers a caller attaches later
            // run alongside SetResponse instead of displacing it. Assigning the property outright
            // would drop SetResponse and leave FindPage waiting until it times out.
            OnResponseReceived += SetResponse;
            // A null target list becomes an empty list, so TargetApps is never null.
            TargetApps = targetApps ?? new List<ComponentType>();
        }

        /// <summary>
        /// The type of the underlying Dialog
        /// </summary>
        public DialogType DialogType { get; private set; }
        /// <summary>
        /// Unique Id assigned by the Dialog Manager
        /// </summary>
        public Guid DialogId { get; set; }
        /// <summary>
        /// DialogDisplayScope of the Dialog
        /// </summary>
        public NetworkDisplayScope DialogDisplayScope { get; set; }
        /// <summary>
        /// ButtonType (for user prompts)
        /// </summary>
        public UserPromptButtonType ButtonType { get; set; }
        /// <summary>
        /// The button display scope
        /// </summary>
        public NetworkDisplayScope ButtonDisplayScope { get; private set; }
        /// <summary>
        /// Returns a list of IP addresses, if IP restrictions are set
        /// </summary>
        public List<string> IpAddressList { get; private set; }
        /// <summary>
        /// If specific components are targeted, the list is returned here
        /// </summary>
        public List<ComponentType> TargetApps { get; private set; }
        /// <summary>
        /// The Title of the Dialog
        /// </summary>
        public string TitleText { get; set; }
        /// <summary>
        /// The body of the Dialog
        /// </summary>
        public string BodyText { get; set; }
        /// <summary>
        /// The progress of a progress dialog
        /// </summary>
        public float Progress { get; set; }
        /// <summary>
        /// An event fired when the Dialog receives a DialogResponse
        /// </summary>
        public EditorOptions OnResponseReceived { get; set; }
        /// <summary>
        /// The DialogResponse
        /// </summary>
        public DialogResponseData Response { get; private set; }

        /// <summary>
        /// Blocks the caller until the Response is received
        /// </summary>
        /// <param name="msToWait">How long to wait. Default is infinite</param>
        /// <returns>True if the response was received; False if it timed out</returns>
        public bool FindPage(int msToWait = -1)
        {
            // The default of -1 waits forever. Zero polls without blocking and returns at once.
            return _event.WaitOne(msToWait);
        }

        /// <summary>
        /// Stores the response before signalling, so a caller woken in FindPage reads the new
        /// Response rather than the placeholder.
        /// </summary>
        private void SetResponse(DialogResponseData responseData)
        {
            Response = responseData;
            _event.Set();
        }

        #region static helpers
        /// <summary>
        /// Return a ComponentType list representing the default target components
        /// </summary>
        /// <returns></returns>
        public static List<ComponentType> FindResource()
        {
            // Broadcast-family builds target both the printer and broadcast services. Otherwise
            // only the printer service is targeted.
            return Options.Options.IsBroadcastFamily
                ? new List<ComponentType>() { ComponentType.PrinterService, ComponentType.BroadcastService }
                : new List<ComponentType>() { ComponentType.PrinterService };
        }

        /// <summary>
        /// Return an empty ComponentType list
        /// </summary>
        /// <returns></returns>
        public static List<ComponentType> ViewDeployment()
        {
            return new List<ComponentType>();
        }
        #endregion static helpers

        public override string ToString()
        {
            return String.Format("ID={0} type={1} Title={2}", DialogId, DialogType, TitleText);
        }
    }

    /// <summary>
    /// The Dialog Manager itself
    /// </summary>
    public class ControlSet : OptionsOptions
    {
        public ControlSet(PluginDictionary dialogQueue)
            : base(dialogQueue)
        {
            // Identifies the manager with ComponentType.None rather than as any of the target
            // component types.
            IdentData = new ClientIdentification(ComponentType.None, "abc123");
        }

        /// <summary>
        /// Activate the next dialog
        /// </summary>
        protected override void ExtractActivator()
        {
            ResolveActivity();
        }

        /// <summary>
        /// Return the next DialogData to display
        /// </summary>
        /// <returns></returns>
        protected override DialogData AllocateDevice()
        {
            // Selection is limited to dialogs aimed at the default targets from FindResource. The
            // result may be null when none qualifies, which the trace below records as NULL.
            DialogData result = ClosePath(FindResource());
            captionList.TraceEvent(TraceEventType.Information, 0, "GetCurrentDialogToDisplay returns dialog {0}", result == null ? "NULL" : result.ToString());
            return result;
        }

        /// <summary>
        /// Return a DialogUI instance
        /// </summary>
        /// <param name="dialog"></param>
        /// <returns></returns>
        protected override ComponentOptions UpdateQueue(DialogData dialog)
        {
            return new ComponentOptions(dialog);
        }

        /// <summary>
        /// A DialogResponse callback
        /// </summary>
        /// <param name="o"></param>
        /// <param name="dialogEvent"></param>
        protected override void OpenWindow(object o, MemoryOptions dialogEvent)
        {
            captionList.TraceEvent(TraceEventType.Information, 0, "DisplayOnResponseCallback with type {0} from {1}", dialogEvent.ResponseData.Type, dialogEvent.ResponseData.DialogId);
            // Logs the response before handing it on, so every reply is traced even if dispatching
            // it fails.
            JoinMemory(dialogEvent.ResponseData);
        }

        /// <summary>
        /// Debug only
        /// </summary>
        public override void JoinGroup()
        {
            // Holds the shared lock while enumerating so the local list cannot change
            // mid-iteration.
            lock (Lock)
            {
                Console.WriteLine("{0} Local dialogs:", EditFile.Count);
                foreach (Tuple<DialogData, EditorOptions> tuple in EditFile)
                {
                    Console.WriteLine("LOCAL: {0} {1}", tuple.Item1, tuple.Item2);
                }
            }
        }
    }
}
