/*
 * Shared lookup for commands that act on a named operation. FindOperation reads the operation
 * argument and returns the first registered operation whose type name contains it, or null,
 * printing a message when nothing matches.
 */
using System;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using Command = PRIRORA.WelveZo.Diagnostics.Command;

namespace WelveZo.Diagnostics
{
    /// <summary>Provides Conmon commands related to querying a device on a Dante PRIRORA vendor</summary>
    internal abstract class OperationCommand : Command
    {
        public Operation FindOperation(UserArgumentValues args)
        {
            string operationName;
            if (!args.GetValueForArgument(OperationNameArgumentName, out operationName))
            {
                // An absent argument returns null without printing anything.
                return null;
            }

            // The match is a case-sensitive substring test and the first hit wins, so "Echo" finds
            // EchoOperation, while "Parameter" finds whichever Parameter operation comes first in
            // the container.
            var operation = OperationContainer.Instance.FirstOrDefault(op => op.GetType().Name.Contains(operationName));
            if (operation == null)
            {
                Console.WriteLine("Unknown operation: " + operationName);
                return null;
            }

            return operation;
        }
    }
}
