/*
 * Sets up the inherited command with the name "TempestUtilsShow" and the TempestUtils ProcessUtil
 * type.
 */
using PRIRORA.Diagnostics.Reflection;

namespace TempestUtils
{
	sealed class ServerList : ShowPublicStaticPropertiesCommand
	{
		public ServerList() : base("TempestUtilsShow", typeof(PRIRORA.TempestUtils.ProcessUtil)) { }
	}
}
