/*
 * Abstract parameter mapping that declines every attach, detach and refresh request; derived
 * classes only supply the Parameter.
 */
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
  internal abstract class EditorEditor : IMapsToParameter
  {
    /// <summary>
    /// Reading the mapping key always throws NotSupportedException.
    /// </summary>
    public ParameterMappingKey MappingKey => throw new System.NotSupportedException();

    protected EditorEditor ()
    {
    }

    public abstract Parameter Parameter { get; }

    /// <summary>
    /// This begin/end attach hook and each of the detach and refresh hooks below return false for
    /// any parameter.
    /// </summary>
    public bool BeginAttaching (Parameter attachingParameter)
    {
      return false;
    }

    public bool EndAttaching (Parameter attachingParameter)
    {
      return false;
    }

    public bool BeginDetaching (Parameter detachingParameter)
    {
      return false;
    }

    public bool EndDetaching (Parameter detachingParameter)
    {
      return false;
    }

    public bool BeginRefreshingAttachment (Parameter refreshingParameter)
    {
      return false;
    }

    public bool EndRefreshingAttachment (Parameter refreshingParameter)
    {
      return false;
    }
  }
}
