/*
 * Keeps a list of timecode ports, treats one of them as the current port, and re-raises that
 * port's frame rate, timecode, source and MMC-locate events as its own events, with itself as
 * sender. Switching ports through the private CurrentPort setter moves every subscription from the
 * old port to the new one, including the input-action handlers stored by
 * AttachInputActionListener. It then replays the new port's source, frame rate and MMC-locate
 * state to listeners. Add and Remove each leave a current port in place whenever the list is
 * non-empty, and both announce the resulting source. At construction, Show and Set console
 * commands are registered with the command interpreter to list ports and choose the current one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CFrameRate = PRIRORA.NetworkTypes.TimecodeLib.CFrameRate;
using BoolValueEventArgs = PRIRORA.NetworkTypes.BoolValueEventArgs;
using Singleton = PRIRORA.UtilsLib.Singleton<PRIRORA.TalbeVik.TimecodeLib.TimecodePortManager>;
using PRIRORA.CmdInterp;
using PRIRORA.TalbeVik.InputActionLib;
using TimecodeSource = PRIRORA.NetworkTypes.TimecodeLib.TimecodeSource;
using TimecodeValueEventArgs = PRIRORA.NetworkTypes.TimecodeLib.TimecodeValueEventArgs;
using TimecodeSourceValueEventArgs = PRIRORA.NetworkTypes.TimecodeLib.TimecodeSourceValueEventArgs;

namespace PRIRORA.TalbeVik.TimecodeLib
{
using PRIRORA.Severity;

public sealed class TimecodePortManager : Singleton
	{
		//---------------------------------------------------------------------
		public TimecodePortManager()
		{
		    // Registers a TIMEman command group holding Show and Set; Set requires a uid argument,
		    // which the Set method below reads as an integer.
		    CmdLevel timecodePortManagerTopCmd = new CmdLevel("TIMEman" , "Timecode port manager commands.");
			timecodePortManagerTopCmd.AddCmd( new Cmd("Show" , "Show all available timecode ports (* indicates current port)" , Show) );
			timecodePortManagerTopCmd.AddCmd( new Cmd("Set" , "Set default timecode port" , Set , new MandatoryArgument("uid" , "Port UID. Use \"Show\" to list available ports and see UIDs.") ) );

			Interp.Instance.AddCmd( timecodePortManagerTopCmd );
		}

	    private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("TimecodePortManager");

		//---------------------------------------------------------------------
		public event EventHandler<CFrameRate> FrameRateChangedEvent;
		public event EventHandler< TimecodeValueEventArgs > TimecodeWithFrameRateChangedEvent;
		public event EventHandler< TimecodeInputEventArgs > TimecodeChangedEvent;
		public event EventHandler< TimecodeSourceValueEventArgs > SourceChangedEvent;
		public event EventHandler< BoolValueEventArgs > LastTimecodeWasMmcLocateChanged;
		public event EventHandler< BoolValueEventArgs > ValidTimecodeReceivedFromCurrentPortChanged;

		//---------------------------------------------------------------------
		private ITimecodePort CurrentPort
		{
			get { return _currentPort; }
			set
			{
			    // Logs the request before the equality check, so assigning the same port again is
			    // still logged but changes nothing.
			    TraceSource.TraceEvent(TraceEventType.Information , 0,
					"CurrentPort: setting current port to {0}" , value?.ToString() ?? "NULL");

				if ( value != _currentPort )
				{
					if (_currentPort != null)
                    {
                        _currentPort.FrameRateChanged -= PortFrameRateChanged;
                        _currentPort.NewTimecodeValueWithFrameRateArrived -= PortNewTimecodeValueWithFrameRateArrived;
                        _currentPort.TimecodeSourceChanged -= PortSourceChanged;
                        _currentPort.NewTimecodeValueArrived -= PortNewTimecodeValueArrived;
                        _currentPort.LastTimecodeWasMmcLocateChanged -= PortLastTimecodeWasMmcLocateChanged;

                        // Input-action handlers were added straight to the port's event, so they
                        // have to be removed here or they would stay subscribed to the old port.
                        foreach (EventHandler<TimecodeInputEventArgs> handler in _inputActionTimecodeStorage)
                        {
                            _currentPort.NewTimecodeValueArrived -= handler;
                        }
                    }

					_currentPort = value;
					// Resets the flag for the new port; if it was true, this raises
					// ValidTimecodeReceivedFromCurrentPortChanged with false, even when value is
					// null.
					ValidTimecodeReceivedFromCurrentPort = false;

					if ( _currentPort != null )
                    {
                        _currentPort.FrameRateChanged += PortFrameRateChanged;
                        _currentPort.NewTimecodeValueWithFrameRateArrived += PortNewTimecodeValueWithFrameRateArrived;
                        _currentPort.TimecodeSourceChanged += PortSourceChanged;
                        _currentPort.NewTimecodeValueArrived += PortNewTimecodeValueArrived;
                        _currentPort.LastTimecodeWasMmcLocateChanged += PortLastTimecodeWasMmcLocateChanged;

                        foreach (EventHandler<TimecodeInputEventArgs> handler in _inputActionTimecodeStorage)
                        {
                            _currentPort.NewTimecodeValueArrived += handler;
                        }

                        // Replays the new port's source (with its allowed frame rates), frame rate
                        // and MMC-locate state, so listeners learn the new state at once instead
                        // of waiting for the port to change.
                        PortSourceChanged(this, new TimecodeSourceValueEventArgs( _currentPort.BuildTimecodeSource() ) { ValidFrameRates = _currentPort.FrameRatesAvailableInCurrentSource() } );
                        PortFrameRateChanged(this , _currentPort.CurrentFrameRate);
                        PortLastTimecodeWasMmcLocateChanged(this , new BoolValueEventArgs(_currentPort.LastTimecodeWasMmcLocate));
					}
				}
                TraceSource.TraceEvent(TraceEventType.Information, 0, "CurrentPort: now set to {0}", _currentPort);
			}
		}

		//---------------------------------------------------------------------
		public CFrameRate FrameRate
		{
			get
			{
				// With no current port, the getter falls back to CFrameRate.DefaultFrameRate and
				// the setter does nothing; otherwise both go straight to the port.
				return CurrentPort != null ? CurrentPort.CurrentFrameRate : CFrameRate.DefaultFrameRate;
			}
			set
			{
			    CurrentPort?.TrySetFrameRate( value );
			}
		}

		//---------------------------------------------------------------------
		public TimecodeSource CurrentSource
		{
			get
			{
			    ITimecodePort currentPort = CurrentPort;
				// Builds a new TimecodeSource from the port on each read; returns null when there
				// is no current port.
				return currentPort != null ? currentPort.BuildTimecodeSource() : null;
			}

			set
			{
				// List.Find returns null when no port has value.PortId, and that null is assigned
				// below, clearing the current port.
				ITimecodePort newCurrentPort = _portList.Find( port => port.TimecodePortUid == value.PortId );

				CurrentPort = newCurrentPort;

                // The requested source is applied only if the port lists it among ValidSources;
                // for example, with ValidSources A|B, Source B is applied and Source C is ignored,
                // while the port switch still stands.
                if (_currentPort != null && _currentPort.ValidSources.HasFlag(value.Source))
			    {
			        _currentPort.CurrentSource = value.Source;
			    }
			}
		}

		//---------------------------------------------------------------------
		public bool ValidTimecodeReceivedFromCurrentPort
		{
			get { return _validTimecodeReceivedFromCurrentPort; }
			private set
			{
				// Raises the changed event only on a real transition: each arriving timecode sets
				// it to true, and replacing the current port sets it back to false.
				if ( value != _validTimecodeReceivedFromCurrentPort )
				{
					_validTimecodeReceivedFromCurrentPort = value;
					FireValidTimecodeReceivedFromCurrentPortEvent();
				}
			}
		}

		//---------------------------------------------------------------------
		public List< TimecodeSource > GetAllValidSources()
		{
			// Builds one entry per port from its UID, name and ValidSources, so it lists what each
			// port could use rather than what it currently uses.
			return _portList.Select(port => new TimecodeSource(port.TimecodePortUid , port.TimecodePortName ,
				port.ValidSources)).ToList();
		}

	    //---------------------------------------------------------------------
        public void AttachInputActionListener(EventHandler<TimecodeInputEventArgs> handler)
	    {
            // A handler already stored is ignored, so attaching it twice does not make it fire
            // twice; it is stored even without a current port and hooked up when one is set.
            if ( !_inputActionTimecodeStorage.Contains( handler ) )
            {
                _inputActionTimecodeStorage.Add(handler);

                if ( _currentPort != null )
                {
                    _currentPort.NewTimecodeValueArrived += handler;
                }
            }
	    }

        //---------------------------------------------------------------------
        public void DetachInputActionListener(EventHandler<TimecodeInputEventArgs> handler)
        {
            // Only handlers attached through AttachInputActionListener are removed; an unknown
            // handler is ignored.
            if (_inputActionTimecodeStorage.Contains(handler))
            {
                _inputActionTimecodeStorage.Remove(handler);

                if (_currentPort != null)
                {
                    _currentPort.NewTimecodeValueArrived -= handler;
                }
            }
        }

		//---------------------------------------------------------------------
		private void PortFrameRateChanged(object sender , CFrameRate frameRate)
		{
			// These handlers are also called directly by the CurrentPort setter and by Add and
			// Remove, with this manager as sender; the null check drops any call made while no
			// port is current.
			if ( CurrentPort != null)
            {
                FrameRateChangedEvent?.Invoke(this, frameRate);
            }
		}

		//---------------------------------------------------------------------
		private void PortNewTimecodeValueWithFrameRateArrived(object sender , TimecodeValueEventArgs timecodeValueEventArgs)
		{
			if ( CurrentPort != null)
            {
                TimecodeWithFrameRateChangedEvent?.Invoke(this, timecodeValueEventArgs);
                // The flag is set after the event is raised, so listeners of the timecode event
                // still see it as false for the first value from a new port.
                ValidTimecodeReceivedFromCurrentPort = true;
            }
		}

		//---------------------------------------------------------------------
		private void PortSourceChanged(object sender, TimecodeSourceValueEventArgs timecodeSourceValueEventArgs)
		{
			if ( CurrentPort != null )
            {
                SourceChangedEvent?.Invoke(this, timecodeSourceValueEventArgs);
            }
		}

        //---------------------------------------------------------------------
        private void PortNewTimecodeValueArrived(object sender, TimecodeInputEventArgs timecodeInputEventArgs)
        {
            if (CurrentPort != null)
            {
                TimecodeChangedEvent?.Invoke(this, timecodeInputEventArgs);
                ValidTimecodeReceivedFromCurrentPort = true;
            }
        }

		//---------------------------------------------------------------------
		private void PortLastTimecodeWasMmcLocateChanged(object sender, BoolValueEventArgs boolValueEventArgs)
		{
			if ( CurrentPort != null )
			{
				TraceSource.TraceEvent(TraceEventType.Information , 0 , "LastTimecodeWasMmcLocateChanged: {0}" , boolValueEventArgs.BoolValue);
				LastTimecodeWasMmcLocateChanged?.Invoke(this , boolValueEventArgs);
			}
		}

		//---------------------------------------------------------------------
		private void FireValidTimecodeReceivedFromCurrentPortEvent()
		{
		    ValidTimecodeReceivedFromCurrentPortChanged?.Invoke(this , new BoolValueEventArgs(ValidTimecodeReceivedFromCurrentPort));
		}

		//---------------------------------------------------------------------
		public int RequestNewPortUid()
		{
			// Returns the counter and then increments it, so the first call returns 0 and the next
			// 1; the counter is static and shared by every instance.
			return ActiveUid++;
		}

	    //---------------------------------------------------------------------
		public void Add( ITimecodePort port , bool makeCurrent = false )
		{
			// Rejects a null port, or one whose UID is already in the list, logging an error in
			// either case.
			if (port == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Add: attempt to add a NULL port!");
                return;
            }

		    if ( _portList.Any(p => p.TimecodePortUid == port.TimecodePortUid) )
		    {
		        TraceSource.TraceEvent(TraceEventType.Error, 0, "Add: port {0} has already been added." , port);
		        return;
		    }

		    // if making this port the current port (or if there is currently no port) then switch to this port.
		    // Then fire an event to indicate the new source state of the current port.
		    _portList.Add(port);

            if ( makeCurrent )
            {
                CurrentPort = port;
            }
		    else if ( _currentPort == null)
		    {
                CurrentPort = port;
            }

		    // Runs after any switch, so when the added port has just become current, the setter
		    // has already sent its source once and listeners get it again here.
		    if ( _currentPort != null)
		    {
		        PortSourceChanged(this, new TimecodeSourceValueEventArgs(_currentPort.BuildTimecodeSource()) { ValidFrameRates = _currentPort.FrameRatesAvailableInCurrentSource() });
		    }
		}

	    //---------------------------------------------------------------------
	    public void Remove( int uid)
		{
            ITimecodePort portToRemove = _portList.Find(p => p.TimecodePortUid == uid);

            if (portToRemove == null)
		    {
		        TraceSource.TraceEvent(TraceEventType.Error, 0, "Remove: could not find port with UID {0} to remove." , uid);
		        return;
		    }

            // remove current if the port to remove is the current port
			if ( portToRemove == CurrentPort )
			{
				// Clearing first unsubscribes the manager from the departing port before that port
				// leaves the list.
				CurrentPort = null;
			}

		    // Removes by UID, so every entry with this UID goes, not only the instance found
		    // above.
		    _portList.RemoveAll(p => p.TimecodePortUid == uid);

            // if we still don't have a current port, but we have atleast one port in the list, then set the first port in the list.
            if ( CurrentPort == null && _portList.Count > 0 )
            {
				// Example: with ports 1, 2 and 3 and port 2 current, removing 2 clears the current
				// port, leaves 1 and 3, and makes 1 current.
				CurrentPort = _portList.First();
            }

		    if ( _currentPort != null)
		    {
		        PortSourceChanged(this, new TimecodeSourceValueEventArgs(_currentPort.BuildTimecodeSource()) { ValidFrameRates = _currentPort.FrameRatesAvailableInCurrentSource() });
		    }
		}

		//---------------------------------------------------------------------
		private void Show()
		{
			Console.WriteLine("List of available timecode ports. A * indicates the current port.");

			foreach ( var port in _portList )
			{
				// Marks the current port with * by comparing references.
				Console.WriteLine("  {0}Port \"{1}\" UID:{2} Source:{3} Rate:{4} Valid sources:{5}" , 
					port == CurrentPort ? "*" : " " , port.TimecodePortName , port.TimecodePortUid , port.CurrentSource , port.CurrentFrameRate , port.ValidSources);
			}
		}

		//---------------------------------------------------------------------
		private void Set(UserArgumentValues args)
		{
			int newCurrentPortUid;
			// If uid cannot be read as an integer, nothing changes; if it reads but matches no
			// port, Find yields null and the current port is cleared.
			if ( args.GetInt32ValueForArgument( "uid" , out newCurrentPortUid ) )
				CurrentPort = _portList.Find( port => port.TimecodePortUid == newCurrentPortUid );
		}

		//---------------------------------------------------------------------
		private ITimecodePort _currentPort;
		private readonly List<ITimecodePort> _portList = new List<ITimecodePort>();
		private bool _validTimecodeReceivedFromCurrentPort;
	    /// <summary>
	    /// Input-action handlers are kept here so the CurrentPort setter can move them from port to
	    /// port.
	    /// </summary>
	    private readonly List<EventHandler<TimecodeInputEventArgs>> _inputActionTimecodeStorage = new List<EventHandler<TimecodeInputEventArgs>>();
		private static int ActiveUid;
	}
}
