/*
 * Describes SDP-advertised devices for serialization and wraps a list of them, each paired with an
 * integer, in an event argument. Outside code cannot change a SdpDeviceInformation: its values
 * come from the constructors, or from serializers through the private setters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
	[ProtoContract]
	[DataContract]
	public class SdpDeviceInformation
	{
		/// <summary>
		/// String properties start empty, so a device built from a name alone reports empty strings
		/// and zero numbers instead of nulls.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public string Name { get; private set; } = string.Empty;

		[ProtoMember(2)]
		[DataMember]
		public string SessionInformation { get; private set; } = string.Empty;

		[DataMember]
		[ProtoMember(3)]
		public string SessionAddress { get; private set; } = string.Empty;

		[ProtoMember(4)]
		[DataMember]
		public string SessionId { get; private set; } = string.Empty;

		[DataMember]
		[ProtoMember(5)]
		public ushort SessionNumChannels { get; private set; }

		[ProtoMember(6)]
		[DataMember]
		public uint SessionSampleRate { get; private set; }

		[DataMember]
		[ProtoMember(7)]
		public string SessionClockDomain { get; private set; } = string.Empty;

		[ProtoMember(8)]
		[DataMember]
		public string PrimaryDestinationAddress { get; private set; } = string.Empty;

		[DataMember]
		[ProtoMember(9)]
		public string SecondaryDestinationAddress { get; private set; } = string.Empty;

		/// <summary>
		/// Copies each argument as given, so a null passed here replaces the empty default.
		/// </summary>
		public SdpDeviceInformation(string name, string sessionInformation, string sessionAddress, string sessionId, ushort sessionNumChannels, uint sessionSampleRate, string sessionClockDomain, string primaryDestinationAddress, string secondaryDestinationAddress)
		{
			Name = name;
			SessionInformation = sessionInformation;
			SessionAddress = sessionAddress;
			SessionId = sessionId;
			SessionNumChannels = sessionNumChannels;
			SessionSampleRate = sessionSampleRate;
			SessionClockDomain = sessionClockDomain;
			PrimaryDestinationAddress = primaryDestinationAddress;
			SecondaryDestinationAddress = secondaryDestinationAddress;
		}

		public SdpDeviceInformation(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Parameterless constructor for the serializers, which fill the properties through
		/// their private setters.
		/// </summary>
		private SdpDeviceInformation() { }
	}

	[ProtoContract]
	[DataContract]
	public class SdpDeviceListValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Stores the caller's list by reference, without copying it.
		/// </summary>
		public SdpDeviceListValueEventArgs(List<Tuple<int, SdpDeviceInformation>> sdpDeviceInformation)
		{
			SdpDeviceInformationValue = sdpDeviceInformation;
		}

		private SdpDeviceListValueEventArgs()
		{
			SdpDeviceInformationValue = null;
		}

		/// <summary>
		/// A single shared instance built by the private constructor, so its
		/// SdpDeviceInformationValue is null rather than an empty list.
		/// </summary>
		public static readonly SdpDeviceListValueEventArgs Empty = new SdpDeviceListValueEventArgs();

		[DataMember]
		[ProtoMember(1)]
		public List<Tuple<int, SdpDeviceInformation>> SdpDeviceInformationValue { get; private set; }
	}
}
