namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A view model that offers enum selections; the multi-enum selection buttons (044) hand it to
    /// their pop-up menu as its DataContext.
    /// </summary>
    public interface IHasEnumSelectionViewModels
    {
    }
}
