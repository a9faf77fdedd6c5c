/*
 * Holds one value of type T0 behind ISettingValue. GetValue works only when TValue is exactly T0,
 * because the cast between generic instances fails for base types or interfaces and then throws
 * InvalidCastException. GetValueType reports the stored value's runtime type.
 */
namespace TalbeVik
{
  using System;
  using System.Globalization;

 internal class SettingValue<T0> : ISettingValue
  {
    private readonly T0 value;
    public SettingValue(T0 value)
    {
      this.value = value;
    }
    public TValue GetValue<TValue>()
    {
      var converted = this as SettingValue<TValue>;
      if (converted != null)
      {
        return converted.value;
      }
      throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof(T0), typeof(TValue)));
    }
    public Type GetValueType()
    {
      T0 config = this.value;
      return config.GetType();
    }
    public string GetValueString()
    {
      T0 config = this.value;
      return config.ToString();
    }
  }

}
