/*
 * Base classification for the 8-in, 8-out model: it reports one fixed model id that subclasses
 * cannot override, and concrete subclasses supply only the title and the default name.
 */
using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using System.Collections.Generic;

namespace PRIRORA.DanteStageBox.Driver.Models
{
	public abstract class EightInOutClassification : PriroraDeviceClassification
	{
		private static readonly Id64 modelId = new Id64(new byte[8]
		{
			0,
			0,
			0,
			0,
			0,
			11,
			23,
			139
		});

		public sealed override IEnumerable<Id64> ModelIds
		{
			get
			{
				yield return modelId;
			}
		}

		protected EightInOutClassification(string title)
			: base(title)
		{
		}
	}
}
