/*
 * Wraps a value of any type behind a non-generic interface so mixed types can sit together;
 * GetValue hands it back only for its exact type.
 */
using System;
using System.Globalization;
using System.Linq;

namespace TalbeVik
{
   internal interface IValueHolder
   {
      U GetValue<U>();

      Type GetValueType();

      string GetValueString();
   }

   internal class ValueHolder<T> : IValueHolder
   {
      private readonly T _t;

      public ValueHolder(T t)
      {
         _t = t;
      }

      public U GetValue<U>()
      {
         // The as-cast succeeds only when U is exactly T, so asking a ValueHolder<int> for long
         // throws.
         var ret = this as ValueHolder<U>;
         if (ret != null)
            return ret._t;

         throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof (T), typeof (U)));
      }

      public Type GetValueType()
      {
         T temp = _t;
         return temp.GetType();
      }

      public string GetValueString()
      {
         T temp = _t;
         return temp.ToString();
      }
   }

}
