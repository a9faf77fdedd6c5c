using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// AllowMultiple lets one target carry several actions, such as an Add and a later Deprecate. The
  /// derived attributes take their version values from ProtocolVersions.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct 
                | AttributeTargets.Enum | AttributeTargets.Property 
                | AttributeTargets.Field, AllowMultiple = true)]
  public class VersionActionAttribute : Attribute, ISpecifiesVersionedAction
  {
    /// <summary>
    /// Create a version attribute for the specified version and action.
    /// </summary>
    /// <param name="majorVersion">Major version.</param>
    /// <param name="minorVersion">Minor version.</param>
    /// <param name="action">Action taken for this version.</param>
    public VersionActionAttribute(UInt16 majorVersion, UInt16 minorVersion, VersionedAction action)
      : this(new Version(majorVersion, minorVersion), action)
    { }

    /// <summary>
    /// Create a versioned action attribute for the specified version and action.
    /// </summary>
    /// <param name="version">Version specifier.</param>
    /// <param name="action">Action taken for this version.</param>
    public VersionActionAttribute(Version version, VersionedAction action)
    {
      // Both values are stored exactly as given. A null Version is not rejected here, and it would
      // print as an empty segment in ToString.
      m_version = version;
      m_action = action;
    }

    /// <summary>
    /// Schema version specifier in non-inclusive uint16_t.uint16_t format.
    /// </summary>
    public Version Version
    {
      get { return m_version; }
    }

    /// <summary>
    /// Action to be take for the version.
    /// </summary>
    public VersionedAction Action
    {
      get { return m_action; }
    }

    /// <summary>
    /// Returns a string version of the action and version.
    /// </summary>
    /// <returns>Action and version pair as a string.</returns>
    public override string ToString()
    {
      // For Add with Version(1, 2) this yields "Add in 1.2".
      return $"{Action} in {Version}";
    }

    private readonly Version m_version;
    private readonly VersionedAction m_action;
  }
}
