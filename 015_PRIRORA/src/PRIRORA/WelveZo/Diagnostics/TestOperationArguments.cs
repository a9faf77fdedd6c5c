/*
 * Holds canned test arguments for each operation type that the send commands can exercise.
 * GetTestArgs maps an operation's runtime type to a fixed Arguments value and returns null for any
 * type not in the table.
 */
using System.Collections.Generic;
using System.Linq;
using WelveZo.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Diagnostics
{
    public static class TestOperationArguments
    {
        private const int ParamArrayLength = 1;
        private const int ChanArrayLength = 8;

        private const int TxChanCount = 8;

        /// <summary>
        /// Starts at ParamArrayLength, so Range(1, 8) numbers the channels 1 through 8 rather than
        /// 0 through 7.
        /// </summary>
        private static readonly IEnumerable<int> s_chanRange = Enumerable.Range(ParamArrayLength, TxChanCount);

        private static readonly ParameterStateCollection[] s_setParameterArgs =
        {
            new ParameterStateCollection(ParameterId.ParameterChannelGain, s_chanRange.Select(i => new ParameterChannelData((uint)i, true))),
            new ParameterStateCollection(ParameterId.ParameterChannelMute, s_chanRange.Select(i => new ParameterChannelData((uint)i, true)))
        };

        /// <summary>
        /// Each channel value is null here, unlike the set arguments, which give every channel
        /// true.
        /// </summary>
        private static readonly ParameterStateCollection[] s_requestParameterArgs = new[] 
        {
            ParameterId.ParameterChannelMute,
            ParameterId.ParameterMasterGain
        }.Select(i => new ParameterStateCollection(i, s_chanRange.Select(j => new ParameterChannelData((uint)j, null)))).ToArray();

        /// <summary>
        /// Matches the exact runtime type, so a subclass of a mapped type finds nothing. A miss
        /// leaves args null, which callers report as no test data.
        /// </summary>
        public static Arguments GetTestArgs(this Operation operation)
        {
            Arguments args;
            s_TestArgumentsMapping.TryGetValue(operation.GetType(), out args);
            return args;
        }

        /// <summary>
        /// Declared after the arrays it uses, because static initializers run in textual order and
        /// would otherwise capture null.
        /// </summary>
        private static readonly Dictionary<System.Type, Arguments> s_TestArgumentsMapping = new Dictionary<System.Type, Arguments>
        {
            { typeof(EchoOperation), new Arguments(Result.No, null)},
            { typeof(SetParameterOperation), new Arguments(Result.Update, s_setParameterArgs)},
            { typeof(UpdateParameterOperation), new Arguments(Result.NewValue, s_setParameterArgs)},
            { typeof(RequestParameterOperation), new Arguments(Result.Request, s_requestParameterArgs)},
        };
    }
}
