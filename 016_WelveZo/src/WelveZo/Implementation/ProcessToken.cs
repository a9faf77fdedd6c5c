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
		public readonly PRIRORA.WelveZo.Version SourceVersion;

		/// <summary>
		/// The protocol version of the destination device
		/// </summary>
		public readonly PRIRORA.WelveZo.Version DestinationVersion = PRIRORA.WelveZo.Version.None;

		/// <summary>
		/// The id of the multipart message or zero
		/// </summary>
		public readonly uint MultiPartId;

		/// <summary>
		/// The total number of parts in the multipart message or zero
		/// </summary>
		public readonly uint MultiPartTotal;

		/// <summary>
		/// The zero based message part index or zero
		/// </summary>
		public readonly uint PartIndex;

		/// <summary>
		/// The OpCode
		/// </summary>
		public readonly uint OpCode;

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
			SourceVersion = sourceVersion;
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
			SourceVersion = sourceVersion;
			DestinationVersion = destinationVersion;
			// A total of zero marks the message as single part; MessagingPartProfile tests this
			// total to choose the decode path.
			MultiPartId = multiPartMessagingId.Id;
			MultiPartTotal = multiPartMessagingId.Total;
			PartIndex = partIndex;
			OpCode = opCode;
		}

		#endregion

		
		#region Properties

		/// <summary>
		/// True if the current protocol version is comprehensible otherwise false
		/// </summary>
		public bool IsComprehensible
		{
			// Only the source version is checked; the destination version plays no part in whether
			// the token is accepted.
			get { return ProtocolVersioning.VersionIsComprehensible(SourceVersion); }
		}

		#endregion
	}
}
