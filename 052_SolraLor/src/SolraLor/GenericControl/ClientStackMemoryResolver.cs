/*
 * Builds the gain parameter with an initial value of 0.0. Its assigner is an offset-aware knob,
 * its storage is picked from the AutoSection argument, and its grouping is a master/slave link.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class ClientStackMemoryResolver
        :
            GainParameterControlRealGenericFunction
    {
        private readonly static string[] firstOutput = { "Gain", "Analogue Gain" };
        /// <summary>
        /// Forwarded unchanged to the assigner, which passes it to its base knob constructor right
        /// after ScaleType.Linear.
        /// </summary>
        private const double currentManagerAndgeneratorCache = 0.5;

        public ClientStackMemoryResolver(FunctionId previousKeywords, AutoSection urlInstance)
            :
                base(0.0)
        {
            SetFunctions(
                new EmulatorAttributeMemoryResolver(
                    previousKeywords,
                    DisplayAs.Gain,
                    firstOutput,
                    this,
                    currentManagerAndgeneratorCache),
                DeployBitmapAndJoinDirectory(urlInstance),
                QuoteStreamAndJoinDirectory());
        }
        
        private GenericStorage DeployBitmapAndJoinDirectory(AutoSection previousKeywords)
        {
            // AutoSection.No gives a storage that keeps nothing; every other value is handed to
            // the snapshot storage as it stands.
            if (previousKeywords == AutoSection.No)
            {
                return new NoGenericStorage(this);
            }
            else
            {
                return new OffsetRealSnapshotStorageGenericStorage(
                        this,
                        previousKeywords);
            }
        }

        private LinkToMasterSlaveGenericGrouping QuoteStreamAndJoinDirectory()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
