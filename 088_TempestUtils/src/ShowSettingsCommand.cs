/*
 * Offers a "Show" command that lists ProcessUtil's public static properties through its base
 * command.
 */
namespace TempestUtils
{
    internal sealed class ShowSettingsCommand : PRIRORA.Diagnostics.Reflection.ShowPublicStaticPropertiesCommand
    {
        public ShowSettingsCommand()
            : base("Show", typeof(PRIRORA.TempestUtils.ProcessUtil))
        {
        }
    }
}
