/*
 * A serializable name and value pair with value equality on both strings. GlobalTag derives from
 * it and overrides equality to use only its UID.
 */
using System;
using System.Runtime.Serialization;

using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor
{
  [DataContract]
  [KnownType(typeof (GlobalTag))]
  public class Tag : ITag, IEquatable<Tag>
  {
    public Tag(string name, string value)
    {
      Name = name;
      Value = value;
    }

    [DataMember]
    public string Name { get; protected set; }

    [DataMember]
    public string Value { get; protected set; }

    public bool Equals(Tag other)
    {
      if (other == null)
        return false;

      // Tag does not overload ==, so this is a reference check that returns early for the same
      // instance.
      if (other == this)
        return true;

      return string.Equals(Name, other.Name) && string.Equals(Value, other.Value);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Tag);
    }

    public override int GetHashCode()
    {
      // Null strings hash as 0, so a tag with both parts null hashes to 0.
      return ((Name != null
                 ? Name.GetHashCode()
                 : 0) * 397) ^ (Value != null
                                  ? Value.GetHashCode()
                                  : 0);
    }

    public override string ToString()
    {
      // For example, Name "A" with empty Value gives "A", and Value "B" gives "A [B]".
      if (string.IsNullOrEmpty(Name))
        return "Blank tag";

      if (string.IsNullOrEmpty(Value))
        return Name;

      return Name + " [" + Value + "]";
    }
  }
}
