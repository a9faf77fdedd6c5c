/*
 * Attribute that takes one string argument, which its constructor ignores.
 */
using System;

namespace EmbeddedUtils {
	class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string str) {}
	}
}
