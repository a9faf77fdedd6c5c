namespace SolraLor {
   using System.Collections.Generic;

   using PRIRORA.SolraLor.Parameters;

   /// <summary>
   /// Resolver for IProvidesParameterControl
   /// </summary>
   internal abstract class DeviceResolver : IProvidesParameterControl {
      /// <summary>
      /// protected constructor
      /// </summary>
      protected DeviceResolver() {
      }

      /// <summary>
      /// Generates the Controllers For any slave
      /// </summary>
      /// <param name="slaveIndex">The index of the slave, but we don't use it, we're a controller, not a monitor</param>
      /// <returns>The Controllers and their Monitors</returns>
      public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex) {
         // slaveIndex is ignored; a new empty array is returned for every index.
         return new IMapsToParameter[] {  };
      }

      /// <summary>
      /// Gets the Controllers and Monitors of all slaves; always empty
      /// </summary>
      public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors {
         get {
            // A new empty dictionary is created on each read, so entries added by a caller are not
            // seen by later reads.
            var results = new Dictionary<int,IEnumerable<IMapsToParameter>>();
            return results;
         }
      }
   }
}
