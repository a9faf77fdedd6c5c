/*
 * Carries the description of one OSC parameter: a label, an address, a minimum and maximum, a
 * parameter type and a data type. Values are set only through the constructor, because the setters
 * are private. Min and max default to 0 when they are omitted.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OSC
{
	[DataContract, ProtoContract]
	public class OscParameterValueEventArgs : ValueEventArgs
	{
		public OscParameterValueEventArgs(string label, string address, ParameterType parameterType, OscDataType dataType, 
            float min = 0f, float max = 0f)
		{
			Label = label;
			Address = address;
			Min = min;
			Max = max;
			ParameterType = parameterType;
			DataType = dataType;
		}

		/// <summary>
		/// A single shared fallback instance with empty strings, ParameterType.None and FloatData,
		/// and with both Min and Max set to float.MinValue. Its private setters keep callers from
		/// changing it.
		/// </summary>
		public static OscParameterValueEventArgs Default { get; } = new OscParameterValueEventArgs(string.Empty,
            string.Empty, ParameterType.None, OscDataType.FloatData, float.MinValue, float.MinValue);

		[DataMember, ProtoMember(1)]
		public string Label { get; private set; }

		[DataMember, ProtoMember(2)]
		public string Address { get; private set; }
        
		[DataMember, ProtoMember(3)]
		public float Min { get; private set; }

		[DataMember, ProtoMember(4)]
		public float Max { get; private set; }

		[DataMember, ProtoMember(5)]
		public ParameterType ParameterType { get; private set; }

		[DataMember, ProtoMember(6)]
		public OscDataType DataType { get; private set; }
	}

}
