/*
 * Read-only value holding an update's running flag, percentage and message, all set once through
 * the constructor.
 */
using System;


namespace UIFramework.Assigner {


  internal struct AssistantQueue {

    public AssistantQueue ( Boolean    UpdateInProgress,
                           Int32       ProgressPercentage,
                           String      Message ) {

      // Assigning default first zeroes the auto-property backing fields, which a struct
      // constructor needs before it may call their setters.
      this = default ( AssistantQueue );
      this.UpdateInProgress = UpdateInProgress;
      this.ProgressPercentage = ProgressPercentage;
      this.Message = Message;
    }


    public Boolean   UpdateInProgress   { get; private set; }
    public Int32     ProgressPercentage { get; private set; }
    public String    Message            { get; private set; } 

  }

}
