/*
 * Names the two kinds of direct data, numbered 0 and 1 by declaration order.
 */
using System;

namespace PRIRORA.NetworkTypes.DirectData
{
    [Serializable]
    public enum DirectDataType
    {
        ProjectSystem,
        ModalDialog
    }
}
