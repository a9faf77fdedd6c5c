/*
 * Builds the input and output channel objects for a stage box slot, choosing the type of each
 * input from its number. Set InputsWithMic and LineOnlyInputsHaveGain before building, since
 * BuildInputChannel reads them for each input.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class PaneOptions : AudioDeviceIOBuilder<DanteDeviceIO, BuilderInfo>
    {
        #region Instance Fields
        private bool lineOnlyInputsHaveGain;
        private ushort[] inputsWithMic;

        #endregion

        #region Instance Properties
        public bool LineOnlyInputsHaveGain
        {
            get { return lineOnlyInputsHaveGain; }
            set { lineOnlyInputsHaveGain = value; }
        }

        public ushort[] InputsWithMic
        {
            get { return inputsWithMic; }
            set { inputsWithMic = value; }
        }

        #endregion

        protected override IEnumerable<DanteDeviceIO> BuildInputChannels(Slot slot)
        {
            // ToList runs the build at once, so each number is checked and built a single time
            // rather than on every enumeration.
            return (from number
                    in Enumerable.Range(1, InputCount)

                    from channel in BuildInputChannel(slot, number)

                    select channel).ToList();
        }

        protected override IEnumerable<BuilderInfo> BuildOutputChannels(Slot slot)
        {
            return BuilderInfo.PublishImage(slot, OutputCount);
        }

        private IEnumerable<DanteDeviceIO> BuildInputChannel(Slot slot, int number)
        {
            // Mic membership wins over the line gain flag, and a null list means there are no mic
            // inputs. For example, with InputCount 4, InputsWithMic set to {1, 2} and the flag
            // set, inputs 1 and 2 use Disk and inputs 3 and 4 use RegistryInfo.
            if ((InputsWithMic != null) && InputsWithMic.Any(input => input == number))
            {
                return Disk.PublishImage(slot, 1, (ushort) number);
            }

            if (LineOnlyInputsHaveGain)
            {
                return RegistryInfo.PublishImage(slot, 1, (ushort) number);
            }

            return EditorStream.PublishImage(slot, 1, (ushort) number);
        }
    }
}
