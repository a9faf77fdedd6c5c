namespace PRIRORA.UtilsLib.Platform.Composition
{
   /// <summary>
   /// When implementing this interface you must also call ServerBootstrapComponentExtensions.TraceConstructionExtension(this) in your 
   /// TraceConstruction method.
   /// </summary>
   public interface IServerBootstrapComponent
   {
      void TraceConstruction();
   }

   /// <summary>
   /// When implementing this interface you must also call ServerBootstrapComponentExtensions.TraceConstructionExtension(this) in your 
   /// TraceConstruction method.
   /// </summary>
   public interface IServerEarlyBootstrapComponent
   {
      void TraceConstruction();
   }
}
