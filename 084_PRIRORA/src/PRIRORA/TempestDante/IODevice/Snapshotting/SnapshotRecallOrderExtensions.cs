using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice.Snapshotting
{
	/// <summary>
	/// The order in which a host's parameters are recalled from a snapshot: the order their ids are
	/// declared in the parameter id enum.
	/// </summary>
	public static class SnapshotRecallOrderExtensions
	{
		public static IEnumerable<KeyValuePair<TEnum, DeviceParameter>> OrderForSnapshotRecall<TEnum>(this EnumeratedParametersCollection<TEnum> parametersById)
			where TEnum : struct
		{
			// The collection refuses CopyTo, which OrderBy would call on it: its pairs are read one by one.
			return parametersById.Select(pair => pair).OrderBy(pair => pair.Key);
		}
	}
}
