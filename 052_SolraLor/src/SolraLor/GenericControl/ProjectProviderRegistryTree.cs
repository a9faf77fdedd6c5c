using System;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A disposable utility class that can create <see cref="FunctionId"/>s for parameters.
    /// </summary>
    public class ProjectProviderRegistryTree : IDisposable
    {
        private readonly AssignerRegularity category;
        private readonly int instance;
        private readonly int channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectProviderRegistryTree"/> class.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="channel">The channel.</param>
        public ProjectProviderRegistryTree(AssignerRegularity category, int instance, int channel)
        {
            this.category = category;
            this.instance = instance;
            this.channel = channel;
        }

        /// <summary>
        /// Creates the function id for the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public FunctionId InsertPane(Parameter parameter)
        {
            // The id combines the parameter name with this factory's fixed category, instance and
            // channel, so equal names give equal ids.
            return new FunctionId(parameter.Name, category, instance, channel);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ProjectProviderRegistryTree"/> class.
        /// </summary>
        ~ProjectProviderRegistryTree()
        {
            // The finalizer passes false so that managed objects are not touched.
            UnregisterEditor(false);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        void IDisposable.Dispose()
        {
            // This isn't followed by GC.SuppressFinalize, so the finalizer still runs for disposed
            // instances.
            UnregisterEditor(true);
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> free managed resources.</param>
        /// <remarks>
        /// This class holds no resources, so this method is empty.
        /// </remarks>
        protected virtual void UnregisterEditor(bool disposing)
        {
        }
    }
}
