using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
  /// <summary>
  /// Group of elements that maps to a control group and a function group.
  /// </summary>
  internal class AssemblyConverter : DialogQueue
  {
    #region Fields

    private List<DialogQueue> children;

    /// <summary>
    /// Control group identifier.
    /// </summary>
    private readonly ControlGroupId controlGroupId;

    /// <summary>
    /// Function group identifier.
    /// </summary>
    private readonly FunctionGroupId functionGroupId;

    #endregion

    #region Constructors

    /// <summary>
    /// A null function group id is accepted and passed on unchanged to the function group built
    /// from this node.
    /// </summary>
    public AssemblyConverter( ControlGroupId controlGroupId, FunctionGroupId functionGroupId = null )
    {
      this.controlGroupId = controlGroupId;
      this.functionGroupId = functionGroupId;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Control group identifier.
    /// </summary>
    public ControlGroupId ControlGroupId => controlGroupId;

    /// <summary>
    /// Function group identifier.
    /// </summary>
    public FunctionGroupId FunctionGroupId => functionGroupId;

    #endregion

    #region Public methods

    /// <summary>
    /// The child list is created on first add, so a node with no children holds no list.
    /// </summary>
    public void ResolveGroup( DialogQueue child )
    {
      // Children keep insertion order and duplicates are kept; they are later added to the groups
      // in this order.
      if ( children is null )
        children = new List<DialogQueue>();

      children.Add( child );
    }

    #endregion

    #region DialogQueue members

    /// <summary>
    /// Yields an empty sequence, never null, when no child was ever added.
    /// </summary>
    public override IEnumerable<DialogQueue> UnregisterDialog => children ?? Enumerable.Empty<DialogQueue>();

    #endregion

  }
}
