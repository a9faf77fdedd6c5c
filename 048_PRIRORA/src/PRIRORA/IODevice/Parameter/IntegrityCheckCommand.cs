/*
 * Registers an INTEGRITY command that narrows device parameters level by level: all IOs of the
 * host, one IO collection, one slot style, one IO, then one parameter by exact name. It stops at
 * the first argument the user left out and displays everything gathered up to that point. For each
 * parameter it prints the parameter's text next to the result of its integrity check. When a
 * lookup at any level fails, it prints a message and returns without displaying anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IODevice;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public class IntegrityCheckCommand
    {
        /// <summary>
        /// Keeps the host for the command handler and registers INTEGRITY with cmdLevel.
        /// </summary>
        public IntegrityCheckCommand(IHasDeviceIO deviceIOHost, CmdLevel cmdLevel)
        {
            this.deviceIOHost = deviceIOHost;

            var integrityCheckCommand = new Cmd("INTEGRITY", string.Format("Checks the integrity of device parameter values in {0}.", deviceIOHost), OnIntegrityCommand, StandardArguments.ToArray());
            cmdLevel.AddCmd(integrityCheckCommand);
        }

        public static IEnumerable<Argument> StandardArguments
        {
            get
            {
                // All four arguments are optional, which is what lets Execute stop at whichever
                // level the user leaves unspecified.
                yield return CommandArgument.DeviceIoName.BuildOptionalArgument();
                yield return CommandArgument.IoStyle.BuildOptionalArgument();
                yield return CommandArgument.IoNumber.BuildOptionalArgument();
                yield return CommandArgument.ParamName.BuildOptionalArgument();
            }
        }

        private void OnIntegrityCommand(UserArgumentValues args)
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
            var matcher = new ParamNameMatcher();

            string deviceIoName;
            if (!args.GetValueForArgument(CommandArgument.DeviceIoName.NameString(), out deviceIoName))
            {
                // With no device name, the Inputs and Outputs of every collection are gathered,
                // skipping null ones, and all their parameters are shown.
                Display(deviceIOHost.DeviceIOCollections.SelectMany(collection => Enumerables.Flatten(new[] { collection.Inputs, collection.Outputs })).WhereNotNull().SelectMany(io => io.DeviceParameters).ToArray());
                return;
            }

            var deviceIOCollection = deviceIOHost.GetDeviceIOCollection(deviceIoName);
            if (deviceIOCollection == null)
            {
                Console.WriteLine("Failed to find \"{0}\" in \"{1}\"", deviceIoName, deviceIOHost);
                return;
            }

            DeviceIOCollection.IoSlotId deviceIoStyle;
            if (!args.GetEnumValueForArgument(CommandArgument.IoStyle.NameString(), out deviceIoStyle))
            {
                // With no IO style, both the Inputs and Outputs of this collection are used,
                // skipping whichever is null.
                Display(new[] { deviceIOCollection.Inputs, deviceIOCollection.Outputs }.Where(ios => ios != null).SelectMany(ios => ios.SelectMany(io => io.DeviceParameters)).ToArray());
                return;
            }

            // A null result means the collection has nothing for this style, which is reported
            // rather than displayed as empty.
            var deviceIOs = deviceIOCollection.ToSlotArray(deviceIoStyle);
            if (deviceIOs == null)
            {
                Console.WriteLine("Failed to find \"{0}\" {1} in \"{2}\"", deviceIoName, deviceIoStyle, deviceIOHost);
                return;
            }

            int ioNumber;
            if (!args.GetInt32ValueForArgument(CommandArgument.IoNumber.NameString(), out ioNumber))
            {
                Display(deviceIOs.SelectMany(io => io.DeviceParameters).ToArray());
                return;
            }

            var deviceIO = deviceIOHost.GetSlotIO(deviceIoName, deviceIoStyle, ioNumber);
            if (deviceIO == null)
            {
                Console.WriteLine("Failed to find \"{0}\" {1} {2} in \"{3}\"", deviceIoName, deviceIoStyle, ioNumber, deviceIOHost);
                return;
            }

            DeviceParameter deviceParameter;
            // The out argument writes straight into the matcher's field, which Matches then reads
            // during FirstOrDefault below.
            if (!args.GetValueForArgument(CommandArgument.ParamName.NameString(), out matcher.paramName))
            {
                var deviceParameters = deviceIO.DeviceParameters.ToArray();
                // Only at this level does an empty parameter list produce a message; at the
                // broader levels Display just prints nothing.
                if (deviceParameters.Length == 0)
                {
                    Console.WriteLine("No parameters associated with \"{0}\"", deviceIO);
                    return;
                }
                Display(deviceParameters);
                return;
            }

            // Matching is exact and case-sensitive, and only the first parameter with that name is
            // shown.
            deviceParameter = deviceIO.DeviceParameters.FirstOrDefault(matcher.Matches);

            if (deviceParameter == null)
            {
                Console.WriteLine("Failed to find \"{0}\" in \"{1}\"", matcher.paramName, deviceIO);
                return;
            }
            
            Display(deviceParameter);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public static void Display(params DeviceParameter[] deviceParameters)
        {
            // Runs every integrity check and captures each text once, before any printing, so the
            // column width can be computed from all the strings.
            var deviceParameterValues = deviceParameters.Select(p => new StringAndIntegrity<string, bool>(p.ToString(), p.CheckDataIntegrity())).ToArray();

            if (deviceParameterValues.Length == 0)
                return;

            // Width is the longest string plus one. For example, with strings of 5 and 9
            // characters the width is 10, so they get 5 and 1 padding spaces and their colons line
            // up.
            var alignment = deviceParameterValues.Select(v => v.asString).OrderBy(s => s.Length).Last().Length + 1;

            foreach (var deviceParameterValue in deviceParameterValues)
            {
                Console.Write(deviceParameterValue.asString);
                Console.Write(new string(' ', alignment - deviceParameterValue.asString.Length));
                Console.Write(": ");
                Console.WriteLine(deviceParameterValue.integrity);
            }
        }

        private readonly IHasDeviceIO deviceIOHost;

        /// <summary>
        /// Holds the requested name so a method group can be passed to FirstOrDefault; Matches
        /// compares with string.Equals, which is ordinal and case-sensitive.
        /// </summary>
        private class ParamNameMatcher
        {
            public string paramName;
            public bool Matches(DeviceParameter deviceParameter)
            {
                // ReSharper disable once PossibleNullReferenceException
                return deviceParameter.Name.Equals(paramName);
            }
        }
    }
}
