/*
 * Base class for IServerEarlyBootstrapComponent implementations that traces each instance's
 * construction from its constructor.
 */
namespace PRIRORA.UtilsLib.Platform.Composition
{
   public abstract class ServerEarlyBootstrapComponent : IServerEarlyBootstrapComponent
   {
      public void TraceConstruction()
      {
      this.TraceConstructionExtension();
      }

      protected ServerEarlyBootstrapComponent()
      {
         TraceConstruction();
      }
   }
}
