/*
 * Acts as a process-wide front end over a labelling database. Callers change labels and
 * label-to-address associations through it, and each change the database accepts is reported
 * through an event whose sender is null. Reads go straight to the matching labelling system, and a
 * system the database cannot find yields false with an empty result. Initialise asks the database
 * to register the TslUmd system and only logs an error if that fails. LoadSnapshot restores
 * associations from a saved set, and AddTestData fills a system with sample entries.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.Severity;
using JetBrains.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Labelling
{
  [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
  public class LabellingManager
  {
    private readonly LabellingDatabase _labellingDatabase = new LabellingDatabase();
    public LabellingManager()
    {
    }

    private static SeverityTraceSource labelTypeTraceSource = new SeverityTraceSource("LabelsManager", SourceLevels.Information);
    /// <summary>
    /// Lazy builds the shared instance through the public constructor on the first read of
    /// Instance; that constructor stays public, so other instances can still be created alongside
    /// it.
    /// </summary>
    private static readonly Lazy<LabellingManager> LazyLabelsManager = new Lazy<LabellingManager>();
    public static LabellingManager Instance
    {
      get
      {
        return LazyLabelsManager.Value;
      }
    }

    public void Initialise()
    {
      if (!TryRegisterLabellingSystem(LabellingSystemId.TslUmd))
      {
        labelTypeTraceSource.TraceEvent(TraceEventType.Error, 0, "Unable to register LabellingSystem with " + LabellingSystemId.TslUmd.ToString());
      }
    }

    public LabellingDatabase LabellingDatabase
    {
      get
      {
        return _labellingDatabase;
      }
    }
    public LabellingSystem[] LabellingSystems
    {
      get
      {
        return LabellingDatabase.LabellingSystems;
      }
    }

    public bool TryRegisterLabellingSystem(LabellingSystemId labellingSystemId)
    {
      return LabellingDatabase.TryRegisterLabellingSystem(labellingSystemId);
    }

    /// <summary>
    /// Notification follows only when the database accepts the change: each association in that
    /// system pointing at this label id gets one LabelWithAssociationChanged event. If addresses A
    /// and B both use label 4, updating label 4 raises two events.
    /// </summary>
    public void UpdateLabel(LabellingSystemId systemId, Label label)
    {
      if (!LabellingDatabase.UpdateLabel(systemId, label) || label == null)
      {
        return;
      }
      LabelAssociation[] labelAssociations;
      if (TryGetLabelAssociationsByLabelId(systemId, label.Id, out labelAssociations))
      {
        foreach (LabelAssociation association in labelAssociations)
        {
          OnLabelWithAssociationChanged(association);
        }
      }
    }

    /// <summary>
    /// Each association the system still reports for the removed id afterwards is announced through
    /// LabelWithAssociationChanged.
    /// </summary>
    public bool TryDeregisterLabel(LabellingSystemId systemId, ushort labelId)
    {
      if (!LabellingDatabase.TryDeregisterLabel(systemId, labelId))
      {
        return false;
      }
      LabelAssociation[] labelAssociations;
      if (TryGetLabelAssociationsByLabelId(systemId, labelId, out labelAssociations))
      {
        foreach (LabelAssociation association in labelAssociations)
        {
          OnLabelWithAssociationChanged(association);
        }
      }
      return true;
    }

    /// <summary>
    /// A refused registration raises no event.
    /// </summary>
    public bool TryRegisterLabelAssociation(LabellingSystemId systemId, LabelAssociation labelAssociation)
    {
      if (!LabellingDatabase.TryRegisterLabelAssociation(systemId, labelAssociation))
      {
        return false;
      }
      OnLabelAssociationRegistered(labelAssociation);
      return true;
    }

    /// <summary>
    /// Only the address and new label id go down; a false result, which LabellingSystem gives for
    /// an unknown address or an unchanged id, raises no event.
    /// </summary>
    public bool TryUpdateLabelAssociation(LabellingSystemId systemId, LabelAssociation labelAssociation)
    {
      if (!LabellingDatabase.TryUpdateLabelAssociation(systemId, labelAssociation.Address, labelAssociation.LabelId))
      {
        return false;
      }
      OnLabelAssociationChanged(labelAssociation);
      return true;
    }

    public bool TryDeregisterLabelAssociation(LabellingSystemId systemId, Address associatedAddress)
    {
      if (!LabellingDatabase.TryDeregisterLabelAssociation(systemId, associatedAddress))
      {
        return false;
      }
      OnLabelAssociationDeregistered(associatedAddress);
      return true;
    }

    public bool TryGetLabelAssociationByAddress(LabellingSystemId systemId, Address associatedAddress, out LabelAssociation labelAssociation)
    {
      LabellingSystem labellingSystem;
      if (!LabellingDatabase.TryGetLabellingSystem(systemId, out labellingSystem))
      {
        labelAssociation = LabelAssociation.Empty;
        return false;
      }
      return labellingSystem.TryGetLabelAssociationByAddress(associatedAddress, out labelAssociation);
    }

    /// <summary>
    /// An unknown system yields an empty array and false; a known one returns whatever the system
    /// reports, which in LabellingSystem is true with a possibly empty array.
    /// </summary>
    public bool TryGetLabelAssociationsByLabelId(LabellingSystemId systemId, ushort labelId, out LabelAssociation[] labelAssociations)
    {
      LabellingSystem labellingSystem;
      if (!LabellingDatabase.TryGetLabellingSystem(systemId, out labellingSystem))
      {
        labelAssociations = new LabelAssociation[0];
        return false;
      }
      return labellingSystem.TryGetLabelAssociationsByLabelId(labelId, out labelAssociations);
    }

    public bool TryGetLabel(LabellingSystemId systemId, ushort labelId, out Label label)
    {
      LabellingSystem labellingSytem;
      if (!LabellingDatabase.TryGetLabellingSystem(systemId, out labellingSytem))
      {
        label = null;
        return false;
      }
      return labellingSytem.TryGetLabel(labelId, out label);
    }

    /// <summary>
    /// Only associations are cleared; the labels in each system stay.
    /// </summary>
    public void ClearLabelAssociations()
    {
      foreach (LabellingSystem labellingSystem in LabellingSystems)
      {
        labellingSystem.ClearLabelAssociations();
      }
    }

    /// <summary>
    /// Merges into the live state rather than replacing it. Systems not registered here are logged
    /// and skipped, and associations whose address has no domain in netTable are logged and
    /// skipped. The rest go through TryRegisterLabelAssociation, which raises
    /// LabelAssociationRegistered for each accepted one and ignores refusals. Labels are not read
    /// from the snapshot.
    /// </summary>
    public void LoadSnapshot([NotNull, ItemNotNull] LabellingSystem[] snapshotLabellingSystems, [NotNull] NetTable netTable)
    {
      foreach (LabellingSystem snapshotLabellingSystem in snapshotLabellingSystems)
      {
        if (LabellingSystems.FirstOrDefault(r => r.LabellingSystemId == snapshotLabellingSystem.LabellingSystemId) == null)
        {
          labelTypeTraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Unable to load {0} labelling system from snapshot, as it's not registered with our system.", snapshotLabellingSystem.LabellingSystemId));
          continue;
        }
        foreach (LabelAssociation labelAssociation in snapshotLabellingSystem.AllLabelAssociations)
        {
          // ReSharper disable once ConditionIsAlwaysTrueOrFalse
          if (netTable.GetDomain(labelAssociation.Address) == null)
          {
            labelTypeTraceSource.TraceEvent(TraceEventType.Error, 0,
                                            string.Format("Label Association address {0} does not exist, unable to register.",
                                                          labelAssociation.Address));
            continue;
          }

          TryRegisterLabelAssociation(snapshotLabellingSystem.LabellingSystemId, labelAssociation);
        }
      }
    }

    public event EventHandler<LabelAssociationEventArgs> LabelAssociationRegistered;

    public event EventHandler<LabelAssociationEventArgs> LabelAssociationChanged;

    public event EventHandler<RegistrationEventArgs<Address>> LabelAssociationDeregistered;

    public event EventHandler<LabelAssociationEventArgs> LabelWithAssociationChanged;

    /// <summary>
    /// Each On method raises its event with a null sender and, for associations, a LabelAssociation
    /// built from the address and label id; being public, they can be raised without any database
    /// change.
    /// </summary>
    public void OnLabelAssociationRegistered(LabelAssociation labelAssociation)
    {
      LabelAssociationRegistered?.Invoke(null, new LabelAssociationEventArgs(new LabelAssociation(labelAssociation.Address, labelAssociation.LabelId)));
    }

    public void OnLabelAssociationChanged(LabelAssociation labelAssociation)
    {
      LabelAssociationChanged?.Invoke(null, new LabelAssociationEventArgs(new LabelAssociation(labelAssociation.Address, labelAssociation.LabelId)));
    }

    public void OnLabelAssociationDeregistered(Address address)
    {
      LabelAssociationDeregistered?.Invoke(null, new RegistrationEventArgs<Address>(address));
    }

    public void OnLabelWithAssociationChanged(LabelAssociation labelAssociation)
    {
      LabelWithAssociationChanged?.Invoke(null, new LabelAssociationEventArgs(new LabelAssociation(labelAssociation.Address, labelAssociation.LabelId)));
    }

    /// <summary>
    /// Builds labelCount associations in the named system, numbered from 1, each at an address made
    /// from the logicals host id, the local host and the number. Each accepted one gets a label
    /// with the same id, so labelCount 3 yields labels 1 to 3 named Label 1, Label 2 and Label 3.
    /// Zero adds nothing, and an unknown system returns quietly.
    /// </summary>
    public void AddTestData(LabellingSystemId labellingSystemId, ushort labelCount)
    {
      var hostId = LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address.HostID;
      var host = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost;

      LabellingSystem labellingSystem;
      if (!LabellingDatabase.TryGetLabellingSystem(labellingSystemId, out labellingSystem))
      {
        return;
      }
      for (ushort i = 1; i <= labelCount; i++)
      {
        var myAddress = new Address(hostId, host.Address.Host, i);

        // A refused association is logged and no label is created for that number.
        if (!TryRegisterLabelAssociation(labellingSystem.LabellingSystemId, new LabelAssociation(myAddress, i)))
        {
          labelTypeTraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to Register Label Association with associated address {0} and label id {1} during AddTestData.", myAddress, i));
        }
        else
        {
          UpdateLabel(labellingSystem.LabellingSystemId, new Label(i, string.Format("Label {0}", i)));
        }
      }
    }
  }
}
