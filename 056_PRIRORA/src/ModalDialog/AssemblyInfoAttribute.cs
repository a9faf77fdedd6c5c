/*
 * Attribute whose constructor takes a string and keeps nothing.
 */
using System;

namespace ModalDialog
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str) { }
	}
}
