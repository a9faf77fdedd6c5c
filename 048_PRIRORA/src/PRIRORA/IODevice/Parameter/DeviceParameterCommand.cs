/*
 * Registers a PARAM command and, when it runs, gathers device parameters either from one named
 * device IO or from the whole host. It then narrows them by a case-insensitive name substring.
 * Finally it either tries to set each one to a supplied value or prints them as a table. Execute
 * is static and works on any host it is given; the instance only supplies the host and catches
 * exceptions, so a failing command prints a message instead of propagating. The lookup helpers
 * signal failure by printing their own message and returning null, which Execute treats as a
 * reason to stop silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    // Gets/sets parameter values.
    public class DeviceParameterCommand
    {
        /// <summary>
        /// Long switch names: Execute checks for the switches by these same strings, so the
        /// argument definitions and the presence checks must stay in step.
        /// </summary>
        private const string InputSwitch = "input";
        private const string ReadOnlySwitch = "readonly";

        private readonly IHasDeviceIO deviceIOHost;

        /// <summary>
        /// Asserts both inputs and then registers the command with cmdLevel; the description embeds
        /// the host's string form as it is at construction time.
        /// </summary>
        public DeviceParameterCommand(IHasDeviceIO deviceIOHost, CmdLevel cmdLevel)
        {
            PriroraAssert.Assert(deviceIOHost != null, "deviceIOHost != null");
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");
            this.deviceIOHost = deviceIOHost;

            var parameterCommand = new Cmd("PARAM", string.Format("Gets/sets values of device parameters of {0}.", deviceIOHost), OnParamCommand, StandardArguments.ToArray());
            cmdLevel.AddCmd(parameterCommand);
        }

        #region Command arguments/switches
        /// <summary>
        /// Default table with one row per parameter, used when neither the input switch nor the
        /// read-only switch is present.
        /// </summary>
        private static readonly Tabulator<DeviceParameter> defaultTabulator = new Tabulator<DeviceParameter>(
            new ColumnDefinition<DeviceParameter>("host", p => p.Host),
            new ColumnDefinition<DeviceParameter>("name", p => p.Name),
            new ColumnDefinition<DeviceParameter>("value", p => p.Value),
            new ColumnDefinition<DeviceParameter>("enabled", p => p.IsEnabled.ToCheckMarkString()),
            new ColumnDefinition<DeviceParameter>("active", p => p.IsActive.ToCheckMarkString()),
            new ColumnDefinition<DeviceParameter>("read-only", p => {
                var isReadOnly = p.IsReadOnly.ToCheckMarkString();
                // The local marker is appended to the check-mark text, so one cell shows both the
                // overall flag and whether it is locally read-only.
                if(p.IsLocallyReadOnly())
                    isReadOnly += " (local)";
                return isReadOnly;
            }),
            new ColumnDefinition<DeviceParameter>("propagation", p => p.PropagationPolicy),
            new ColumnDefinition<DeviceParameter>("can set",
                p => p.CanSetValueInHost.ToCheckMarkString()),
            new ColumnDefinition<DeviceParameter>("colour", p => p.Colour));

        /// <summary>
        /// Table used when the input switch is given; it shows only names and the text of accepted
        /// values.
        /// </summary>
        private static readonly Tabulator<DeviceParameter> acceptedValuesTabulator = new Tabulator<DeviceParameter>(
            new ColumnDefinition<DeviceParameter>("name", p => p.Name),
            new ColumnDefinition<DeviceParameter>("accepted input", p => p.AcceptedValues));

        /// <summary>
        /// Table used when the read-only switch is given; the on-host column is the inverse of
        /// CanSetValueInHost, so a check means the host cannot take a value.
        /// </summary>
        private static readonly Tabulator<DeviceParameter> readOnlyTabulator = new Tabulator<DeviceParameter>(
            new ColumnDefinition<DeviceParameter>("name", p => p.Name),
            new ColumnDefinition<DeviceParameter>("read-only", p => p.IsReadOnly.ToCheckMarkString()),
               new ColumnDefinition<DeviceParameter>("on-host", p => (!p.CanSetValueInHost).ToCheckMarkString()),
               new ColumnDefinition<DeviceParameter>("locally", p => p.IsLocallyReadOnly().ToCheckMarkString()),
               new ColumnDefinition<DeviceParameter>("tokens", p => p.ReadOnlyTokensDebugString));

        /// <summary>
        /// Built lazily on each enumeration; every argument is a switch with the single-letter key
        /// shown, and the constructor copies them into an array for the command.
        /// </summary>
        public static IEnumerable<Argument> StandardArguments
        {
            get
            {
                yield return CommandArgument.DeviceIoName.BuildSwitchValueArgument('d');
                yield return CommandArgument.IoStyle.BuildSwitchValueArgument('s');
                yield return CommandArgument.IoNumber.BuildSwitchValueArgument('n');
                yield return CommandArgument.ParamName.BuildSwitchValueArgument('p');
                yield return new SwitchArgument('i', InputSwitch, "Print the accepted input values.");
                yield return CommandArgument.Value.BuildSwitchValueArgument('v');
                yield return new SwitchArgument('r', ReadOnlySwitch, "Print in-depth ReadOnly state.");
            }
        }
        #endregion

        #region Command implementations
        /// <summary>
        /// Any exception from Execute is reduced to its message on the console, so one bad
        /// parameter or lookup does not escape the command handler.
        /// </summary>
        private void OnParamCommand(UserArgumentValues args)
        {
            try 
            {
                Execute(args, deviceIOHost);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error getting/setting device parameter values: {0}", e.Message);
            }
        }

        public static void Execute(UserArgumentValues args, IHasDeviceIO deviceIOHost)
        {
            PriroraAssert.Assert(args != null);
            
            // Determine which ParameterizedDevice we're working on.
            string         deviceIoName;
            IEnumerable<DeviceParameter> deviceParameters;
            // A device name selects one device IO, which also requires the IO style switch;
            // without it, every parameter of the host and all its IOs is used.
            if (args.GetValueForArgument(CommandArgument.DeviceIoName.NameString(), out deviceIoName))
            {
                deviceParameters = GetParametersForDeviceIo(deviceIOHost, args, deviceIoName);
            }
            else
            {
                deviceParameters = GetAllParameters(deviceIOHost);
            }

            // Command failed, output will have already been printed.
            if(deviceParameters == null)
                return;

            string filter;
            if (args.GetValueForArgument(CommandArgument.ParamName.NameString(), out filter))
            {
                // Both the filter and each name are lowercased, so "Gain" matches "InputGain" and
                // "gain_trim". Where is deferred, so names are read when the sequence is
                // enumerated below.
                filter = filter.ToLower();
                deviceParameters = deviceParameters.Where(p => p.Name.ToLower().Contains(filter));
            }

            string proposedValue;
            // With a value, every matching parameter is asked to take it and no table is printed;
            // if nothing matches, nothing is printed at all.
            if (args.GetValueForArgument(CommandArgument.Value.NameString(), out proposedValue))
            {
                foreach(var deviceParameter in deviceParameters)
                    Console.WriteLine(deviceParameter.SetValue(proposedValue) ? "Set \"{0}\" to \"{1}\"" : "Failed to set \"{0}\" to \"{1}\"", deviceParameter.Name, proposedValue);
                return;
            }

            // Tabulate the result(s).
            var tabulator = defaultTabulator;
            if (args.ArgumentIsPresent(InputSwitch))
                tabulator = acceptedValuesTabulator;
            // Checked after the input switch, so when both switches are given the read-only table
            // wins.
            if (args.ArgumentIsPresent(ReadOnlySwitch))
                tabulator = readOnlyTabulator;

            Console.WriteLine(tabulator.Tabulate(deviceParameters, false));
        }

        /// <summary>
        /// Combines the host's own parameters (only when it is a DeviceDriverBase) with the
        /// parameters of every IO the host selects, in that order.
        /// </summary>
        private static IEnumerable<DeviceParameter> GetAllParameters(IHasDeviceIO deviceIOHost)
        {
            var deviceDriverBase = deviceIOHost as DeviceDriverBase;
            return Enumerables.Flatten(new[]
            {
                deviceDriverBase == null ? Enumerable.Empty<DeviceParameter>() : deviceDriverBase.Parameters,
                deviceIOHost.SelectAllIO().SelectMany(io => io.DeviceParameters)
            });
        }

        /// <summary>
        /// Returns null after printing a message when the IO style is missing or the slot lookup
        /// fails; otherwise returns an array snapshot of the matching parameters.
        /// </summary>
        private static IEnumerable<DeviceParameter> GetParametersForDeviceIo(IHasDeviceIO deviceIOHost, UserArgumentValues args, string deviceIoName)
        {
            DeviceIOCollection.IoSlotId ioSlotId;
            if (!args.GetEnumValueForArgument(CommandArgument.IoStyle.NameString(), out ioSlotId))
            {
                Console.WriteLine("{0} must be supplied if {1} is specified.", CommandArgument.IoStyle, CommandArgument.DeviceIoName);
                return null;
            }

            // Determine which bank of inputs/outputs we're after.
            int ioIndex;
            // With an IO number, only that single IO's parameters are returned; without one, the
            // parameters of every IO in the slot are returned.
            if (args.GetInt32ValueForArgument(CommandArgument.IoNumber.NameString(), out ioIndex))
            {
                var deviceIO = deviceIOHost.GetSlotIO(deviceIoName, ioSlotId, ioIndex);
                if (deviceIO == null)
                {
                    Console.WriteLine("Failed to find \"{0}\" {1} {2} in \"{3}\"", deviceIoName, ioSlotId, ioIndex, deviceIOHost);
                    return null;
                }
                return deviceIO.DeviceParameters.ToArray();
            }

            // The index-less lookup returns a set of IOs, whose parameters are flattened into one
            // array.
            var target = deviceIOHost.GetSlotIO(deviceIoName, ioSlotId);
            if (target == null)
            {
                Console.WriteLine("Failed to find \"{0}\" {1} in \"{2}\"", deviceIoName, ioSlotId, deviceIOHost);
                return null;
            }
            return target.SelectMany(io => io.DeviceParameters).ToArray();
        }
        #endregion
    }
}
