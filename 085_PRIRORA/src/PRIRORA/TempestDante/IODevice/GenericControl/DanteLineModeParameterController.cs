using System;
using PRIRORA.WelveZo;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using AnalogueInputMode = PRIRORA.WelveZo.AnalogueInputMode;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Set/Reset the Line Mode.
    /// </summary>
    public class DanteLineModeParameterController : BoolToEnumParameterController<AnalogueInputMode>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DanteLineModeParameterController" /> class.
        /// </summary>
        /// <param name="functionId">The network function ID.</param>
        /// <param name="autoSection">The auto section for this controller.</param>
        public DanteLineModeParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new LineModeFunction(functionId, autoSection, BoolToEnumConverter.Instance, AnalogueInputMode.Mic))
        {
        }

        /// <summary>
        ///     The GenericFunction that is, or will be, linked to the DeviceControlParameters.  This GenericFunction will be
        ///     reused for each AnalogueInputMode parameter done what we want, as a result it MUST have the right
        ///     Storage, Linking and Grouping rules.
        /// </summary>
        [Storage(@"Snapshot")]
        [Grouping(@"LinkTo")]
        [ActionLinkable(true)]
        private sealed class LineModeFunction : EnumParameterControlBoolGenericFunction<AnalogueInputMode>
        {
            /// <summary>
            /// The single name is the label of the switch; its on state means Line.
            /// </summary>
            private static readonly String[] names =
            {
                @"Line"
            };

            /// <summary>
            /// Mic is passed as the default, which the converter maps to false, so the Line switch
            /// starts off.
            /// </summary>
            public LineModeFunction(FunctionId functionId, AutoSection autoSection, IConvertsBoolToEnum<AnalogueInputMode> converter, AnalogueInputMode defaultValue)
                : base(functionId, names, autoSection, converter, defaultValue)
            {
            }
        }

        /// <summary>
        ///     Converter for using a bool to represent a microphone mode on line modes.
        /// </summary>
        public class BoolToEnumConverter : IConvertsBoolToEnum<AnalogueInputMode>
        {
            /// <summary>
            ///     Singleton instance of this class.
            /// </summary>
            public static BoolToEnumConverter Instance => instance;

            /// <summary>
            /// The converter holds no state, so one shared instance serves every controller.
            /// </summary>
            private static readonly BoolToEnumConverter instance = new BoolToEnumConverter();

            /// <summary>
            ///     Converts a Microphone Mode Enum into a Boolean based on the following rules:
            /// </summary>
            /// <para>
            ///     <see cref="AnalogueInputMode.Mic" /> = false
            /// </para>
            /// <para>
            ///     <see cref="AnalogueInputMode.Line" /> = true
            /// </para>
            bool IConvertsBoolToEnum<AnalogueInputMode>.ToBool(AnalogueInputMode value)
            {
                // Only Mic and Line map to a bool; any other value throws rather than guessing a
                // state.
                switch (value)
                {
                    case AnalogueInputMode.Mic:
                        return false;
                    case AnalogueInputMode.Line:
                        return true;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }

            /// <summary>
            ///     Converts a Boolean into a Microphone Mode Enum based on the following rules:
            /// </summary>
            /// <para>
            ///     <see cref="AnalogueInputMode.Mic" /> = false
            /// </para>
            /// <para>
            ///     <see cref="AnalogueInputMode.Line" /> = true
            /// </para>
            AnalogueInputMode IConvertsBoolToEnum<AnalogueInputMode>.ToEnum(bool value)
            {
                // The inverse of ToBool: true gives Line and false gives Mic, so a value survives
                // a round trip.
                return value ? AnalogueInputMode.Line : AnalogueInputMode.Mic;
            }
        }
    }
}
