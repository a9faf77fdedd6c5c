/*
 * Declares a marker attribute that takes one string argument and keeps nothing from it.
 */
using System;

namespace A32.Driver
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str) { }
	}
}
