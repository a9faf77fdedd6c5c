// ReSharper disable AssignNullToNotNullAttribute
namespace DisplayUtils
{
  using PRIRORA.DisplayUtils;

  /// <summary>
  /// All three name properties return an empty string and are not virtual, so a derived type can
  /// only hide them, not override them.
  /// </summary>
  internal abstract class TreeNodeOptions : IRepresentsNameValue
  {
    protected TreeNodeOptions()
    {
    }

    public string LongName => string.Empty;

    public string ShortName => string.Empty;

    public string FormatComponent => string.Empty;
  }
}
// ReSharper restore AssignNullToNotNullAttribute
