/*
 * Float-based version of ActionService. The nested GainController derives from IconHelper and
 * starts at 0.0f. It wires a ProjectSerializer with the names in Names and a step of 0.5, a
 * ConditionEditor carrying autoSection, and a ProcessToken.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public sealed class PluginContext 
        : MenuItemSite
    {
        public PluginContext(FunctionId functionId, AutoSection autoSection = default(AutoSection))
            : base(new GainController(functionId, autoSection)) {}

        /// <summary>
        /// Takes a double-valued listener although the control holds a float. The `as` cast yields
        /// null if the assigner function is not a ProjectSerializer, and the call then throws.
        /// </summary>
        public void EditSolution(ImageTree<double> valueChanged)
        {
            (Exit.GenericAssignerFunction as ProjectSerializer).CleanStream(valueChanged);
        }


        #region Internal : class GainController

        private sealed class GainController : IconHelper
        {
            static readonly string[] Names = new string[]{ "Gain", "Analogue Gain" };

            const double GainStep = 0.5;

            #region Constructor
            public GainController(FunctionId functionId, AutoSection autoSection)
                : base(0.0f)
            {
                HidePlugin(

                    new ProjectSerializer(functionId, DisplayAs.NumericTextOutput, Names, this, GainStep),
                    new ConditionEditor(this, autoSection),

                    new ProcessToken(this)
                );
            } 
            #endregion

        }
        
        #endregion
    }
}
