/*
 * Holds an immutable pair of values with value-based equality, hashing and text, so pairs can
 * serve as dictionary keys or be compared by content.
 */
namespace GenericFunction
{
    using System;
    using System.Collections.Generic;

    sealed class ImageLoader<TLeft, TRight>
    {
        readonly TLeft captionList;
        readonly TRight firstQuery;

        public ImageLoader(TLeft captionList, TRight firstQuery)
        {
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public TLeft left { get { return this.captionList; } }
        public TRight right { get { return this.firstQuery; } }

        public override bool Equals(object value)
        {
            // 'as' gives null for any other type, including other generic instantiations, so those
            // compare unequal.
            ImageLoader<TLeft, TRight> item = value as ImageLoader<TLeft, TRight>;
            return
                item != null &&
                EqualityComparer<TLeft>.Default.Equals(this.captionList, item.captionList) &&
                EqualityComparer<TRight>.Default.Equals(this.firstQuery, item.firstQuery);
        }

        public override int GetHashCode()
        {
            // 'unchecked' lets the multiply-and-add mixing wrap on overflow instead of throwing;
            // null components hash as 0.
            return unchecked((-674265753
                * -1521134295
                + EqualityComparer<TLeft>.Default.GetHashCode(this.captionList))
                * -1521134295
                + EqualityComparer<TRight>.Default.GetHashCode(this.firstQuery));
        }

        public override string ToString()
        {
            // A null component prints as empty text, giving "{ left = , right = x }".
            return string.Format(
                null,
                "{{ left = {0}, right = {1} }}",
                this.captionList?.ToString(),
                this.firstQuery?.ToString()
            );
        }
    }
}
