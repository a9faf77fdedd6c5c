using System;
#if NETSTANDARD1_4
using System.Runtime.Loader;
#endif

namespace PRIRORA.Assigner
{
#pragma warning disable 169
	class AssemblyInfoAttribute : Attribute {
#pragma warning restore 169
		public AssemblyInfoAttribute(string str) {}
	}
}
