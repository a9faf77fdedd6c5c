/*
 * Declares an internal attribute with one string parameter, which the constructor does not store.
 */
using System;

namespace TempestUtils
{
	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
