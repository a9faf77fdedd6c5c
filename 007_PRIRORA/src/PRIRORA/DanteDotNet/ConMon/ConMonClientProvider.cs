namespace PRIRORA.DanteDotNet.ConMon
{
	using System;
	using System.Threading;

	using UtilsLib;

	/// <summary>
	/// Provides ConMonClient objects to callers. This class is a singletone.
	/// </summary>
	public class ConMonClientProvider : IProvidesConMonClient
	{
		/// <summary>
		/// Lazy gives thread-safe creation on first use of Instance.
		/// </summary>
		private static readonly Lazy<ConMonClientProvider> instance = new Lazy<ConMonClientProvider>( () => new ConMonClientProvider() );

		private IProvidesConMonClient provider;

		private EventHandler clientAvailable;

		/// <summary>
		/// Prevents a default instance of the <see cref="ConMonClientProvider"/> class from being created.
		/// </summary>
		private ConMonClientProvider()
		{
		}

		/// <summary>
		/// Gets the instance of the <see cref="ConMonClientProvider"/> singleton.
		/// </summary>
		public static ConMonClientProvider Instance
		{
			get
			{
				return instance.Value;
			}
		}
		/// <summary>
		/// Registers the provider.
		/// </summary>
		/// <param name="provider">The provider.</param>
		public void RegisterProvider( IProvidesConMonClient provider )
		{
			// Only one provider may be registered for the life of the process.
			PriroraAssert.Assert(this.provider == null, "Provider already set." );
			this.provider = provider;

			// Forwarding through OnClientAvailable reaches handlers added to ClientAvailable at any
			// time, and their sender is this singleton.
			this.provider.ClientAvailable += ( sender, e ) => this.OnClientAvailable();

			// If the client is already up, the event would never fire again, so listeners are told
			// now.
			if ( this.provider.ClientIsAvailable )
			{
				this.OnClientAvailable();
			}
		}

		/// <summary>
		/// Occurs when the client becomes available.
		/// </summary>
		public event EventHandler ClientAvailable
		{
			add
			{
				EventHandler handler = this.clientAvailable;
				EventHandler previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler newHandler = (EventHandler)Delegate.Combine( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.clientAvailable, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
			remove
			{
				EventHandler handler = this.clientAvailable;
				EventHandler previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler newHandler = (EventHandler)Delegate.Remove( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.clientAvailable, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
		}

		/// <summary>
		/// Called when client becomes available.
		/// </summary>
		private void OnClientAvailable()
		{
			if ( this.clientAvailable != null )
			{
				this.clientAvailable(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the client.
		/// </summary>
		public Client Client
		{
			// Null until a provider is registered, and also whenever the provider has no client.
			get { return this.provider == null ? null : this.provider.Client; }
		}

		/// <summary>
		/// Gets a value indicating whether the client is available.
		/// </summary>
		public bool ClientIsAvailable
		{
			get { return this.provider != null && this.provider.ClientIsAvailable; }
		}
	}
}
