using System;


using DanteFacade;


using PRIRORA;
using PRIRORA.WelveZo.Implementation;

namespace WelveZo.Implementation
{
	/// <summary>
	/// Contains the information that a process task requires
	/// </summary>
	internal class ProcessToken
	{
		#region Fields

		/// <summary>
		/// The protocol version of the source device
		/// </summary>
		public readonly PRIRORA.WelveZo.Version currentKeywords;

		/// <summary>
		/// The protocol version of the destination device
		/// </summary>
		public readonly PRIRORA.WelveZo.Version activeUserData = PRIRORA.WelveZo.Version.None;

		/// <summary>
		/// The id of the multipart message or zero
		/// </summary>
		public readonly uint categoryInstance;

		/// <summary>
		/// The total number of parts in the multipart message or zero
		/// </summary>
		public readonly uint currentSyncObject;

		/// <summary>
		/// The zero based message part index or zero
		/// </summary>
		public readonly uint filterHeader;

		/// <summary>
		/// The OpCode
		/// </summary>
		public readonly uint previousUri;

		#endregion


		#region Constructors

		/// <summary>
		/// Constructs an instance
		/// </summary>
		/// <param name="sourceVersion">The protocol version used to communicate</param>
		public ProcessToken(PRIRORA.WelveZo.Version sourceVersion)
		{
			// Only the source version is set; the destination version stays None and the multipart
			// id, total, part index and opcode stay zero, so this token reads as a single-part
			// message.
			currentKeywords = sourceVersion;
		}

		/// <summary>
		/// Constructs an instance
		/// </summary>
		/// <param name="sourceVersion">The protocol version used to communicate</param>
		/// <param name="destinationVersion">The protocol version used by the destination device</param>
		/// <param name="multiPartMessagingId">The multipart messaging Id and total to use for this instance</param>
		/// <param name="partIndex">The zero based message part index of this instance</param>
		/// <param name="opCode">The OpCode</param>
		public ProcessToken(PRIRORA.WelveZo.Version sourceVersion, PRIRORA.WelveZo.Version destinationVersion, PRIRORA.WelveZo.Implementation.Messaging.MultiPartMessagingId multiPartMessagingId, uint partIndex, uint opCode)
		{
			currentKeywords = sourceVersion;
			activeUserData = destinationVersion;
			// A total of zero marks the message as single part; MessagingPartProfile tests this
			// total to choose the decode path.
			categoryInstance = multiPartMessagingId.Id;
			currentSyncObject = multiPartMessagingId.Total;
			filterHeader = partIndex;
			previousUri = opCode;
		}

		#endregion

		
		#region Properties

		/// <summary>
		/// True if the current protocol version is comprehensible otherwise false
		/// </summary>
		public bool ResolveGroup
		{
			// Only the source version is checked; the destination version plays no part in whether
			// the token is accepted.
			get { return ProtocolVersioning.VersionIsComprehensible(currentKeywords); }
		}

		#endregion
	}
}
