/*
 * Holds three small pieces of controller start-up support: a dialog display that picks a window
 * kind per dialog type, an attribute taking one string argument, and a composer that registers the
 * Dante device drivers one after another. The dialog display is tied to the running WPF
 * Application, whose main window hosts the dialogs it cannot show.
 */
using System;
using System.Diagnostics;
using System.Windows;
using GUIFramework.ModalDialog;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;

namespace NetworkIOController
{
    internal sealed class ControllerModalDialogDisplay : GuiAppModalDialogDisplay
    {
        public ControllerModalDialogDisplay() : base(System.Windows.Application.Current)
        {
        }

        protected override DataWrapper CreateDialogDisplayWrapper(DisplayData displayData)
        {
            IDialog wrapper;

            // Only blocking operation, progress and user prompt dialogs get a real
            // ModalDialogWindow; every other type falls to the default branch, gets a headless
            // dialog tied to the main window and is logged as a warning.
            switch (displayData.Type)
            {
                case DialogType.BlockingOperation:
                case DialogType.Progress:
                case DialogType.UserPrompt:
                    wrapper = new ModalDialogWindow(displayData);
                    break;
                default:
                    wrapper = new HeadlessModalDialog(m_app.MainWindow);
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        "ModalDialogDisplay cannot display {0}", displayData.Type);
                    break;
            }

            return new DataWrapper(wrapper, displayData);
        }
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    internal static class ControllerDriverComposer
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("ControllerDriverComposer", SourceLevels.Information);

        /// <summary>
        /// Calls each driver family's ComposeDriver in the order listed, between a start and a
        /// finish trace message; with no try block, an exception from one composer skips the later
        /// composers and the finish message.
        /// </summary>
        internal static void ComposeDrivers()
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "Started Composing Controller Dante Device Drivers.");
            PRIRORA.A16_D16.Driver.DriverComposer.ComposeDriver();
            PRIRORA.A32.Driver.DriverComposer.ComposeDriver();
            PRIRORA.D64.Driver.DriverComposer.ComposeDriver();
            PRIRORA.DanteStageBox.Driver.DriverComposer.ComposeDriver();
            PRIRORA.IODevice.GenericControl.DriverComposer.ComposeDriver();
            PRIRORA.SolraLor.GenericControl.DriverComposer.ComposeDriver();
            PRIRORA.MixedFormatStageBox.Driver.DriverComposer.ComposeDriver();
            PRIRORA.PatchR.FullDriver.DriverComposer.ComposeDriver();
            PRIRORA.SB_16_12.Driver.DriverComposer.ComposeDriver();
            PRIRORA.SB_32_24.Driver.DriverComposer.ComposeDriver();
            PRIRORA.TempestDante.GenericControl.DriverComposer.ComposeDriver();
            PRIRORA.TempestDante.IODevice.GenericControl.DriverComposer.ComposeDriver();
            trace.TraceEvent(TraceEventType.Information, 0,
                "Finished Composing Controller Dante Device Drivers.");
        }
    }
}
