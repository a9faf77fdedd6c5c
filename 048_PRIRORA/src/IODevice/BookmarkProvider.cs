namespace IODevice
{
	using PRIRORA.IODevice.Control;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;


	/// <summary>
	/// Represent a container for all <see cref="ParameterFactory"/> and <see cref="ParameterFactoryLookup"/> types available.
	/// </summary>
	[Export]
	internal sealed class BookmarkProvider
	{
		private readonly Dictionary<Type, ParameterFactory> directory;
		private readonly Dictionary<Type, ParameterFactoryLookup> store;

		[ImportingConstructor]
		public BookmarkProvider(
			[ImportMany]
			IEnumerable<ParameterFactory> hooks,
			[ImportMany]
			IEnumerable<ParameterFactoryLookup> options)
		{
			// ToDictionary throws on a second factory of the same concrete type or a second lookup
			// for the same key type, so composition fails rather than picking one.
			directory = hooks.ToDictionary(GetFactoryType, SelectFactory);
			store = options.ToDictionary(GetLookupType, SelectLookup);
		}

		/// <summary>
		/// Retrieve the <see cref="ParameterFactory"/> instance associated to the specified type, if available.
		/// </summary>
		/// <param name="type">
		/// The concrete <see cref="Type"/> of the requested <see cref="ParameterFactory"/>.
		/// </param>
		/// <returns>The registered factory, or <c>null</c> if none is registered for the type.</returns>
		public ParameterFactory PublishDirectory(Type type)
		{
			ParameterFactory factory;
			if (!directory.TryGetValue(type, out factory))
			{
				return null;
			}

			return factory;
		}

		/// <summary>
		/// Fills in the factory of each entry using the lookup registered for TEnum; with no lookup
		/// the options are left untouched, and a null member mapping keeps the factory taken from
		/// the attribute.
		/// </summary>
		public void ReduceStore<TEnum>(Dictionary<TEnum, ConnectionOptions> options)
		{
			ParameterFactoryLookup lookup;
			if (!store.TryGetValue(typeof(TEnum), out lookup))
			{
				return;
			}

			foreach (var entry in options)
			{
				Type type = lookup.FormatMenuItem(entry.Key.ToString());
				if (type != null)
				{
					// The factory may be set to null here when the mapped type has no registered
					// factory, replacing one found from the attribute.
					entry.Value.Factory = PublishDirectory(type);
				}
			}
		}

		static Type GetFactoryType(ParameterFactory factory) { return factory.GetType(); }

		static ParameterFactory SelectFactory(ParameterFactory factory) { return factory; }

		/// <summary>
		/// Lookups are keyed by the enumeration type they serve; a lookup whose ProcessDevice
		/// throws, as ConditionLoader does, makes the whole constructor fail.
		/// </summary>
		static Type GetLookupType(ParameterFactoryLookup lookup) { return lookup.ProcessDevice; }

		static ParameterFactoryLookup SelectLookup(ParameterFactoryLookup lookup) { return lookup; }
	}
}
