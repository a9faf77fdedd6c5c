using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib {
  /// <summary>
  /// Defines a type of dialog that may be displayed.
  /// </summary>
  public enum DialogType {
    PasswordChangePrompt = 0,
    Progress = 1,
    UserPrompt = 2,
    PasswordPrompt = 3,
    SurfaceLock = 4,
    BlockingOperation = 5,
  }

  /// <summary>
  /// Defines the network scope for display and button actions.
  /// </summary>
  public enum NetworkDisplayScope {
    LocalMachine = 0,
    LocalNetworkGroup = 1,
    SystemWide = 2,
    IpAddressSpecific = 3
  }

  /// <summary>
  /// Authorized button instances that may be displayed.
  /// </summary>
  public enum UserPromptButtonType {
    None = 0,
    Ok = 1,
    Cancel = 2,
    OkCancel = 3,
    YesNo = 4,
  }

  /// <summary>
  /// Defines the button response when a button has been pressed.
  /// </summary>
  public enum ResponseType {
    None,
    Ok,
    Cancel,
    Yes,
    No,
  }

  /// <summary>
  /// Delegate for use in reporting button press information to a sending client.
  /// </summary>
  public delegate void DialogResponse(DialogResponseData responseData);

  /// <summary>
  /// Defines the request that a client is sending for the desired dialog to
  /// be displayed.
  /// </summary>
  public class RequestData {
    /// <summary>
    /// With no target apps given, every application is targeted, and dialog and buttons are both
    /// shown system-wide.
    /// </summary>
    public RequestData(DialogType type, string titleText, string bodyText) {
      Initialize(type, titleText, bodyText, new List<ComponentType>());
      DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.SystemWide;
    }
    public RequestData(DialogType type, string titleText, string bodyText, List<ComponentType> targetApps) {
      Initialize(type, titleText, bodyText, targetApps);
      DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.SystemWide;
    }
    /// <summary>
    /// Chains to the target-apps constructor, then replaces its system-wide scope with netScope for
    /// both the dialog and its buttons.
    /// </summary>
    public RequestData(DialogType type, string titleText, string bodyText, NetworkDisplayScope netScope, List<ComponentType> targetApps) : this(type, titleText, bodyText, targetApps) {
      DialogDisplayScope = ButtonDisplayScope = netScope;
    }
    /// <summary>
    /// IP-specific requests set both scopes to IpAddressSpecific. IpAddressList is stored as given,
    /// without a copy.
    /// </summary>
    public RequestData(DialogType type, string titleText, string bodyText, List<string> ipAddressList) : this(type, titleText, bodyText, new List<ComponentType>()) {
      DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.IpAddressSpecific;
      IpAddressList = ipAddressList;
    }
    public RequestData(DialogType type, string titleText, string bodyText, List<string> ipAddressList, List<ComponentType> targetApps) : this(type, titleText, bodyText, targetApps) {
      DialogDisplayScope = ButtonDisplayScope = NetworkDisplayScope.IpAddressSpecific;
      IpAddressList = ipAddressList;
    }

    private void Initialize(DialogType type, string titleText, string bodyText, List<ComponentType> targetApps) {
      // Guid.Empty means the manager has not yet assigned an ID.
      DialogId = Guid.Empty;
      DialogType = type;
      // Only UserPrompt gets a default button (Ok). Every other type starts with no buttons.
      ButtonType = (type == DialogType.UserPrompt) ? UserPromptButtonType.Ok : UserPromptButtonType.None;
      TitleText = titleText;
      BodyText = bodyText;
      // Until a real response arrives, Response holds a None placeholder with an empty dialog ID.
      Response = new DialogResponseData(Guid.Empty, ResponseType.None, "");
      // StoreResponse is always subscribed, so any extra handlers added to OnResponseReceived run
      // alongside it.
      OnResponseReceived += StoreResponse;
      // A null target list becomes empty, which targets all applications.
      TargetApps = targetApps ?? new List<ComponentType>();
    }

    public DialogType DialogType { get; private set; }
    public Guid DialogId { get; set; }
    public NetworkDisplayScope DialogDisplayScope { get; set; }
    public UserPromptButtonType ButtonType { get; set; }
    public NetworkDisplayScope ButtonDisplayScope { get; private set; }
    public List<string> IpAddressList { get; private set; }
    public List<ComponentType> TargetApps { get; private set; }
    public string TitleText { get; set; }
    public string BodyText { get; set; }
    public float Progress { get; set; }
    public DialogResponse OnResponseReceived { get; set; }
    public DialogResponseData Response { get; private set; }

    /// <summary>
    /// Auto-reset: one response releases one waiter, and a response that arrives before the wait
    /// still releases the next wait.
    /// </summary>
    private readonly System.Threading.AutoResetEvent responseEvent = new System.Threading.AutoResetEvent(false);

    /// <summary>
    /// Takes milliseconds, where -1 waits forever. Returns false only when the wait times out.
    /// </summary>
    public bool WaitForResponseData(int milliSec = -1) {
      return responseEvent.WaitOne(milliSec);
    }

    /// <summary>
    /// Stores the response before signalling, so a woken waiter reads the new Response.
    /// </summary>
    private void StoreResponse(DialogResponseData responseData) {
      Response = responseData;
      responseEvent.Set();
    }

    /// <summary>
    /// Returns the components that show the setup menu.
    /// </summary>
    ///
    /// <returns>
    /// The setup component, together with the presenter on broadcast family systems.
    /// </returns>
    public static List<ComponentType> SetupMenuAppComponents() {
      return PRIRORA.Options.Options.IsBroadcastFamily
               ? new List<ComponentType> {ComponentType.SetupMenu, ComponentType.Presenter}
               : new List<ComponentType> {ComponentType.SetupMenu};
    }

    /// <summary>
    /// returns all client types that don't care about a targeted application.
    /// </summary>
    /// <returns></returns>
    public static List<ComponentType> AllAppComponents() {
      // An empty list is what IsTargetedToComponent treats as matching every component.
      return new List<ComponentType>();
    }

    public override string ToString() => string.Format("ID={0} type={1} Title={2}", DialogId, DialogType, TitleText);
  }
}
