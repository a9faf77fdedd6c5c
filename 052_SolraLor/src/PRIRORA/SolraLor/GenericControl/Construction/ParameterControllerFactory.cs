/*
 * Base for the factories that turn a parameter into a controller. Each subclass names the
 * parameter type it handles and implements Build; BuildParameterController derives legends from
 * the parameter name, calls Build, then runs the BuildControllerComplete hook.
 */
using System;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.GenericControl.Construction
{
    public abstract class ParameterControllerFactory
    {
        /// <summary>
        /// Legends longer than this get an extra compacted form.
        /// </summary>
        public const int ShortLegendLength = 4;

        protected internal abstract Type ControlledParameterType { get; }

        protected abstract ParameterController Build(Args args);

        protected ParameterControllerFactory() { }

        protected Args BuildArgs(Parameter parameter, FunctionId functionId)
        {
            string fullLegend = parameter.Name;
            int knobIndex = fullLegend.LastIndexOfAny(new[] { '.' });
            // The legend is the text after the last '.', unless there is none or it ends the name:
            // "Eq.Gain" gives "Gain", "Gain." and "Gain" keep the whole name.
            string shortLegend = (knobIndex == -1 || knobIndex == fullLegend.Length - 1) ? fullLegend : fullLegend.Substring(knobIndex + 1);

            // "Gain" (4 chars) gives one legend; "Frequency" gives its compacted 4-character form
            // followed by the full word.
            string[] legends = shortLegend.Length <= ShortLegendLength ? new[] { shortLegend } 
                : new[] { shortLegend.Compact(CompactMode.Auto, ShortLegendLength), shortLegend };

            return new Args
            {
                FunctionId = functionId,
                Legends = legends
            };
        }

        internal virtual ParameterController BuildParameterController(Parameter parameter, FunctionId functionId)
        {
            // The hook runs after Build and gets the original parameter and function id, not the
            // controller; the base hook does nothing.
            ParameterController pc = Build(BuildArgs(parameter, functionId));
            BuildControllerComplete(parameter, functionId);
            return pc;
        }

        protected internal virtual void BuildControllerComplete(Parameter parameter, FunctionId functionId) { }

        protected class Args
        {
            public FunctionId FunctionId { get; set; }
            public string[] Legends { get; set; }
        }
    }
}
