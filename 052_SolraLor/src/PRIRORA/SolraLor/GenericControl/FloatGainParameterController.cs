namespace PRIRORA.SolraLor.GenericControl
{
	using GenericControl.GenericFunctions;
	using GenericFunctionLib;
	using Parameters;
	using PRIRORA.UtilsLib;

	/// <summary>A <see cref="ParameterController{float}" /> for controlling gain (float).</summary>
	public class FloatGainParameterController: ParameterController<float>
	{
		/// <summary>
		/// Lockout length added to EnvironmentEx.TickCount64; for example, a function input ending
		/// at tick 5000 blocks remote gain changes until tick 6000.
		/// </summary>
		private const uint RemoteGainLockoutTicks = 1000;
		private readonly FloatGainParameterControlRealGenericFunction function;
		/// <summary>
		/// Null means no lockout has been started yet, so RemoteGainChangesAreLockedOut is false.
		/// </summary>
		private System.Nullable<ulong> remoteGainLockoutEnd;
		private bool isApplyingGainRange;

		/// <summary>CTOR.</summary>
		/// <param name="function">The function whose settings we control.</param>
		public FloatGainParameterController(FloatGainParameterControlRealGenericFunction function): base(function)
		{
			PriroraAssert.Assert(function != null);
			this.function = function;
		}

		/// <summary>True while remote gain changes are locked out after the function stopped driving the parameter.</summary>
		public bool RemoteGainChangesAreLockedOut => remoteGainLockoutEnd.HasValue && remoteGainLockoutEnd.Value > EnvironmentEx.TickCount64;

		internal bool IsApplyingGainRange
		{
			set
			{
				// Skips repeated values so the parameter hears only real transitions and a value
				// it reports back is not echoed to it again.
				if (isApplyingGainRange == value)
				{
					return;
				}
				isApplyingGainRange = value;
				if (Parameter is FloatGainParameter)
				(Parameter as FloatGainParameter).ReportControllerIsApplyingGainRange(value);
			}
			get => isApplyingGainRange;
		}

		/// <summary>Attaches to the given <see cref="Parameter" /> and listens for the parameter applying its gain range.</summary>
		/// <param name="attachingParameter">The <see cref="Parameter" /> to attach to.</param>
		/// <returns>The result of the base attach.</returns>
		public override bool BeginAttaching(Parameter attachingParameter)
		{
			var o = base.BeginAttaching(attachingParameter);
			// Subscribes only for FloatGainParameter; other parameter types never report gain
			// range application.
			if (Parameter is FloatGainParameter)
			{
				(Parameter as FloatGainParameter).ControllerIsApplyingGainRange += HandleControllerIsApplyingGainRange;
			}
			return o;
		}

		private void HandleControllerIsApplyingGainRange(object sender, IsApplyingGainRangeEventArgs e)
		{
			if (e != null)
			{
				IsApplyingGainRange = e.IsApplyingGainRange;
			}
		}

		/// <summary>Invoked when the attached <see cref="Parameter"/> has changed.</summary>
		protected override void HandleParameterChanged()
		{
			base.HandleParameterChanged();
			UpdateGainRange();
		}

		private void UpdateGainRange()
		{
			// Flag set for the whole update so MayEnterInputProcessingMode can hold back input
			// caused by the range change; finally clears it even if the assignment throws.
			IsApplyingGainRange = true;
			try
			{
				var o = Parameter as FloatGainParameter;
				if (o == null)
				{
					function.GainRange = null;
					// A non-gain parameter is an error, but no parameter at all is allowed and
					// just clears the range.
					PriroraAssert.Assert(Parameter == null, $"{GetType()} expects to control {typeof(FloatGainParameter)}");
				}
				else
				{
					function.GainRange = o.Range;
				}
			}
			finally
			{
				IsApplyingGainRange = false;
			}
		}

		private void LockOutRemoteGainChanges()
		{
			remoteGainLockoutEnd = EnvironmentEx.TickCount64 + RemoteGainLockoutTicks;
		}

		protected override bool MayEnterInputProcessingMode(InputProcessingMode inputProcessingMode)
		{
			switch (inputProcessingMode)
			{
			case InputProcessingMode.FromParameter:
				// A recent local adjustment wins over remote values until the lockout expires.
				if (RemoteGainChangesAreLockedOut)
				{
					return false;
				}
				if (IsApplyingGainRange)
				{
					var o = GenericFunction.GenericStorage as SnapshotStorageGenericStorage;
					// While a range is being applied, a snapshot storage preparing to fire on this
					// thread must not be overwritten from the parameter.
					if (o != null && o.IsPreparedForFireOnThisThread)
					{
						return false;
					}
				}
				break;
			case InputProcessingMode.FromFunction:
				// Function input that comes from a range change is dropped unless this controller
				// drives the parameter.
				if (IsApplyingGainRange && !ControlsParameter)
				{
					return false;
				}
				break;
			}
			return base.MayEnterInputProcessingMode(inputProcessingMode);
		}

		/// <summary>Locks out remote gain changes for a short time after input from the function has ended.</summary>
		/// <param name="oldMode">The previous input processing mode.</param>
		protected override void HandleInputProcessingModeChanged(InputProcessingMode oldMode)
		{
			base.HandleInputProcessingModeChanged(oldMode);
			// When the parameter owns the state there is no local adjustment to protect, so no
			// lockout is started.
			if (ParameterOwnsState)
			{
				return;
			}
			// Only the switch from function input back to parameter input starts the lockout, and
			// not when that switch came from applying a range.
			if (oldMode == InputProcessingMode.FromFunction && InputProcessingMode == InputProcessingMode.FromParameter && !IsApplyingGainRange)
			{
				LockOutRemoteGainChanges();
			}
		}
	}
}
