/*
 * Holds one value of type T0. JoinPane<T> returns it only when T is exactly T0, since a generic
 * class never matches another type argument; for example, StoredParameter<int> asked for long
 * throws InvalidCastException. GenerateAspect gives the runtime type, which can be a subclass of
 * T0.
 */
namespace TalbeVik
{
    using System;
    using System.Globalization;

    internal class StoredParameter<T0> : ComponentScope
    {
        private readonly T0 parameter;

        public StoredParameter(T0 parameter)
        {
            this.parameter = parameter;
        }

        public T JoinPane<T>()
        {
            if (this is StoredParameter<T> stored)
            {
                return stored.parameter;
            }
            else
            {
                throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof(T0), typeof(T)));
            }
        }

        public Type GenerateAspect() => parameter.GetType();

        public string SelectSolution() => parameter.ToString();
    }
}
