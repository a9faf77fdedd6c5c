using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using RedundancyRank = PRIRORA.NetworkTypes.IODevice.RedundancyRank;

namespace PRIRORA.TempestDante.IODevice
{
	/// <summary>
	/// The protocol every Dante device driver communicates by: Dante audio connections.
	/// </summary>
	public sealed class DanteCommunicationsProtocol : CommunicationsProtocol
	{
		private static readonly Lazy<DanteCommunicationsProtocol> instance =
			new Lazy<DanteCommunicationsProtocol>(() => new DanteCommunicationsProtocol());

		private DanteCommunicationsProtocol()
			: base("Dante")
		{
		}

		public static DanteCommunicationsProtocol Instance => instance.Value;

		public override Signals SupportedSignals => Signals.Audio;

		public override Connection BuildConnection(ConnectionID id, RedundancyRank redundancy = RedundancyRank.Main)
		{
			return new Connection(id, new Classification(Name), SupportedSignals, redundancy);
		}
	}
}
