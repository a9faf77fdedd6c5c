/*
 * Bit flags for routing query results; each is a distinct power of two, so flags combine with
 * bitwise OR.
 */
using System;

namespace PRIRORA.DisplayUtils.Routing
{
    [Flags]
    public enum QueryResultFlags
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is always true; compare with equality to test for no
        /// flags.
        /// </summary>
        None = 0,
        IsOnline = 1,
        IsSource = 2,
        IsDestination = 4,
        SubjectIsRoutable = 8,
        SubjectIsRouted = 16,
        AnyIsRouted = 32,
        SubjectIsRoutedToAnyChildren = 64,
        AllChildrenRouted = 128,
        IsSelected = 256,
        IsHidden = 512,
        AllChildrenAreOnline = 1024,
        AllInRouteClientsAreLocal = 2048,
        IsComplete = 4096
    }
}
