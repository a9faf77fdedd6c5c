using System;
using System.Linq;

namespace PRIRORA.WelveZo.Annotations
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
  public class VersionsAttribute : Attribute
  {
    /// <summary>
    /// Create a list of versions to be supported.
    /// </summary>
    /// <param name="versions">Versions to be supported by this entity.</param>
    public VersionsAttribute(params Version[] versions)
    {
      // Copied so that later changes to the caller's array cannot change the stored list. An
      // explicit null array throws here.
      m_versions = (Version[])versions.Clone();
    }

    /// <summary>
    /// The list of versions supported.
    /// </summary>
    public Version[] Versions
    {
      // Returns a fresh copy on each read.
      get { return (Version[]) m_versions.Clone(); }
    }

    private readonly Version[] m_versions;
  }
}
