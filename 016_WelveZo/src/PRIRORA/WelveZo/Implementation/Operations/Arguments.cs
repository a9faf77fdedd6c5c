/*
 * Bundles the outcome of an operation: a Result, the parameter states it concerns, and a settable
 * comms contract and result code. The two single-parameter constructors always build a one-entry
 * state array. The general constructor first runs ResultExtensions.ValidateParameterStates, so
 * there Get, Set and Update need non-null states, and Set and Update also need non-null data.
 * ToString turns the whole object into a one-line description.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    public class Arguments
    {
        public readonly Result Result;
        readonly ParameterStateCollection[] m_parameterStates;
        CommsContract m_commsContract;
        ResultCode m_resultCode;

        public Arguments(Result result, ParameterId parameterId)
        {
            Result = result;
            // No ParameterData list is given, so this collection's States stays null, and this
            // constructor skips validation.
            m_parameterStates = new [] { new ParameterStateCollection(parameterId, null) };
        }

        public Arguments(Result result, ParameterId parameterId, object state)
        {
            UtilsLib.PriroraAssert.Assert(state != null);
            Result = result;
            m_parameterStates = new [] { new ParameterStateCollection(parameterId, new ParameterData[] { new ParameterData(state) })};
        }

        public Arguments(Result result, IEnumerable<ParameterStateCollection> parameterStates = null)
        {
            global::WelveZo.Implementation.ResultExtensions.ValidateParameterStates(result, parameterStates);
            Result = result;
            // A null sequence leaves m_parameterStates null, which validation allows only for
            // results other than Get, Set and Update.
            if (parameterStates != null)
                m_parameterStates = parameterStates.ToArray();
        }

        public CommsContract CommsContract
        {
            get { return m_commsContract; }
            set { m_commsContract = value; }
        }

        public ResultCode ResultCode
        {
            get { return m_resultCode; }
            set { m_resultCode = value; }
        }

        public ParameterStateCollection[] ParameterStates
        {
            get
            {
                if (m_parameterStates == null)
                    return null;

                // Clone makes a shallow copy: callers can't swap entries in the stored array, but
                // they share the same collection objects.
                return m_parameterStates.Clone() as ParameterStateCollection[];
            }
        }

        public override string ToString()
        {
            switch (Result)
            {
                case Result.None:
                    return "No arguments";

                case Result.Get:
                case Result.Set:
                case Result.Update:
                    return string.Format("{0} {1}", Result, m_parameterStates.AsString(true, false, " "));

                case Result.BadChecksum:
                    return "Bad checksum.";

                case Result.DataAssumedCorrupt:
                    return "Data assumed corrupt";

                case Result.UnhandledResultCode:
                    return string.Format("Unhandled result code: {0}.", ResultCode);

                default:
                    return string.Format("Unknown result: {0}.", Result);
            }
        }
    }
}
