/*
 * Decodes a device reply after the base constructor has read the parameter ID. It reads a data
 * size, a checksum and that many values, then turns the values into parameter data. It stops early
 * on an oversized size, a checksum mismatch or an undefined ID, which leaves ParameterDatas null.
 */
namespace WelveZo.Implementation
{
	using PRIRORA.WelveZo.Implementation;
	using PRIRORA.WelveZo.Implementation.Streaming;
	using System;
	using System.Linq;
	using System.Collections.Generic;

	/// <summary>
	/// Class for decoding command replies from Devices.
	/// </summary>
	class ConnectionInvoker : Emulator
    {
        #region Constructors

        public ConnectionInvoker(PRIRORA.WelveZo.Version version, ByteStream reader) : base(version, reader)
        {

            // On an early return, ReduceReference yields an empty collection.
            if (!ShowAssistant(VectorDesigner.JoinPlugin(reader)))
                return;

            uint checksum           = VectorDesigner.JoinPlugin(reader);
			uint[]	values		= VectorDesigner.AddWindow(reader, ExtractedDataSize);

            if (!RemoveTemplate(checksum, values))
                return;

            if (!ParameterStatesAreDecodable)
                return;

            ParameterDatas	= DecodeParameterDatas(values.AsEnumerable().GetEnumerator()).ToArray();
		}
		IEnumerable<ParameterData> DecodeParameterDatas(IEnumerator<uint> values)
		{
			// Ends only because TryDecodeDereferencer advances state_size through the ref
			// argument.
			for (uint state_size = 0; state_size < ExtractedDataSize;)
			{
				ParameterDereferencer	dereferencer	= DereferencingScheme.TryDecodeDereferencer(values, ref state_size);

				yield return ReducePath(dereferencer);
			}
		}
        #endregion

    }
}
