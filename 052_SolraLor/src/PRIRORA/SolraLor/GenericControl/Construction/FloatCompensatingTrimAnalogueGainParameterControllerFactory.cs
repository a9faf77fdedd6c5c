/*
 * Handles trim gain parameters that carry a null offset: Build gives the usual analogue gain
 * controller, then BuildControllerComplete adds a LED status object on the same function id. The
 * LED table starts from a shared static map of values to LED states and is shifted by the
 * parameter's DefaultNullOffset, so the LED states are keyed relative to that offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public class FloatCompensatingTrimAnalogueGainParameterControllerFactory : ParameterControllerFactory
    {
        /// <summary>
        /// Passed to every RealToLed built here, alongside the per-parameter value table.
        /// </summary>
        private static readonly LedValueEventArgs NonLocalCompensationLedEventArgs
            = LedValueEventArgs.Create(LedStatus.On, LedColourType.Orange, LedColourType.Off);

        /// <summary>
        /// Shared template: 0 maps to off, 1e-6 and above in key order to green; it is copied
        /// before any change.
        /// </summary>
        private static readonly SortedDictionary<double, LedValueEventArgs> GainCompensationLedValues
        = new SortedDictionary<double, LedValueEventArgs>
        {
            { 0, LedValueEventArgs.Off },
            { 1e-6, LedValueEventArgs.Create(LedStatus.On, LedColourType.Green, LedColourType.Off) },
        };

        protected internal override Type ControlledParameterType => typeof(FloatCompensatingTrimGainParameter);

        protected internal override void BuildControllerComplete(Parameter parameter, FunctionId functionId)
        {
            float compDecibels = 0;
            // Any other parameter type keeps an offset of 0, leaving the table unshifted.
            if (parameter is FloatCompensatingTrimGainParameter fctgp)
            {
                compDecibels = fctgp.DefaultNullOffset;
            }

            // Copying protects the static template, which every call would otherwise shift again.
            SortedDictionary<double, LedValueEventArgs> ledValues = new SortedDictionary<double, LedValueEventArgs>(GainCompensationLedValues);
            // Offsets within 0.0001 of zero are treated as none.
            if (Math.Abs(compDecibels) > 0.0001f)
            {
                // Keys can't be changed in place, so each entry is removed and re-added; iterating
                // a ToArray snapshot avoids modifying the dictionary while enumerating it. With an
                // offset of 6, keys 0 and 1e-6 become -6 and -5.999999.
                foreach (double k in ledValues.Keys.ToArray())
                {
                    LedValueEventArgs v = ledValues[k];
                    ledValues.Remove(k);
                    ledValues.Add(k - compDecibels, v);
                }
            }

            // The name is the function name plus ".LedStatus", with three legends from short to
            // long.
            new RealToLed(functionId, functionId.Name + ".LedStatus", new[] { "GCSt", "Gain Comp Status", "Gain Compensation Status" }, 
                          ledValues, NonLocalCompensationLedEventArgs);
        }

        protected override ParameterController Build(Args args)
        {
            return new FloatAnalogueGainParameterController(args.FunctionId, default, null);
        }
    }
}
