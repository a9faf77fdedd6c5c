/*
 * Shows local ownership state on an ownership display, acting as master or slave according to the
 * function id's regularity. A slave follows its LocalOwnershipStateParameterController, tracks
 * whether output is enabled, and pushes each new state to its displays and then to its masters. A
 * master never attaches to a controller; it marks itself valid and, when a slave asks, folds the
 * states of its active slaves into one value. LastDisplayedState is what masters read from their
 * slaves.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Grouping;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    public class LocalOwnershipActionAssignerFunction : OutputOnlyAssignerFunction, IMasterSlaveGroupingComponent
    {
    private static readonly string[] Legends = {"LOwA", "Local Own Act", "Local Ownership Action"
    };

    private OwnershipState lastDisplayedState;

    private IProvidesMasterSlaveGrouping masterSlaveGroupingProvider;


    /// <summary>
    /// The master test runs first, so it wins if both tests pass; an id that is neither throws
    /// ArgumentException. A master ignores the controller argument.
    /// </summary>
    public LocalOwnershipActionAssignerFunction(FunctionId functionId, LocalOwnershipStateParameterController localOwnershipStateParameterController)
      : base(functionId, DisplayAs.Ownership)
    {
      ReplaceLegends(Legends);
      if (IsMaster)
      {
        InitialiseMaster();
        return;
      }
      if (IsSlave)
      {
        AttachToController(localOwnershipStateParameterController);
        return;
      }
      throw new ArgumentException("FunctionId");
    }

    private OwnershipState LastDisplayedState
    {
      get { return lastDisplayedState; }
      set { lastDisplayedState = value; }
    }

    /// <summary>
    /// A slave counts as active only while its validity is ValidByMasterOnly, and only active
    /// slaves feed a master's aggregate.
    /// </summary>
    private bool IsActive { get { return OutputValid == OutputValidity.ValidByMasterOnly; } }

    /// <summary>
    /// When the base refuses the change, this returns false and does nothing more. For a slave,
    /// going inactive resets LastDisplayedState to NotOwned, and masters are refreshed only when
    /// activity actually flips.
    /// </summary>
    public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
    {
      bool wasActive = IsActive;
      if (!base.SetOutputValidity(validity, prepareAgain))
        return false;
      if (!IsSlave)
        return true;
      bool isActive = IsActive;
      if (!isActive)
        LastDisplayedState = OwnershipState.NotOwned;
      if (isActive != wasActive)
        RefreshMasters();
      return true;
    }

    IProvidesMasterSlaveGrouping IMasterSlaveGroupingComponent.MasterSlaveGroupingProvider { get { return masterSlaveGroupingProvider; } set { masterSlaveGroupingProvider = value; } }

    private AssignerRegularity Regularity
    {
      get { return Id.Regularity; }
    }

    private bool IsMaster
    {
      get { return AssignerRegularityHelper.IsMasterRegularity(Regularity); }
    }

    private void InitialiseMaster()
    {
      SetOutputValidity(OutputValidity.ValidByMasterOnly);
    }

    private OwnershipState[] ActiveSlaveStates
    {
      get { return this.GetSlaves().Where(slave => slave.IsActive).Select(slave => slave.LastDisplayedState).ToArray(); }
    }

    private void RefreshFromSlaves()
    {
      OwnershipState state = AggregateSlaveStates();
      LastDisplayedState = state;
      SendToDisplays(new EnumValueEventArgs<OwnershipState>(state));
    }

    /// <summary>
    /// For example, active slaves [OwnedLocal, OwnedLocal] give OwnedLocal, [OwnedLocal,
    /// OwnedRemote] give OwnedRemote, and [OwnedLocal, NotOwned] give Mixed. With no active slaves
    /// the result is NotOwned.
    /// </summary>
    private OwnershipState AggregateSlaveStates()
    {
      OwnershipState[] states = ActiveSlaveStates;
      if (states.Length == 0)
        return OwnershipState.NotOwned;
      if (states.All(state => state == OwnershipState.OwnedLocal))
        return OwnershipState.OwnedLocal;
      if (states.Any(state => state == OwnershipState.OwnedRemote))
        return OwnershipState.OwnedRemote;
      return OwnershipState.Mixed;
    }

    private bool IsSlave
    {
      get { return AssignerRegularityHelper.IsSlaveRegularity(Regularity); }
    }

    /// <summary>
    /// The current value is stored and displayed even when output is disabled, but masters skip it
    /// while this slave is inactive.
    /// </summary>
    private void AttachToController(LocalOwnershipStateParameterController controller)
    {
      controller.OutputEnabledChanged += OnOutputEnabledChanged;
      var function = (LocalOwnershipStateGenericFunction) controller.GenericFunction;
      function.ValueChanged += OnValueChanged;
      UpdateOutputValidity(controller.OutputEnabled);
      DisplayState(function.CurrentEnumValue);
    }

    private void DisplayState(OwnershipState state)
    {
      LastDisplayedState = state;
      SendToDisplays(new EnumValueEventArgs<OwnershipState>(state));
      RefreshMasters();
    }

    private void RefreshMasters()
    {
      // Each master is cast to this class, so a master of any other type would throw
      // InvalidCastException.
      foreach (LocalOwnershipActionAssignerFunction master in this.GetMasters())
        master.RefreshFromSlaves();
    }

    private void UpdateOutputValidity(bool outputEnabled)
    {
      SetOutputValidity(outputEnabled ? OutputValidity.ValidByMasterOnly : OutputValidity.ValidByNone);
    }

    private void OnOutputEnabledChanged(object sender, EventArgs e)
    {
      if (!IsSlave)
        return;
      var controller = (LocalOwnershipStateParameterController) sender;
      UpdateOutputValidity(controller.OutputEnabled);
      // The value is redisplayed only on enable; on disable, SetOutputValidity has already reset
      // the stored state and refreshed masters if activity changed.
      if (controller.OutputEnabled)
        DisplayState(((LocalOwnershipStateGenericFunction) controller.GenericFunction).CurrentEnumValue);
    }

    private void OnValueChanged(object sender, EventArgs e)
    {
      if (!IsSlave)
        return;
      DisplayState(((LocalOwnershipStateGenericFunction) sender).CurrentEnumValue);
    }
    }
}
