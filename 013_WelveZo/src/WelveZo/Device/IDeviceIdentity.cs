/*
 * Exposes a device's name, trace source and online flag.
 */
using System.Diagnostics;



namespace WelveZo.Device

{

    internal interface IDeviceIdentity

    {

        TraceSource TraceSource { get; }



        string Name { get; }



        bool IsOnline { get; }

    }

}
