/*
 * Base for file-sync specifiers that supply only the period and the permission check; FilePath
 * throws NotSupportedException and RotatedFileCount is always 1.
 */
namespace SolraLor;

using System;
using PRIRORA.SolraLor.Snapshotting;

internal abstract class SaveToFileSpecifierBase : ISpecifiesFileSync
{
    public abstract TimeSpan Period { get; }

    public abstract bool MaySyncToFileNow { get; }

    string ISpecifiesFileSync.FilePath => throw new NotSupportedException();

    uint ISpecifiesFileSync.RotatedFileCount => 1U;
}
