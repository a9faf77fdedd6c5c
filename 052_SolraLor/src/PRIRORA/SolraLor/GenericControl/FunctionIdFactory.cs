namespace PRIRORA.SolraLor.GenericControl
{
	using System;
	using NetworkTypes;
	using Parameters;
	using PRIRORA.UtilsLib;

	/// <summary>A factory for <see cref="FunctionId" />s built from parameters with a common regularity, ordinal and index.</summary>
	public class FunctionIdFactory: IDisposable
	{
		private readonly AssignerRegularity regularity;
		private readonly int regular;
		private readonly int index;

		/// <summary>Construct.</summary>
		/// <param name="regularity">The regularity of <paramref name="regular"/>.</param>
		/// <param name="regular">Ordering ordinal value.</param>
		/// <param name="index">Zero based index.</param>
		public FunctionIdFactory(AssignerRegularity regularity, int regular, int index)
		{
			// Asserts only; in builds where PriroraAssert does not stop, bad values are still
			// stored and used in every FunctionId.
			PriroraAssert.Assert(regularity != AssignerRegularity.NotSet, "regularity is NotSet");
			PriroraAssert.Assert(regular >= AssignerRegularityHelper.Min(regularity), "regular is less than regularity.Min()");
			PriroraAssert.Assert(regular <= AssignerRegularityHelper.Max(regularity), "regular is more than regularity.Max()");
			this.regularity = regularity;
			this.regular = regular;
			this.index = index;
		}

		/// <summary>Build a <see cref="FunctionId" /> for a given parameter.</summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>The function id.</returns>
		public FunctionId BuildFunctionId(Parameter parameter)
		{
			PriroraAssert.Assert(parameter != null);
			// Only the name changes between ids; regularity, ordinal and index are shared by all
			// ids from this factory.
			return new FunctionId(parameter.Name, regularity, regular, index);
		}

		/// <inheritdoc  />
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Disposes resources.
		/// </summary>
		/// <param name="disposing">True when called from <see cref="Dispose()" />.</param>
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
