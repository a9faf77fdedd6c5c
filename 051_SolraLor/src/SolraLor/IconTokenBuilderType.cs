/*
 * MEF-exported holder that receives the host, sub-host, slot, IO and component domain providers
 * through property imports, so callers can reach all five from one object. The setters are
 * private, so only composition assigns them. Each property stays null until composition has
 * satisfied its import.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	[Export]
	internal sealed class IconTokenBuilderType
	{
		private PackageEventArgsBuilderType hostDomainsProvider;

		private MenuDictionaryBuilderType subHostDomainsProvider;

		private DomainListBuilderType slotDomainsProvider;

		private PageDictionaryBuilderType ioDomainsProvider;

		private ReferenceSerializerBuilderType componentDomainsProvider;

		[Import]
		public PackageEventArgsBuilderType HostDomainsProvider
		{
			get
			{
				return this.hostDomainsProvider;
			}
			private set
			{
				this.hostDomainsProvider = value;
			}
		}

		[Import]
		public DomainListBuilderType SlotDomainsProvider
		{
			get
			{
				return this.slotDomainsProvider;
			}
			private set
			{
				this.slotDomainsProvider = value;
			}
		}

		[Import]
		public PageDictionaryBuilderType IoDomainsProvider
		{
			get
			{
				return this.ioDomainsProvider;
			}
			private set
			{
				this.ioDomainsProvider = value;
			}
		}
		
		[Import]
		public ReferenceSerializerBuilderType ComponentDomainsProvider
		{
			get
			{
				return this.componentDomainsProvider;
			}
			private set
			{
				this.componentDomainsProvider = value;
			}
		}
		
		[Import]
		public MenuDictionaryBuilderType SubHostDomainsProvider
		{
			get
			{
				return this.subHostDomainsProvider;
			}
			private set
			{
				this.subHostDomainsProvider = value;
			}
		}


		/// <summary>
		/// The parameterless constructor lets MEF create the part before it fills the imported
		/// properties.
		/// </summary>
		public IconTokenBuilderType()
		{
				
		}
	}
}
