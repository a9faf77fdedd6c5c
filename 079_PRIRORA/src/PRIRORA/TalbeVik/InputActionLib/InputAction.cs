namespace PRIRORA.TalbeVik.InputActionLib {
    using System;

    using NetworkTypes.InputActionLib;

    /// <summary>
    /// Base class for all Input Actions.
    /// </summary>
    /// <seealso cref="NetworkTypes.InputActionLib.InputActionEventArgs" />
    public abstract class InputAction : ActionBase<InputActionEventArgs> {
        private readonly IInputActionData inputActionData;

        private readonly FireHandler fireHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputAction" /> class.
        /// </summary>
        /// <param name="uid">The <see cref="HwMap.UniqueId">UID</see> of the Input action.</param>
        /// <param name="data">The data.</param>
        /// <param name="fireHandler">The fire handler.</param>
        /// <param name="armed">
        ///   <c>true</c> if this Input Action is enabled and can be triggered.
        /// </param>
        /// <param name="oneShot">
        ///   <c>true</c> if Input Action will be disabled when triggered.
        /// </param>
        protected internal InputAction(int uid, IInputActionData data, FireHandler fireHandler, bool armed, bool oneShot)
            : base(uid, armed, oneShot) {
            // Data must not be null, since ShouldFire and SortOn rely on it; a null fire handler
            // is allowed.
            this.inputActionData = data ?? throw new ArgumentNullException("data");
            this.fireHandler = fireHandler;
        }

        /// <summary>
        /// Gets the data this action responds to.
        /// </summary>
        public IInputActionData Data {
            get {
                return this.inputActionData;
            }
        }

        /// <summary>
        /// Determines whether this action should fire based on the supplied data.
        /// </summary>
        /// <param name="inputData">The data used to determine whether this action should fire or not.</param>
        public abstract bool ShouldFire(IInputActionData inputData);

        /// <summary>
        /// Fires this Input Action.
        /// </summary>
        public void Fire(InputDataEventArgs input) {
            // A disarmed action does nothing, so HasFired stays as it was.
            if (!this.Armed) {
                return;
            }

            // The handler runs before disarming, so a handler that reads Armed still sees true; an
            // exception here leaves the action armed and not marked as fired.
            this.fireHandler?.Invoke(this, input);

            if (this.OneShot) {
                this.Armed = false;
            }

            this.HasFired = true;
        }

        /// <summary>
        /// Gets the fire handler.
        /// </summary>
        public FireHandler GetFireHandler() {
            return this.fireHandler;
        }

        /// <summary>
        /// Returns debug representation of this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString() {
            return base.ToString() + " Armed:" + this.Armed + " OneShot:" + this.OneShot + " Fired:" + this.HasFired + " Data:" + this.inputActionData;
        }

        #region Implementation of ICBindable

        /// <summary>
        /// Returns an object containing the data this object is sorted on
        /// </summary>
        /// <value>The sort on.</value>
        public sealed override IComparable SortOn {
            // Actions sort by the data they respond to.
            get { return this.Data; }
        }

        #endregion

        public delegate void FireHandler(object o, InputDataEventArgs e);
    }
}
