/*
 * Sources for a channel's displayed name, with display text in fully qualified Description
 * attributes.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ChannelNameOption
    {
        /// <summary>
        /// PathNumber is 0, so it is the option that a default value selects.
        /// </summary>
        [System.ComponentModel.Description("Path Number")]
        PathNumber = 0,

        [System.ComponentModel.Description("User Label")]
        UserLabel = 1,

        [System.ComponentModel.Description("I/O Physical Device")]
        IoPhysicalDevice = 2,

        [System.ComponentModel.Description("I/O Logical Device")]
        IoLogicalDevice = 3,

        [System.ComponentModel.Description("Inherited Label")]
        InheritedLabel = 4
    }
}
