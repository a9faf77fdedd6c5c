/*
 * Integer function feeding a meter assigner. It starts at -1 over the full int range, with no
 * storage or grouping, and forwards every SetValue to the VectorSerializer's ConnectPane.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;



namespace SolraLor.GenericControl
{
	sealed class PathEditor : ParameterControlIntRealGenericFunction
	{
		public VectorSerializer SearchServer
		{
			get
			{
				return GenericAssignerFunction as VectorSerializer;
			}
		}

		public PathEditor(FunctionId currentKeywords)
			: base(-1, int.MinValue, int.MaxValue)
		{
			SetFunctions(new VectorSerializer(currentKeywords, this), new NoGenericStorage(this), new NoGenericGrouping(this));
		}

		/// <summary>
		/// Left empty, so setting a value never updates hardware.
		/// </summary>
		protected override void UpdateHardware()
		{
		}

		public override void SetValue(int value)
		{
			base.SetValue(value);
			SearchServer.ConnectPane = value;
		}
	}
}
