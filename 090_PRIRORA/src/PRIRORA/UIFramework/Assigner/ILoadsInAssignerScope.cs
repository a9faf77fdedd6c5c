namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A view model that builds its assigner controls within a scope.
    /// </summary>
    public interface ILoadsInAssignerScope
    {
        void LoadInScope(AssignerScope assignerScope);
    }
}
