/*
 * Declares an attribute taking one string argument, which it discards.
 */
using System;

namespace TempestDante.IODevice
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
