/*
 * Holds one labelling system's state in two maps guarded by a single lock: labels by id, and the
 * label id assigned to each address. Associations refer to labels only by id, so either side can
 * change without the other, and lookups by label id scan every address. Only the system id and the
 * associations are serialised, so a deserialised instance starts with no labels.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.Labelling
{
  [DataContract]
  public class LabellingSystem
  {
    private static readonly SeverityTraceSource labelTypeTraceSource = new SeverityTraceSource("LabellingSystem", SourceLevels.Warning);

    /// <summary>
    /// Left writable because OnDeserializing must replace it.
    /// </summary>
    private object _syncObject = new object();

    private Dictionary<Address, ushort> _dictLabelToAssociation = new Dictionary<Address, ushort>();
    /// <summary>
    /// Labels by id; access here takes the same lock as the association map.
    /// </summary>
    private Dictionary<ushort, Label> _dictLabels = new Dictionary<ushort, Label>();
    private LabellingSystemId _labelingSystemId;

    public LabellingSystem(LabellingSystemId labellingSystemId)
    {
      LabellingSystemId = labellingSystemId;
    }

    /// <summary>
    /// The first registration for an address wins; a second with the same address returns false and
    /// keeps the stored id. Nothing checks that the label id exists in the label map.
    /// </summary>
    public bool TryRegisterLabelAssociation(LabelAssociation labelAssociation)
    {
      lock (_syncObject)
      {
        if (_dictLabelToAssociation.ContainsKey(labelAssociation.Address))
        {
          return false;
        }
        _dictLabelToAssociation[labelAssociation.Address] = labelAssociation.LabelId;
      }
      return true;
    }

    /// <summary>
    /// False comes back both for an unknown address and for an id equal to the current one, so true
    /// means the stored id really changed, for example from 5 to 7.
    /// </summary>
    public bool TryUpdateLabelAssociation(Address associatedAddress, ushort newLabelId)
    {
      lock (_syncObject)
      {
        if (!_dictLabelToAssociation.ContainsKey(associatedAddress))
        {
          labelTypeTraceSource.TraceEvent(TraceEventType.Warning, 0,
                                          string.Format("Unable to update label id {0} for associated address {1} as it is not registered.", newLabelId, associatedAddress));
          return false;
        }
        if (_dictLabelToAssociation[associatedAddress] == newLabelId)
        {
          labelTypeTraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("Unable to update label id {0} for associated address {1}, label id is the same.", newLabelId, associatedAddress));
          return false;
        }
        _dictLabelToAssociation[associatedAddress] = newLabelId;
      }

      return true;
    }

    public bool TryDeregisterLabelAssociation(Address associatedAddress)
    {
      lock (_syncObject)
      {
        return _dictLabelToAssociation.Remove(associatedAddress);
      }
    }

    /// <summary>
    /// Adds a new label or replaces the one with the same id.
    /// </summary>
    public void UpdateLabel(Label label)
    {
      lock (_syncObject)
      {
        _dictLabels[label.Id] = label;
      }
    }

    public bool TryDeregisterLabel(ushort labelId)
    {
      lock (_syncObject)
      {
        return _dictLabels.Remove(labelId);
      }
    }

    public bool TryGetLabelAssociationByAddress(Address associatedAddress, out LabelAssociation labelAssociation)
    {
      ushort labelId;

      lock (_syncObject)
      {
        if (!_dictLabelToAssociation.TryGetValue(associatedAddress, out labelId))
        {
          labelAssociation = LabelAssociation.Empty;
          return false;
        }
      }

      labelAssociation = new LabelAssociation(associatedAddress, labelId);
      return true;
    }

    /// <summary>
    /// Always returns true, and an id with no associations yields an empty array; the scan is
    /// linear in the number of addresses.
    /// </summary>
    public bool TryGetLabelAssociationsByLabelId(ushort labelId, out LabelAssociation[] labelAssociations)
    {
      lock (_syncObject)
      {
        labelAssociations = _dictLabelToAssociation.Where(kvp => kvp.Value == labelId).Select(kvp => new LabelAssociation(kvp.Key, kvp.Value)).ToArray();
      }
      return true;
    }

    public bool TryGetLabel(ushort labelId, out Label label)
    {
      lock (_syncObject)
      {
        return _dictLabels.TryGetValue(labelId, out label);
      }
    }

    public void ClearLabelAssociations()
    {
      lock (_syncObject)
      {
        _dictLabelToAssociation.Clear();
      }
    }

    [DataMember(Order=1, Name="LabellingSystemId")]
    public LabellingSystemId LabellingSystemId
    {
      get { return _labelingSystemId; }
      private set { _labelingSystemId = value; }
    }

    /// <summary>
    /// The getter copies the map into new objects under the lock. The private setter, used when
    /// deserialising, writes each entry in, so a later duplicate address overwrites an earlier one.
    /// </summary>
    [DataMember(Order = 2, Name = "LabelAssociations")]
    public LabelAssociation[] AllLabelAssociations
    {
      get
      {
        lock (_syncObject)
        {
          return _dictLabelToAssociation.Select(kvp => new LabelAssociation(kvp.Key, kvp.Value)).ToArray();
        }
      }
      private set
      {
        lock (_syncObject)
        {
          foreach (var labelAssociation in value)
          {
            _dictLabelToAssociation[labelAssociation.Address] = labelAssociation.LabelId;
          }
        }
      }
    }

    /// <summary>
    /// The data contract serializer runs neither constructors nor field initialisers, so the lock
    /// object and both maps are recreated here before the AllLabelAssociations setter fills them.
    /// </summary>
    [OnDeserializing]
    private void OnDeserializing(StreamingContext _)
    {
      _syncObject = new object();
      lock (_syncObject)
      {
        _dictLabelToAssociation = new Dictionary<Address, ushort>();
      }
      _dictLabels = new Dictionary<ushort, Label>();
    }

    /// <summary>
    /// New Label objects are built from each key and name, so later changes to the map do not alter
    /// the returned array.
    /// </summary>
    public Label[] AllLabels
    {
      get
      {
        lock (_syncObject)
        {
          return _dictLabels.Select(kvp => new Label(kvp.Key, kvp.Value.Name)).ToArray();
        }
      }
    }
  }
}
