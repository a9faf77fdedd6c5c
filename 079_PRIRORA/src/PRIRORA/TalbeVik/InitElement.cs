/*
 * Runs one named initialisation delegate as a step of an init sequence, tracing its name and
 * timing it through a shared InitTimer. A failure is asserted with the step's name and then
 * rethrown, so the enclosing section stops running further entries.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Text;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public class InitElement : IPerformsInit
    {
        #region Variables

        private readonly SeverityTraceSource initTrace;
        private readonly InitTimer timer;
        private readonly string name;
        private readonly InitElementImpl impl;

        #endregion

        #region Construction

        public InitElement(SeverityTraceSource initTrace, InitTimer timer, string name, InitElementImpl impl)
        {
            this.initTrace = initTrace;
            this.timer = timer;
            this.name = name;
            this.impl = impl;
        }

        #endregion

        #region Properties

        private SeverityTraceSource InitTrace => initTrace;

        private InitTimer InitTimer => timer;

        public string Name => name;

        private InitElementImpl Impl => impl;

        #endregion

        #region IPerformsInit implementation

        public void PerformInit(InitParameters parameters)
        {
            try
            {
                InitTrace.TraceInformation(Name);
                // The same parameters object given to the section is passed straight to the
                // delegate; if the delegate throws, Init exits before InitEnd, so no timing is
                // recorded for this step.
                this.InitTimer.Init(Name, () => { Impl(parameters); });
            }
            catch (Exception e)
            {
                PriroraAssert.Assert(false, string.Format("InitElement '{0}': Initialisation failed with {1}", Name, e));
                throw;
            }
        }

        public void Print(StringBuilder stringBuilder, string prefix = "") => stringBuilder.Append(prefix).AppendLine(Name);

        #endregion
    }
}
