namespace PRIRORA.WelveZo.Implementation.Messaging
{
	/// <summary>
	/// Describes data that is associated with a multipart message
	/// </summary>
	public struct MultiPartMessagingId
	{
		/// <summary>
		/// Multipart message id
		/// </summary>
		public readonly uint Id;

		/// <summary>
		/// Multipart message total
		/// </summary>
		public readonly uint Total;

		/// <summary>
		/// None value
		/// </summary>
		public static readonly MultiPartMessagingId None = new MultiPartMessagingId(0, 0);

		/// <summary>
		/// Construct an instance
		/// </summary>
		/// <param name="id">Multipart message id</param>
		/// <param name="total">Multipart message total</param>
		public MultiPartMessagingId(uint id, uint total) : this()
		{
			// A zero total means not multipart, which is why None uses (0, 0).
			Id = id;
			Total = total;
		}
	}
}
