namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Although registered for uint, Encode unboxes through int, so the object passed must be a
    /// boxed int.
    /// </summary>
    [TypeAttribute(typeof(uint))]
    internal sealed class ReferenceInvoker : TypeCodec
    {
        public ReferenceInvoker()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            // Casting a boxed uint straight to int throws InvalidCastException; negative ints
            // wrap, e.g. -1 becomes 0xFFFFFFFF.
            yield return (uint) (int) obj;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // maxWords is not checked; running out of words is the only failure.
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            var id = words.Current;
            output = id;
            // Always consumes exactly one word.
            return 1;
        }
    }
}
