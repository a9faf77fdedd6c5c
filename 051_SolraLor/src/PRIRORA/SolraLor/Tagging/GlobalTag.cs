using System;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.SolraLor.Tagging
{
  /// <summary>
  /// A tag identified by a UID; equality looks only at the UID, not at name or value.
  /// </summary>
  [DataContract]
  public class GlobalTag : Tag, IEquatable<GlobalTag>
  {
    /// <summary>
    /// Unique identifier for this tag.
    /// </summary>
    [DataMember(Name = "UID")]
    private int m_uid;

    /// <summary>
    /// Creates a new instance of the <see cref="GlobalTag"/> class.
    /// </summary>
    /// <param name="uid">The UID identifier of this new tag.</param>
    /// <param name="name">The name of the tag.</param>
    /// <param name="value">The value associated with the tag.</param>
    internal GlobalTag(int uid, string name, string value)
      : base(name, value)
    {
      m_uid = uid;
    }

    /// <summary>
    /// Returns the UID for this tag.
    /// </summary>
    public int Uid
    {
      get { return m_uid; }
    }

    /// <summary>
    /// Indicates if the tag sits at the top label level of the device label hierarchy
    /// </summary>
    private bool m_isTopLevel;

    /// <summary>
    /// Indicates if the tag sits at the top label level of the device label hierarchy
    /// </summary>
    [DataMember]
    public bool IsTopLevel
    {
      get { return m_isTopLevel; }
      internal set { m_isTopLevel = value; }
    }

    /// <summary>
    /// Indicates if the given object is identical to this one.
    /// </summary>
    /// <param name="other">The other object to compare to this one.</param>
    /// <returns>True if the specified object is identical to this one.</returns>
    public bool Equals(GlobalTag other)
    {
      // Two global tags with the same UID are equal even if their names or values differ.
      return other != null && Uid == other.Uid;
    }

    /// <summary>
    /// Indicates if the given object is identical to this one.
    /// </summary>
    /// <param name="obj">The other object to compare to this one.</param>
    /// <returns>True if the specified object is identical to this one.</returns>
    public override bool Equals(object obj)
    {
      return Equals(obj as GlobalTag);
    }

    /// <summary>
    /// Returns a hashcode based on the serial number of this object.
    /// </summary>
    /// <returns>A hashcode for this object.</returns>
    public override int GetHashCode()
    {
      // Uses only the UID, matching Equals, so tags with equal UIDs hash alike whatever their
      // names or values.
      return Uid;
    }

    /// <summary>
    /// Text representation of the object.
    /// </summary>
    /// <returns>Details about the GlobalTag.</returns>
    public override string ToString()
    {
      // For example, UID 5, name "Area", value "North" and top-level gives "Global tag [5]Area
      // [North][top-level]".
      return new StringBuilder()
                 .Append("Global tag ")
                 .Append("[").Append(Uid).Append("]")
                 .Append(base.ToString())
                 .Append(IsTopLevel ? "[top-level]" : string.Empty)
                 .ToString();
    }
  }
}
