/*
 * Binds a Domain's name to a generic text function. Text the function receives is written into
 * Domain.Name, and name changes raised by the Domain are sent back out as text values. The Domain
 * reference is swapped under a private lock. Each change of the Domain or of ClearQueue re-runs
 * FreeAssembly, which derives input and output validity from those two values.
 */
namespace SolraLor.GenericControl
{
	using System;
	using System.ComponentModel.Composition;

	using GenericFunction;
	using PRIRORA.AssignerLib;
	using PRIRORA.GenericFunctionLib;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.NetworkTypes;

	/// <summary>
	/// A wrapper around a Domain value
	/// </summary>
	public class ActivityCollection
		:
		DirectoryContext
	{
		public ActivityCollection(
			FunctionId childHandler,
			String sessionPosition )
			:
			base( new TextValueEventArgs( sessionPosition ) )
		{
			// The single legend "Name" goes to the base, together with the function id and this
			// instance.
			string[] legends = new string[1];
			legends[0] = "Name";
			FunctionId functionId = childHandler;
			base.UnregisterTextFile((PartitionStream)new GenericFunction.TextFileStack( functionId, legends, (DirectoryContext)((object)this) ), (CommandScope)new StoreTree( (DialogCollection)((object)this), GenericStorageProjectItemType.Value ), (OptionsSerializer)new GenericFunction.XmlFileSet( (DialogCollection)((object)this) ) );
			// No Domain is set yet, so this first call marks both input and output as Ignored.
			FreeAssembly();
		}

		public Domain QuoteForm
		{
			get
			{
				bool lockTaken = false;
				Domain domain;

				object lockObject = null;
				try
				{
					System.Threading.Monitor.Enter( lockObject = propStoreMap , ref lockTaken);
					domain = userDataHeader;
				}
				finally
				{
					if ( lockTaken )
					{
						System.Threading.Monitor.Exit( lockObject );
					}
				}
				return domain;
			}
			set
			{
				bool lockTaken =
					false;
				object lockObject = null;
				try
				{
					System.Threading.Monitor.Enter( lockObject = propStoreMap , ref lockTaken);
					// Assigning the same Domain again returns before the subscription is touched,
					// so one Domain is not subscribed twice.
					if ( object.ReferenceEquals( userDataHeader, value ) )
					{
						return;
					}
					if ( userDataHeader != null )
					{
						userDataHeader.NameChanged -= new EventHandler<NameChangedEventArgs>( QuoteVector );
					}
					userDataHeader = value;
					if ( userDataHeader != null )
					{
						userDataHeader.NameChanged += new EventHandler<NameChangedEventArgs>( QuoteVector );
					}
					// This call runs while the lock is held. FreeAssembly reads QuoteForm, which
					// re-enters the same Monitor on this thread without blocking.
					FreeAssembly();
				}
				finally
				{
					if ( lockTaken )
					{
						System.Threading.Monitor.Exit( lockObject );
					}
				}
			}
		}

		public bool ClearQueue
		{
			get
			{
				return messageSet;
			}
			set
			{
				if ( messageSet == value )
				{
					return;
				}
				messageSet = value;
				FreeAssembly();
			}
		}

		private void FreeAssembly()
		{
			bool hasDomain = ( QuoteForm != default( Domain ) );
			bool outputValid = hasDomain;
			// Output depends on the Domain alone, while input also needs ClearQueue. For example,
			// a Domain with ClearQueue false gives output FirstSelectable and input Ignored.
			bool inputValid = hasDomain && ClearQueue;
			base.GenericAssignerFunction.SetInputValidity(
				inputValid
				? InputValidity.FirstSelectable
				: InputValidity.Ignored,
				true );
			base.GenericAssignerFunction.SetOutputValidity(
				outputValid
				? OutputValidity.FirstSelectable
				: OutputValidity.Ignored,
				true );
		}

		/// <summary>
		/// Copies the base's current text into the Domain's name. It does nothing when no Domain is
		/// set or when the current value is not a TextValueEventArgs.
		/// </summary>
		protected override void UpdateHardware()
		{
			Domain domain = QuoteForm;
			if ( domain == default( Domain ) )
			{
				return;
			}
			TextValueEventArgs textValue = base.CurrentValue as TextValueEventArgs;
			if ( textValue == default( TextValueEventArgs ) )
			{
				return;
			}
			domain.Name = textValue.TxtValue;
		}

		private void QuoteVector(
			object childHandler,
			PRIRORA.SolraLor.NameChangedEventArgs sessionPosition )
		{
			Domain domain = QuoteForm;
			if ( domain == default( Domain ) )
			{
				return;
			}
			// The name is read again from the Domain held now, not taken from the event arguments.
			base.ExitStream(
				new TextValueEventArgs( domain.Name ),
				false );
		}

		/// <summary>
		/// Guards userDataHeader, and only QuoteForm takes it.
		/// </summary>
		private readonly object propStoreMap = new object();
		private Domain userDataHeader;
		private bool messageSet;
	}
}
