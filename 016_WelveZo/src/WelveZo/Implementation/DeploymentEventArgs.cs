/*
 * Encodes a float as a single word holding its raw bit pattern and decodes such a word back into a
 * float.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(float))]
    internal sealed class DeploymentEventArgs : TypeCodec
    {
        public DeploymentEventArgs()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is float);
            // GetBytes and ToUInt32 both use the machine's byte order, so the word carries the
            // exact IEEE 754 bits; 1.0f becomes 1065353216.
            byte[] bytes = BitConverter.GetBytes((float)obj);
            yield return BitConverter.ToUInt32(bytes, 0);
            yield break;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode float");
            // Reverses the encode path, and reads exactly one word no matter how large maxWords
            // is.
            byte[] bytes = BitConverter.GetBytes(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
            return BitConverter.ToSingle(bytes, 0);
        }
    }
}
