/*
 * Integer parameter controller whose only code passes its PageSerializerEditorSerializer to the
 * base ParameterController constructor.
 */
namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal class ResourceEditorEditorSerializer : ParameterController<int>
    // ReSharper restore InconsistentNaming
    {
        #region Constructors

        public ResourceEditorEditorSerializer(PageSerializerEditorSerializer parentUri)
            : base(parentUri)
        {
        }

        #endregion Constructors
    }
}
