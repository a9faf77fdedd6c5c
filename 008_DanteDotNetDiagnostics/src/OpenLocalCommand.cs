/*
 * Opens the local device connection synchronously. It blocks on the asynchronous factory build,
 * then prints success or failure on the console, treating a null result as failure.
 */
using System;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class OpenLocalCommand : Command
    {
        public OpenLocalCommand() {}

        public override Cmd Cmd
        {
            get { return new Cmd("OPENLocal", "Open a connection to the local device", OpenLocalConnection); }
        }

        private void OpenLocalConnection()
        {
            var buildTask = DeviceFactory.BuildLocalDeviceAsync();
            // Wait blocks the command thread until the build finishes. If the task faults, Wait
            // throws instead of reaching the null check below.
            buildTask.Wait();

            if (buildTask.Result == null)
            {
                Console.WriteLine("Failed to open connection to local device.");
                return;
            }

            Console.WriteLine("Successfully opened connection to local device.");
        }
    }
}
