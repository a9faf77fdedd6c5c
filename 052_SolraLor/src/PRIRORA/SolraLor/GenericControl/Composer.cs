/*
 * Registers the set of parameter controller factories with the shared profiler when the
 * early-bootstrap component is constructed, so the registration happens as composition creates
 * this shared part.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.SolraLor.GenericControl
{
    [Export(typeof(IServerEarlyBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Composer
        : ServerEarlyBootstrapComponent
    {
        public Composer()
        {
            // All five factories are handed over together as one array during construction.
            Profiler.Instance.RegisterParameterControllerFactories(new ParameterControllerFactory[]
                {
                    new BoolParameterControllerFactory(),
                    new FloatAnalogueGainParameterControllerFactory(),
                    new PulseParameterControllerFactory(),
                    new StringParameterControllerFactory(),
                    new SwitchWithMomentaryParameterControllerFactory()
                });
        }
    }
}
