namespace PRIRORA.TalbeVik.InputActionLib {
    using System;

    using NetworkTypes;
    using NetworkTypes.InputActionLib;
    using NetworkTypes.TimecodeLib;

    /// <summary>
    /// This class represents an Input Action for a Timecode event.
    /// </summary>
    public class TimecodeInputAction : InputAction {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimecodeInputAction" /> class.
        /// </summary>
        /// <param name="uid">The <see cref="HwMap.UniqueId">UID</see> of the Input action.</param>
        /// <param name="timecode">The Timecode.</param>
        /// <param name="fireHandler">The fire handler.</param>
        /// <param name="enabled">if set to <c>true</c> [the action is enabled].</param>
        /// <param name="oneShot">if set to <c>true</c> [one shot].</param>
        public TimecodeInputAction(int uid, Timecode timecode, FireHandler fireHandler, bool enabled, bool oneShot)
            : base(uid, timecode, fireHandler, enabled, oneShot) {
        }

        /// <inheritdoc />
        public override InputActionEventArgs Settings {
            get { return new TimecodeInputActionEventArgs(this.Data as Timecode, this.Armed, this.OneShot, this.HasFired); }
        }

        /// <inheritdoc />
        public override bool ShouldFire(IInputActionData inputData) {
            // Unlike the other actions there is no type check here, so a null inputData throws.
            return inputData.Equals(this.Data);
        }
    }
}
