/*
 * Builds one assigner function per regular of a fixed regularity and returns them in a dictionary
 * keyed by regular. BuildFunctions enumerates the regularity's regulars and turns each into a
 * FunctionId that carries the builder's name and index 0. It passes each id to the caller's
 * factory, and the Regular property of each result becomes its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
    public class DeviceFunctionsDictionaryBuilder<TAssignerFunction> where TAssignerFunction : AssignerFunction
    {
        private readonly AssignerRegularity regularity;
        private readonly string name;

        public DeviceFunctionsDictionaryBuilder(string name, AssignerRegularity regularity)
        {
            this.name = name; 
            this.regularity = regularity;
        }

        public AssignerRegularity Regularity
        {
            get { return regularity; }
        }

        public string Name
        {
            get { return name; }
        }

        private FunctionId CreateFunctionId(int regular)
        {
            return new FunctionId(Name, Regularity, regular, 0); 
        }

        /// <summary>
        /// Creates one assigner function for each regular of the regularity, keyed by regular.
        /// </summary>
        public Dictionary<int, TAssignerFunction> BuildFunctions(Func<FunctionId, TAssignerFunction> func)
        {
            // The query is lazy, so the caller's factory runs only when ToDictionary enumerates it
            // below.
            var functionsByRegular = Regularity.AllRegulars().Select(CreateFunctionId).Select(func);

            // ToDictionary throws if two functions report the same Regular, for example when the
            // factory ignores the id passed to it.
            var functions = functionsByRegular.ToDictionary(
                function => function.Regular,
                function => function);

            return functions;
        }
    }
}
