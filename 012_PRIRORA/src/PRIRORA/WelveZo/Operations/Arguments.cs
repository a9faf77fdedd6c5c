/*
 * Carries either the outcome of decoding a message or the input for encoding one: a Result kind,
 * an optional array of parameter state collections, and a settable ResultCode. The main
 * constructor checks that Get, Set and Update results come with parameter states, and that Set and
 * Update states hold no null channel data. The two supplementary constructors build a single
 * collection directly. Callers read the states through a property that hands out a copy of the
 * array.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::WelveZo;

    using PRIRORA.UtilsLib;

    public class Arguments
    {
        public readonly Result Result;
        private readonly ParameterStateCollection[] parameterStates;
        /// <summary>
        /// No constructor sets this, so it keeps its default until assigned through the ResultCode
        /// property; ToString reports it for UnhandledResultCode.
        /// </summary>
        private ResultCode resultCode;

        #region Supplementary ctors
        public Arguments(Result result, VersionedParameterId parameterId)
        {
            this.Result = result;
            this.parameterStates = new[] {new ParameterStateCollection(parameterId)};
        }

        /// <summary>
        /// Wraps one state value as a single channel entry marked ResultCode.Ok, giving a
        /// collection with exactly one channel.
        /// </summary>
        public Arguments(Result result, VersionedParameterId parameterId, object state)
        {
            this.Result = result;
            this.parameterStates = new[]
                                  {
                                      new ParameterStateCollection(
                                          parameterId,
                                          new[]
                                              {
                                                  new ParameterChannelData(
                                                      state: state,
                                                      resultCode: ResultCode.Ok)
                                              })
                                  };
        }
        #endregion

        public Arguments(Result result, IEnumerable<ParameterStateCollection> parameterStates = null)
        {
            // Validation runs before any field is set, so an invalid combination throws and no
            // instance is produced. For example, Arguments(Result.Get) with no states throws
            // ArgumentNullException, while Arguments(Result.None) passes and leaves the states
            // null.
            ValidateParameters(result, parameterStates);

            this.Result = result;
            if (parameterStates != null)
            {
                // Copied into an array so later changes to the caller's sequence do not alter this
                // instance; the sequence is enumerated here and once during validation.
                this.parameterStates = parameterStates.ToArray();
            }
        }

        public static bool ParametersAreRequired(Result result)
        {
            switch (result)
            {
                case Result.Get:
                case Result.Set:
                case Result.Update:
                    return true;

                default:
                    return false;
            }
        }

        public static bool ParameterStatesAreRequired(Result result)
        {
            switch (result)
            {
                case Result.Set:
                case Result.Update:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Get needs a non-null sequence but accepts null PerChannelStates inside it. Set and
        /// Update also reject any collection with null PerChannelStates or any null channel entry,
        /// throwing ArgumentException.
        /// </summary>
        private static void ValidateParameters(Result result, IEnumerable<ParameterStateCollection> parameterStates)
        {
            if (parameterStates == null)
            {
                if (ParametersAreRequired(result))
                {
                    throw new ArgumentNullException(nameof(parameterStates), "Parameter states must be provided for result " + result);
                }
                return;
            }

            var states = parameterStates.ToArray();
            if (ParameterStatesAreRequired(result))
            {
                if (states.Any(state => state.PerChannelStates == null)
                    || states.SelectMany(state => state.PerChannelStates).Any(channelData => channelData == null))
                {
                    throw new ArgumentException(nameof(parameterStates));
                }
            }
        }

        public ResultCode ResultCode
        {
            get { return this.resultCode; }
            set { this.resultCode = value; }
        }

        public ParameterStateCollection[] ParameterStates
        {
            get
            {
                if (this.parameterStates == null) return null;

                // Returns a shallow copy, so callers cannot replace entries of the internal array,
                // though the collections themselves are shared.
                return (ParameterStateCollection[])this.parameterStates.Clone();
            }
        }

        public override string ToString()
        {
            switch (this.Result)
            {
                case Result.None:
                    return "No arguments";
                case Result.Get:
                case Result.Set:
                case Result.Update:
                    return string.Format("{0} {1}", this.Result, this.parameterStates.AsString(true));
                case Result.BadChecksum:
                    return "Bad checksum.";
                case Result.UnhandledResultCode:
                    return string.Format("Unhandled result: {0}.", this.ResultCode);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
