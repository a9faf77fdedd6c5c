/*
 * Holds two read-only values and gives the pair value semantics. Equality and hashing both compare
 * the values field by field with the default comparers, so equal pairs hash alike and can act as
 * dictionary keys.
 */
using System.Collections.Generic;
using System.Text;

namespace TempestDante
{
    internal sealed class AspectSerializer<T0, T1>
    {
        public T0 client { get; }
        public T1 nodeFilters { get; }

        public AspectSerializer(T0 activePath, T1 optionsPosition)
        {
            this.client = activePath;
            this.nodeFilters = optionsPosition;
        }

        public override string ToString()
        {
            // A null value appends nothing, giving for example "{ client = , nodeFilters = 5 }".
            var builder = new StringBuilder();
            builder.Append("{ client = ");
            builder.Append(client);
            builder.Append(", nodeFilters = ");
            builder.Append(nodeFilters);
            builder.Append(" }");
            return builder.ToString();
        }

        public override bool Equals(object value)
        {
            // A null argument or any other type, including other type arguments, makes the cast
            // null and the result false.
            var anon = value as AspectSerializer<T0, T1>;
            return anon != null &&
                   EqualityComparer<T0>.Default.Equals(client, anon.client) &&
                   EqualityComparer<T1>.Default.Equals(nodeFilters, anon.nodeFilters);
        }

        public override int GetHashCode()
        {
            var hashCode = 2122003569;
            // The running hash is multiplied before each field is added, so swapped values usually
            // hash differently. Overflow wraps in the default unchecked context.
            hashCode = hashCode * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(client);
            hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(nodeFilters);
            return hashCode;
        }
    }
}
