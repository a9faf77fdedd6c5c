/*
 * Reconciles the aliasing of every domain in a NetTable in two passes. The first pass resolves
 * each domain's alias through the PaneMethodTree: an unresolved alias is cleared, a found target
 * is given this domain's address, and any other returned domain is handed to
 * DisposeRegistryAndPublishLine; every returned domain is recorded. The second pass clears the
 * configuration of each domain still marked as aliased by another but not recorded, so it must run
 * only after the first pass has finished. Dispose drops the recorded set and both references.
 */
namespace SolraLor
{
  internal sealed class BuilderStreamMethodTree : PRIRORA.UtilsLib.DisposableObject {
    private PRIRORA.SolraLor.NetTable generatorIDAndpreviousLine;
    private PaneMethodTree firstVersionAndpreviousLine;
    /// <summary>
    /// Domains returned as alias targets during the current reconciliation; the second pass spares
    /// exactly these.
    /// </summary>
    private System.Collections.Generic.HashSet<PRIRORA.SolraLor.Domains.Domain> valuesInitializedAndpreviousLine = new System.Collections.Generic.HashSet<PRIRORA.SolraLor.Domains.Domain>();

    public BuilderStreamMethodTree(PRIRORA.SolraLor.NetTable outputCollection, PaneMethodTree childWrapper) {
      generatorIDAndpreviousLine = outputCollection;
      firstVersionAndpreviousLine = childWrapper;
    }

    private static void AllocateMenuAndPublishLine(
      PRIRORA.SolraLor.Domains.Domain outputCollection) {
      // Resets the configuration to the domain's own address with both other slots set to NoAlias.
      outputCollection.UpdateAliasingConfiguration(new PRIRORA.SolraLor.Domains.AliasingConfiguration(outputCollection.Address, PRIRORA.SolraLor.Domains.Domain.NoAlias, PRIRORA.SolraLor.Domains.Domain.NoAlias));
    }

    public void SplitMethodAndPublishLine() {
      foreach (PRIRORA.SolraLor.Domains.Domain domain in generatorIDAndpreviousLine.AllDomains) {
        this.ProcessComponentAndPublishLine(domain);
      }
      this.HideMenuAndPublishLine();
    }

    private void ProcessComponentAndPublishLine(PRIRORA.SolraLor.Domains.Domain outputCollection) {
      PRIRORA.SolraLor.Address alias = outputCollection.Aliasing;
      // Domains without an alias have nothing to resolve and are not recorded.
      if (alias == PRIRORA.SolraLor.Domains.Domain.NoAlias) {
        return;
      }
      bool isFound;
      PRIRORA.SolraLor.Domains.Domain target = firstVersionAndpreviousLine.CloseDeviceAndPublishLine(alias, out isFound);
      if (target == null) {
        BuilderStreamMethodTree.AllocateMenuAndPublishLine(outputCollection);
      }
      else {
        // The target keeps its own address and takes this domain's address in the second slot of
        // its configuration.
        if (isFound) {
          target.UpdateAliasingConfiguration(new PRIRORA.SolraLor.Domains.AliasingConfiguration(target.Address, outputCollection.Address, PRIRORA.SolraLor.Domains.Domain.NoAlias));
        } else {
          outputCollection.DisposeRegistryAndPublishLine(target, true);
        }
        // Recording happens in both non-null branches, so the second pass leaves these targets
        // untouched.
        valuesInitializedAndpreviousLine.Add(target);
      }
    }

    private void HideMenuAndPublishLine() {
      System.Collections.Generic.IEnumerable<PRIRORA.SolraLor.Domains.Domain> domains = generatorIDAndpreviousLine.AllDomains;
      // The delegate is created once and cached in the static field for later calls.
      System.Func<PRIRORA.SolraLor.Domains.Domain, bool> predicate1 = AliasFilters.childWrapper ?? (AliasFilters.childWrapper = new System.Func<PRIRORA.SolraLor.Domains.Domain, bool>(AliasFilters.outputCollection.RebuildServer));
      // Two filters apply in turn: AliasedBy is not NoAlias, and the domain is not in the recorded
      // set.
      foreach (PRIRORA.SolraLor.Domains.Domain domain in System.Linq.Enumerable.Where<PRIRORA.SolraLor.Domains.Domain>(System.Linq.Enumerable.Where<PRIRORA.SolraLor.Domains.Domain>(domains, predicate1), new System.Func<PRIRORA.SolraLor.Domains.Domain, bool>(this.DetachMemoryAndPublishLine))) {
        domain.UpdateAliasingConfiguration(new PRIRORA.SolraLor.Domains.AliasingConfiguration(domain.Address, PRIRORA.SolraLor.Domains.Domain.NoAlias, PRIRORA.SolraLor.Domains.Domain.NoAlias));
      }
    }

    protected override void Dispose(bool canDisposeManagedResources) {
      try {
        // Only managed cleanup touches the set and references; base disposal runs even if that
        // step throws.
        if (canDisposeManagedResources) {
          valuesInitializedAndpreviousLine.Clear();
          firstVersionAndpreviousLine = null;
          generatorIDAndpreviousLine = null;
        }
      }
      finally {
        base.Dispose(canDisposeManagedResources);
      }
    }

    private bool DetachMemoryAndPublishLine(PRIRORA.SolraLor.Domains.Domain outputCollection) {
      return !valuesInitializedAndpreviousLine.Contains(outputCollection);
    }

    [System.Serializable]
    private sealed class AliasFilters {
      public static System.Func<PRIRORA.SolraLor.Domains.Domain, bool> childWrapper;
      public static readonly BuilderStreamMethodTree.AliasFilters outputCollection = new BuilderStreamMethodTree.AliasFilters();

      internal bool RebuildServer(PRIRORA.SolraLor.Domains.Domain outputCollection) {
        return outputCollection.AliasedBy != PRIRORA.SolraLor.Domains.Domain.NoAlias;
      }
    }
  }
}
