/*
 * Builds the audio channels of one slot. Each input channel gets one of three types, chosen from
 * InputsWithMic and LineOnlyInputsHaveGain. Outputs are built in a single call from the base's
 * OutputCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.SolraLor.Domains;

namespace MixedFormatStageBox.Driver
{
    // ReSharper disable SuggestBaseTypeForParameter
    // ReSharper disable ConvertClosureToMethodGroup

    internal sealed class ToolbarTree : AudioDeviceIOBuilder<DanteDeviceIO, IconType>
    {
        #region Property - Channels With Gain

        private bool lineOnlyInputsHaveGain;

        public bool LineOnlyInputsHaveGain
        {
            get => lineOnlyInputsHaveGain;
            set => lineOnlyInputsHaveGain = value;
        }

        #endregion

        #region Property - Inputs With Mic

        /// <summary>
        /// A null array means no channel has a mic. Duplicate numbers or numbers above InputCount
        /// do no harm, since each channel only asks whether it appears in the array.
        /// </summary>
        private ushort[] inputsWithMic;

        public ushort[] InputsWithMic
        {
            get => inputsWithMic;
            set => inputsWithMic = value;
        }

        #endregion

        /// <summary>
        /// Each channel calls a DetachDatabase with a count of 1 and its own channel number.
        /// SelectMany flattens the results, and ToList builds them now, so later property changes
        /// do not alter the result.
        /// </summary>
        protected override IEnumerable<DanteDeviceIO> BuildInputChannels(Slot slot)
        {
            return Enumerable.Range(1, InputCount)
                .SelectMany<int, DanteDeviceIO>(channel =>
                {
                    // determine type of input for channel input and choose appropriate DeviceIO
                    if (InputsWithMic != null &&
                        Array.Exists(InputsWithMic, micChannel => micChannel == channel))
                    {
                        // A mic listing takes priority over the line gain flag. For example,
                        // InputCount 4, InputsWithMic {1,2} and LineOnlyInputsHaveGain true give
                        // NodeConverter on channels 1 and 2 and ReferenceEventArgs on 3 and 4.
                        return NodeConverter.DetachDatabase(slot, 1, (ushort) channel);
                    } else if (LineOnlyInputsHaveGain)
                    {
                        return ReferenceEventArgs.DetachDatabase(slot, 1, (ushort) channel);
                    } else
                    {
                        // Used for line channels when LineOnlyInputsHaveGain is false.
                        return PartitionQueue.DetachDatabase(slot, 1, (ushort) channel);
                    }
                })
                .ToList();
        }

        protected override IEnumerable<IconType> BuildOutputChannels(Slot slot)
        {
            // All OutputCount outputs are made in one call, with no per-channel choice.
            return IconType.DetachDatabase(slot, OutputCount);
        }
    }
}
