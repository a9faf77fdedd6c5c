/*
 * Lists the SNMP authentication and privacy protocol choices, each with the algorithm's display
 * name in its Description.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum SnmpAuthenticationProtocol
    {
        [System.ComponentModel.Description("MD5")]
        Md5 = 0,
        [System.ComponentModel.Description("SHA")]
        Sha
    }

    /// <summary>
    /// Privacy choices count from 0 to 4 starting at Des, so a field that has not been set holds
    /// Des.
    /// </summary>
    [Serializable]
    public enum SnmpPrivacyProtocol
    {
        [System.ComponentModel.Description("DES")]
        Des = 0,
        [System.ComponentModel.Description("Triple DES")]
        TripleDes,
        [System.ComponentModel.Description("AES-128")]
        Aes128,
        [System.ComponentModel.Description("AES-192")]
        Aes192,
        [System.ComponentModel.Description("AES-256")]
        Aes256,
    }
}
