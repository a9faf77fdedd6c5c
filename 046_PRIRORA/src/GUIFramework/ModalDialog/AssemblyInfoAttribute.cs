/*
 * Defines an internal, non-inherited, single-use attribute whose string argument is not stored,
 * and applies it to the assembly.
 */
using System;

[assembly: GUIFramework.ModalDialog.AssemblyInfoAttribute("")]

namespace GUIFramework.ModalDialog
{
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(String str) { }
	}
}
