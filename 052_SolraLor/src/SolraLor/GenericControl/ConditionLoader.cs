/*
 * Derives a FunctionId for a parameter from its name plus a regularity and two numbers fixed at
 * construction, so parameters with equal names always get the same constructor arguments. It also
 * carries the standard dispose hook, which is empty here and meant for subclasses to override.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class ConditionLoader : IDisposable
    {
        readonly AssignerRegularity regularity;
        readonly int firstNumber;
        readonly int secondNumber;

        public ConditionLoader(AssignerRegularity regularity, int firstNumber, int secondNumber)
        {
            this.regularity = regularity;
            this.firstNumber = firstNumber;
            this.secondNumber = secondNumber;
        }

        public FunctionId SortPlugin(Parameter parameter)
        {
            return new FunctionId(parameter.Name, regularity, firstNumber, secondNumber);
        }

        ~ConditionLoader()
        {
            BatchBuildTemplate(false);
        }

        void IDisposable.Dispose()
        {
            BatchBuildTemplate(true);
        }

        /// <summary>
        /// Receives true from Dispose and false from the finalizer.
        /// </summary>
        protected virtual void BatchBuildTemplate(bool disposing)
        {
        }
    }
}
