/*
 * Sets up the inherited command with the name "UtilsLibShow" and the UtilsLib ProcessUtil type.
 */
using PRIRORA.Diagnostics.Reflection;

namespace TempestUtils
{
	sealed class ContextLoader : ShowPublicStaticPropertiesCommand
	{
		public ContextLoader() : base("UtilsLibShow", typeof(PRIRORA.UtilsLib.ProcessUtil)) { }
	}
}
