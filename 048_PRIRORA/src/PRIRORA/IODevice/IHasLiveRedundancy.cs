namespace PRIRORA.IODevice
{
	/// <summary>
	/// Represent something that participates in a master/slave relationship.
	/// </summary>
	/// <seealso cref="Entity"/>
	/// <seealso cref="BasicNode"/>
	public interface IHasLiveRedundancy
	{
		/// <summary>
		/// Gets a 1 based value that allow ordering all <see cref="Entity"/> and <see cref="BasicNode"/> instances.
		/// </summary>
		int GlobalIndex { get; }
		/// <summary>
		/// Gets or sets whether or not this <see cref="Entity"/> or <see cref="BasicNode"/> is the active/primary/master component.
		/// </summary>
		bool IsActiveComponent { get; set; }
		/// <summary>
		/// Called to allow an instance to properly adjust its state after being disengaged by some external agent.
		/// </summary>
		void HandleRedundancyDisengaged();
		/// <summary>
		/// Accepts a delegate with the signature of <see cref="SetLiveRedundancyStatus"/>
		/// </summary>
		/// <param name="value"></param>
		/// <seealso cref="BasicNode"/>
		/// <seealso cref="SetLiveRedundancyStatus"/>
		/// <seealso cref="IHasLiveRedundancy"/>
		void StoreLiveRedundancyStatusSetter(SetLiveRedundancyStatus value);
	}
}
