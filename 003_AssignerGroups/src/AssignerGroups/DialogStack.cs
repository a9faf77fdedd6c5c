using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
    /// <summary>Assigner element that swaps function groups following an LED value.
    /// </summary>
    internal class DialogStack : AssignerControl
    {
        /// <summary>Most recent computed value of output, true for requesting mark pressed.
        /// </summary>
        private bool? containerInitialized;

        /// <summary>Membership object allowing use of LED and icon functions.
        /// </summary>
        private readonly FunctionGroupSwapper propStoreToken;
        /// <summary>
        /// Supplied by the caller and used only to switch the LEDs off.
        /// </summary>
        private readonly LedDrivenGroupSwapper variableAvailable;
        /// <summary>
        /// Arguments from the latest Prepare; Display ignores LED values until the first Prepare
        /// has stored them.
        /// </summary>
        private PrepareEventArgs containerEnabled;

        /// <summary>Initializes a new instance of the <see cref="DialogStack"/> class.
        /// </summary>
        /// <param name="parentTimer">The element name.
        /// </param>
        /// <param name="categoryMap">The regularity passed to the base element.
        /// </param>
        /// <param name="parentCategory">Passed to the base element.
        /// </param>
        /// <param name="optionsList">Passed to the base element.
        /// </param>
        /// <param name="messageCollection">The swapper used to switch the LEDs off.
        /// </param>
        public DialogStack(string parentTimer, AssignerRegularity categoryMap, int parentCategory, int optionsList, LedDrivenGroupSwapper messageCollection)
            : base(parentTimer, categoryMap, parentCategory, optionsList)
        {
            this.propStoreToken = new FunctionGroupSwapper();
            this.variableAvailable = messageCollection;
        }

        /// <summary>Gets the most recent output value; false until one has been computed.
        /// </summary>
        public bool ClearTreeNode
            => this.containerInitialized.GetValueOrDefault();

        /// <summary>Gets the FunctionGroupSwapper to use for assigning the LED and icons.
        /// </summary>
        public FunctionGroupSwapper FunctionGroupSwapper
        {
            get
            {
                return this.propStoreToken;
            }
        }

        /// <summary>Updates the output from the LED value while the output is valid.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            var curveService = this.containerEnabled;
            // A null value, before any Prepare, compares unequal to Valid, so the value is
            // ignored.
            if (curveService?.OutputValid == OutputValidity.Valid
            )
            {
                var ledStatus = e as LedValueEventArgs;
                // Non-LED value events are ignored.
                if (ledStatus is object)
                {
                    this.SelectMemory(ledStatus.LedStatus == LedStatus.On);
                }
            }
        }

        /// <summary>Prepare to service this time step.
        /// </summary>
        /// <param name="e">The event arguments supplied by the visit.
        /// </param>
        public override void Prepare(PrepareEventArgs e)
        {
            this.containerEnabled = e;
            // An invalid output forces the off state, which switches the LEDs off if the last
            // value was on or unset.
            if (this.containerEnabled.OutputValid != OutputValidity.Valid
            )
            {
                this.SelectMemory(false);
            }
        }

        /// <summary>Records the new output value; when it changes, swaps the groups or switches the LEDs off.
        /// </summary>
        /// <param name="parentTimer">The new output value.
        /// </param>
        private void SelectMemory(bool parentTimer)
        {
            // Acts only on a change. The first value always acts, so an initial false still
            // switches the LEDs off once.
            if (this.containerInitialized.HasValue is false
             || this.containerInitialized.Value != parentTimer
            )
            {
                // Stored before acting, so a repeat call that arrives during the swap or
                // switch-off is treated as no change.
                this.containerInitialized = parentTimer;
                if (parentTimer
                )
                    this.FunctionGroupSwapper.Swap();
                else
                    this.AllocateStream();
            }
        }

        /// <summary>Set the LEDs and icon to off.
        /// </summary>
        private void AllocateStream()
        {
            this.variableAvailable.HandleLedSwitchOff();
        }
    }
}
