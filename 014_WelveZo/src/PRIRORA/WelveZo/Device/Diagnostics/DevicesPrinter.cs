/*
 * Prints a console table of devices. A static Tabulator holds column definitions that each take
 * one value from a device, and Print passes the devices and the verbose flag to it, then writes
 * the result. Three helper formatters turn validation state, composition and the last monitoring
 * error into cell values.
 */
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device.Diagnostics
{
    public static class DevicesPrinter
    {
        /// <summary>
        /// The columns come in two groups. Each definition pairs a header with a selector. The
        /// Build overloads first select an intermediate object (state, received contract or
        /// negotiator) and then pass it to a second function that produces the cell.
        /// </summary>
        static readonly Tabulator<IxsaRio> Tab = new Tabulator<IxsaRio>(
                new[]
                    {
                            new ColumnDefinition<IxsaRio>("name", d => d.Name),
                            new ColumnDefinition<IxsaRio>("device id", d => d.DeviceId),
                            ColumnDefinition<IxsaRio>.Build<IValidatesState>("valid", d => d.State, FormatValidity),
                    },
                new[]
                    {
                            new ColumnDefinition<IxsaRio>("agreement", d => d.CommsContractNegotiator.AgreementStatus),
                            ColumnDefinition<IxsaRio>.Build<CommsContract>("protocol", d => d.CommsContractNegotiator.ReceivedContract, c => c.ProtocolVersion),
                            ColumnDefinition<IxsaRio>.Build<CommsContract>("contract", d => d.CommsContractNegotiator.ReceivedContract, c => c.DeviceContractVersion),
                            ColumnDefinition<IxsaRio>.Build<INegotiatesCommsContract>("sup'ted contracts", d => d.CommsContractNegotiator, n => n.SupportedDeviceContractVersions.AsString(false, false, " ")),
                            new ColumnDefinition<IxsaRio>("composition", FormatComposition), 
                            new ColumnDefinition<IxsaRio>("online", d => d.IsOnline.ToYNString()),
                            new ColumnDefinition<IxsaRio>("o/setup", d => d.AllowsOfflineChanges.ToYNString()),
                            new ColumnDefinition<IxsaRio>("tx buff", d => d.TxBuffer.IsBuffering.ToYNString()),
                            new ColumnDefinition<IxsaRio>("err", FormatError),
                            new ColumnDefinition<IxsaRio>("context", d => d.Context),
                    }
            );

        /// <summary>
        /// While validation is running, the cell shows &lt;pending&gt; instead of a Y/N that could
        /// still change.
        /// </summary>
        static object FormatValidity(IValidatesState state) { return state.ValidationInProgress ? "<pending>" : state.IsValid.ToYNString(); }
        /// <summary>
        /// Casting the version to object lets ?? fall back to the string n/a when there is no
        /// validated version. For example, a composed device without one yields "Y n/a".
        /// </summary>
        static object FormatComposition(IxsaRio device) { return string.Format("{0} {1}", device.ComponentLookup.IsComposed.ToYNString(), (object)device.ComponentLookup.ValidatedDeviceContractVersion ?? "n/a"); }
        /// <summary>
        /// Result.None maps to null, so a device with no recorded error gives a null cell value
        /// instead of the None result.
        /// </summary>
        static object FormatError(IxsaRio device) { var e = device.LastMonitoringError; return e == Result.None ? null : (object)e; }

        public static void Print(IEnumerable<IxsaRio> devices, bool verbose = false)
        {
            System.Console.WriteLine(Tab.Tabulate(devices, verbose));
        }
    }
}
