using System;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.SolraLor.Tagging
{
  /// <summary>
  /// Points at a GlobalTag; after deserialization only the stored UID is known until the reference
  /// is resolved.
  /// </summary>
  [DataContract]
  public class GlobalTagReference : ITag
  {
    /// <summary>
    /// Creates a new instance of this type, referencing the given tag.
    /// </summary>
    internal GlobalTagReference(GlobalTag referencedTag)
    {
      ReferencedTag = referencedTag;
    }

    /// <summary>
    /// The referenced tag
    /// </summary>
    public GlobalTag ReferencedTag
    {
      get { return m_referencedTag; }
      internal set
      {
        m_referencedTag = value;
        // Setting a tag, including null, clears any pending UID, so the reference no longer counts
        // as unresolved.
        m_unresolvedUid = null;
      }
    }

    /// <summary>
    /// An (optional) ID for the referenced tag that was read on deserialization; if present, it is used to resolve the referenced tag
    /// after loading (assuming the global tagger contains such a Uid).
    /// </summary>
    internal int? UnresolvedUid
    {
      get { return m_unresolvedUid; }
    }

    /// <summary>
    /// Provides the UID from the referenced tag for serialization
    /// </summary>
    [DataMember(Name = "RefUID")]
    private int UidForSerialization
    {
      // Serializing an unresolved reference throws, because the UID is taken from the referenced
      // tag.
      get
      {
        if (!IsReferenceResolved)
          throw new InvalidOperationException("Reference tag is unresolved, so UID is unavailable");
        return ReferencedTag.Uid;
      }

      // The deserializer writes the stored UID here; the tag itself is looked up later by matching
      // this value.
      set { m_unresolvedUid = value; }
    }

    /// <summary>
    /// The name of the referenced tag, if any.
    /// </summary>
    /// <exception cref="InvalidOperationException">if the reference is unresolved.</exception>
    public string Name
    {
      get
      {
        if (!IsReferenceResolved)
          throw new InvalidOperationException("Reference tag is unresolved, so name is unavailable");
        return ReferencedTag.Name;
      }
    }

    /// <summary>
    /// The value associated with the referenced tag, if any.
    /// </summary>
    /// <exception cref="InvalidOperationException">if the reference is unresolved.</exception>
    public string Value
    {
      get
      {
        if (!IsReferenceResolved)
          throw new InvalidOperationException("Reference tag is unresolved, so value is unavailable");
        return ReferencedTag.Value;
      }
    }

    /// <summary>
    /// Indicates whether the GlobalTagReference has resolved the reference to a specific GlobalTag registered assigned to a tagger. Unresolved references may cause
    /// exceptions to be thrown if attempting to access any properties from the base tag (only RefUid is available unresolved).
    /// </summary>
    internal bool IsReferenceResolved
    {
      // Resolved means a tag object is present; the pending UID plays no part in this.
      get { return ReferencedTag != null; }
    }

    /// <summary>
    /// A string describing the tag, or an unresolved reference to a Uid for a tag that the Reference attempted to reference during a deserialization
    /// operation but was unable to do so.
    /// </summary>
    public override string ToString()
    {
      // Shows "Unresolved [uid]" while a UID is pending; with no pending UID and no tag, this
      // throws NullReferenceException.
      return m_unresolvedUid != null
               ? new StringBuilder("Unresolved [").Append(m_unresolvedUid.Value).Append("]").ToString()
               : ReferencedTag.ToString();
    }

    #region Member variables

    /// <summary>
    /// If the reference was unresolved, this Uid may have been passed foo the reference tag on seralization; if it was, it is used to find a
    /// matching tag in the referenced IGlobalTagger at the time of deserialization
    /// </summary>
    private int? m_unresolvedUid;

    /// <summary>
    /// Backing field for property <see cref="ReferencedTag"/>
    /// </summary>
    private GlobalTag m_referencedTag;

    #endregion
  }
}
