/*
 * Immutable pair of an id and a result with value equality: two pairs are equal when both parts
 * match under their default equality comparers, and the hash mixes both parts so equal pairs hash
 * alike.
 */
namespace DanteSerialUpdate
{
  internal sealed class IdResultPair<TId, TResult>
  {
    public IdResultPair(TId idValue, TResult resultValue)
    {
      id = idValue;
      result = resultValue;
    }

    #region Public Properties

    public TId id {get;}
    public TResult result {get;}

    #endregion

    #region Public Methods

    public override bool Equals(object value)
    {
      return 
          value is IdResultPair<TId, TResult>
        && System.Collections.Generic.EqualityComparer<TId>  .Default.Equals(id,     ((IdResultPair<TId, TResult>)value).id    )
        && System.Collections.Generic.EqualityComparer<TResult>.Default.Equals(result, ((IdResultPair<TId, TResult>)value).result);
    }
    public override int GetHashCode()
    {
      // Each step multiplies the running hash by a constant and adds one part's hash, so order
      // matters and swapping id and result generally changes the hash; the products overflow int,
      // so this relies on unchecked arithmetic.
      var hashcode = 528317146;
      hashcode = hashcode * -1521134295 + System.Collections.Generic.EqualityComparer<TId>  .Default.GetHashCode(id);
      hashcode = hashcode * -1521134295 + System.Collections.Generic.EqualityComparer<TResult>.Default.GetHashCode(result);
      return hashcode;
    }
    public override string ToString()
    {
      // Null parts format as empty text, e.g. a null result gives "{ id = 5, result =  }".
      return string.Format("{{ id = {0}, result = {1} }}", id?.ToString(), result?.ToString());
    }

    #endregion
  }
}
