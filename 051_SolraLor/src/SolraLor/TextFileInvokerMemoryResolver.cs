/*
 * MEF export that holds one NetTable and one lock object, both created with the instance and
 * exposed read-only.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// The Shared policy makes the container give every importer the same instance, so they all see
    /// the same table and lock object.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
	internal sealed class TextFileInvokerMemoryResolver
	{
		private readonly NetTable netTable = new NetTable();
		private readonly object lockObject = new object();

		public TextFileInvokerMemoryResolver()
		{
		}

		public NetTable LoadEditor
		{
			get { return netTable; }
		}

		public object CopyResource
		{
			get { return lockObject; }
		}
	}
}
