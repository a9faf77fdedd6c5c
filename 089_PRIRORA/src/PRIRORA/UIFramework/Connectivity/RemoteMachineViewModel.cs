/*
 * Builds a display model for one remote machine from its advertised data. The constructor wraps
 * each advertised command in a ConnectionCommandViewModel, copies the name, status and IP address,
 * and stores the menu command. Status, the commands-allowed flag and the command list raise change
 * notifications, while the name and IP address are fixed after construction. Equality compares
 * status, name and the command lists in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Connectivity;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Connectivity
{
	/// <summary>
	/// Represents the data specific to the allowable commands for a specific remote machine, as advertised from that
	/// particular host.
	/// </summary>
	public class RemoteMachineViewModel : ViewModel
	{
		public RemoteMachineViewModel(RemoteMachineData rmd, ICommand menuCommand)
		{
			m_commands = new List<ConnectionCommandViewModel>();
			foreach (var nextdata in rmd.Commands)
			{
				m_commands.Add(new ConnectionCommandViewModel() { CommandData = nextdata});
			}
            m_displayName = rmd.Name;
            StatusInfo = rmd.Statusinfo;
      
            if(ProcessUtil.IsInDevelopmentMode)
            {
                // In development mode the address is appended to the display name. This must
                // follow the assignment above because Name reads m_displayName, so a name "Lab"
                // with address string "X" becomes "Lab X".
                m_displayName = Name + " " + rmd.IpAddress;
            }
            m_ipAddress = rmd.IpAddress;
			MenuCommand = menuCommand;
			// Computed once from the initial command count; replacing Commands later leaves this
			// flag unchanged unless it is set directly.
			_commandsAllowed = m_commands.Count > 0;
		}

		public string Name
		{
			get { return m_displayName; }
		}

		public ICommand MenuCommand { get; private set; }

		public string StatusInfo
		{
			get { return _status; }
			set
			{
				if (_status != value)
				{
					_status = value;
					OnPropertyChanged(nameof(StatusInfo));
				}
			}
		}

		/// <summary>
		/// Gets or sets whether or not the menu is empty to control disabling of menu (toggling of enable attr).
		/// </summary>
		public bool CommandsAllowed
		{
			get { return _commandsAllowed; }
			set
			{
				if (value!= _commandsAllowed)
				{
					_commandsAllowed = value;
					OnPropertyChanged(nameof(CommandsAllowed));
				}
			}
		}

        public string IpAddressStr
		{
			get { return m_ipAddress; }
		}

		public List<ConnectionCommandViewModel> Commands
		{
			get { return m_commands; }
			set
			{
				m_commands = value;
				OnPropertyChanged(nameof(Commands));
			}
		}

		#region Object Overrides
		public override bool Equals(object other)
        {
            return Equals(other as RemoteMachineViewModel);
        }

		protected bool Equals(RemoteMachineViewModel other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(other, this))
				return true;
			if (other.GetType() != GetType())
				return false;

            // Command lists match only when they have equal length and equal visible names
            // pairwise in order; the IP address plays no part.
            return (other.StatusInfo.Equals(StatusInfo) && other.Name.Equals(Name) && Commands.SequenceEqual(other.Commands));
		}

		public override int GetHashCode()
        {
			return (StatusInfo.GetHashCode() * Name.GetHashCode());
        }

		public override string ToString()
		{
            return $"Name={Name} IP={IpAddressStr}";
		}
		#endregion



		#region Private Properties

		List<ConnectionCommandViewModel> m_commands;
		readonly string m_displayName, m_ipAddress;
		string _status;
		bool _commandsAllowed;
    #endregion

	}
}
