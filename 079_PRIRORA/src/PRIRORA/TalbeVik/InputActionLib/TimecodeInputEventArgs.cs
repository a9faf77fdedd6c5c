namespace PRIRORA.TalbeVik.InputActionLib {
    using System;

    using NetworkTypes;
    using NetworkTypes.InputActionLib;
    using NetworkTypes.TimecodeLib;

    /// <summary>
    /// Event arguments for a Timecode input.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public sealed class TimecodeInputEventArgs : InputDataEventArgs {
        private readonly Timecode timecode;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimecodeInputEventArgs" /> class.
        /// </summary>
        /// <param name="timecode">The Timecode.</param>
        public TimecodeInputEventArgs(Timecode timecode) {
            // Null is not rejected here.
            this.timecode = timecode;
        }

        /// <summary>
        /// Gets the Timecode.
        /// </summary>
        public Timecode Timecode {
            get {
                return this.timecode;
            }
        }

        /// <inheritdoc />
        public override IInputActionData Data {
            get { return this.timecode; }
        }
    }
}
