namespace TalbeVik
{
  using System;

  /// <summary>
  /// Interface for a setting value of an arbitrary type
  /// </summary>
  internal interface ISettingValue
  {
    /// <summary>
    /// Reads the stored value as TValue.
    /// </summary>
    TValue GetValue<TValue>();
    Type GetValueType();
    String GetValueString();
  }
}
