/*
 * Groups parameter data entries under one parameter ID and combines collections that share that
 * ID. A null input is stored as null and surfaces as an empty sequence. Merge produces a new
 * collection built from this collection's entries and the other's.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public sealed class ParameterStateCollection
    {
        private readonly ParameterId parameterId;
        private readonly ParameterData[] states;

        public ParameterStateCollection(ParameterId parameterId, IEnumerable<ParameterData> states = null)
        {
            this.parameterId = parameterId;
            // ToArray copies the input, so later changes to the source sequence do not alter this
            // collection.
            this.states = states?.ToArray();
        }

        public ParameterId ParameterId
        {
            get { return parameterId; }
        }

        public IEnumerable<ParameterData> States
        {
            get
            {
                IEnumerable<ParameterData> result = states;
                return result ?? Enumerable.Empty<ParameterData>();
            }
        }

        public ParameterStateCollection Merge(ParameterStateCollection other)
        {
            PriroraAssert.Assert(null != other);
            // Collections for different parameters are not merged; the caller gets null rather
            // than an exception.
            if (other.ParameterId != ParameterId) return null;
            ParameterData[] otherStates = other.States.ToArray();

            // When the other collection is empty, this same instance is returned, not a copy.
            if (otherStates.Length == 0) return this;
            IEnumerable<ParameterData> merged;
            if (states != null)
            {
                IEnumerable<ParameterData>[] parts = new IEnumerable<ParameterData>[] {states, otherStates};
                merged = Enumerables.Flatten(parts);
            }
            else
            {
                // When this collection has no entries, only the other's entries are used, without
                // calling Flatten.
                merged = otherStates;
            }

            return new ParameterStateCollection(ParameterId, merged);
        }

        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine(ParameterId.ToString())
                .AppendLine(States.AsString(true, false, " "))
                .ToString();
        }
    }
}
