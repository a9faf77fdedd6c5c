/*
 * Abstract base that satisfies the assigner-scope loading interface with a LoadInScope that
 * ignores its scope.
 */
namespace UIFramework.Assigner
{
    internal abstract class DomainType
        :
        PRIRORA.UIFramework.Assigner.ILoadsInAssignerScope
    {
        protected DomainType()
        {
        }

        public void LoadInScope(PRIRORA.UIFramework.Assigner.AssignerScope assignerScope)
        {
        }
    }
}
