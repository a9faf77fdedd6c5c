/*
 * Converts AnalogueInputMode values to and from a single word by a numeric cast, and is exported
 * as a TypeCodec for that type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    [Export(typeof (TypeCodec))]
    [Type(typeof (AnalogueInputMode))]
    internal sealed class AnalogueInputModeCodec : TypeCodec
    {
        #region TypeCodec Overrides

        public override IEnumerable<uint> Encode(object obj)
        {
            var my = (AnalogueInputMode) obj;
            yield return (uint) my;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // maxWords is not consulted; exactly one word is consumed, and a missing word throws.
            if (!words.MoveNext())
                throw new InvalidOperationException();
            var currWord = words.Current;
            output = (AnalogueInputMode) currWord;
            return 1;
        }

        #endregion
    }
}
