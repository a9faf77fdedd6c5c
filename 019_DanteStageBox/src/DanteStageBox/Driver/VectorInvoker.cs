#region Using

using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.DanteStageBox;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

#endregion 

namespace DanteStageBox.Driver
{
    /// <summary>
    /// The device driver for a DSB analogue output channel
    /// </summary>
    internal sealed class VectorInvoker : AudioOutputChannel<AnalogueOutputParameterId>
    {
        #region Construction

        /// <summary>
        /// Private constructor to ensure use of factory methods
        /// </summary>
        private VectorInvoker(Slot slot, int indexInSlot)
            : base(
                new AudioChannelDomainsBuilder(slot, indexInSlot, 1,
                    IoStyle.Output)) {}

        #endregion 

        #region Fields

        /// <summary>
        /// One trace source shared by every output channel instance.
        /// </summary>
        private static readonly SeverityTraceSource ClassDebugStatic =
            new SeverityTraceSource("DanteStageBox.Driver.OutputChannelDriver");

        #endregion 

        #region Functions

        /// <summary>
        /// Build a set of analogue output channel drivers for the specified <paramref name="slot"/>
        /// </summary>
        /// <param name="slot">The CPU-I/O configured on the board which owns these output channels</param>
        /// <param name="count">The number of channels to be built - must match the number of channels which the
        /// card has.</param>
        /// <returns>The driver instances built.</returns>
        public static VectorInvoker[] DetachDatabase(Slot slot, ushort count)
        {
            // The factory holds the slot so that each channel can be built from its index alone in
            // the projection below.
            ChannelFactory properties = new ChannelFactory();
            properties.slot = slot;

            PriroraAssert.Assert(properties.slot != null, "slot != null");

            // Channel indices are one-based: a count of 4 gives indices 1, 2, 3 and 4. A count of
            // zero gives an empty array.
            VectorInvoker[] returnValue = Enumerable.Range(1, count).Select(properties.CreateChannel).ToArray();

            // The result must hold exactly count non-null drivers, one per channel on the card.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");

            return returnValue;
        } // end method

        #endregion

        #region Properties

        /// <see cref="DeviceDriver{TEnum}.NameParameter"/>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The name parameter must exist on every output channel; a null here is treated as
                // a broken device definition.
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(
                    AnalogueOutputParameterId.OutputChannelName);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <see cref="DeviceDriver{TEnum}.LabelParameter"/>
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                // As with the name, every output channel is expected to carry a label parameter.
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(
                    AnalogueOutputParameterId.OutputChannelLabel);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <summary>
        /// <see cref="IVerboseTraceable.Trace"/>
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return ClassDebugStatic; }
        }
        #endregion

        /// <summary>
        /// Captures the slot for the index-to-channel projection used by the factory method.
        /// </summary>
        private sealed class ChannelFactory
        {
            internal VectorInvoker CreateChannel(int i)
            {
                return new VectorInvoker(slot, i);
            }

            public Slot slot;
        }
    } // end class
} // end namespace
