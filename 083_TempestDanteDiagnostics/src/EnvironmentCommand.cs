/*
 * Builds the ENVironment diagnostic command, which prints a one-row table of the environment's
 * flags. MEF supplies the environment through the importing constructor. CreateCmd wraps Execute
 * in a Cmd. Execute checks for a missing environment, then passes it to a shared static tabulator
 * that renders each flag as a check mark.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

namespace TempestDante.Diagnostics
{
    [Export]
    internal sealed class EnvironmentCommand
    {
        readonly TempestDanteEnvironment m_tempestDanteEnvironment;
        [ImportingConstructor]
        EnvironmentCommand([Import] TempestDanteEnvironment tempestDanteEnvironment)
        {
            m_tempestDanteEnvironment = tempestDanteEnvironment;
        }

        /// <summary>
        /// The "available" column ignores its row and reads the static DanteAPI.ConMonClientExists,
        /// so it shows the same value for any environment.
        /// </summary>
        static readonly Tabulator<TempestDanteEnvironment> s_tabulator = new Tabulator<TempestDanteEnvironment>
            (
            new ColumnDefinition<TempestDanteEnvironment>
                (
                "available",
                env => DanteAPI.ConMonClientExists.ToCheckMarkString()
                ),
            new ColumnDefinition<TempestDanteEnvironment>
                (
                "metering",
                env => env.MeteringIsEnabled.ToCheckMarkString()
                ),
            new ColumnDefinition<TempestDanteEnvironment>
                (
                "serial",
                env => env.SerialIsEnabled.ToCheckMarkString()
                ),
            new ColumnDefinition<TempestDanteEnvironment>
                (
                "vendor b'cast",
                env => env.VendorBroadcastIsEnabled.ToCheckMarkString()
                )
            );

        public CmdBase CreateCmd()
        {
            return new Cmd
            (
                "ENVironment",
                "Displays information about the TempestDante environment.",
                Execute
            );
        }

        void Execute()
        {
            PriroraAssert.Assert
                (
                m_tempestDanteEnvironment != null,
                "EnvironmentCommand: m_tempestDanteEnvironment is null"
                );
            // If PriroraAssert does not throw, execution reaches this check, which prints a
            // message and returns rather than tabulating null.
            if (m_tempestDanteEnvironment is null)
            {
                Console.WriteLine("No TempestDante environment.");
                return;
            }

            Console.WriteLine();
            // Wraps the environment in a one-element array so the tabulator emits exactly one row.
            Console.WriteLine
                (
                s_tabulator.Tabulate
                    (
                    new[]
                        {
                        m_tempestDanteEnvironment,
                        },
                    false
                    )
                );

        }
    }
}
