using System.Collections.Generic;
using System.ComponentModel;

namespace PRIRORA.UIFramework.Sorter
{
  /// <summary>
  /// Generic interface for sorting a list of items (could be used by the logviewer if extracted from the
  /// ViewModel and not bound to one).
  /// </summary>
  /// <typeparam name="TEnum">The enum type.</typeparam>
  public interface IGenericSorter<TEnum>
  {
    /// <summary>
    /// Gets the available sort methods - these need to be of matching sequence to the enumeration being sorted.
    /// </summary>
    List<string> ValidValueNames { get; }

    /// <summary>
    /// Gets the sort order.
    /// </summary>
    SortOrder SortOrder { get; }

    /// <summary>
    /// Gets the sort parameter.
    /// </summary>
    TEnum SortParam { get; }

    /// <summary>
    /// An override sort parameter if required by a component that wants the list sorted another way.
    /// </summary>
    void ApplySorting(TEnum param);

    /// <summary>
    /// Gets a value indicating whether or not the list is being sorted in any reverse manner.
    /// </summary>
    bool IsReverseSort { get; }
  }

}
