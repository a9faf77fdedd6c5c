/*
 * Immutable pair of two generic values with value semantics: Equals compares both fields with
 * default comparers, GetHashCode folds both hashes into one, and ToString prints both.
 */
using System;
using System.Collections.Generic;


namespace UIFramework.Assigner {



  sealed internal class BitmapSettings<TVm, TN> {

    private readonly TVm nameAvailable;
    private readonly TN versionList;


    public BitmapSettings ( TVm nameAvailable,
                               TN versionList ) {
      this.nameAvailable = nameAvailable;
      this.versionList = versionList;
    }


    public TVm vm => nameAvailable;

    public TN n => versionList;


    /// <summary>
    /// Only an instance with identical type arguments can match, and two null fields count as
    /// equal.
    /// </summary>
    public override bool Equals ( object value ) =>
      value is BitmapSettings <TVm, TN> e &&
        EqualityComparer <TVm> .Default.Equals ( nameAvailable, e.nameAvailable ) &&
        EqualityComparer <TN>  .Default.Equals ( versionList, e.versionList );


    /// <summary>
    /// A fixed seed is multiplied, then each field hash is added and multiplied in turn; unchecked
    /// covers only the constant seed product.
    /// </summary>
    public override int GetHashCode () =>
      ( ( unchecked ( 1812331539 *  -1521134295 ) +
          EqualityComparer <TVm> .Default.GetHashCode ( nameAvailable ) ) *
        -1521134295 +
        EqualityComparer <TN> .Default.GetHashCode ( versionList ) );


    /// <summary>
    /// Doubled braces print literal braces, so vm 3 and n "x" give "{ vm = 3, n = x }".
    /// </summary>
    public override string ToString () =>
      $"{{ {nameof(vm)} = {vm}, {nameof(n)} = {n} }}";

  }

}
