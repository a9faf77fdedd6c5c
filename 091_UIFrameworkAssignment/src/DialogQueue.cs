/*
 * Base tree element whose UnregisterDialog yields no children unless a subclass such as
 * AssemblyConverter overrides it.
 */
using System.Collections.Generic;

namespace UIFramework.Assignment
{
  internal abstract class DialogQueue
  {
    protected DialogQueue()
    {
    }

    #region Public properties

    public virtual IEnumerable<DialogQueue> UnregisterDialog
    {
      get { yield break; }
    }

    #endregion

  }
}
