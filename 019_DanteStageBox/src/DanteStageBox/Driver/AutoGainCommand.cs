/*
 * Adds an AUTOGAIN console command that starts or stops one automated gain sweep over Stagebox
 * devices in the Dante device host. OnAutoGain stops the running programme, or refuses when one is
 * already held, or picks devices and starts a new programme. Devices are chosen by comma-separated
 * names or, when none are given, as every hosted UncompensatedStageBoxDeviceDriver. The chosen
 * devices go into an AutomatedGainChangeProgramme, which gets any switch values before it starts.
 * The single mProgramme field limits this to one programme at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    [Export(typeof(ICommand))]
    sealed class AutoGainCommand : ICommand
    {
        #region Constants
        const string AutoGain     = "AUTOGAIN";
        const string Help         = "Runs a programme of automatic gain change sweeps across specified Stageboxes";
        /// <summary>
        /// These names both declare the arguments in AddToLevel and read them back from
        /// UserArgumentValues in OnAutoGain and GetDevicesToAutomate, so each pair must stay
        /// identical.
        /// </summary>
        const string DevicesOpt   = "Devices";
        const string StopFl       = "Stop";
        const string SweepDuraVal = "Sweep duration ms";
        const string StepCountVal = "TX period";
        const string LowVal       = "Low gain";
        const string HighVal      = "High gain";
        #endregion

        #region Member variables
        /// <summary>
        /// Set when a programme starts and cleared by StopProgramme; while it is non-null, a second
        /// start is refused.
        /// </summary>
        AutomatedGainChangeProgramme mProgramme;
        #endregion

        #region CommandRetrievalProperties
        /// <summary>
        /// Re-queried on every use, so it reflects whatever the host holds at that moment and
        /// leaves out hosted devices of other types.
        /// </summary>
        IEnumerable<UncompensatedStageBoxDeviceDriver> Devices => PRIRORA.TempestDante.IODevice.DanteDevicesHost.Instance.HostedDevices.OfType<UncompensatedStageBoxDeviceDriver>();
        #endregion

        #region Setting up
        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(
                         new Cmd(
                                 AutoGain,
                                 Help,
                                 OnAutoGain,
                                 new OptionalArgument(DevicesOpt, "Names of Stagebox devices whose gains are to be automated."),
                                 new SwitchArgument('s', StopFl, "Stops any programme currently running."),
                                 new SwitchValueArgument('d', SweepDuraVal, "Duration, in ms, of each complete gain sweep."),
                                 new SwitchValueArgument('c', StepCountVal, "Number of steps during a sweep."),
                                 new SwitchValueArgument('l', LowVal, "Low gain, in dB, to start each sweep at."),
                                 new SwitchValueArgument('h', HighVal, "High gain, in dB, to sweep to and back down from.")
                                 )
                        );
        }

        void OnAutoGain(UserArgumentValues args)
        {
            // Stop a running programme?
            if (args.ArgumentIsPresent(StopFl))
            {
                StopProgramme();
                return;
            }

            // No point in starting a programme if one is already going.
            if (mProgramme != null)
            {
                Console.WriteLine("Programme already underway.");
                return;
            }

            // Get devices to automate.
            var devicesToAutomate = GetDevicesToAutomate(args);
            // A null result means a message was already printed; an empty array is not null, so a
            // programme can still be made with no devices.
            if (devicesToAutomate == null)
                return; // Message already presented.
            Console.WriteLine("Using devices: {0}", devicesToAutomate.Select(d => d.Name).AsString(false, true, " "));

            // Create programme
            mProgramme = new AutomatedGainChangeProgramme(devicesToAutomate);

            // Get the parameters of the programme, keeping the defaults where none are given.
            int tmpVal;
            // Values are read as Int32 and cast to uint; the setters assert their own lower bounds
            // of 2 ms and more than 1 step.
            if (args.GetInt32ValueForArgument(SweepDuraVal, out tmpVal))
                mProgramme.SweepDuration = (uint)tmpVal;
            if (args.GetInt32ValueForArgument(StepCountVal, out tmpVal))
                mProgramme.StepCount = (uint)tmpVal;
            double dValue;
            // LowGain is applied before HighGain, and each setter keeps the bounds at least 1 dB
            // apart: with l=5 and h=3, LowGain 5 lifts HighGain to 6, then HighGain 3 pulls
            // LowGain to 2, giving a 2 to 3 dB sweep.
            if (args.GetDoubleValueForArgument(LowVal, out dValue))
                mProgramme.LowGain = (float)dValue;
            if (args.GetDoubleValueForArgument(HighVal, out dValue))
                mProgramme.HighGain = (float)dValue;

            // Go
            mProgramme.Start();
        }

        void StopProgramme()
        {
            if (mProgramme == null)
            {
                Console.WriteLine("No programme underway.");
                return;
            }

            mProgramme.Stop();
            mProgramme = null;
            Console.WriteLine("Programme stopped.");
        }

        UncompensatedStageBoxDeviceDriver[] GetDevicesToAutomate(UserArgumentValues args)
        {
            // Are any devices selected by user?
            string devicesArgStr;
            if (!args.GetValueForArgument(DevicesOpt, out devicesArgStr))
                return Devices.ToArray(); // No, use all
            // Each name is trimmed of spaces only, so "A, B" yields "A" and "B".
            string[] namesUserSpecified = devicesArgStr.Split(',').Select(n => n.Trim(' ')).ToArray();
            if (namesUserSpecified.Length == 0)
            {
                Console.WriteLine("Unable to determine any device names.");
                return null;
            }
            Console.WriteLine("Using device names: {0}", namesUserSpecified.AsString(false, true, " "));

            // Get devices that match the names the user gave us.
            return namesUserSpecified.Select(GetDevice).WhereNotNull().ToArray();
        }

        UncompensatedStageBoxDeviceDriver GetDevice(string nameUserSpecified) { return Devices.FirstOrDefault(d => d.Name == nameUserSpecified); }
        #endregion
    }
}
