/*
 * Builds the GPI channel arrays for a slot from an I/O family profile. The caller sets InputCount
 * and OutputCount, then BuildDeviceIO chooses input or output channels by the profile's IoStyle
 * and creates that many. The provider given to the constructor supplies the range builder and is
 * released on Dispose.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace DanteStageBox.Driver
{
    sealed class StageBoxDeviceIOBuilder : DeviceIOBuilder
    {
        #region Fields
        private ParameterRangeBuilderProvider rangeBuilderProvider;

        /// <summary>
        /// Both counts start at 0, so until they are set BuildDeviceIO returns an empty array for
        /// that direction.
        /// </summary>
        private ushort inputCount;

        private ushort outputCount;
        #endregion //Fields

        #region Constructors
        public StageBoxDeviceIOBuilder(ParameterRangeBuilderProvider rangeBuilderProvider)
        {
            this.rangeBuilderProvider = rangeBuilderProvider;
        }
        #endregion //Constructors

        #region Properties
        public ushort InputCount
        {
            get
            {
                return inputCount;
            }
            set
            {
                inputCount = value;
            }
        }
        public ushort OutputCount
        {
            get
            {
                return outputCount;
            }
            set
            {
                outputCount = value;
            }
        }
        #endregion //Properties

        #region Methods
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            switch (ioFamilyProfile.IoStyle)
            {
                // This is the zero value of IoStyle, and it can be neither Input nor Output, since
                // duplicate case labels would not compile; an unset style is therefore rejected.
                case default(IoStyle):
                    throw new ArgumentException();
                case IoStyle.Input:
                    return GpiInputDeviceIO.Create(rangeBuilderProvider, ioFamilyProfile.Slot, InputCount).ToArray<DeviceIO>();
                case IoStyle.Output:
                    return GpiOutputDeviceIO.Create(rangeBuilderProvider, ioFamilyProfile.Slot, OutputCount).ToArray<DeviceIO>();
                default:
                    throw new ArgumentOutOfRangeException(); //Shouldn't get here.
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Once disposed the provider is null, so BuildDeviceIO must be called before
                    // Dispose; base.Dispose in the finally block still runs if this block throws.
                    rangeBuilderProvider = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion //Methods
    }
}
