using System.Collections.Generic;

namespace PRIRORA.DisplayUtils.DataProjection
{
    /// <summary>
    /// A group of data points that lie next to each other in one row of a <see cref="DataMatrix"/>;
    /// the matrix flattens each row's groups into its data points, in order.
    /// </summary>
    public interface IGroupedData : IEnumerable<object>
    {
    }
}
