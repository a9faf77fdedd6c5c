/*
 * Narrows AssignableControlAttribute so its single constructor takes only a
 * DanteModuleParameterId, passing caption list and id straight to the base.
 */
namespace SB_32_24.ViewModels
{
    using PRIRORA.SB_32_24;
    using PRIRORA.UIFramework.Assigner.Annotations;

    internal class ActionAttribute : AssignableControlAttribute
    {
        #region Конструктор

        public ActionAttribute(string captionList, DanteModuleParameterId firstQuery) : base(captionList, firstQuery)
        {
        }

        #endregion
    }
}
