using System;
using PRIRORA.WelveZo;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using AnalogueInputMode = PRIRORA.WelveZo.AnalogueInputMode;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Controller that converts a enum type to a bool type.
    /// </summary>
    public class DanteMicModeParameterController : BoolToEnumParameterController<AnalogueInputMode>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DanteMicModeParameterController" /> class.
        /// </summary>
        /// <param name="functionId">The network function ID.</param>
        /// <param name="autoSection">The auto section for this controller.</param>
        public DanteMicModeParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new MicModeFunction(functionId, autoSection, BoolToEnumConverter.Instance, AnalogueInputMode.Mic))
        {
        }

        /// <summary>
        ///     The GenericFunction that is a/will be linked to the DeviceControlParameter. This GenericFunction will be
        ///     used for each AnalogueInputMode parameter done what we want, as a result it MUST have the right
        ///     Storage, Linking and Grouping rules.
        /// </summary>
        [Storage(@"Snapshot")]
        [ActionLinkable(true)]
        [Grouping(@"LinkTo")]
        private sealed class MicModeFunction : EnumParameterControlBoolGenericFunction<AnalogueInputMode>
        {
            /// <summary>
            /// The single name is the label of the switch; its on state means Mic, the reverse of
            /// the Line controller.
            /// </summary>
            private static readonly String[] names =
            {
                @"Mic"
            };

            /// <summary>
            /// Mic is passed as the default, which this converter maps to true, so the Mic switch
            /// starts on.
            /// </summary>
            public MicModeFunction(FunctionId functionId, AutoSection autoSection, IConvertsBoolToEnum<AnalogueInputMode> converter, AnalogueInputMode defaultValue)
                : base(functionId, names, autoSection, converter, defaultValue)
            {
            }
        }

        /// <summary>
        ///     Converter for using a boolean to convey microphone modes.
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
            ///     <see cref="AnalogueInputMode.Mic" /> = true
            /// </para>
            /// <para>
            ///     <see cref="AnalogueInputMode.Line" /> = false
            /// </para>
            bool IConvertsBoolToEnum<AnalogueInputMode>.ToBool(AnalogueInputMode value)
            {
                // The mapping is the inverse of the Line controller's: Mic is true and Line is
                // false. Any other value throws.
                switch (value)
                {
                    case AnalogueInputMode.Mic:
                        return true;
                    case AnalogueInputMode.Line:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }

            /// <summary>
            ///     Converts a Boolean into a Microphone Mode Enum based on the following rules:
            /// </summary>
            /// <para>
            ///     <see cref="AnalogueInputMode.Mic" /> = true
            /// </para>
            /// <param name="value">The value to be converted.</param>
            /// <para>
            ///     <see cref="AnalogueInputMode.Line" /> = false
            /// </para>
            AnalogueInputMode IConvertsBoolToEnum<AnalogueInputMode>.ToEnum(bool value)
            {
                // The inverse of ToBool: true gives Mic and false gives Line, so a value survives
                // a round trip.
                return value ? AnalogueInputMode.Mic : AnalogueInputMode.Line;
            }
        }
    }
}
