namespace PRIRORA.TalbeVik
{
    // Defines an object managed by an assigner (such as Unassigner, ControlResponses etc)
    public abstract class ActionBase<TSettings> : ActionBase
    {
        #region Construction

        // Defines Control that is managed by an asigner
        protected ActionBase(int uid, bool armed, bool oneShot)
            : base(uid, armed, oneShot)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Derived actions expose their own settings type; sorting still goes through SortOn on the
        /// non-generic base.
        /// </summary>
        public abstract TSettings Settings { get; }

        #endregion
    }
}
