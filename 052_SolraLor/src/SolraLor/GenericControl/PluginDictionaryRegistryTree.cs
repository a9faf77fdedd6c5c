/*
 * Builds a gain control from three parts handed to PrintFunction: a ServerInvokerRegistryTree
 * shown as a NumericUpDown that steps by 0.5, a storage chosen from the auto section, and an
 * ImageEditorRegistryTree display. The base value starts at 0.
 */
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A gain control whose range can be shifted by an offset, appropriate for gains, attenuations and faders.
    /// </summary>
    internal sealed class PluginDictionaryRegistryTree : MenuItemContextRegistryTree
    {
        private const double Increment = 0.5;


        private static readonly string[] Names = {"Gain", "Analogue Gain"};

        public PluginDictionaryRegistryTree(FunctionId id, AutoSection autoSection) :
            base(0)
        {
            PrintFunction(
                new ServerInvokerRegistryTree(id, DisplayAs.NumericUpDown, Names, this, Increment),
                CreateStorage(autoSection),
                CreateDisplay());
        }

        private ActionSettingsRegistryTree CreateStorage(AutoSection autoSection)
        {
            // An auto section of zero gets a CommandServiceRegistryTree storage. Any other value
            // gets a CommandRegistryTree tied to that section.
            return autoSection == 0
                ? new CommandServiceRegistryTree(this)
                : new CommandRegistryTree(this, autoSection);
        }

        private ImageEditorRegistryTree CreateDisplay()
        {
            return new ImageEditorRegistryTree(this);
        }
    }
}
