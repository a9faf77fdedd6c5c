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
			return parametersById.OrderBy(pair => pair.Key);
		}
	}
}
