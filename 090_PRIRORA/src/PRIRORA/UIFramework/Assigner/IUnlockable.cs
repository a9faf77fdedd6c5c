namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A control that responds only once it has been unlocked.
    /// </summary>
    public interface IUnlockable
    {
        bool IsUnlocked { get; }

        void SetUnlockState(bool unlockState);
    }
}
