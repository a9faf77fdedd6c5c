/*
 * An attribute whose constructor accepts one string and keeps nothing.
 */
using System;

namespace DanteUpdateServer
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(String str)
		{
		}
	}
}
