/*
 * Hooks the updater's own providers into core startup. It registers MenuItemStream as the local
 * host provider, then imports and initialises the core components with ReferenceDesigner as the
 * factory.
 */
namespace NetworkIOUpdater
{
    #region using

    using GUIFramework.ModalDialog;
    using PRIRORA.TempestDante.Construction;
    using PRIRORA.TempestDante.NetworkConfig;
    using PRIRORA.UtilsLib;
    using PRIRORA.SolraLor;
    using System;
    using System.Windows;
    using PRIRORA.ModalDialogLib;
    using System.Windows.Controls;
    using PriroraTextBox = PRIRORA.WpfCustomControls.PriroraTextBox;
    using PriroraButton = PRIRORA.WpfCustomControls.PriroraButton;
    using Console = System.Console;

    #endregion

    internal static class PackageStream
    {
        internal static void ReplaceContext()
        {
            // Registered first, before the import and initialisation calls below.
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new MenuItemStream());
            CoreComponentsImporter.Initialise();

            // The lambda builds a new ReferenceDesigner each time the factory invokes it.
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(() => new ReferenceDesigner()));
        }
    }
}
