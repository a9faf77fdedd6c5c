/*
 * Provides an immutable pair of an id and an attribute with value-based equality, hashing and a
 * readable string, so pairs can serve as dictionary keys or set members.
 */
namespace Utils
{
    sealed class IdAttributePair<T0, T1>
    {
        readonly T0 idValue;
        readonly T1 attributeValue;

        public IdAttributePair(T0 id, T1 attribute)
        {
            this.idValue = id;
            this.attributeValue = attribute;
        }

        public T0 id => idValue;

        public T1 attribute => attributeValue;

        /// <summary>
        /// Append of a null boxed value writes nothing, so a null id prints as "{ id = , attribute
        /// = x }".
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();

            sb.Append("{ id = ");
            sb.Append(idValue);
            sb.Append(", attribute = ");
            sb.Append(attributeValue);
            sb.Append(" }");            
            
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            // The class is sealed, so the cast succeeds only for the exact same generic type; the
            // default comparers also treat two nulls as equal.
            var t = obj as IdAttributePair<T0, T1>;
            return 
                t != null && 
                System.Collections.Generic.EqualityComparer<T0>.Default.Equals(idValue, t.idValue) &&
                System.Collections.Generic.EqualityComparer<T1>.Default.Equals(attributeValue, t.attributeValue);
        }

        public override int GetHashCode()
        {
            // Overflow wraps instead of throwing; each field's hash is folded into the running
            // value after multiplying it, and the same comparers as Equals keep equal pairs at
            // equal hashes.
            unchecked
            {
                var num = -1953001242;
                num = -1521134295 * num + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(idValue);
                return -1521134295 * num + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(attributeValue);
            }
        }
    }
}
