/*
 * Base for file-sync specifiers: subclasses supply the period and whether syncing is allowed now,
 * while the explicit interface members fix the rotated file count at 1 and throw
 * NotSupportedException for the file path.
 */
namespace SolraLor
{
    internal abstract class SymbolListEditorSerializer : PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync
    {
        public abstract System.TimeSpan Period
        {
            get;
        }

        public abstract bool MaySyncToFileNow
        {
            get;
        }

        #region ISpecifiesFileSync Members

        string PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync.FilePath
        {
            get { throw new System.NotSupportedException(); }
        }

        uint PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync.RotatedFileCount
        {
            get { return 1; }
        }

        #endregion
    }
}
