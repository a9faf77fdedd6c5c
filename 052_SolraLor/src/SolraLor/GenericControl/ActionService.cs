/*
 * Exposes a double-valued gain control whose value object is built by the nested GainController.
 * That object starts at 0.0, uses the names in Names and a step of 0.5, and is wired to a
 * ProjectSerializer, a ConditionEditor carrying autoSection and a ProcessToken. EditSolution
 * reaches back into that control's assigner function to pass it a listener, so it depends on the
 * wiring done in the GainController constructor.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public sealed class ActionService
       : AssistantSite
    {
        public ActionService(FunctionId functionId, AutoSection autoSection = default(AutoSection))
            : base(new GainController(functionId, autoSection)) {}
        
        public ActionService(string path, AssignerRegularity regularity, int assignments, int index, AutoSection autoSection )
            : this( new FunctionId(path, regularity, assignments, index), autoSection ) {}

        
        /// <summary>
        /// The `as` cast yields null if the assigner function is not a ProjectSerializer, and the
        /// CleanStream call then throws NullReferenceException.
        /// </summary>
        public void EditSolution(ImageTree<double> valueChanged)
        {
            (Exit.GenericAssignerFunction as ProjectSerializer).CleanStream(valueChanged);
        }


        #region Internal : class GainController

        private sealed class GainController : PartitionSettings
        {
            static readonly string[] Names = new string[] { "Gain", "Analogue Gain" };
            const double GainStep = 0.5;

            public GainController(FunctionId functionId, AutoSection autoSection) 
                : base( 0.0 )
            {
                HidePlugin(
                    new ProjectSerializer(functionId, DisplayAs.NumericTextOutput, Names, this, GainStep ),
                    new ConditionEditor(this, autoSection),
                    new ProcessToken(this)
                );
            }
        }

        #endregion
    }
}
