/*
 * Base classification for the 16-input model: it matches devices by one fixed model id that
 * subclasses cannot override, and leaves the title and the default name to concrete subclasses.
 */
using DanteFacade;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using System.Collections.Generic;

namespace PRIRORA.DanteStageBox.Driver.Models
{
	public abstract class SixteenInClassification : PriroraDeviceClassification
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
			140
		});

		public sealed override IEnumerable<Id64> ModelIds
		{
			get
			{
				yield return modelId;
			}
		}

		protected SixteenInClassification(string title)
			: base(title)
		{
		}
	}
}
