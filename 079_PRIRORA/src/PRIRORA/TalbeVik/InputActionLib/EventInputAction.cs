namespace PRIRORA.TalbeVik.InputActionLib {
    using System;

    using NetworkTypes;
    using NetworkTypes.EventLib;
    using NetworkTypes.InputActionLib;

    /// <summary>
    /// This class represents an Input Action for an event.
    /// </summary>
    public class EventInputAction : InputAction {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventInputAction" /> class.
        /// </summary>
        /// <param name="uid">The <see cref="HwMap.UniqueId">UID</see> of the Input action.</param>
        /// <param name="data">The event Info.</param>
        /// <param name="fireHandler">The fire handler.</param>
        /// <param name="armed">if set to <c>true</c> [action armed].</param>
        /// <param name="oneShot">if set to <c>true</c> [one shot].</param>
        public EventInputAction(int uid, EventInfo data, FireHandler fireHandler, bool armed, bool oneShot)
            : base(uid, data, fireHandler, armed, oneShot) {
        }

        /// <inheritdoc />
        public override InputActionEventArgs Settings {
            // A new args object is built on each read, so it holds the state at that moment.
            get { return new EventInputActionEventArgs(this.Data as EventInfo, this.Armed, this.OneShot, this.HasFired); }
        }

        /// <inheritdoc />
        public override bool ShouldFire(IInputActionData inputData) {
            // The type check turns away input of another kind before CompareTo is called.
            return (inputData as EventInfo) != null && inputData.CompareTo(this.Data) == 0;
        }
    }
}
