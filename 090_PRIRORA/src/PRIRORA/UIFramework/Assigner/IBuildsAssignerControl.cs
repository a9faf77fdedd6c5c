namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A view model that builds one assigner control, named within a scope.
    /// </summary>
    public interface IBuildsAssignerControl
    {
        void BuildAssignerControl(AssignerScope assignerScope, string name);
    }
}
