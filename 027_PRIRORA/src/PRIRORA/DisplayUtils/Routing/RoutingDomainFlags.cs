/*
 * Bit flags for a routing domain's state; each member except None has its own bit, so members
 * combine with bitwise OR.
 */
using System;

namespace PRIRORA.DisplayUtils.Routing
{
    /// <summary>
    /// With this attribute, ToString of 0b11 gives "IsOnline, IsSource".
    /// </summary>
    [Flags]
    public enum RoutingDomainFlags
    {
        None = 0b0,
        IsOnline = 0b1,
        IsSource = 0b10,
        IsDestination = 0b100,
        SubjectIsRoutable = 0b1000,
        SubjectIsRouted = 0b10000,
        AnyIsRouted = 0b100000,
        SubjectIsRoutedToAnyChildren = 0b1000000,
        AllChildrenRouted = 0b10000000,
        IsSelected = 0b100000000,
    }
}
