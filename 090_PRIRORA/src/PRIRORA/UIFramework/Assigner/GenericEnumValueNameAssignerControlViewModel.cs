namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// The enum value-name control the channel view models build for their mode selection.
    /// </summary>
    public class GenericEnumValueNameAssignerControlViewModel : EnumValueNameAssignerControlViewModel
    {
    }
}
