using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// A generic grouping class for relative-value type assignments, where each function value
  /// is grouped relative to one or more master functions.</summary>
  public abstract class MasterSlaveGenericGrouping : GenericGrouping
  {
    /// <summary>A master function and the master's display value when this slave was grouped on it.</summary>
    private class MasterEntry
    {
      /// <summary>
      /// Recorded once at grouping time and never updated, so later master moves are measured
      /// against this baseline.
      /// </summary>
      private readonly ValueEventArgs masterValueWhenGrouped;
      private readonly GenericFunction master;

      public MasterEntry(ValueEventArgs masterValueWhenGrouped, GenericFunction master)
      {
        this.masterValueWhenGrouped = masterValueWhenGrouped;
        this.master = master;
      }

      /// <summary>The value of the master function when this slave was grouped.</summary>
      public ValueEventArgs MasterValueWhenGrouped
      {
        get { return masterValueWhenGrouped; }
      }

      /// <summary>The function we are a slave to.</summary>
      public GenericFunction Master
      {
        get { return master; }
      }
    }

    /// <summary>
    /// Tells SlaveUngroupedValueRequiredByGroupChange whether a master is joining or leaving, so it
    /// can null the slave in the right direction.
    /// </summary>
    public enum GroupingAction { Add, Remove }

    /// <summary>
    /// Null rather than empty when there are no masters; every reader checks for null under
    /// s_groupingLock.
    /// </summary>
    private HashSet<MasterEntry> masters;
    /// <summary>
    /// Like masters, set back to null when the last slave unregisters.
    /// </summary>
    private HashSet<GenericFunction> slaves;
    private readonly bool linkUngroupedToMaster;
    private readonly bool allowMultipleMasters;
    private bool suspendAsSlave;

    /// <summary>Common code for TraceSource here.</summary>
    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MasterSlaveGenericGrouping");

    /// <summary>
    /// Shared by every instance and handed out by both getters, so callers must never modify the
    /// returned list.
    /// </summary>
    private static readonly List<GenericFunction> s_emptyFunctions = new List<GenericFunction>();
    /// <summary>
    /// One lock for all groupings, because a change on one function reads and writes the master and
    /// slave sets of others.
    /// </summary>
    protected static readonly object s_groupingLock = new object();

    /// <param name="masterDisplayVal">Master's (gettable, so current) display value</param>
    /// <param name="masterDisplayValWhenGrouped">The master's display value when _this_ slave was grouped on it</param>
    /// <param name="desiredDisplayVal">What we want our value to look like, grouping-wise</param>
    /// <param name="respectLockout">If false, ignore any lockout of slave movement by individual masters, and return a value anyway</param>
    /// <returns>What my current value (*undisplayed*) should be in order to display as <paramref name="desiredDisplayVal"/>, or NULL if not possible.</returns>
    protected abstract ValueEventArgs GetUngroupedValue(
      ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped,
      ValueEventArgs desiredDisplayVal, bool respectLockout);

    /// <param name="masterDisplayVal">Master's (gettable, so current) display value</param>
    /// <param name="masterDisplayValWhenGrouped">The master's display value when _this_ slave was grouped on it</param>
    /// <param name="preGroupingVal">My pre-grouping value -- i.e. the value I would have now if I was not grouped</param>
    /// <returns>What my new value (i.e. display value after grouping) should be.</returns>
    protected abstract ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
      ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal);

    /// <param name="genericFunction">The <see cref="GenericFunction"/> that is being grouped.</param>
    /// <param name="allowMultipleMasters">Set to false to only allow the specification of
    /// one master at any one time.</param>
    /// <param name="linkUngroupedToMaster">If true then, while not suspended, the ungrouped value of this
    /// function is set from the master's ungrouped value when the master is added or its grouping is processed.</param>
    protected MasterSlaveGenericGrouping(GenericFunction genericFunction, bool allowMultipleMasters = true, bool linkUngroupedToMaster = false) :
      base(genericFunction)
    {
      this.allowMultipleMasters = allowMultipleMasters;
      this.linkUngroupedToMaster = linkUngroupedToMaster;
    }

    /// <summary>If true then this grouping allows multiple masters at any one time; if false only one master at a time.</summary>
    public bool AllowMultipleMasters
    {
      get { return allowMultipleMasters; }
    }

    /// <summary>If set then do not take any notice of any of the masters.</summary>
    public bool SuspendAsSlave
    {
      get { return suspendAsSlave; }
    }

    /// <returns>The list of functions we are slaved to.
    /// List must not be modified.</returns>
    public IReadOnlyList<GenericFunction> GetMasterFunctions()
    {
      List<GenericFunction> functions;
      lock (s_groupingLock)
      {
        if (masters == null)
        {
          functions = s_emptyFunctions;
        }
        else
        {
          // Copied while holding the lock so the caller can enumerate without it while masters
          // change.
          functions = masters.Select(entry => entry.Master).ToList();
        }
      }

      PriroraAssert.Assert(functions != null);
      return functions;
    }

    /// <returns>The list of functions that are slaves of me.
    /// List must not be modified.</returns>
    public IReadOnlyList<GenericFunction> GetSlaveFunctions()
    {
      List<GenericFunction> functions;
      lock (s_groupingLock)
      {
        if (slaves == null)
        {
          functions = s_emptyFunctions;
        }
        else
        {
          // Copied under the lock so that later RegisterSlave or UnregisterSlave calls cannot
          // disturb the caller's enumeration.
          functions = new List<GenericFunction>(slaves);
        }
      }

      PriroraAssert.Assert(functions != null);
      return functions;
    }

    /// <summary>Make our function a slave of the specified master. If only one master is allowed
    /// and one already exists then an error is traced and no master is added.</summary>
    /// <param name="newMaster">the master to group on, not null.</param>
    /// <param name="preserveValue">If true then the master's current display value is recorded as its value when grouped,
    /// and the ungrouped value is adjusted as required by the group change.</param>
    /// <param name="moreMasterChangesToFollow">Indicator if there are more master changes to follow for this function,
    /// so MasterAdded() et al can wait until the last update</param>
    public void AddMaster(GenericFunction newMaster, bool preserveValue = false, bool moreMasterChangesToFollow = false)
    {
      PriroraAssert.Assert(newMaster != null);

      lock (s_groupingLock)
      {
        if (masters == null)
        {
          masters = new HashSet<MasterEntry>();
        }

        // A rejected second master is only traced; ProcessGrouping and MasterAdded below still
        // run.
        if (!allowMultipleMasters && masters.Count > 0)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0,
            "Attempt to add grouping master to {0}, but it already has a master and is only allowed one.", GenericFunction);
        }
        else
        {
          ValueEventArgs newMasterUngroupedVal;

          if (preserveValue)
          {
            // The master's current display value becomes the baseline, so adding the master leaves
            // the slave's shown value where it was until the master moves.
            newMasterUngroupedVal = newMaster.CurrentDisplayValue;

            ValueEventArgs slaveGroupingVal = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Add, newMaster.CurrentValue, GenericFunction.CurrentUngroupedValue);
            if (slaveGroupingVal != null)
            {
              GenericFunction.SetUngroupedValue(slaveGroupingVal);
            }
          }
          else
          {
            // Without preserveValue the baseline is the master's init value, so any master
            // displacement from init shows on the slave at once.
            newMasterUngroupedVal = newMaster.InitValue;

            if (linkUngroupedToMaster && !suspendAsSlave)
            {
              GenericFunction.SetUngroupedValue(newMaster.CurrentUngroupedValue);
            }
            else
            {
              // Without a link to the master, the slave is reset to its own init value.
              GenericFunction.SetValue(GenericFunction.InitValue, true, FunctionNewValueOrigin.Unknown);
            }
          }

          // Both sides are updated inside the same lock so the master and slave sets stay
          // consistent with each other.
          masters.Add(new MasterEntry(newMasterUngroupedVal, newMaster));
          ((MasterSlaveGenericGrouping) newMaster.GenericGrouping).RegisterSlave(GenericFunction);
        }
      }

      // Runs outside the lock because it calls ApplyDisplayValue and recurses into the slaves, which take
      // the lock again for themselves.
      ProcessGrouping(this.GenericFunction.CurrentUngroupedValue);
      MasterAdded(newMaster, moreMasterChangesToFollow);
    }

    /// <summary>Remove one or all masters from our active master list.</summary>
    /// <param name="masterFunction">Specific master to remove, or null to remove all.</param>
    /// <param name="moreMasterChangesToFollow">Indicator if there are more master changes to follow for this function, so MasterRemoved() et al can wait until the last update.</param>
    public void RemoveMaster(GenericFunction masterFunction = null, bool moreMasterChangesToFollow = false)
    {
      // Matches are collected first because the HashSet cannot be changed while it is being
      // enumerated.
      List<MasterEntry> removedEntries = new List<MasterEntry>();
      lock (s_groupingLock)
      {
        if (masters != null)
        {
          foreach (MasterEntry entry in masters)
          {
            if (masterFunction == null || masterFunction == entry.Master)
            {
              removedEntries.Add(entry);
            }
          }

          foreach (MasterEntry entry in removedEntries)
          {
            GenericFunction function = entry.Master;
            // Called before the entry is removed, so an auto-null can undo this master's offset
            // while the master is still known.
            ValueEventArgs slaveUngroupedVal = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Remove, function.CurrentValue, this.GenericFunction.CurrentUngroupedValue);
            if (slaveUngroupedVal != null)
            {
              this.GenericFunction.SetUngroupedValue(slaveUngroupedVal);
            }

            ((MasterSlaveGenericGrouping)function.GenericGrouping).UnregisterSlave(this.GenericFunction);
            masters.Remove(entry);
          }

          // Goes back to null so that GetMasterFunctions returns the shared empty list again.
          if (masters.Count == 0)
          {
            masters = null;
          }
        }
      }

      ProcessGrouping(this.GenericFunction.CurrentUngroupedValue);
      foreach (MasterEntry entry in removedEntries)
      {
        MasterRemoved(entry.Master, moreMasterChangesToFollow);
      }
    }

    /// <summary>Indicate a new master has been added.
    /// This only gets called once per actual call of <see cref="AddMaster"/>.</summary>
    /// <param name="newMaster">Master.</param>
    /// <param name="moreMasterChangesToFollow">Indicator if there are more master changes to follow for this function</param>
    protected virtual void MasterAdded(GenericFunction newMaster, bool moreMasterChangesToFollow = false) { }

    /// <summary>Indicate that the master has been removed.
    /// This gets called once per removed master for each call of <see cref="RemoveMaster"/>.</summary>
    /// <param name="masterRemoved">The master removed.</param>
    /// <param name="moreMasterChangesToFollow">Indicator if there are more master changes to follow for this function</param>
    protected virtual void MasterRemoved(GenericFunction masterRemoved, bool moreMasterChangesToFollow = false) { }

    /// <summary>Register a slave, i.e. someone who has slaved to us.</summary>
    /// <param name="slave">The slave to register.</param>
    private void RegisterSlave(GenericFunction slave)
    {
      PriroraAssert.Assert(slave != null);
      // This check and the allocation happen outside the lock; the only caller, AddMaster, already
      // holds s_groupingLock.
      if (slaves == null)
      {
        slaves = new HashSet<GenericFunction>();
      }

      lock (s_groupingLock)
      {
        slaves.Add(slave);
      }
    }

    /// <summary>Remove a slave, i.e. someone who has slaved to us previously.</summary>
    /// <param name="slave">The slave to unregister.</param>
    private void UnregisterSlave(GenericFunction slave)
    {
      PriroraAssert.Assert(slave != null);

      lock (s_groupingLock)
      {
        if (slaves != null)
        {
          slaves.Remove(slave);
          if (slaves.Count == 0)
          {
            slaves = null;
          }
        }
      }
    }

    /// <summary>Suspend or resume this function from reacting to its masters. When the
    /// state changes, the grouping is processed again.</summary>
    /// <param name="suspend">If true, then this function becomes a normal function and masters do not
    /// group us. If false then we are grouped to all our current masters and behave as normal.</param>
    public void SetSuspendAsSlave(bool suspend)
    {
      bool wasSuspended = suspendAsSlave;
      lock (s_groupingLock)
      {
        suspendAsSlave = suspend;
      }

      // Regroups only on a real change, so repeating the current state costs nothing.
      if (suspendAsSlave != wasSuspended)
      {
        ProcessGrouping(this.GenericFunction.CurrentUngroupedValue);
      }
    }

    /// <param name="desiredDisplayVal">What we want our value to look like, grouping-wise</param>
    /// <param name="respectLockout">If false, ignore any lockout of slave movement by individual masters, and return a value anyway</param>
    /// <returns>What my current value (*undisplayed*) should be in order to display as <paramref name="desiredDisplayVal"/>, or NULL if not possible.</returns>
    public sealed override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true)
    {
      PriroraAssert.Assert(desiredDisplayVal != null);

      // With no masters, or while suspended, the desired display value is returned unchanged as
      // the ungrouped value.
      ValueEventArgs ungroupedVal = desiredDisplayVal;

      lock (s_groupingLock)
      {
        if (!suspendAsSlave && masters != null)
        {
          foreach (MasterEntry entry in masters)
          {
            // Each master's grouping is removed from the result of the previous one, in HashSet
            // order.
            ungroupedVal = GetUngroupedValue(
                  entry.Master.CurrentDisplayValue,
                  entry.MasterValueWhenGrouped,
                  ungroupedVal, respectLockout);

            // Null means a master's lockout blocks the move; the loop stops and the caller gets
            // null.
            if (ungroupedVal == null)
            {
              break;
            }
          }
        }
      }

      return ungroupedVal;
    }

    /// <summary>Combine the ungrouped value provided with that necessary for our
    /// current masters, show the result and process the grouping of our slaves.</summary>
    /// <param name="ungroupedVal">The ungrouped value that we have now.</param>
    public sealed override void ProcessGrouping(ValueEventArgs ungroupedVal)
    {
      ValueEventArgs displayVal = ungroupedVal;

      lock (s_groupingLock)
      {
        if (!suspendAsSlave && masters != null)
        {
          foreach (MasterEntry entry in masters)
          {
            // Each master's grouping is applied to the previous result, in turn, on top of the
            // ungrouped value.
            displayVal = GetDisplayValue(
                  entry.Master.CurrentDisplayValue,
                  entry.MasterValueWhenGrouped,
                  displayVal);
          }
        }
      }

      // Our own display is updated before any slave is reprocessed, so slaves read our new
      // CurrentDisplayValue.
      GenericFunction.ApplyDisplayValue(displayVal);

      GenericFunction[] fns = null;
      lock (s_groupingLock)
      {
        if (slaves != null)
        {
          foreach (GenericFunction function in slaves)
          {
            MasterSlaveGenericGrouping slaveGrouping = (MasterSlaveGenericGrouping)function.GenericGrouping;
            if (slaveGrouping.linkUngroupedToMaster && !slaveGrouping.suspendAsSlave)
            {
              // A linked slave takes our ungrouped value as its own.
              function.SetUngroupedValue(ungroupedVal);
            }

            // A slave whose control is not touched keeps its baseline and follows the master,
            // unless it asks to auto-null master changes.
            if (function.AssignedControlTouched == false)
            {
              if (!(function is ICanRequestAutoNullAsSlave autoNull) || !autoNull.AutoNullToCancelMasterChanges)
              {
                continue;
              }
            }

            if (!slaveGrouping.linkUngroupedToMaster && !slaveGrouping.suspendAsSlave)
            {
              // keep the slave's current display value by recalculating its ungrouped value
              ValueEventArgs currentAppliedValueToPassAMasterReset = function.CurrentDisplayValue;
              // Lockout is ignored here, so a value can still be found while the master is in a
              // blocked range.
              ValueEventArgs resetUngroupedVal = slaveGrouping.FindUngroupedVal(currentAppliedValueToPassAMasterReset, false);
              if (resetUngroupedVal != null)
              {
                function.SetUngroupedValue(resetUngroupedVal);
              }
            }
          }

          // The slaves are snapshotted so they can be reprocessed outside the lock; each one then
          // recurses through its own slaves.
          fns = slaves.ToArray();
        }
      }

      if (fns != null)
      {
        foreach (GenericFunction function in fns)
        {
          function.GenericGrouping.ProcessGrouping(function.CurrentUngroupedValue);
        }
      }
    }


    /// <summary>Apply the undisplayed VCA grouping of all our masters, and of their masters in turn.</summary>
    /// <param name="displayVal">The display value that we should apply the grouping to.</param>
    /// <returns>The display value with all undisplayed VCA grouping applied.</returns>
    public sealed override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal)
    {
      ValueEventArgs groupedVal = displayVal;
      lock (s_groupingLock)
      {
        if (!suspendAsSlave && masters != null)
        {
          foreach (MasterEntry entry in masters)
          {
            GenericFunction master = entry.Master;
            // 1st, apply this function's VCA offset for the master to the value
            groupedVal = AddUndisplayedVcaOffset(master, groupedVal);
            // 2nd, apply master's VCAs to the value
            groupedVal = master.GenericGrouping.ApplyUndisplayedVcaGrouping(groupedVal);
          }
        }
      }

      return groupedVal;
    }

    /// <summary>Apply any specific VCA offset caused by the given master.
    /// Default implementation just returns the same display value.</summary>
    protected virtual ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, ValueEventArgs displayVal)
    {
      // Grouping types without a VCA offset leave the value as it is.
      return displayVal;
    }

    /// <param name="action">Whether the master is being added or removed.</param>
    /// <param name="masterVal">The current value of the master.</param>
    /// <param name="slaveUngroupedVal">Our current ungrouped value.</param>
    /// <returns>The new ungrouped value required by the group change, or NULL if none. Default implementation
    /// of this class returns NULL.</returns>
    protected virtual ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, ValueEventArgs masterVal, ValueEventArgs slaveUngroupedVal)
    {
      // Returning null means the ungrouped value stays the same when a master is added or removed.
      return null;
    }
  }
}
