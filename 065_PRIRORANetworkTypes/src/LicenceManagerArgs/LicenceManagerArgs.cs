/*
 * Carries licence information between components as protobuf and DataContract messages. These are
 * per-licence display rows, a list of those rows, and a map from licensed feature flags to whether
 * each one is granted. LicenceFeatures holds static tables of feature names and default grants and
 * returns copies of them, so callers can edit the result without changing the shared tables.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
  [DataContract]
  [ProtoContract]
  public class LicenceDetailDisplayValues
  {
    public LicenceDetailDisplayValues()
    {
    }

    public LicenceDetailDisplayValues (
      string key,
      string feature,
      int version,
      DateTime expiry,
      bool valid,
      bool expired)
    {
      Key = key;
      Feature = feature;
      Version = version;
      ExpiryDate = expiry;
      Valid = valid;
      Expired = expired;
    }


    [DataMember]
    [ProtoMember(1)]
    public string Key { get; private set; }

    [DataMember]
    [ProtoMember(2)]
    public string Feature { get; private set; }

    [DataMember]
    [ProtoMember(3)]
    public int Version { get; private set; }

    [DataMember]
    [ProtoMember(4)]
    public DateTime ExpiryDate { get; private set; }

    [DataMember]
    [ProtoMember(5)]
    public bool Valid { get; private set; }

    [DataMember]
    [ProtoMember(6)]
    public bool Expired { get; private set; }


    /// <summary>
    /// Compares key and feature ordinally, plus version and both flags. Expiry is compared by
    /// calendar date only, so two expiries on the same day at different times count as equal. The
    /// null check goes through the overloaded ==, which resolves via object.Equals and returns
    /// false for a non-null argument without calling back into this method.
    /// </summary>
    public bool Equals (LicenceDetailDisplayValues other)
    {
      if (other == (LicenceDetailDisplayValues)null)
      {
        return false;
      }
      if (other.GetType() != GetType())
      {
        return false;
      }
      return Key.Equals (other.Key, StringComparison.Ordinal) &&
             Feature.Equals (other.Feature, StringComparison.Ordinal) &&
             Version == other.Version &&
             ExpiryDate.Year == other.ExpiryDate.Year &&
             ExpiryDate.Month == other.ExpiryDate.Month &&
             ExpiryDate.Day == other.ExpiryDate.Day &&
             Valid.Equals (other.Valid) &&
             Expired.Equals (other.Expired);
    }

    /// <summary>
    /// Reference-equal objects return true at once. Anything that is not of this class becomes null
    /// through the as cast and fails the typed check.
    /// </summary>
    public override bool Equals (object obj)
    {
      return obj == this || Equals (obj as LicenceDetailDisplayValues);
    }

    /// <summary>
    /// Combines the fields with the usual multiply-by-397-then-XOR step. Strings hash
    /// case-insensitively, which still gives equal hashes for strings that are ordinally equal.
    /// </summary>
    public override int GetHashCode()
    {
      var hashCode = Key != null ? StringComparer.OrdinalIgnoreCase.GetHashCode (Key) : 0;
      hashCode = (hashCode *397) ^ (Feature != null ? StringComparer.OrdinalIgnoreCase.GetHashCode (Feature) : 0);
      hashCode = (hashCode *397) ^ Version;
      hashCode = (hashCode *397) ^ ExpiryDate.GetHashCode();
      hashCode = (hashCode *397) ^ Valid.GetHashCode();
      hashCode = (hashCode *397) ^ Expired.GetHashCode();
      return hashCode;
    }

    /// <summary>
    /// The static object.Equals handles null on either side before calling the virtual Equals, so
    /// two nulls are equal and a single null is not.
    /// </summary>
    public static bool operator == (LicenceDetailDisplayValues left, LicenceDetailDisplayValues right)
    {
      return Equals (left, right);
    }

    public static bool operator != (LicenceDetailDisplayValues left, LicenceDetailDisplayValues right)
    {
      return ! Equals (left, right);
    }
  }


  [DataContract]
  [ProtoContract]
  public class LicenceDetailsListValueEventArgs : ValueEventArgs
  {
    public LicenceDetailsListValueEventArgs (List<LicenceDetailDisplayValues> licences)
    {
      LicenceDetailList = licences;
    }

    /// <summary>
    /// This constructor starts with an empty list rather than null.
    /// </summary>
    public LicenceDetailsListValueEventArgs()
    {
      LicenceDetailList = new List<LicenceDetailDisplayValues>();
    }


    [DataMember]
    [ProtoMember(1)]
    public List<LicenceDetailDisplayValues> LicenceDetailList { get; private set; }
  }


  public sealed class LicenceFeatures
  {
    /// <summary>
    /// AllowedDevices has a bit but appears in neither table below, so both tables list four
    /// features.
    /// </summary>
    [Flags]
    public enum LicensedFeature : int
    {
      None = 0,
      DynamicAutomation = 1 << 0,
      ShureStageboxControl = 1 << 1,
      BackupModeCapable = 1 << 2,
      WindowsEmbeddedVersion10 = 1 << 3,
      AllowedDevices = 1 << 4
    }


    public LicenceFeatures()
    {
    }


    private static readonly IDictionary<LicensedFeature, string> s_allLicensableFeatures = 
        new Dictionary<LicensedFeature, string>
        {
        { LicensedFeature.DynamicAutomation, "Dynamic Automation" },
        { LicensedFeature.ShureStageboxControl, "Shure Stagebox Control" },
        { LicensedFeature.BackupModeCapable, "Backup Mode Capable" },
        { LicensedFeature.WindowsEmbeddedVersion10, "Embedded OS Licence" }
        };

    private static readonly Dictionary<LicensedFeature, bool> s_allLicensedFeatures =
        new Dictionary<LicensedFeature, bool>
        {
        { LicensedFeature.DynamicAutomation, false },
        { LicensedFeature.ShureStageboxControl, false },
        { LicensedFeature.BackupModeCapable, false },
        { LicensedFeature.WindowsEmbeddedVersion10, false }
        };


    /// <summary>
    /// Returns a fresh copy of the feature-to-display-name table.
    /// </summary>
    public static IDictionary<LicensedFeature, string> GetProductFeatureList()
    {
      return new Dictionary<LicensedFeature, string> (s_allLicensableFeatures);
    }

    /// <summary>
    /// Returns a fresh copy of the grant table, in which every feature is false.
    /// </summary>
    public static IDictionary<LicensedFeature, bool> GetAllLicensableFeatures()
    {
      return new Dictionary<LicensedFeature, bool> (s_allLicensedFeatures);
    }
  }


  public static class LicensedFeatureExtension
  {
    public static bool IsOperatingSystemLicence (this LicenceFeatures.LicensedFeature feature)
    {
      return feature == LicenceFeatures.LicensedFeature.WindowsEmbeddedVersion10;
    }
  }


  [ProtoContract]
  [DataContract]
  public class LicensedFeaturesValueEventArgs : ValueEventArgs
  {
    [ProtoMember(1)]
    [DataMember]
    private Dictionary<LicenceFeatures.LicensedFeature, bool> m_licensedFeatures;

    public LicensedFeaturesValueEventArgs (Dictionary<LicenceFeatures.LicensedFeature, bool> licensedFeatures)
    {
      m_licensedFeatures = licensedFeatures;
    }

    public LicensedFeaturesValueEventArgs()
    {
      m_licensedFeatures = new Dictionary<LicenceFeatures.LicensedFeature, bool>();
    }

    /// <summary>
    /// Looks up the feature in the received map, passing false as the fallback value.
    /// </summary>
    public bool IsFeatureLicensed (LicenceFeatures.LicensedFeature feature)
    {
      return DictionaryHelperFunctions.TryGetValueOrDefault (m_licensedFeatures, feature, false);
    }
  }
}
