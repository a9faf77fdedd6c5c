namespace PRIRORA.IODevice
{
	/// <summary>
	/// Represent a callback provided to an IHasLiveRedundancy instance
	/// </summary>
	/// <param name="element">The sender instance</param>
	/// <param name="status">The current status of communications with the peer.</param>
	/// <seealso cref="IHasLiveRedundancy"/>
	public delegate void SetLiveRedundancyStatus(IHasLiveRedundancy element, bool status);
}
