/*
 * Exposes a Browser together with the time that browser was built.
 */
using System;

namespace PRIRORA.DanteDotNet.Browsing
{
    public interface IProvidesBrowser
    {
        Browser Browser { get; }

        DateTime BrowserBuildTime { get; }
    }
}
