/*
 * Pairs a device identifier with the UTC time the instance was created, and serialises both by
 * data contract under the member names DeviceID and Timestamp. Equality, hashing and the == and !=
 * operators all compare both values, so two instances for the same device created at different
 * instants are unequal.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Hosts
{
  [DataContract]
  [KnownType(typeof(DeviceID))]
  public class Alias: IEquatable<Alias>, IDeepCloneable
  {
    private DeviceID _deviceId;
    private DateTime _timestamp;
    /// <summary>
    /// Timestamp comes from the clock here, and the private setters leave only this constructor and
    /// the data contract serializer to set either value.
    /// </summary>
    public Alias(DeviceID manufacturerId)
    {
      DeviceId = manufacturerId;
      Timestamp = DateTime.UtcNow;
    }

    [DataMember(Order = 1, Name = "DeviceID")] 
    public DeviceID DeviceId
    {
      get { return _deviceId; }
      private set { _deviceId = value; }
    }

    [DataMember(Order = 2)]
    public DateTime Timestamp
    {
      get { return _timestamp; }
      private set { _timestamp = value; }
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      // The exact type check stops an Alias from comparing equal to an instance of a derived type.
      if (obj.GetType() != GetType())
      {
        return false;
      }
      return Equals((Alias)obj);
    }

    public bool Equals(Alias other)
    {
      if (other == null)
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      if (!other.DeviceId.Equals(DeviceId))
      {
        return false;
      }
      if (!other.Timestamp.Equals(Timestamp))
      {
        return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Unchecked lets the multiply by 397 wrap on overflow instead of throwing, and the hash
        // mixes the same two fields that Equals compares.
        return (DeviceId.GetHashCode() * 397) ^ (Timestamp.GetHashCode());
      }
    }

    public static bool operator ==(Alias left, Alias right)
    {
      return object.Equals(left, right);
    }

    public static bool operator !=(Alias left, Alias right)
    {
      return !object.Equals(left, right);
    }

    public object DeepClone()
    {
      return MemberwiseClone();
    }
  }
}
