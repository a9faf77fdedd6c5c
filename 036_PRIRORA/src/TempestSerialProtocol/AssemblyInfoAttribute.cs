/*
 * Attribute that takes a string argument and keeps nothing from it.
 */
using System;
using System.Runtime.CompilerServices;

namespace TempestSerialProtocol
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
