/*
 * Builds a slot's analogue channels. Outputs are created in one call for the whole count, while
 * each input number from 1 to InputCount is built on its own so that it can get a mic, line-gain
 * or plain driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueInputChannelsBuilder : AudioDeviceIOBuilder<DanteDeviceIO, AnalogueOutputChannelDriver>
	{

        public AnalogueInputChannelsBuilder() { }

        public bool LineOnlyInputsHaveGain { get; set; }

        public ushort[] InputsWithMic { get; set; }

        protected override IEnumerable<DanteDeviceIO> BuildInputChannels(Slot slot) =>
            Enumerable.Range(1, InputCount)
                .SelectMany(number => BuildInputChannel(slot, number))
                .ToList();

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot) =>
            AnalogueOutputChannelDriver.CreateChannels(slot, OutputCount);

        /// <summary>
        /// The mic list takes precedence over the line-gain flag, and a null list means no input
        /// has a mic. For example, with InputsWithMic {2}, LineOnlyInputsHaveGain true and
        /// InputCount 3, inputs 1 and 3 get line-gain drivers and input 2 gets a mic driver.
        /// </summary>
        private IEnumerable<DanteDeviceIO> BuildInputChannel(Slot slot, int number) {

            if (InputsWithMic != null && Array.Exists(InputsWithMic, input => input == number))
                return AnalogueInputWithMicChannelDriver.CreateChannels(slot, 1, (ushort)number);

            if (LineOnlyInputsHaveGain)
                return AnalogueInputWithLineGainChannelDriver.CreateChannels(slot, 1, (ushort)number);

            return AnalogueInputChannelDriver.CreateChannels(slot, 1, (ushort)number);
        }
    }
}
