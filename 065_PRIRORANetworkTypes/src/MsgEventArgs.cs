/*
 * Defines a family of user-facing message events that share text, a display duration, an
 * identifier and a creation time. It also holds a helper that turns durations into seconds and a
 * value event that wraps one message. The base class lists each subtype for protobuf-net by
 * numbered ProtoInclude tags and for DataContract by KnownType, so a message sent as the base type
 * arrives as its subtype. The subtypes add no data of their own; the concrete type alone tells the
 * kind of message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.Severity;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The ProtoInclude numbers are protobuf field tags, so they must not change or be reused once
	/// messages are exchanged, and they must not clash with the base's member tags 1 to 4.
	/// </summary>
	[ProtoContract(ImplicitFields = ImplicitFields.None)]
	[ProtoInclude(100, typeof(StatusMsgEventArgs))]
	[ProtoInclude(101, typeof(WarningMsgEventArgs))]
	[ProtoInclude(102, typeof(ErrorMsgEventArgs))]
	[ProtoInclude(103, typeof(DebugMsgEventArgs))]
	[ProtoInclude(104, typeof(DebugErrorMsgEventArgs))]
	[ProtoInclude(105, typeof(AcknowledgeMsgEventArgs))]
	[ProtoInclude(106, typeof(MsgAssignerArgs.StatusMessageDuration))]
	[DataContract]
	[KnownType(typeof(StatusMsgEventArgs))]
	[KnownType(typeof(WarningMsgEventArgs))]
	[KnownType(typeof(ErrorMsgEventArgs))]
	[KnownType(typeof(DebugErrorMsgEventArgs))]
	[KnownType(typeof(MsgAssignerArgs.StatusMessageDuration))]
	[KnownType(typeof(AcknowledgeMsgEventArgs))]
	[KnownType(typeof(DebugMsgEventArgs))]
	public class MsgEventArgs : EventArgs
	{
		[DataMember, ProtoMember(1)] private string m_message;

		[DataMember, ProtoMember(2)] private MsgAssignerArgs.StatusMessageDuration m_duration;

		[DataMember, ProtoMember(3)] private Guid m_id;

		// ReSharper disable once StyleCop.SA1623
		/// <summary>
		/// The moment this message was emitted
		/// </summary>
		[DataMember, ProtoMember(4)] private DateTime m_timestamp;

		#region Constructors

		public MsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard, Guid messageId = default(Guid))
		{
			m_message = msg;
			m_duration = duration;
			// When no identifier is passed, or the default Guid is passed, Guid.NewGuid supplies a
			// fresh one.
			m_id = messageId == default(Guid) ? Guid.NewGuid() : messageId;
			// Local time at construction; a message rebuilt by a serializer instead keeps the
			// timestamp that was sent.
			m_timestamp = DateTime.Now;
		}

		/// <summary>
		/// Sets nothing, leaving every field to be filled by the serializer.
		/// </summary>
		protected MsgEventArgs()
		{
		}

		#endregion Constructors

		#region Properties

		public string Message => m_message;

		public MsgAssignerArgs.StatusMessageDuration Duration => m_duration;

		public Guid Id => m_id;

		public DateTime Timestamp => m_timestamp;

		#endregion Properties
	}

	[ProtoContract, DataContract]
	public class StatusMsgEventArgs : MsgEventArgs
	{
		#region Constructors
		public StatusMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard) :
			base(msg, duration)
		{
		}

		public StatusMsgEventArgs()
		{
		}
		#endregion Constructors
	}

	[ProtoContract, DataContract]
	public class WarningMsgEventArgs : MsgEventArgs
	{
		#region Constructors

		public WarningMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard, Guid messageId = default(Guid)) :
			base(msg, duration, messageId)
		{
		}

		public WarningMsgEventArgs()
		{
		}

		#endregion Constructors
	}

	[ProtoContract, DataContract]
	public class ErrorMsgEventArgs : MsgEventArgs
	{
		#region Constructors

		public ErrorMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard) : base(msg, duration)
		{
		}

		public ErrorMsgEventArgs()
		{
		}

		#endregion Constructors
	}

	[ProtoContract, DataContract]
	public class DebugMsgEventArgs : MsgEventArgs
	{
		#region Constructors

		public DebugMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard) : base(msg, duration)
		{
		}

		public DebugMsgEventArgs()
		{
		}

		#endregion Constructors
	}

	[ProtoContract, DataContract]
	public class DebugErrorMsgEventArgs : MsgEventArgs
	{
		#region Constructors

		public DebugErrorMsgEventArgs(string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard) : base(msg, duration)
		{
		}

		public DebugErrorMsgEventArgs()
		{
		}

		#endregion Constructors
	}

	[ProtoContract, DataContract]
	public class AcknowledgeMsgEventArgs : MsgEventArgs
	{
		#region Constructors

		/// <summary>
		/// Carries empty text and the Standard duration; a given messageId becomes this message's
		/// Id in place of a new one.
		/// </summary>
		public AcknowledgeMsgEventArgs(Guid messageId = default(Guid)) : base(string.Empty, MsgAssignerArgs.StatusMessageDuration.Standard, messageId)
		{
		}

		public AcknowledgeMsgEventArgs()
		{
		}

		#endregion Constructors
	}

	public static class StatusMessageDurationHelper
	{
		#region Variables

		/// <summary>
		/// SourceLevels.Warning lets warnings, errors and critical events through.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(StatusMessageDurationHelper), SourceLevels.Warning);

		/// <summary>
		/// Seconds shown for each duration. Persistent maps to 0. A duration missing from this map
		/// falls back to the Standard entry of 15 seconds.
		/// </summary>
		private static readonly Dictionary<MsgAssignerArgs.StatusMessageDuration, int>
			s_durationMap = new Dictionary<MsgAssignerArgs.StatusMessageDuration, int>()
							{
								{ MsgAssignerArgs.StatusMessageDuration.Persistent, 0 },
								{ MsgAssignerArgs.StatusMessageDuration.Short, 5 },
								{ MsgAssignerArgs.StatusMessageDuration.Standard, 15 },
								{ MsgAssignerArgs.StatusMessageDuration.Long, 25 }
							};

		#endregion Variables

		#region Member Functions

		public static int GetDurationInSeconds(this MsgAssignerArgs.StatusMessageDuration duration)
		{
			// Example: Short gives 5. A value not in the map logs a warning and returns the
			// Standard value, 15.
			if (s_durationMap.TryGetValue(duration, out var durationInSeconds))
			{
				return durationInSeconds;
			}
			s_trace.TraceEvent(TraceEventType.Warning, default(int), "Could not find StatusMessageDuration {0}", duration);
			return GetDefaultMessgeDurationInSeconds();
		}

		public static int GetDefaultMessgeDurationInSeconds()
		{
			// This calls back into GetDurationInSeconds, so Standard must stay in s_durationMap;
			// without it the two methods would call each other until the stack overflows.
			return GetDurationInSeconds(MsgAssignerArgs.StatusMessageDuration.Standard);
		}

		#endregion Member Functions
	}

	[ProtoContract, DataContract]
	public class MsgValueEventArgs : ValueEventArgs
	{
		public MsgValueEventArgs()
		{
		}

		/// <summary>
		/// Wraps one message so it can travel as a value event; the reference is stored as given.
		/// </summary>
		public MsgValueEventArgs(MsgEventArgs msgValue)
		{
			MsgValue = msgValue;
		}

		#region Properties

		[DataMember, ProtoMember(1)]
		public MsgEventArgs MsgValue { get; private set; }

		#endregion Properties
	}
}
