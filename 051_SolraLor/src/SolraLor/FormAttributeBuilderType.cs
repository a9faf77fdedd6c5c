/*
 * Abstract base that leaves tracking and resetting of data changes to derived types.
 */
namespace SolraLor
{
	using PRIRORA.SolraLor;

	abstract class FormAttributeBuilderType :
			IHasMutableData
		{
		public abstract bool DataChanged { get; }

		public abstract
		void ResetDataChanged();


		protected FormAttributeBuilderType()
			{
			}
		}
	}
