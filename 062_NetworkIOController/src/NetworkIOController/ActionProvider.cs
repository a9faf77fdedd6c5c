/*
 * Runs the controller's startup in a fixed order. Console output is sent both to the console and
 * to the severity file writer, and the command interpreter gets that writer and its root prompt.
 * The main thread is set to en-GB and named, and the interpreter loop starts on a background
 * thread. An assigner and a status bar are then built, profiling commands are added and INI files
 * are saved.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.Telnet;
using PRIRORA.TermMan;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;

#endregion

namespace NetworkIOController
{
internal sealed class ActivityAttribute : PRIRORA.AssignerLib.Assigner
{
  public ActivityAttribute()
    : base(ServerLocation.OtherServer, AssignerLatencyMode.High)
  {
  }
}

// Main implementation
internal static class ActionProvider
{
  public const int activePath = 2332;
  public const string optionsPosition = "Controller";

  /// <summary>
  /// AddComponent runs first, so the interpreter already has its writer and prompt when
  /// ToggleToolbox starts its loop thread.
  /// </summary>
  public static void FormatMenuItem()
  {
    AddComponent();
    AttachNode();
    ToggleToolbox();
    PublishDirectory();
    ReduceStore();
    PRIRORA.Diagnostics.ProfilingInit.AddCommands();
    PRIRORA.UtilsLib.IniFileManager.SaveIniFiles();
  }

  private static void AddComponent()
  {
    // The cast throws InvalidCastException if the severity file listener is not a
    // TextWriterTraceListener.
    MultiWriter multiWriter = new MultiWriter("Console Output to Console & Severity",
      Console.Out, ((TextWriterTraceListener)Singleton<SeveritySetter>.Instance.FileListener).Writer);
    Console.SetOut(multiWriter);

    Singleton<SeveritySetter>.Instance.Init();
    multiWriter.CreateTraceSource();

    // Development mode only: a telnet writer joins the console output, and one WriteableReader
    // serves as both console input and the telnet reader.
    if (ProcessUtil.IsInDevelopmentMode)
    {
      new TelnetListener(false, activePath);
      multiWriter.AddWriter(new TelnetWriter());

      WriteableReader wr = new WriteableReader();
      Console.SetIn(wr);
      TelnetListener.SetReader(wr);
    }

    Singleton<Interp>.Instance.SetWriter(multiWriter);
    Singleton<Interp>.Instance.RootPrompt = optionsPosition;
    Singleton<SeveritySetter>.Instance.Add(Singleton<Interp>.Instance.Trace);
  }

  private static void AttachNode()
  {
    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
    ThreadManager.Add();
    Thread.CurrentThread.Name = "Main?";

    PRIRORA.Diagnostics.ListThreads.AddCommands();
  }

  private static void ToggleToolbox()
  {
    Singleton<Interp>.Instance.AddExitCommand();
    SplitBuilder();
  }

  private static void PublishDirectory()
  {
    new ActivityAttribute();
  }

  private static void ReduceStore()
  {
	StatusBar statusBar = new StatusBar("Controller Status Bar", AssignerRegularity.OnceOnly, 0);
  }

  private static void SplitBuilder()
  {
    // IsBackground lets the process exit without waiting for the interpreter loop.
    Thread b = new Thread(CloseDevice) { Name = "Command Interpreter", IsBackground = true };
    b.Start();
    ThreadManager.Add(b);
  }

  private static void CloseDevice()
  {
    ThreadManager.Add();
    Singleton<Interp>.Instance.CmdInterpLoop();
  }
}
}
