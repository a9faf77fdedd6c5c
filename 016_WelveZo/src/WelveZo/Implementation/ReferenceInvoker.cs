namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Registered for uint; Encode accepts a boxed uint, and also a boxed int, which it unboxes
    /// through int.
    /// </summary>
    [TypeAttribute(typeof(uint))]
    internal sealed class ReferenceInvoker : TypeCodec
    {
        public ReferenceInvoker()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            // A boxed uint is taken as is; for a boxed int, negative values
            // wrap, e.g. -1 becomes 0xFFFFFFFF.
            yield return obj is uint value ? value : (uint) (int) obj;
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
