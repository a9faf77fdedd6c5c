namespace PRIRORA.GUIUtils
{
	using NetworkTypes;
	using System.Windows;
	using System.Windows.Interactivity;

	/// <summary>
	/// Encapsulates behaviour for showing a window or panel when a trigger-control is visible and checked.
	/// </summary>
	public class TriggerContext : UIElement
	{
		private FrameworkElement target;
		private FrameworkElement invokerElement;
		private TriggerCollection triggers;

		/// <summary>
		/// Initializes a new instance of the <see cref="TriggerContext"/> class.
		/// </summary>
		public TriggerContext()
		{
			// Assigning through the property attaches the new collection to this context.
			Triggers = new TriggerCollection();
		}

		/// <summary>
		/// Gets or sets the target control which is shown when the trigger is active.
		/// </summary>
		public FrameworkElement Target
		{
			get { return target; }
			internal set
			{
				// Assigning the same target again is a no-op, so its handler is not added twice.
				if (ReferenceEquals(target, value))
				{
					return;
				}

				FrameworkElement oldTarget = target;

				if (oldTarget != null)
				{
					oldTarget.IsVisibleChanged -= Target_IsVisibleChanged;
				}

				target = value;

				if (target != null)
				{
					target.IsVisibleChanged += Target_IsVisibleChanged;

					// Indicate that this window/panel is to be created on-demand
					target.Visibility = Visibility.Collapsed;
				}

				HandleTargetChanged(oldTarget);
			}
		}

		/// <summary>
		/// Handles the target changed.
		/// </summary>
		/// <param name="oldTarget">The old target.</param>
		protected virtual void HandleTargetChanged(FrameworkElement oldTarget)
		{
		}

		/// <summary>
		/// Gets or sets the collection of triggers which determine when the target control is shown/hidden.
		/// </summary>
		/// <remarks>If more than one toggle button trigger is in the list then exactly one must be checked by default.</remarks>
		public TriggerCollection Triggers
		{
			get { return triggers; }
			set
			{
				// The old collection is detached before it is replaced. Otherwise its triggers
				// would stay bound to this element and could not attach elsewhere.
				if (triggers != null)
				{
					triggers.Detach();
				}

				triggers = value;

				if (triggers != null)
				{
					triggers.Attach(this);
				}
			}
		}

		/// <summary>
		/// Gets the element which invoked the target to display, or null.
		/// </summary>
		protected FrameworkElement InvokerElement
		{
			get { return invokerElement; }
			private set
			{
				if (ReferenceEquals(invokerElement, value))
				{
					return;
				}

				FrameworkElement oldInvoker = invokerElement;

				// The old invoker is unchecked and unhooked. Only the current invoker is listened
				// to for enabled changes, and only it stays checked.
				if (invokerElement != null)
				{
					ICheckable checkableControl = invokerElement as ICheckable;

					if (checkableControl != null)
					{
						checkableControl.Checked = false;
					}

					invokerElement.IsEnabledChanged -= InvokerElement_IsEnabledChanged;
				}

				invokerElement = value;

				if (invokerElement != null)
				{
					invokerElement.IsEnabledChanged += InvokerElement_IsEnabledChanged;
				}

				HandleInvokerElementChanged(oldInvoker);
			}
		}

		/// <summary>
		/// Handles the invoker element changed.
		/// </summary>
		/// <param name="oldInvokerElement">The old invoker element.</param>
		protected virtual void HandleInvokerElementChanged(FrameworkElement oldInvokerElement)
		{
		}

		/// <summary>
		/// Toggles the state of the trigger.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		public void ToggleDisplayState(FrameworkElement invoker)
		{
			bool start;
			ICheckable checkableControl = invoker as ICheckable;

			// If invoked via ICheckable control, use its state, otherwise toggle the display state
			if (checkableControl != null)
			{
				// A checkable invoker flips its own state, and the display follows the new checked
				// value.
				checkableControl.Checked = !checkableControl.Checked;
				start = checkableControl.Checked;
			}
			else
			{
				// Without a checkable invoker, the display starts only when a target exists and is
				// not visible. With no target it always ends.
				start = Target != null && !Target.IsVisible;
			}

			if (start)
			{
				InvokerElement = invoker;
			}
			else
			{
				EndDisplay();
			}
		}
		/// <summary>
		/// Ends display.
		/// </summary>
		public void EndDisplay()
		{
			InvokerElement = null;
		}

		/// <summary>
		/// Test the invoker so that we never have an invoker which is disabled.
		/// </summary>
		/// <remarks>If invoker and/or target controls become set independently, it is possible to create instance where this is not true.</remarks>
		protected void ValidateDisplayState()
		{
			var displayInvoker = InvokerElement;

			// Turn off the display state if the display invoker control is no longer present or valid.
			if (displayInvoker == null || !displayInvoker.IsEnabled)
			{
				EndDisplay();
			}
		}

		private void InvokerElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			ValidateDisplayState();
		}

		private void Target_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			var target = this.Target;

			// Hiding the target, by any means, ends the display and unchecks the invoker.
			if (target != null && !target.IsVisible)
			{
				EndDisplay();
			}
		}

	}
}
