/*
 * Holds an immutable pair of a target and a path value of any two types, with value semantics: two
 * instances are equal when both parts are equal under their default comparers. The hash combines
 * both parts, so a pair works as a dictionary key or as a LINQ projection result.
 */
namespace SerialUpdate
{
    using System.Collections.Generic;

    internal sealed class ActivatorConverter<T0, T1>
    {
        private readonly T0 targetValue;
        private readonly T1 pathValue;

        public ActivatorConverter(T0 target, T1 path)
        {
            targetValue = target;
            pathValue = path;
        }

        public T0 target
        {
            get { return targetValue; }
        }

        public T1 path
        {
            get { return pathValue; }
        }

        public override bool Equals(object value)
        {
            var other = value as ActivatorConverter<T0, T1>;
            return other != null
                   && EqualityComparer<T0>.Default.Equals(targetValue, other.targetValue)
                   && EqualityComparer<T1>.Default.Equals(pathValue, other.pathValue);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds the two part hashes into a seed by multiply-and-add. Unchecked lets the
                // constant product and the sums wrap around instead of counting as overflow.
                return (-1738261152 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(targetValue)) * -1521134295
                       + EqualityComparer<T1>.Default.GetHashCode(pathValue);
            }
        }

        public override string ToString()
        {
            return string.Format(null, "{{ target = {0}, path = {1} }}", targetValue?.ToString(), pathValue?.ToString());
        }
    }
}
