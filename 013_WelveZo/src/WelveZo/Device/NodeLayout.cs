namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading;
  using PRIRORA.WelveZo;
  using PRIRORA.WelveZo.Device;
  using PRIRORA.WelveZo.Implementation;
  using PRIRORA.UtilsLib;
  using Version = PRIRORA.WelveZo.Version;

  /// <summary>Implements <see cref="INegotiatesCommsContract" /> and <see cref="IProvidesCommsContract" />.</summary>
  internal sealed class NodeLayout : NodeProvider, INegotiatesCommsContract, IProvidesCommsContract
  {
    private static readonly Version noVersion = Version.None;

    /// <summary>
    /// Used when the device lists no supported versions; built from Version.None.
    /// </summary>
    private static readonly CommsContract defaultProvisionalContract =
      CommsContract.BuildWithLowestSupportedProtocolVersion(noVersion);

    /// <summary>The context in which the agreement is being negotiated.</summary>
    private CommsContract provisionalContract;

    /// <summary>The agreed contract.</summary>
    private CommsContract receivedContract;

    /// <summary>
    ///   The agreed status (cached value, recalculated when necessary, for efficiency).
    /// </summary>
    private AgreementStatus agreementStatus;

    /// <summary>
    ///   The comms contract versions supported by the device. Can safely be mutated from any thread
    ///   context.
    /// </summary>
    private readonly HashSet<Version> supportedVersions;

    /// <summary>Event that is notified when the result of AgreementStatus changes.</summary>
    private EventHandler agreementStatusChanged;

    /// <summary>Initialises a new instance of the NodeLayout class.</summary>
    /// <param name="versions">
    ///   The comms contract versions supported by this device.
    /// </param>
    public NodeLayout(HashSet<Version> versions)
    {
      // The set is copied, so later changes to the caller's set do not affect negotiation.
      supportedVersions = new HashSet<Version>(versions);
      // The provisional contract starts as the lowest supported version, so a bulk request can be
      // made before any agreement.
      UpdateAspect = ClearWindow;
    }

    /// <summary>
    ///   Gets the provisional comms contract under negotiation (if any). For example, on power-up the
    ///   device must start with some default values until one of the controllers requests a bulk update
    ///   with a handshake.
    /// </summary>
    public CommsContract UpdateAspect
    {
      get { return provisionalContract; }

      private set
      {
        provisionalContract = value;
        OrderFunction(TraceEventType.Verbose, "Changed to provisional contract {0}.", (object) provisionalContract ?? "none");
      }
    }

    /// <summary>Gets the agreed comms contract, if any.</summary>
    public CommsContract ReceivedContract
    {
      get { return receivedContract; }
      private set
      {
        // The incoming value is dereferenced, so assigning null would throw. Callers null only the
        // provisional contract, never this one.
        if (value.Equals(receivedContract)) {
          return;
        }

        receivedContract = value;
      }
    }

    /// <summary>Gets the agreed or provisional comms contract, whichever is appropriate.</summary>
    CommsContract IProvidesCommsContract.Contract
    {
      get
      {
        // Returns null on failure, and StreamScope treats that as no contract and stops
        // requesting.
        switch (AgreementStatus) {
          case AgreementStatus.Pending:
            return UpdateAspect;
          case AgreementStatus.Agreed:
            return ReceivedContract;
          case AgreementStatus.Failed:
            return null;
          default:
            throw new NotSupportedException();
        }
      }
    }

    /// <summary>Gets the provisional <see cref="CommsContract" /> to be used until one is agreed.</summary>
    public CommsContract ClearWindow
    {
      get
      {
        return supportedVersions.Count == 0
          ? defaultProvisionalContract
          : CommsContract.BuildWithLowestSupportedProtocolVersion(
            supportedVersions.OrderBy(item => item).First()
          );
      }
    }

    /// <summary>Gets the agreement status of the comms contract.</summary>
    public AgreementStatus AgreementStatus
    {
      get { return agreementStatus; }
      private set
      {
        if (agreementStatus == value) {
          return;
        }

        agreementStatus = value;
        OnAgreementStatusChanged();
      }
    }

    /// <summary>Logs the comms contract and notifies observers of a change of status.</summary>
    private void OnAgreementStatusChanged()
    {
      switch (AgreementStatus) {
        case AgreementStatus.Agreed:
          OrderFunction(
            TraceEventType.Verbose,
            "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).",
            ExitEmulator,
            ReceivedContract);
          RaiseAgreementStatusChanged();
          break;

        case AgreementStatus.Failed:
          OrderFunction(
            TraceEventType.Warning,
            "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.",
            ExitEmulator,
            (object) ReceivedContract ?? "none",
            supportedVersions.Count > 0 ? supportedVersions.AsString(false, false, ",") : "(none specified)",
            (object) UpdateAspect ?? "none");
          RaiseAgreementStatusChanged();
          break;

        case AgreementStatus.Pending:
          RaiseAgreementStatusChanged();
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>Gets the comms contract versions supported by this device.</summary>
    public HashSet<Version> SupportedDeviceContractVersions
    {
      // A copy is returned so that callers cannot change the set used by IsAgreeable.
      get { return new HashSet<Version>(supportedVersions); }
    }

    /// <summary>If pending, fails the agreement.</summary>
    /// <returns>True if (now) failed, otherwise false..</returns>
    public bool ReplaceOptions()
    {
      if (AgreementStatus == AgreementStatus.Failed) {
        return false;
      }

      // The status is set before the provisional contract is cleared, so observers of the failure
      // still see the provisional contract in the warning log.
      AgreementStatus = AgreementStatus.Failed;
      UpdateAspect = null;
      return true;
    }

    /// <summary>
    ///   Evaluate the comms contract reported by a DSP, updating the agreement status.
    /// </summary>
    /// <param name="contract">
    ///   <see cref="CommsContract" /> reported by a DSP.
    /// </param>
    /// <returns>True if (now) agreed, otherwise false.</returns>
    public bool BatchBuildTextFile(CommsContract contract)
    {
      if (AgreementStatus == AgreementStatus.Failed) {
        return false;
      }

      // Only the first reported contract is evaluated. A later, different report cancels the
      // agreement, and identical reports keep the current status.
      if (ReceivedContract == null) {
        return AgreeContract(contract);
      }

      if (!contract.Equals(ReceivedContract)) {
        OrderFunction(
          TraceEventType.Error,
          "Reported different contracts ({0} then {1}); cancelling existing agreement.",
          ReceivedContract,
          contract);
        ReplaceOptions();
      }

      return AgreementStatus == AgreementStatus.Agreed;
    }

    /// <summary>Evaluate the comms contract reported by a DSP, updating the agreement status.</summary>
    /// <param name="contract">
    ///   <see cref="CommsContract" /> reported by a DSP.
    /// </param>
    /// <returns>True if (now) agreed, otherwise false.</returns>
    private bool AgreeContract(CommsContract contract)
    {
      ReceivedContract = contract;
      return TryAgree();
    }

    /// <summary>Attempts to agree a comms contract.</summary>
    /// <returns>True if agreed, otherwise false.</returns>
    private bool TryAgree()
    {
      try {
        if (IsAgreeable(ReceivedContract)) {
          AgreementStatus = AgreementStatus.Agreed;
          return true;
        }

        AgreementStatus = AgreementStatus.Failed;
        return false;
      }
      finally {
        // The provisional contract is cleared whether or not agreement succeeds. After the first
        // report, Contract is therefore either the received contract or null.
        UpdateAspect = null;
      }
    }

    /// <summary>Evaluate the agreement status of the supplied comms contract.</summary>
    /// <param name="contract">
    ///   <see cref="CommsContract" /> reported by a DSP.
    /// </param>
    /// <returns>
    ///   True if the provided comms contract is agreeable, otherwise false.
    /// </returns>
    private bool IsAgreeable(CommsContract contract)
    {
      var thisVersion = ProtocolVersioning.HighestSupportedVersion;
      // Refused if the DSP's protocol version is higher than the highest this side supports. Equal
      // or lower versions pass this check.
      if (thisVersion.CompareTo(contract.ProtocolVersion) < 0) {
        return false;
      }

      var versionNumber = contract.DeviceContractVersion;
      // With an empty supported set, only a contract reporting Version.None is agreeable.
      // Otherwise the DSP's device contract version must be in the set.
      return supportedVersions.Count == 0
        ? versionNumber.Equals(noVersion)
        : // Device up-to-date version does not specify any versions, and neither does the DSP.
        supportedVersions.Contains(versionNumber); // Device up-to-date version includes the version that the DSP specifies.
    }

    /// <summary>Event that is notified when the result of AgreementStatus changes.</summary>
    public event EventHandler AgreementStatusChanged
    {
      add
      {
        EventHandler a, b;
        do {
          a = agreementStatusChanged;
          b = (EventHandler) Delegate.Combine(a, value);
        } while (Interlocked.CompareExchange(ref agreementStatusChanged, b, a) != a);
      }

      remove
      {
        EventHandler a, b;
        do {
          a = agreementStatusChanged;
          b = (EventHandler) Delegate.Remove(a, value);
        } while (Interlocked.CompareExchange(ref agreementStatusChanged, b, a) != a);
      }
    }

    /// <summary>Notifies observers of a change to the AgreementStatus.</summary>
    private void RaiseAgreementStatusChanged()
    {
      var handler = agreementStatusChanged;
      if (handler != null) {
        handler(this, EventArgs.Empty);
      }
    }

    /// <summary>Part of the <see cref="ProviderClient.DestroyVariant" /> design pattern.</summary>
    /// <param name="disposing">
    ///   Value indicating whether the object is disposing.
    /// </param>
    protected override void SortSelection(bool disposing)
    {
      try {
        if (disposing) {
          agreementStatusChanged = null;
          // The set is cleared on disposal, so any late call to IsAgreeable treats the device as
          // listing no versions.
          supportedVersions.Clear();
        }
      }
      finally {
        base.SortSelection(disposing);
      }
    }
  }
}
