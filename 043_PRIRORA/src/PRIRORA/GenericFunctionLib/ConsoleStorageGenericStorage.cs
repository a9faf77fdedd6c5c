/*
 * Keeps the settings of every instance of this storage type in one shared configuration file,
 * loaded and saved as a group. The static constructor runs first: it registers the CSGS LOAD and
 * SAVE interpreter commands, creates the config directory and builds the file path from the
 * executable name. Each constructed instance adds itself to that shared storage. Loading, whether
 * through LoadValuesFromFile or the LOAD command, then raises InitialisedFromFile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
  public class ConsoleStorageGenericStorage : FileStorageGenericStorage
  {
    private static readonly SeverityTraceSource s_trace;
    private static readonly FileStorage s_fileStorage;
    private static EventHandler s_initialisedFromFile;

    public ConsoleStorageGenericStorage(GenericFunction genericFunction)
      : base(genericFunction)
    {
      // Registering here means that every later load or save through the shared storage includes
      // this function's value.
      s_fileStorage.Add(this);
    }

    static ConsoleStorageGenericStorage()
    {
      s_trace = new SeverityTraceSource("ConsoleStorageGenericStorage", SourceLevels.Information);
      // The commands read s_fileStorage only when they run, so registering them before it is
      // assigned below is fine.
      RegisterCommands();

      // This creates the config/ directory
      try
      {
        Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
      }
      catch (Exception exception)
      {
        // A failure is traced and not rethrown, so the static constructor still goes on to build
        // the storage path.
        s_trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", exception);
      }

      string executableName = PRIRORA.UtilsLib.ProcessUtil.ExecutableName;
      // Some executables share another's file; for example, LiveAudioServer resolves to
      // ConfigFileDir/AudioServerConsoleStorage.cfg.
      if (string.Equals(executableName, "LiveAudioServer", StringComparison.Ordinal))
      {
        executableName = "AudioServer";
      }
      else if (string.Equals(executableName, "BroadcastFrontPanel", StringComparison.Ordinal))
      {
        executableName = "MainMenu";
      }

      s_fileStorage = new FileStorage(
        new SeverityTraceSource("ConsoleStorageGenericStorage.FileStorage", SourceLevels.Information),
        Path.Combine(SystemFilePaths.ConfigFileDir, executableName + "ConsoleStorage" + ".cfg"));
    }

    /// <summary>Raised whenever <see cref="LoadValuesFromFile"/> gets called</summary>
    public static event EventHandler InitialisedFromFile
    {
      add
      {
        EventHandler eventHandler = s_initialisedFromFile;
        EventHandler eventHandler2;
        do
        {
          // Lock-free subscribe: the combined delegate is stored only if the field still holds the
          // snapshot, otherwise the loop retries with the newer value, so concurrent subscriptions
          // are not lost.
          eventHandler2 = eventHandler;
          EventHandler value2 = (EventHandler) Delegate.Combine(eventHandler2, value);
          eventHandler = Interlocked.CompareExchange(
            ref s_initialisedFromFile, value2, eventHandler2);
        } while (eventHandler != eventHandler2);
      }
      remove
      {
        EventHandler eventHandler = s_initialisedFromFile;
        EventHandler eventHandler2;
        do
        {
          eventHandler2 = eventHandler;
          EventHandler value2 = (EventHandler) Delegate.Remove(eventHandler2, value);
          eventHandler = Interlocked.CompareExchange(
            ref s_initialisedFromFile, value2, eventHandler2);
        } while (eventHandler != eventHandler2);
      }
    }

    private static void RegisterCommands()
    {
      CmdLevel group = new CmdLevel("CSGS", "Console Storage Generic Storage");
      group.AddCmd(new Cmd("LOAD", "Loads all settings associated with CSGS", LoadCommand));
      group.AddCmd(new Cmd("SAVE", "Saves all settings associated with CSGS", SaveCommand));
      Singleton<Interp>.Instance.AddCmd(group);
    }

    protected override FileStorage GetFileStorage()
    {
      return s_fileStorage;
    }

    public static void LoadValuesFromFile()
    {
      s_fileStorage.LoadValuesFromFile(null);
      // The event is static, so handlers receive a null sender.
      s_initialisedFromFile?.Invoke(null, EventArgs.Empty);
    }

    public static void PrepareForShutdown()
    {
      s_fileStorage.PrepareForShutdown();
    }

    private static void LoadCommand()
    {
      s_fileStorage.LoadValuesFromFile(null);
      s_initialisedFromFile?.Invoke(null, EventArgs.Empty);
    }

    private static void SaveCommand()
    {
      s_fileStorage.SaveValuesToFile(null);
    }
  }
}
