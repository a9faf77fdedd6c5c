/*
 * Value type holding an update flag, a progress percentage and a message, set together through the
 * constructor; the percentage is stored as given, without any range check.
 */
namespace UIFramework.Assigner
{
    /// <summary>
    /// BookmarkSet
    /// </summary>
    internal struct BookmarkSet
    {
       /// <summary>
       /// BookmarkSet
       /// </summary>
       /// <param name="updateInProgress"></param>
       /// <param name="progressPercentage"></param>
       /// <param name="message"></param>
       public BookmarkSet(bool updateInProgress, int progressPercentage, string message)
            :this()
       {
           // Chaining to this() zero-initializes the struct first, so the auto-property setters
           // can run here before each backing field has been assigned.
           UpdateInProgress = updateInProgress;
           ProgressPercentage = progressPercentage;
           Message = message;
       }

       public bool UpdateInProgress
        {
            get;
            private set;
        }

        public int ProgressPercentage
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }
    }

}
