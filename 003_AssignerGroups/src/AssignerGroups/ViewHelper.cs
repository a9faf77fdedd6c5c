/*
 * Turns LED press events into function-group swaps. Prepare stores the args that Display checks,
 * and on invalid output it forces the state to released; until a valid Prepare has run, Display
 * does nothing. Display passes on only LED events. Only a change of state triggers work: a press
 * swaps this control's own FunctionGroupSwapper, and a release goes to the shared LED-driven
 * swapper.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
	internal class ViewHelper : AssignerControl
	{
		/// <summary>
		/// Null means no state yet, so the first update acts even for a release, and OrderMethod
		/// reads it as false.
		/// </summary>
		private bool? _select = null;
		private readonly FunctionGroupSwapper _swapper;
		private readonly LedDrivenGroupSwapper _ledDrivenSwapper;
		private PrepareEventArgs _eventArgs;

		public ViewHelper(string name, AssignerRegularity regularity, int regular, int index, LedDrivenGroupSwapper ledDrivenGroupSwapper)
			: base (name, regularity, regular, index)
		{
			_swapper = new FunctionGroupSwapper();
			_ledDrivenSwapper = ledDrivenGroupSwapper;
		}

		public bool OrderMethod
		{
			get { return _select??false; }
		}

		public FunctionGroupSwapper FunctionGroupSwapper
		{
			get
			{
				return _swapper;
			}
		}

		public override void Display(ValueEventArgs e)
		{
			if (_eventArgs is PrepareEventArgs && ((PrepareEventArgs)_eventArgs).OutputValid == OutputValidity.Valid)
			{
				if (e is LedValueEventArgs)
				{
					UpdateLedState(((LedValueEventArgs)e).LedStatus == LedStatus.Pressed);
				}
			}
		}

		public override void Prepare(PrepareEventArgs e)
		{
			_eventArgs = e;

			if (_eventArgs.OutputValid != OutputValidity.Valid)
			{
				UpdateLedState(false);
			}
		}

		private void UpdateLedState(bool ledPressed)
		{
			// only update commands if value has changed
			if (!_select.HasValue || _select.Value != ledPressed)
			{
				_select = ledPressed;

				if (ledPressed)
				{
					FunctionGroupSwapper.Swap();
				}
				else
				{
					HandleLedSwitchOff();
				}
			}
		}

		private void HandleLedSwitchOff()
		{
			_ledDrivenSwapper.HandleLedSwitchOff();
		}
	}
}
