/*
 * Parameter mapping whose subclasses supply only Parameter. Every attach, detach and refresh step
 * returns false, and reading MappingKey throws NotSupportedException.
 */
namespace SolraLor
{
using PRIRORA.SolraLor.Parameters;
using System;

internal abstract class ParameterMappingBase : IMapsToParameter
{
  public abstract Parameter Parameter { get; }

  protected ParameterMappingBase()
  {
  }

  public ParameterMappingKey MappingKey
  {
    get
    {
      throw new NotSupportedException();
    }
  }

  public bool BeginAttaching(Parameter attachingParameter)
  {
    // All six Begin and End hooks answer false, whatever parameter is passed.
    return false;
  }

  public bool EndAttaching(Parameter attachingParameter)
  {
    return false;
  }

  public bool BeginDetaching(Parameter detachingParameter)
  {
    return false;
  }

  public bool EndDetaching(Parameter detachingParameter)
  {
    return false;
  }

  public bool BeginRefreshingAttachment(Parameter refreshingParameter)
  {
    return false;
  }

  public bool EndRefreshingAttachment(Parameter refreshingParameter)
  {
    return false;
  }
}
}
