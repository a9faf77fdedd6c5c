using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.UIFramework.Assigner
{
	/// <summary>
	/// Exposes a real-valued control as integers, with the travel limits rounded to int.
	/// </summary>
	public class RealAsIntAssignerControlViewModel : AssignerControlViewModel
	{
		#region Properties

		/// <summary>
		/// Gets the current real value of the control as an integer.
		/// </summary>
		/// <value>The real value of the control.</value>
		public int RealAsIntValue
		{
			get { return _realValueAsInt; }
			private set
			{
				if (value == _realValueAsInt) return;
				_realValueAsInt = value;
				OnPropertyChanged("RealAsIntValue");
				// The property notification goes out before the event. For Min and Max the order
				// is the reverse: event first, then notification.
				OnRealAsIntValueChanged();
			}
		}

		/// <summary>
		/// Gets the minimum allowed value of this control.
		/// </summary>
		/// <value>The minimum allowed value.</value>
		public int Min
		{
			get { return _min; }
			private set
			{
				if (_min == value) return;
				_min = value;
				OnMinChanged();
				OnPropertyChanged("Min");
			}
		}

		/// <summary>
		/// Gets the maximum allowed value of this control.
		/// </summary>
		/// <value>The maximum allowed value.</value>
		public int Max
		{
			get { return _max; }
			private set
			{
				if (_max == value) return;
				_max = value;
				OnMaxChanged();
				OnPropertyChanged("Max");
			}
		}

		#endregion
		
		#region Overrides

		/// <summary>
		/// Handles the prepare.
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void HandlePrepare(PrepareEventArgs e)
		{
			var realArgs = e as RealPrepareEventArgs;
			if (realArgs != null)
			{
				// Convert.ToInt32 rounds to the nearest integer with halves going to even, so 2.5
				// becomes 2 and 3.5 becomes 4.
				Min = Convert.ToInt32(realArgs.TravelMin);
				Max = Convert.ToInt32(realArgs.TravelMax);
			}
		}

		/// <summary>
		/// Handles the display.
		/// </summary>
		/// <param name="e">The ValueEventArgs containing the new value(s).</param>
		protected override void HandleDisplay(ValueEventArgs e)
		{
			var args = e as RealValueEventArgs;
			if (args != null)
			{
				// The displayed value is taken as it arrives and is not clamped to Min or Max.
				RealAsIntValue = args.RealValueAsInt;
			}
		}
		#endregion

	    #region Event code

        public event System.EventHandler RealAsIntValueChanged;

        /// <summary>
        /// Raises the <see cref="E:RealAsIntValueChanged" /> event.
        /// </summary>
        protected virtual void OnRealAsIntValueChanged()
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot leave it null.
            System.EventHandler handler = RealAsIntValueChanged;
            if (handler != null)
                handler(this, System.EventArgs.Empty);
        }

        public event System.EventHandler MaxChanged;

        /// <summary>
        /// Raises the <see cref="E:MaxChanged" /> event.
        /// </summary>
        protected virtual void OnMaxChanged()
        {
            System.EventHandler handler = MaxChanged;
            if (handler != null)
                handler(this, System.EventArgs.Empty);
        }

        public event System.EventHandler MinChanged;

		/// <summary>
		/// Raises the <see cref="E:MinChanged" /> event.
		/// </summary>
		protected virtual void OnMinChanged()
		{
			System.EventHandler handler = MinChanged;
			if (handler != null)
				handler(this, System.EventArgs.Empty);
		}

	    #endregion

		#region Public methods

		/// <summary>
		/// No range check is made against Min or Max. Without an assigner control the request is
		/// dropped.
		/// </summary>
		public virtual void RequestSetValue(int newIntValue)
		{
            // some assignable controls are just placeholders silently offering functionality (OakAssigner)
		    if (EventAssignerControl == null)
		        return;
            EventAssignerControl.Send(new RealValueEventArgs(newIntValue));
		}
		#endregion

		#region Private members

		private int _realValueAsInt;
		private int _min;
		private int _max;

		#endregion
	}

}
