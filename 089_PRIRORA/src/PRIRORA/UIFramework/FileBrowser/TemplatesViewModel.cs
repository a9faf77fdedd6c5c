using System;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Sorter.FileBrowser;
using PRIRORA.UtilsLib.Interfaces;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     View-Model to modify 'templates' mode settings.
	/// </summary>
	/// <inheritdoc cref="ViewModel" />
	public class TemplatesViewModel : ViewModel
	{
		#region State Fields

		// Mode state
		/// <inheritdoc cref="LoadSystemTemplatesModeAvailable" />
		private bool _loadSystemTemplatesModeAvailable;

		/// <inheritdoc cref="LoadUserTemplatesModeAvailable" />
		private bool _loadUserTemplatesModeAvailable;

		/// <inheritdoc cref="ManageUserTemplatesModeAvailable" />
		private bool _manageUserTemplatesModeAvailable;

		// What templates browsing mode is currently being displayed (none, system templates, user templates)
		private TemplatesMode _currentTemplatesMode;

		/// <inheritdoc cref="ManageUserTemplatesModeActive" />
		private bool _manageUserTemplatesModeActive;

		/// <inheritdoc cref="AnyTemplatesModeCommandsAllowed" />
		private bool _anyTemplatesModeCommandsAllowed;

		/// <inheritdoc cref="ManageUserTemplatesModeAuthorised" />
		private bool _manageUserTemplatesModeAuthorization;

		/// <inheritdoc cref="UserTemplatesModeVisible" />
		private bool _userTemplatesModeVisible;

		#endregion

		#region Attributes

		private readonly IFileSystemCommandHandler _commandHandler;

		#endregion

		#region Events

		/// <inheritdoc cref="LoadTemplatesModeActiveChanged" />
		private EventHandler _templatesModeChangedHandler;

		/// <inheritdoc cref="ManageTemplatesModeActiveChanged" />
		private EventHandler _activeChangedHandler;

		#endregion

		#region Attached Delegate Commands

		/// <inheritdoc cref="ShowSystemTemplatesCommand" />
		private ICommand _loadSystemTemplates;

		/// <inheritdoc cref="ShowUserTemplatesCommand" />
		private ICommand _loadUserTemplates;

		/// <inheritdoc cref="ManageUserTemplatesCommand" />
		private ICommand _manageUserTemplates;

		#endregion

		/// <param name="cmdHandler">Handler for the commands that update the model.</param>
		/// <param name="userTemplatesModeVisible">Value of <see cref="UserTemplatesModeVisible" /> on construction</param>
		public TemplatesViewModel(IFileSystemCommandHandler cmdHandler, bool userTemplatesModeVisible)
		{
			_commandHandler = cmdHandler;
			// Set before the commands and the first availability pass, since
			// UpdateModesAvailability reads it to decide whether user templates modes can be
			// offered.
			UserTemplatesModeVisible = userTemplatesModeVisible;
			ShowSystemTemplatesCommand = new SimpleCommand {ExecuteDelegate = ExecuteShowSystemTemplates};
			ShowUserTemplatesCommand = new SimpleCommand {ExecuteDelegate = ExecuteShowUserTemplates};
			ManageUserTemplatesCommand = new SimpleCommand {ExecuteDelegate = ExecuteManageUserTemplates};
			// Starts with all template commands allowed, which also computes the first
			// availability flags; before this call every mode reads as unavailable.
			SetAnyTemplatesModeCommandsAllowed(true);
		}

		#region Commands

		/// <summary>
		///     Command for initiating a switch to the system templates browsing mode.
		/// </summary>
		public ICommand ShowSystemTemplatesCommand
		{
			get => _loadSystemTemplates;
			private set => _loadSystemTemplates = value;
		}

		/// <summary>
		///     Command for initiating a switch to the user templates browsing mode.
		/// </summary>
		public ICommand ShowUserTemplatesCommand
		{
			get => _loadUserTemplates;
			private set => _loadUserTemplates = value;
		}

		/// <summary>
		///     Command for initiating a switch to the user templates management mode.
		/// </summary>
		public ICommand ManageUserTemplatesCommand
		{
			get => _manageUserTemplates;
			private set => _manageUserTemplates = value;
		}

		#endregion

		#region Global Mode Flags

		/// <summary>
		///     Whether any interaction with the mode is permitted.
		///     When false disables all controls relating to templates.
		/// </summary>
		public bool AnyTemplatesModeCommandsAllowed
		{
			get => _anyTemplatesModeCommandsAllowed;
			private set => _anyTemplatesModeCommandsAllowed = value;
		}

		/// <summary>
		///     Whether the client state permits entering templates management mode.
		///     If not, prevents selection of user templates management mode.
		/// </summary>
		/// <remarks>
		///     For dual pane mode only.
		/// </remarks>
		public bool ManageUserTemplatesModeAuthorised
		{
			get => _manageUserTemplatesModeAuthorization;
			private set => _manageUserTemplatesModeAuthorization = value;
		}

		/// <summary>
		///     Whether the user templates mode controls are shown in the interface.
		///     When false hides user templates mode options.
		/// </summary>
		public bool UserTemplatesModeVisible
		{
			get => _userTemplatesModeVisible;
			private set => _userTemplatesModeVisible = value;
		}

		private string SystemTemplatesDirPath { get; set; }

		#endregion

		#region Mode Activity Flags

		/// <summary>
		///     Whether the system template browsing mode is available.
		/// </summary>
		public bool LoadSystemTemplatesModeAvailable
		{
			get => _loadSystemTemplatesModeAvailable;
			private set
			{
				if (_loadSystemTemplatesModeAvailable == value)
				{
					return;
				}

				_loadSystemTemplatesModeAvailable = value;
				OnPropertyChanged(nameof(LoadSystemTemplatesModeAvailable));
			}
		}

		/// <summary>
		///     Whether the user templates browsing mode is available.
		/// </summary>
		public bool LoadUserTemplatesModeAvailable
		{
			get => _loadUserTemplatesModeAvailable;
			private set
			{
				if (_loadUserTemplatesModeAvailable == value)
				{
					return;
				}

				_loadUserTemplatesModeAvailable = value;
				OnPropertyChanged(nameof(LoadUserTemplatesModeAvailable));
			}
		}

		/// <summary>
		///     Whether the user templates management mode is available.
		/// </summary>
		public bool ManageUserTemplatesModeAvailable
		{
			get => _manageUserTemplatesModeAvailable;
			private set
			{
				if (_manageUserTemplatesModeAvailable == value)
				{
					return;
				}

				_manageUserTemplatesModeAvailable = value;
				OnPropertyChanged(nameof(ManageUserTemplatesModeAvailable));
			}
		}

		/// <summary>
		///     Whether the system template browsing mode is selected.
		/// </summary>
		public bool LoadSystemTemplatesModeActive => _currentTemplatesMode == TemplatesMode.SystemTemplates;

		/// <summary>
		///     Whether the user templates browsing mode is selected.
		/// </summary>
		public bool LoadUserTemplatesModeActive => _currentTemplatesMode == TemplatesMode.UserTemplates;

		/// <summary>
		///     Whether the user templates management mode is selected.
		/// </summary>
		public bool ManageUserTemplatesModeActive
		{
			get => _manageUserTemplatesModeActive;
			private set
			{
				if (_manageUserTemplatesModeActive == value)
				{
					return;
				}

				_manageUserTemplatesModeActive = value;
				RaiseManageTemplatesModeActiveChanged();
				OnPropertyChanged(nameof(ManageUserTemplatesModeActive));
			}
		}

		/// <summary>
		///     Checks if none of the templates modes are active.
		/// </summary>
		public bool NoTemplatesModeActive =>
			!LoadSystemTemplatesModeActive && !ManageUserTemplatesModeActive && !LoadUserTemplatesModeActive;

		#endregion

		#region Mode Update Methods

		/// <summary>
		///     Sets whether the system template browsing mode is active.
		/// </summary>
		/// <param name="on">The current state of the mode.</param>
		public void SetLoadSystemTemplatesModeOn(bool on)
		{
			// When the mode is not available the request is ignored, but availability is still
			// recomputed so the UI stays in step with the current flags.
			if (LoadSystemTemplatesModeAvailable)
			{
				SetTemplatesMode(on ? TemplatesMode.SystemTemplates : TemplatesMode.None);
				// The model is told even when the selected mode did not change, so repeated calls
				// reach the command handler each time.
				_commandHandler.SetSystemTemplatesMode(BrowserPaneType.Single, on);
			}

			UpdateModesAvailability();
		}


		/// <summary>
		///     Sets whether the user template browsing mode is active.
		/// </summary>
		/// <param name="on">The current state of the mode.</param>
		public void SetLoadUserTemplatesModeOn(bool on)
		{
			if (LoadUserTemplatesModeAvailable)
			{
				// System and user browsing share one mode value, so turning user templates on
				// replaces system templates, and turning it off clears either.
				SetTemplatesMode(on ? TemplatesMode.UserTemplates : TemplatesMode.None);
				_commandHandler.SetUserTemplatesMode(BrowserPaneType.Single, on);
			}

			UpdateModesAvailability();
		}

		/// <summary>
		///     Sets whether the user template management mode is active.
		/// </summary>
		/// <param name="on">The current state of the mode.</param>
		public void SetManageUserTemplatesModeOn(bool on)
		{
			// Management also needs the user templates controls to be visible, which is checked
			// here as well as in the availability flag.
			if (UserTemplatesModeVisible && ManageUserTemplatesModeAvailable)
			{
				// Management has its own flag rather than a TemplatesMode value, so it can be on
				// at the same time as user templates browsing.
				ManageUserTemplatesModeActive = on;
				_commandHandler.SetUserTemplatesMode(BrowserPaneType.Dual, on);
			}

			UpdateModesAvailability();
		}

		/// <summary>
		///     Sets the path corresponding to the 'templates' subdirectory in the 'system templates' filesystem.
		///     If 'templates' mode is active,
		///     turns it off to stop its content from being shown in the templates tree view meaning out of date items
		///     can't be added into existing projects, and projects can't be opened when the system template
		///     dir has been exchanged making templates mode unusable for the browser pane.
		///     Turns off templates management mode.
		/// </summary>
		/// <param name="path">The path to the 'system templates' directory.</param>
		public void UpdateSystemTemplatesDirPath(string path)
		{
			SystemTemplatesDirPath = path;

			// Only one of the two browsing modes can be active, so only one branch can apply;
			// management is checked on its own because it is tracked separately.
			if (LoadSystemTemplatesModeActive)
			{
				SetLoadSystemTemplatesModeOn(false);
			}
			else if (LoadUserTemplatesModeActive)
			{
				SetLoadUserTemplatesModeOn(false);
			}

			if (ManageUserTemplatesModeActive)
			{
				SetManageUserTemplatesModeOn(false);
			}
		}

		/// <summary>
		///     Sets whether the client grants permission to allow entering user templates management mode.
		///     Disables the managing user templates mode when permission is revoked.
		/// </summary>
		/// <param name="allowed">Whether granted/revoked.</param>
		public void SetManageUserTemplatesModeAuthorised(bool allowed)
		{
			// Management is switched off before the authorisation flag changes, because
			// SetManageUserTemplatesModeOn checks availability, and that depends on authorisation.
			if (ManageUserTemplatesModeActive)
			{
				SetManageUserTemplatesModeOn(false);
			}

			ManageUserTemplatesModeAuthorised = allowed;
			UpdateModesAvailability();
		}

		/// <summary>
		///     Sets whether templates mode commands are permitted.
		///     Run when the templates controls should be either shown, or hidden and disabled.
		/// </summary>
		/// <param name="allowed">Whether commands should be permitted.</param>
		public void SetAnyTemplatesModeCommandsAllowed(bool allowed)
		{
			AnyTemplatesModeCommandsAllowed = allowed;
			UpdateModesAvailability();
		}

		#endregion

		#region Internal Methods

		/// <param name="parameter">Required by commands</param>
		private void ToggleSystemTemplatesMode(object parameter)
		{
			SetLoadSystemTemplatesModeOn(!LoadSystemTemplatesModeActive);
		}

		/// <param name="parameter">Required by commands</param>
		private void ToggleUserTemplatesMode(object parameter)
		{
			SetLoadUserTemplatesModeOn(!LoadUserTemplatesModeActive);
		}

		/// <param name="parameter">Required by commands</param>
		private void ToggleManageUserTemplatesMode(object parameter)
		{
			SetManageUserTemplatesModeOn(!ManageUserTemplatesModeActive);
		}

		/// <summary>
		///     Updates the availability of the modes.
		/// </summary>
		private void UpdateModesAvailability()
		{
			// System templates and management exclude each other: each is unavailable while the
			// other is active. Switching one off makes the other available again.
			LoadSystemTemplatesModeAvailable = AnyTemplatesModeCommandsAllowed
			                                   && !ManageUserTemplatesModeActive;

			LoadUserTemplatesModeAvailable = AnyTemplatesModeCommandsAllowed
			                                 && UserTemplatesModeVisible;

			// All four conditions must hold; for example, revoked authorisation alone makes
			// management unavailable even with the controls visible.
			ManageUserTemplatesModeAvailable = UserTemplatesModeVisible
			                                   && AnyTemplatesModeCommandsAllowed
			                                   && ManageUserTemplatesModeAuthorised
			                                   && !LoadSystemTemplatesModeActive;
		}

		/// <summary>
		///     Raises <see cref="LoadTemplatesModeActiveChanged" />.
		/// </summary>
		private void RaiseLoadTemplatesModeActiveChanged()
		{
			// Copies the handler first, so a subscriber removed on another thread between the null
			// check and the call cannot cause a null reference.
			var tmp = _templatesModeChangedHandler;
			tmp?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		///     Raises <see cref="ManageTemplatesModeActiveChanged" />.
		/// </summary>
		private void RaiseManageTemplatesModeActiveChanged()
		{
			var tmp = _activeChangedHandler;
			tmp?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		///     Updates the selected system/user templates mode and raises the change event when it changes.
		/// </summary>
		/// <param name="mode">The templates mode</param>
		private void SetTemplatesMode(TemplatesMode mode)
		{
			// Events are raised only on a real change, so setting the same mode twice notifies
			// nobody.
			if (mode != _currentTemplatesMode)
			{
				_currentTemplatesMode = mode;
				// Both flags are derived from the one mode value, so both are notified whenever it
				// changes.
				OnPropertyChanged(nameof(LoadUserTemplatesModeActive));
				OnPropertyChanged(nameof(LoadSystemTemplatesModeActive));
				RaiseLoadTemplatesModeActiveChanged();
			}
		}

		#endregion

		#region Delegate Commands

		/// <param name="parameter">Required by commands</param>
		private void ExecuteShowSystemTemplates(object parameter)
		{
			ToggleSystemTemplatesMode(parameter);
		}

		/// <param name="parameter">Required by commands</param>
		private void ExecuteShowUserTemplates(object parameter)
		{
			ToggleUserTemplatesMode(parameter);
		}

		/// <param name="parameter">Required by commands</param>
		private void ExecuteManageUserTemplates(object parameter)
		{
			ToggleManageUserTemplatesMode(parameter);
		}

		#endregion

		#region Events

		/// <summary>
		///     Raised when the selected system/user templates browsing mode changes.
		/// </summary>
		public event EventHandler LoadTemplatesModeActiveChanged
		{
			add
			{
				// Lock-free subscribe: retries the combine until no other thread has replaced the
				// delegate between the read and the swap.
				EventHandler handler = _templatesModeChangedHandler;
				EventHandler comparand;
				do
				{
					comparand = handler;
					EventHandler newHandler = comparand + value;
					handler = System.Threading.Interlocked.CompareExchange(ref _templatesModeChangedHandler, newHandler, comparand);
				} while (handler != comparand);
			}
			remove
			{
				// Same compare-and-swap retry as add, so a concurrent add or remove is never lost.
				EventHandler handler = _templatesModeChangedHandler;
				EventHandler comparand;
				do
				{
					comparand = handler;
					EventHandler newHandler = comparand - value;
					handler = System.Threading.Interlocked.CompareExchange(ref _templatesModeChangedHandler, newHandler, comparand);
				} while (handler != comparand);
			}
		}


		/// <summary>
		///     Raised when the user templates management mode is switched on or off.
		/// </summary>
		public event EventHandler ManageTemplatesModeActiveChanged
		{
			add
			{
				EventHandler handler = _activeChangedHandler;
				EventHandler comparand;
				do
				{
					comparand = handler;
					EventHandler newHandler = comparand + value;
					handler = System.Threading.Interlocked.CompareExchange(ref _activeChangedHandler, newHandler, comparand);
				} while (handler != comparand);
			}
			remove
			{
				EventHandler handler = _activeChangedHandler;
				EventHandler comparand;
				do
				{
					comparand = handler;
					EventHandler newHandler = comparand - value;
					handler = System.Threading.Interlocked.CompareExchange(ref _activeChangedHandler, newHandler, comparand);
				} while (handler != comparand);
			}
		}

		#endregion

		private enum TemplatesMode
		{
			None,
			SystemTemplates,
			UserTemplates
		}
	}
}
