/*
 * Attribute that can mark any kind of code element with a NetworkTypes.DisplayAs value, which is
 * fixed in the constructor and read back through DisplayAs.
 */
using System;

using NetTypes = PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl.Annotations
{
	[AttributeUsage(AttributeTargets.All)]
	public class DisplayAsAttribute : Attribute
	{
		public DisplayAsAttribute(PRIRORA.NetworkTypes.DisplayAs displayAs)
		{
			m_displayAs = displayAs;
		}

		public PRIRORA.NetworkTypes.DisplayAs DisplayAs => m_displayAs;

		readonly NetTypes.DisplayAs m_displayAs;
	}
}
