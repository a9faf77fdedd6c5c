/*
 * Lets a class declare snapshottable types with one or more attributes, and the provider gathers
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IODevice.Snapshotting
{
	#region SnapshottableTypesAttribute

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SnapshottableTypesAttribute : Attribute
	{
		private readonly HashSet<Type> m_types;
		public SnapshottableTypesAttribute(params Type[] types)
		{
			// Any type given twice in one attribute collapses to a single entry.
			m_types = new HashSet<Type>(types);
		}

		public HashSet<Type> Types => m_types;
	}
	#endregion // SnapshottableTypesAttribute

	public abstract class SnapshottableTypesProvider
	{
		/// <summary>
		/// Reads the attributes of the runtime type, so the attributes on a derived provider are
		/// used. SelectMany keeps any type that is listed in more than one attribute.
		/// </summary>
		public virtual IEnumerable<Type> Types => GetType().GetAttributes<SnapshottableTypesAttribute>(false).SelectMany(x => x.Types);
	}
}
