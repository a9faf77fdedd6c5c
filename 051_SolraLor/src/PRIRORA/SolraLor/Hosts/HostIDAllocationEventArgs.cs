using System;

namespace PRIRORA.SolraLor.Hosts
{
  /// <summary>
  /// EventArgs object which contains a single HostID
  /// </summary>
  public class HostIdAllocationEventArgs : EventArgs
  {
    /// <summary>
    /// Set only through the constructor, so handlers all see the same HostID.
    /// </summary>
    private HostID _host;
    public HostIdAllocationEventArgs(HostID hostId)
    {
      HostId = hostId;
    }

    /// <summary>
    /// Gets or sets the HostID object
    /// </summary>
    public HostID HostId
    {
      get { return _host; }
      private set { _host = value; }
    }
  }
}
