/*
 * Base for Dante device configuration snapshots whose equality and hash code depend only on
 * DataVersion, a value meant to be set once.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Snapshotting
{
  public abstract class DanteDeviceConfigurationMemento : IEquatable<DanteDeviceConfigurationMemento>
  {
    private int m_dataVersion;

    protected DanteDeviceConfigurationMemento()
    {}

    public int DataVersion
    {
      get { return m_dataVersion; }
      set
      {
        // The check passes only while the stored value is zero, so setting 3 and then 5 asserts,
        // while setting 0 first leaves the version free to be set again.
        PriroraAssert.Assert(m_dataVersion == 0, "DataVersion has already been set.");
        m_dataVersion = value;
      }
    }

    #region IEquatable<DanteDeviceConfigurationMemento> Members

    public bool Equals(DanteDeviceConfigurationMemento other)
    {
      if (other == null)
      {
        return false;
      }
      return DataVersion.Equals(other.DataVersion);
    }

    public override bool Equals(object obj)
    {
      var other = obj as DanteDeviceConfigurationMemento;

      if (other == null)
      {
        return false;
      }
      return Equals(other);
    }

    public override int GetHashCode()
    {
      return DataVersion.GetHashCode();
    }

    #endregion
  }
}
