namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A view model that shows a value by name and takes a new value by name; the value-name
    /// selection button (044) hands it the name picked from its menu.
    /// </summary>
    public interface IValueNameDisplayAndSelection
    {
        void RequestSetValue(string valueName);
    }
}
