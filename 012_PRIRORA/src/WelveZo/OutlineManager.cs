/*
 * Base for window encoders. It holds the window id and looks up the codec for its parameter.
 * ShowView flattens the per-channel word arrays in order and hands them to the subclass's
 * AddWindow to build the header words.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;
using PRIRORA.UtilsLib.Composition;

namespace WelveZo
{
    abstract class OutlineManager : EphemeralObject
    {
        public readonly VersionedParameterId windowID;

        protected OutlineManager(VersionedParameterId windowId)
        {
            this.windowID = windowId;
        }

        protected TypeCodec GenerateDatabase(ILooksUpTypeCodecs typeCodecs)
        {
            return typeCodecs.GetTypeEncoder(windowID.ParameterId);
        }

        protected EncoderOutput ShowView(uint[][] addresses)
        {
            uint[] components = AddWindow(addresses.SelectMany(Flatten)).ToArray();
            // The result keeps the header and the original per-channel arrays apart.
            return new EncoderOutput(components, addresses);
        }

        static IEnumerable<uint> Flatten(uint[] addresses)
        {
            return addresses;
        }

        protected abstract IEnumerable<uint> AddWindow(IEnumerable<uint> activePath);
    }
}
