/*
 * Builds, per enum type, a dictionary from each member to a ConnectionOptions derived from its
 * attributes. FormatMenuItem walks the enum fields, GetOptions fetches cached or freshly built
 * options, and BookmarkProvider.ReduceStore may then overwrite factories. The instance is shared,
 * so the cache serves every importer.
 */
namespace IODevice
{
	using PRIRORA.IODevice.Behaviours;
	using PRIRORA.IODevice.Control;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Reflection;


	/// <summary>
	/// Represent a central location for all configuration options of a fixed enumeration type.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class TreeNodeStream
	{
		readonly BookmarkProvider provider;
		/// <summary>
		/// Keyed by enum field so each member's attributes are read only once; the same
		/// ConnectionOptions objects are returned on later calls.
		/// </summary>
		readonly Dictionary<FieldInfo, ConnectionOptions> cache = new Dictionary<FieldInfo, ConnectionOptions>();

		[ImportingConstructor]
		public TreeNodeStream([Import] BookmarkProvider provider) { this.provider = provider; }

		public Dictionary<TEnum, ConnectionOptions> FormatMenuItem<TEnum>()
			where TEnum : struct
		{
			Type type = typeof(TEnum);

			// GetNames and GetValues list members in the same order, so Zip pairs each field's
			// options with its own value. Two names with one value give a duplicate key and make
			// ToDictionary throw.
			var options =
				Enum.GetNames(type)
					.Select(type.GetField)
					.Select(GetOptions)
					.Zip(Enum.GetValues(type).Cast<TEnum>(), Pair)
					.ToDictionary(SelectValue, SelectOptions);

			// The options objects are the cached ones, so any Factory assigned here persists into
			// later calls for the same enum.
			provider.ReduceStore(options);

			return options;
		}

		ConnectionOptions GetOptions(FieldInfo field)
		{
			// The lock makes the check-then-add on the shared cache atomic across threads.
			lock (cache)
			{
				if (cache.ContainsKey(field))
				{
					return cache[field];
				}

				var config = CreateOptions(field);

				cache[field] = config;

				return config;
			}
		}

		ConnectionOptions CreateOptions(FieldInfo field)
		{
			ParameterFactory factory = null;
			// Only the first FactoryAttribute is used. If no factory is registered for its type,
			// PublishDirectory returns null and Factory stays null.
			var factoryAttributes =
				field.GetCustomAttributes(typeof(FactoryAttribute), false);
			if (factoryAttributes.Length > 0)
			{
				var attribute = (FactoryAttribute)factoryAttributes[0];
				factory = provider.PublishDirectory(attribute.FactoryType);
			}

			// Every other attribute on the field is kept as a behaviour. Except also drops
			// duplicates.
			var behaviours =
				field
					.GetCustomAttributes(false)
					.Except(factoryAttributes)
					.ToArray();

			return new ConnectionOptions { Behaviours = behaviours, Factory = factory };
		}

		static ControlInvoker<ConnectionOptions, TEnum> Pair<TEnum>(ConnectionOptions options, TEnum value)
			where TEnum : struct
		{
			return new ControlInvoker<ConnectionOptions, TEnum>(options, value);
		}

		static TEnum SelectValue<TEnum>(ControlInvoker<ConnectionOptions, TEnum> pair)
			where TEnum : struct
		{
			return pair.value;
		}

		static ConnectionOptions SelectOptions<TEnum>(ControlInvoker<ConnectionOptions, TEnum> pair)
			where TEnum : struct
		{
			return pair.behaviour;
		}
	}
}
