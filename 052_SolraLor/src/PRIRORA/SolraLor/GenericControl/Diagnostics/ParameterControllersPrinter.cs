/*
 * Prints parameter controllers as a console table for diagnostics. A static Tabulator holds two
 * column sets: identity and direction columns read through the controller's function id, and a
 * second set of mapping and behaviour columns. Print hands the controllers and the verbose flag to
 * that tabulator and writes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl.Diagnostics
{
    public static class ParameterControllersPrinter
    {
        /// <summary>
        /// The first four columns reach the function id through GetFunctionId; the "param uid" and
        /// "mapping key" columns are typed to IMapsToParameter and "caps" to IControlsParameter.
        /// The second array, holding the mapping and behaviour columns, is given to Tabulate
        /// together with the verbose flag.
        /// </summary>
        private static readonly Tabulator<ParameterController> Table = new Tabulator<ParameterController>(new[]
        {
            new ColumnDefinition<ParameterController>("regularity", pc => GetFunctionId(pc).Regularity),
            new ColumnDefinition<ParameterController>("reg", pc => GetFunctionId(pc).Regular),
            new ColumnDefinition<ParameterController>("idx", pc => GetFunctionId(pc).Index),
            new ColumnDefinition<ParameterController>("name", pc => GetFunctionId(pc).Name),
            ColumnDefinition<ParameterController>.Build<IMapsToParameter>("param uid", GetParameterUId),
            new ColumnDefinition<ParameterController>("in?", c => c.InputEnabled.ToCheckMarkString()),
            new ColumnDefinition<ParameterController>("out?", c => c.OutputEnabled.ToCheckMarkString()),
        }, new[]
        {
            ColumnDefinition<ParameterController>.Build<IMapsToParameter>("mapping key", mtp => mtp.MappingKey),
            ColumnDefinition<ParameterController>.Build<IControlsParameter>("caps", cp => cp.Capabilities),
            new ColumnDefinition<ParameterController>("playout", c => c.ShouldAllowSnapshotValuePlayout.ToCheckMarkString()),
            new ColumnDefinition<ParameterController>("controls?", c => c.ControlsParameter.ToCheckMarkString()),
            new ColumnDefinition<ParameterController>("pri' recall", c => c.IsPrimaryParameterStateRecaller.ToCheckMarkString()),
            new ColumnDefinition<ParameterController>("in proc mode", c => c.InputProcessingMode),
        });

        /// <summary>
        /// Returns null for a controller with no mapped parameter instead of reading RuntimeUId
        /// from it.
        /// </summary>
        private static object GetParameterUId(IMapsToParameter mapping)
        {
            Parameter parameter = mapping.Parameter;
            if (parameter == null)
            {
                return null;
            }
            return parameter.RuntimeUId;
        }

        /// <summary>
        /// The function id sits two levels down, on the assigner function behind the controller's
        /// generic function.
        /// </summary>
        private static FunctionId GetFunctionId(ParameterController controller)
        {
            return controller.GenericFunction.GenericAssignerFunction.Id;
        }

        /// <summary>
        /// The rows keep the order of the sequence passed in.
        /// </summary>
        public static void Print(IEnumerable<ParameterController> controllers, bool verbose)
        {
            Console.WriteLine(Table.Tabulate(controllers, verbose));
        }
    }
}
