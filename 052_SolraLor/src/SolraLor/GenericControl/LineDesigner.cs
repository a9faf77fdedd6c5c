/*
 * Integer parameter controller built over a PathEditor, which is handed unchanged to the base.
 */
using PRIRORA.SolraLor.GenericControl;



namespace SolraLor.GenericControl
{
	class LineDesigner : ParameterController<int>
	{
		public LineDesigner(PathEditor currentKeywords)
			: base(currentKeywords)
		{
		}
	}
}
