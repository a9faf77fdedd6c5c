/*
 * Abstract partial base for transmitted audio input channels. The two-argument constructor
 * forwards with false as the third argument, and the ownership domain is fixed to configuration
 * control and sealed.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice;

namespace DanteStageBox.Driver
{
	internal abstract partial class ComponentOptions<TIdmid> : AudioInputChannel<TIdmid>, ITransmittedChannel
		where TIdmid : struct
	{
		protected ComponentOptions(Slot slot, int index)
			: this(slot, index, false)
		{		
		}
		
		public sealed override DomainId? OwnershipDomainId
		{
			get{ return DomainId.ConfigurationControl;}
		}
	}
}
