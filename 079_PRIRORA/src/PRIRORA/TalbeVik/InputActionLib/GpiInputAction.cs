namespace PRIRORA.TalbeVik.InputActionLib {
    using NetworkTypes;
    using NetworkTypes.GpioLib;
    using NetworkTypes.InputActionLib;

    /// <summary>
    /// This class represents an Input Action for a GPI.
    /// </summary>
    public class GpiInputAction : InputAction {
        /// <summary>
        /// Only stored and returned here; this class never reads it while matching.
        /// </summary>
        private int? originatingPortUid;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpiInputAction" /> class. This can contain one or more Gpi's
        /// </summary>
        /// <param name="uid">The <see cref="HwMap.UniqueId">UID</see> of the Input action.</param>
        /// <param name="gpiCollection">A collection of Gpi's</param>
        /// <param name="fireHandler">The fire handler.</param>
        /// <param name="enabled">if set to <c>true</c> [the action is enabled].</param>
        /// <param name="oneShot">if set to <c>true</c> [one shot].</param>
        public GpiInputAction(int uid, GpiCollection gpiCollection, FireHandler fireHandler, bool enabled, bool oneShot)
            : base(uid, gpiCollection, fireHandler, enabled, oneShot) {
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
            // A new args object is built on each read, so it holds the state at that moment.
            get { return new GpioInputActionEventArgs(this.Data as GpiCollection, this.Armed, this.OneShot, this.HasFired); }
        }

        /// <inheritdoc />
        public override bool ShouldFire(IInputActionData inputData) {
            var gpiCollection = inputData as GpiCollection;

            // Fires if any GPI in the incoming collection is one this action holds, not only on an
            // exact match.
            return gpiCollection != null && ((GpiCollection)this.Data).ContainsAnyOfThese(gpiCollection);
        }
    }
}
