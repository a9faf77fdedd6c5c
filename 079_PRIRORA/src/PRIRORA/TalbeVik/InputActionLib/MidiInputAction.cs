namespace PRIRORA.TalbeVik.InputActionLib {
    using NetworkTypes;
    using NetworkTypes.InputActionLib;
    using NetworkTypes.MidiLib;

    /// <summary>
    /// This class represents an Input Action for a Midi event.
    /// </summary>
    public class MidiInputAction : InputAction {
        /// <summary>
        /// When set, a message matches on its content, whatever its channel.
        /// </summary>
        private bool respondToAllChannels;

        private int? originatingPortUid;

        /// <summary>
        /// Initializes a new instance of the <see cref="MidiInputAction" /> class.
        /// </summary>
        /// <param name="uid">The <see cref="HwMap.UniqueId">UID</see> of the Input action.</param>
        /// <param name="midiMessage">The Midi message.</param>
        /// <param name="fireHandler">The fire handler.</param>
        /// <param name="enabled">if set to <c>true</c> [the action is enabled].</param>
        /// <param name="oneShot">if set to <c>true</c> [one shot].</param>
        /// <param name="respondToAllChannels">
        ///   <c>true</c> if the action should respond to data from any channel.
        /// </param>
        public MidiInputAction(
            int uid,
            MidiMessage midiMessage,
            FireHandler fireHandler,
            bool enabled,
            bool oneShot,
            bool respondToAllChannels)
            : base(uid, midiMessage, fireHandler, enabled, oneShot) {
            this.respondToAllChannels = respondToAllChannels;
        }

        /// <summary>
        /// Gets or sets the originating port UID.
        /// </summary>
        /// <value>
        /// The originating port UID.
        /// </value>
        public int? OriginatingPortUid {
            get {
                return this.originatingPortUid;
            }

            set {
                this.originatingPortUid = value;
            }
        }

        /// <inheritdoc />
        public override InputActionEventArgs Settings {
            get {
                return new MidiInputActionEventArgs(
                    this.Data as MidiMessage,
                    this.Armed,
                    this.OneShot,
                    this.HasFired,
                    this.respondToAllChannels);
            }
        }

        /// <inheritdoc />
        public override bool ShouldFire(IInputActionData inputData) {
            // If the input is not a MIDI message this falls through to the exact check, which also
            // rejects it.
            if (this.respondToAllChannels) {
                var message = inputData as MidiMessage;

                if (message != null) {
                    return message.SameMessageAnyChannel(this.Data as MidiMessage);
                }
            }

            // Exact match, channel included.
            return (inputData as MidiMessage) != null && inputData.CompareTo(this.Data) == 0;
        }
    }
}
