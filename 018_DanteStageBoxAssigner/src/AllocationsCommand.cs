/*
 * Registers a console command that prints the indices held by a shared, injected
 * AllocationReporter. MEF exports the class as an ICommand and builds it through the private
 * importing constructor. AddToLevel then attaches the command, whose handler reads
 * AllocatedIndices once and writes the count and the list.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

#endregion

namespace DanteStageBox.Assigner
{
    [Export(typeof(ICommand))]
    class AllocationsCommand : ICommand
    {
        private readonly AllocationReporter allocs;

        [ImportingConstructor]
        private AllocationsCommand([Import(RequiredCreationPolicy = CreationPolicy.Shared)] AllocationReporter reporter)
        {
            allocs = reporter;
        }

        void ICommand.AddToLevel(CmdLevel level)
        {
            level.AddCmd(new Cmd("ALLOCations", "Show indices that have been allocated to devices", ShowAllocations));
        }

        private void ShowAllocations()
        {
            int[] indices = allocs.AllocatedIndices;

            // The count and the list come from the same array read, so they always agree.
            Console.WriteLine("Allocated indices (total {0}):", indices.Length);
            Console.WriteLine(indices.AsEnumerable().AsString(true));
        }
    }
}
