using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor;

/// <summary>
///     Provides commands to create, delete, and list global tags, and to add or remove global tags to and from SOLRALOR db
///     hosts.
/// </summary>
internal class MemoryProviderDriveConverter
{

    /// <summary>
    ///     Initializes a new instance of the <see cref="MemoryProviderDriveConverter"/> class.
    /// </summary>
    /// <param name="tagsRegistry">
    ///     The object providing access to the <see cref="GlobalTag"/>s registry.
    /// </param>
    /// <param name="domainsManager">
    ///     The object providing access to the <see cref="Domain"/>s registry.
    /// </param>
    internal MemoryProviderDriveConverter(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
    {
        var packageSerializerDriveConverter = new PackageSerializerDriveConverter(tagsRegistry);

        // Each converter only adds its command to this level; the caller is responsible for
        // registering the level itself.
        Cmd.AddCmd(packageSerializerDriveConverter.CleanAspect);


        var symbolInvokerDriveConverter = new SymbolInvokerDriveConverter(tagsRegistry);

        Cmd.AddCmd(symbolInvokerDriveConverter.CheckComponent);


        var aspectSerializerDriveConverter = new AspectSerializerDriveConverter(tagsRegistry);

        Cmd.AddCmd(aspectSerializerDriveConverter.CheckComponent);


        var bookmarkAttributeDriveConverter = new BookmarkAttributeDriveConverter(tagsRegistry, domainsManager);

        Cmd.AddCmd(bookmarkAttributeDriveConverter.DisposeGroup);
    }





    /// <summary>
    ///     Gets the created, but not yet registered, <see cref="CmdLevel"/> object with the sub-commands to create,
    ///     delete, and list <see cref="GlobalTag"/>s, and to add or remove <see cref="GlobalTag"/>s to and
    ///     from SOLRALOR db hosts.
    /// </summary>
    internal CmdLevel Cmd { get; } = new("Tagging", "Interact with metadata tags.");

}
