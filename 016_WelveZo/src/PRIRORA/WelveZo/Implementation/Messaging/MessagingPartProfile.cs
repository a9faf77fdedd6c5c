namespace PRIRORA.WelveZo.Implementation.Messaging
{
	/// <summary>
	/// Describes data that is associated with a multipart message
	/// </summary>
	public struct MessagingPartProfile
	{
		/// <summary>
		/// True if the message is part of a multipart message otherwise false
		/// </summary>
		public readonly bool IsFromMultiPart;
	
		/// <summary>
		/// True if it is the final message part otherwise false
		/// </summary>
		public readonly bool IsFinalPart;

		/// <summary>
		/// Multipart message id
		/// </summary>
		public readonly uint MultiPartId;

		internal MessagingPartProfile(global::WelveZo.Implementation.ProcessToken token)
		{
			// A total of zero means single part, so a multipart message must always carry a
			// nonzero total.
			IsFromMultiPart = token.MultiPartTotal != 0U;

			// The part indices are zero based, so the last part has the index total - 1
			IsFinalPart = (IsFromMultiPart && (token.PartIndex == (token.MultiPartTotal - 1)));

			// The id is copied whether or not the message is multipart; for single-part tokens it
			// is zero.
			MultiPartId = token.MultiPartId;
		}
	}
}
