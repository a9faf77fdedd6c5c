/*
 * Declares an attribute taking one string, which its constructor ignores.
 */
namespace SolraLor.GenericControl
{
    using System;

	internal class AssemblyInfoAttribute: Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
