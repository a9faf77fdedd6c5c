/*
 * Extends the int-list view model to track the regularity that arrives with list values.
 * HandlePrepare stores the prepare args so that HandleDisplay can check output validity, and an
 * invalid output forces Indeterminate. A regularity-carrying value updates the regularity unless
 * the output is invalid. A plain int-list value resets it to Indeterminate. Other value types are
 * ignored entirely.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class RegularityIntListViewModel : IntListViewModel
    {
        #region Properties

        public AssignerRegularity IntListRegularity
        {
            get
            {
                return _intListRegularity;
            }

            private set
            {
                if (_intListRegularity != value)
                {
                    _intListRegularity = value;
                    OnPropertyChanged("IntListRegularity");
                }
            }
        }

        #endregion

        #region Overrides

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // HandleDisplay reads this field without a null check, so a prepare must arrive before
            // any regularity value is displayed.
            _prepareEventArgs = prepareEventArgs;
            if (prepareEventArgs.OutputValid == OutputValidity.Invalid)
                IntListRegularity = AssignerRegularity.Indeterminate;

            // The base class handles the prepare after the regularity has been adjusted.
            base.HandlePrepare(prepareEventArgs);
        }

        protected override void HandleDisplay(ValueEventArgs args)
        {
            if (args is RegularityIntListValueEventArgs)
            {
                // While the output is invalid, the Indeterminate set during prepare is kept and
                // the received regularity is discarded.
                if (_prepareEventArgs.OutputValid != OutputValidity.Invalid)
                {
                    IntListRegularity = ((RegularityIntListValueEventArgs)args).RepresentedRegularityValue;
                }
                // The list values reach the base class even when the output is invalid; only the
                // regularity update is skipped.
                base.HandleDisplay(args);
            }
            else if (args is IntListValueEventArgs)
            {
                // We no longer know what regularity we have, because we've been handed an intList message without the regularity attached.
                // assume indeterminate regularity.
                IntListRegularity = AssignerRegularity.Indeterminate;
                base.HandleDisplay(args);
            }

            // Argument types matching neither branch are not passed to the base class.
            return;
        }

        #endregion

        #region Private members

        private AssignerRegularity _intListRegularity;
        private PrepareEventArgs _prepareEventArgs;

        #endregion
    }
}
