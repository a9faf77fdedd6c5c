/*
 * Provides the AUTOGAIN console command, which starts or stops an automatic gain sweep over stage
 * box drivers held by the shared devices host. AddToLevel registers RunProgramme with an optional
 * device-name list, a stop switch and four value switches. RunProgramme either stops the current
 * programme or, if none is running, resolves the devices, builds a ToolbarSerializer over them,
 * copies any supplied settings into it and starts it. The programme field is the only state,
 * allowing at most one programme per instance of this command at a time.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DanteStageBox.Driver
{
    [Export( typeof( ICommand ) )]
    internal sealed class IconDesigner : ICommand
    {
        /* STATE. */

        private ToolbarSerializer programme; // The automatic gain change programme that has been commanded, if any.

        /* COMMAND. */

        private const string CommandName = "AUTOGAIN";
        private const string CommandHelp = "Runs a programme of automatic gain change sweeps across specified Stageboxes";

        /* ARGUMENTS. */

        private const string DevicesArgument = "Devices";
        private const string StopArgument = "Stop";
        private const string SweepDurationArgument = "Sweep duration ms";
        private const string TxPeriodArgument = "TX period";
        private const string LowGainArgument = "Low gain";
        private const string HighGainArgument = "High gain";

        /* INTERNAL. */

        private IEnumerable<DriveSite> StageBoxes
        {
            get
            {
                // Re-read on every access, so later commands see devices added to or removed from
                // the host; only DriveSite drivers are kept.
                return ( ( PRIRORA.IODevice.DevicesHost )PRIRORA.TempestDante.IODevice.DevicesHost.Instance ).HostedDevices.OfType<DriveSite>();
            }
        }

        /* ICommand. */

        public void AddToLevel( CmdLevel level )
        {
            // The 'c' switch is described as a step count and feeds SaveMemory; 'd', 'l' and 'h'
            // feed duration, low gain and high gain.
            level.AddCmd
            (
				new Cmd
				(
					commandName: CommandName, commandHelp: CommandHelp, targetMethod: RunProgramme,
					argumentKeys: new Argument[]
					{
						new OptionalArgument( DevicesArgument, "Names of Stagebox devices whose gains are to be automated." ),
						new SwitchArgument( 's', StopArgument, "Stops any programme currently running." ),
						new SwitchValueArgument( 'd', SweepDurationArgument, "Duration, in ms, of each complete gain sweep." ),
						new SwitchValueArgument( 'c', TxPeriodArgument, "Number of steps during a sweep." ),
						new SwitchValueArgument( 'l', LowGainArgument, "Low gain, in dB, to start each sweep at." ),
						new SwitchValueArgument( 'h', HighGainArgument, "High gain, in dB, to sweep to and back down from." ),
					}
				)
            );
        }

        /* PRIVATE. */

        private void RunProgramme( UserArgumentValues arguments )
        {
            // Stop takes precedence over every other argument and never starts a new programme.
            if ( arguments.ArgumentIsPresent( StopArgument ) == true ) { StopProgramme(); return; }
            // A second start is refused until a stop clears the field.
            if ( programme != null ) { Console.WriteLine( "Programme already underway." ); return; }
            DriveSite[] devices = GetDevices( arguments );
            // Null comes from GetDevices when it reports no usable names. A list of names that
            // match no device gives an empty array, and the programme still starts.
            if ( devices == null ) { return; }

            Console.WriteLine( "Using devices: {0}", devices.Select( c => c.Name ).AsString() );

            this.programme = new ToolbarSerializer( devices );
            Int32 sweepDuration;
            // The value is cast to uint and then widened to double for CopyLine; values below 2
            // fail that setter's assert, and the setter throws if the timer is already running,
            // which is why this precedes DisableAddin.
            if ( arguments.GetInt32ValueForArgument( SweepDurationArgument, out sweepDuration ) ) { this.programme.CopyLine = ( uint )sweepDuration; }
            Int32 stepCount;
            // SaveMemory asserts a value above 1 and recomputes both the timer interval and the
            // gain step.
            if ( arguments.GetInt32ValueForArgument( TxPeriodArgument, out stepCount ) ) { this.programme.SaveMemory = ( uint )stepCount; }
            Double lowGain;
            // Low is applied before high, and each setter keeps high at least 1 dB above low. For
            // example, low 10 raises high to 11, then high 5 lowers low to 4.
            if ( arguments.GetDoubleValueForArgument( LowGainArgument, out lowGain ) ) { this.programme.ProcessStore = ( float )lowGain; }
            Double highGain;
            if ( arguments.GetDoubleValueForArgument( HighGainArgument, out highGain ) ) { this.programme.EnableDisk = ( float )highGain; }
            // Starts the timer, with the current gain reset to the low limit.
            this.programme.DisableAddin();
        }
        private void StopProgramme()
        {
            if ( programme == null ) { Console.WriteLine( "No programme underway." ); return; }
            // Stops the timer; clearing the field lets a later AUTOGAIN start a fresh programme.
            this.programme.ClearDirectory();
            this.programme = null;
            Console.WriteLine( "Programme stopped." );
        }
        private DriveSite[] GetDevices( UserArgumentValues arguments )
        {
            String deviceNames;
            // With no Devices argument, every hosted stage box is used.
            if ( arguments.GetValueForArgument( DevicesArgument, out deviceNames ) == false ) { return this.StageBoxes.ToArray(); }
            
            // Names are split on commas and trimmed of spaces only, so "A, B " gives "A" and "B".
            String[] names = deviceNames.Split( ',' ).Select( c => c.Trim( ' ' ) ).ToArray();
            if ( names.Length == 0 ) { Console.WriteLine( "Unable to determine any device names." ); return null; }
            Console.WriteLine( "Using device names: {0}", names.AsString() );
            // Names that match no device are dropped without a message.
            return names.Select( FindDevice ).WhereNotNull().ToArray();
        }
        private DriveSite FindDevice( string name )
        {
            // Exact, case-sensitive comparison; if several devices share a name, the first one
            // found wins.
            return this.StageBoxes.FirstOrDefault( c => c.Name == name );
        }
    }
}
