/*
 * Subclass of the DanteFacade environment whose internal constructor allows creation only inside
 * this assembly.
 */
namespace PRIRORA.DanteDotNet
{
    public class DapiEnvironment : global::DanteFacade.DapiEnvironment
    {
        internal DapiEnvironment() { }
    }
}
