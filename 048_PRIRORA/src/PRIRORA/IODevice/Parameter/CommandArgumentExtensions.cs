/*
 * Maps each CommandArgument to a command-line name and help text held in one static table. It
 * builds mandatory, optional or switch-value argument objects from those strings. Every method
 * indexes the table directly, so an argument with no entry throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;

using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public static class CommandArgumentExtensions
    {
        public struct CommandStrings
        {
            /// <summary>
            /// The internal setters let the object initializers in the table below fill these,
            /// while code outside the assembly can only read them.
            /// </summary>
            public string Name { get; internal set; }
            public string Help { get; internal set; }
        }

        #region METAdata

        /// <summary>
        /// The ioStyle help text is computed once, when the class initializes, from the names of
        /// DeviceIOCollection.IoSlotId, so it follows that enum.
        /// </summary>
        private static readonly Dictionary<CommandArgument, CommandStrings> ms_argumentAttributes = new Dictionary<CommandArgument, CommandStrings>()
            {
                { CommandArgument.DeviceIoName,     new CommandStrings() {Name = "deviceIOName",    Help = "Name of the family of I/O within which the parameter is located."} },
                { CommandArgument.IoStyle,          new CommandStrings() {Name = "ioStyle",         Help = System.Enum.GetNames(typeof(DeviceIOCollection.IoSlotId)).AsString(false, true, " ")} },
                { CommandArgument.IoNumber,         new CommandStrings() {Name = "ioNumber",        Help = "1-based number of the device I/O."} },
                { CommandArgument.ParamName,        new CommandStrings() {Name = "paramName",       Help = "Name of the parameter."} },
                { CommandArgument.Value,            new CommandStrings() {Name = "value",           Help = "Value to set the identified parameter to."} },
            };
        #endregion


        /// <summary>
        /// Returns the same name the Build methods give their argument objects.
        /// </summary>
        public static string NameString(this CommandArgument commandArgument)
        {
            return ms_argumentAttributes[commandArgument].Name;
        }

        public static MandatoryArgument BuildMandatoryArgument(this CommandArgument commandArgument)
        {
            CommandStrings commandStrings = ms_argumentAttributes[commandArgument];
            return new MandatoryArgument(commandStrings.Name, commandStrings.Help);
        }

        public static OptionalArgument BuildOptionalArgument(this CommandArgument commandArgument)
        {
            CommandStrings commandStrings = ms_argumentAttributes[commandArgument];
            return new OptionalArgument(commandStrings.Name, commandStrings.Help);
        }

        /// <summary>
        /// The switch character comes first in the constructor call, ahead of the name and help
        /// that the other builders also pass.
        /// </summary>
        public static SwitchValueArgument BuildSwitchValueArgument(this CommandArgument commandArgument, char switchChar)
        {
            CommandStrings commandStrings = ms_argumentAttributes[commandArgument];
            return new SwitchValueArgument(switchChar, commandStrings.Name, commandStrings.Help);
        }
    }
}
