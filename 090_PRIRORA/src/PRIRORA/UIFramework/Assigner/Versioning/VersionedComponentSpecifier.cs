using System.Data;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    /// Names the versioned component of one row of a <see cref="VersionDataTable"/>.
    /// </summary>
    public class VersionedComponentSpecifier
    {
        public VersionedComponentSpecifier(DataRow row)
        {
            Row = row;
        }

        /// <summary>The row of the component.</summary>
        public DataRow Row { get; }
    }
}
