/*
 * Exposes DapiEnvironment; its internal constructor limits creation to this assembly.
 */
namespace PRIRORA.DanteDotNet
{
  /// <inheritdoc />
  public class Environment : DanteFacade.DapiEnvironment
  {
    internal Environment()
    {
    }
  }
}
