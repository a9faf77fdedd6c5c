/*
 * Prints a collection of parameters to the console as a table. The constructor builds a tabulator
 * once, with a basic group of six columns (uid, mapping name, value and three check-mark flags)
 * and a second group of seven columns. Print passes the rows and the verbose flag to Tabulate and
 * writes the result. Dispose releases the tabulator and clears the field, so any Print after
 * Dispose throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Diagnostics.Parameters {
	public class ParametersPrinter: IDisposable {

		private Tabulator<Parameter> tabulator;

		public ParametersPrinter(NetManager netManager) {
			this.tabulator = BuildTabulator(netManager);
		}
		/// <summary>
		/// The second column group uses NullIfDefault for the controller count, the monitor count
		/// and the display mode, so those cells get null instead of a default value.
		/// </summary>
		public static Tabulator<Parameter> BuildTabulator(NetManager netManager) {
			return new Tabulator<Parameter>(new ColumnDefinition<Parameter>[] {
				new ColumnDefinition<Parameter>("uid", (Parameter parameter) => parameter.RuntimeUId),
				new ColumnDefinition<Parameter>("name", (Parameter parameter) => parameter.GetNameForMapping()),
				new ColumnDefinition<Parameter>("value", (Parameter parameter) => parameter.ValueAsObject),
				new ColumnDefinition<Parameter>("act", (Parameter parameter) => parameter.IsActive.ToCheckMarkString()),
				new ColumnDefinition<Parameter>("en", (Parameter parameter) => parameter.IsEnabled.ToCheckMarkString()),
				new ColumnDefinition<Parameter>("r/o", (Parameter parameter) => parameter.IsReadOnly.ToCheckMarkString()),
			}, new ColumnDefinition<Parameter>[] {
                new ColumnDefinition<Parameter>("ctrl", (Parameter parameter) => NullIfDefault(parameter.ControllerCount)),
                new ColumnDefinition<Parameter>("mon", (Parameter parameter) => NullIfDefault(parameter.MonitorCount)),
                new ColumnDefinition<Parameter>("family", (Parameter parameter) => parameter.Family),
                new ColumnDefinition<Parameter>("colour", (Parameter parameter) => parameter.Colour),
                new ColumnDefinition<Parameter>("propagation", (Parameter parameter) => parameter.PropagationPolicy),
                new ColumnDefinition<Parameter>("display as", (Parameter parameter) => NullIfDefault(parameter.DisplayAs)),
                new ColumnDefinition<Parameter>("full name", (Parameter parameter) => parameter.Name),
			});
		}

		/// <summary>
		/// Boxes a non-zero count and turns zero into null: a ControllerCount of 3 yields 3, and 0
		/// yields null.
		/// </summary>
		private static object NullIfDefault(int count) => count == 0 ? null : (object)count;
		/// <summary>
		/// Only DisplayAsUnknown maps to null; every other display mode is returned boxed.
		/// </summary>
		private static object NullIfDefault(DisplayAs displayAs) => displayAs == DisplayAs.DisplayAsUnknown ? null : (object)displayAs;

		public void Print(IEnumerable<Parameter> parameters, bool verbose) {
			// The field is null only after Dispose has run, so this check is what reports use
			// after disposal.
			if(tabulator == null) {
				throw new ObjectDisposedException(nameof(ParametersPrinter));
			}
			Console.WriteLine(tabulator.Tabulate(parameters, verbose));
		}

		public void Dispose() {
			Dispose(true);
		}

		/// <summary>
		/// With disposing false nothing is released, because the only resource here is the managed
		/// tabulator.
		/// </summary>
		private void Dispose(bool disposing) {
            if (disposing) {
                // The null-conditional call and the reset below make a second Dispose do nothing.
                this.tabulator?.Dispose();
                this.tabulator = null;
            }
        }
    }
}
