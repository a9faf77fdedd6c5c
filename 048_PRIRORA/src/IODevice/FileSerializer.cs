/*
 * Maps each member of an enum type to a SelectionDesigner built from that member's field
 * attributes. A FactoryAttribute picks the factory from the repository, and any other attributes
 * become the behaviours. Designers are cached per field, so repeated calls reuse them. The
 * finished map goes to the repository's PrintEditor before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;

namespace IODevice;

internal sealed class FileSerializer
{
	/// <summary>
	/// Keyed by enum field, shared across calls and guarded by locking on the dictionary itself.
	/// </summary>
	private readonly Dictionary<FieldInfo, SelectionDesigner> selectionCache = new();

	public Dictionary<TEnum, SelectionDesigner> JoinPlugin<TEnum>()
		where TEnum : struct
	{
		var enumType = typeof(TEnum);
		// Names and values are zipped by position, so two names sharing one value give a duplicate
		// key and ToDictionary throws.
		var selections = Enum.GetNames(enumType)
														 .Select(enumType.GetField)
														 .Select(GetSelection)
														 .Zip(Enum.GetValues(enumType)
																					.Cast<TEnum>(),
															 (selector, fieldType) => new { behaviour = selector, value = fieldType })
														 .ToDictionary(it => it.value, it => it.behaviour);

		ParameterFactoryRepository.Instance.PrintEditor(selections);
		return selections;
	}

	private SelectionDesigner GetSelection(FieldInfo field)
	{
		lock (selectionCache)
		{
			if (selectionCache.ContainsKey(field)) return selectionCache[field];
			var selection = CreateSelection(field);
			selectionCache[field] = selection;
			return selection;
		}
	}

	private SelectionDesigner CreateSelection(FieldInfo field)
	{
		ParameterFactory factory = null;
		// Only the first FactoryAttribute is used; without one, Factory stays null.
		var factoryAttribs = field.GetCustomAttributes(typeof(FactoryAttribute), false);
		if (factoryAttribs.Length != 0)
		{
			var attr = (FactoryAttribute)factoryAttribs[0];
			factory = ParameterFactoryRepository.Instance.QuoteSolution(attr.FactoryType);
		}

		var behaviours = field.GetCustomAttributes(false)
																.Except(factoryAttribs)
																.ToArray();

		return new SelectionDesigner
		{
			Factory = factory,
			Behaviours = behaviours
		};
	}
}
