using System.ServiceModel;

namespace PRIRORA.NetworkUtils
{
  #region using
  #endregion

  /// <summary>
	///   The KeepAlive interface.
	/// </summary>
	[ServiceContract]
  public interface IKeepAlive
  {
    /// <summary>
    /// Gets the keep alive version.
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    int KeepAliveVersion();
    /// <summary>
		///   The keepalive.
		/// </summary>
		/// <param name = "message">
		///   The message.
		/// </param>
		/// <returns>
		///   The string.
		/// </returns>
		[OperationContract]
    string KeepAlive(string message);

    /// <summary>
    /// Sends the keep alive.
    /// </summary>
    /// <param name="message">The message.</param>
    [OperationContract(IsOneWay = true)]
    void OneWayKeepAlive(string message);
  }
}
