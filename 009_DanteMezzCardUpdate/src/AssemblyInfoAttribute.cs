/*
 * Sets the assembly's title, product and version metadata, and declares an internal attribute
 * whose constructor accepts a string and discards it.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("DanteMezzCard.Update")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyProduct("DanteMezzCard.Update")]
[assembly: AssemblyVersion("1.10.6.49138")]
namespace DanteMezzCard.Update
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
