/*
 * Abstract progress handler that rejects every progress report by throwing NotSupportedException.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;


namespace UIFramework.Assigner {



  internal abstract class DeviceResolver :
      IHandlesProgress { 


    public void HandleProgress  ( ProgressPopupValueEventArgs   progressArgs ) { 

      throw new NotSupportedException();    
     
    }

  }

}
