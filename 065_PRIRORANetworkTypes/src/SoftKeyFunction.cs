using System;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum SoftKeyFunctionType
    {
        /// <summary>
        /// The member name differs from its label; zero means no function is set.
        /// </summary>
        [Description("None")]
        NoSelection = 0,
        [Description("DAW command")]
        DawCommand,
        [Description("Keyboard command")]
        KeyboardCommand
    }

    [Serializable]
    public enum SoftKeyGroupId
    {
        /// <summary>
        /// NotSet is zero; the Ts300 user groups take 6 to 8.
        /// </summary>
        NotSet = 0,
        MuteUser,
        Menu,
        ControlUser,
        MasterUser,
        SmallScreen,    // User Keys For S300 Console
        Ts300UserA,     // User Keys For Ts300 Console
        Ts300UserB,     // User Keys For Ts300 Console
        Ts300UserC,     // User Keys For Ts300 Console
        ChannelViewUserKeys
    }
}
