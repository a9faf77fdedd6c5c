/*
 * Connects the process's power suspend and resume notifications to the OnSuspend and OnResume
 * callbacks. On Windows Embedded with a protected system drive, it also handles HORM, persistent
 * files and drive locking. Init picks the handler: the generic one only raises the callbacks. The
 * embedded one also suspends or resumes every PersistentFile and coordinates with other instances
 * through a named semaphore and a named manual-reset event. On suspend, the instance that finds
 * the semaphore empty locks every non-system drive and resets the event. On resume it unlocks them
 * and sets the event, which the other instances wait on.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using System;
using System.Threading;
using System.Collections.Generic;

namespace PRIRORA.EmbeddedUtils {
	public class EmbeddedConfig : Singleton<EmbeddedConfig> {

		/// <summary>
		/// Drive left out of locking and checked for write protection before any suspend or resume
		/// work.
		/// </summary>
		public const char SystemDrive = 'C';
		public const char DataDrive = 'D';

		/// <summary>
		/// Commands are registered as soon as the singleton is created, even if Init is never
		/// called.
		/// </summary>
		public EmbeddedConfig() {
			RegisterCommands ();
		}
	
		// Initializes the code component. Only call if the code component should respond to system state changes!
		public void Init() {
			if (UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded) {
				// Starts signaled, so a resume wait does not block unless the locking instance
				// reset it at suspend.
				suspendResumeEvent = new EventWaitHandle(true, EventResetMode.ManualReset, "PRIRORA_DriveUnlockedEvent");
				bool semIsNew;
				suspendResumeSyncSem = new Semaphore(0, int.MaxValue, "PRIRORA_EmbeddedSuspendResume", out semIsNew);	// A named semaphore allows multiple instances of the code component to sync.
				// Each instance after the first adds one count, so N instances leave N-1. With
				// two, one takes the count at suspend and the other finds none and does the
				// locking.
				if (!semIsNew) suspendResumeSyncSem.Release();

				SystemEvents.PowerModeChanged += HandlePowerModeFirstInit;
			}
			else {
				SystemEvents.PowerModeChanged += HandlePowerModeGeneric;
			}
		}

		private void HandlePowerModeGeneric(object sender, PowerModeChangedEventArgs e) {
			if (e.Mode == PowerModes.Suspend) {
				CallOnSuspend();
			}
			else if (e.Mode == PowerModes.Resume) {
				CallOnResume();
			}
		}

		/// <summary>
		/// Suspend callbacks run before files and drives are released, and resume callbacks run
		/// after they are restored. Both run even when the drive is not protected.
		/// </summary>
		private void HandlePowerModeFirstInit(object sender, PowerModeChangedEventArgs e) {
			if (e.Mode == PowerModes.Suspend) {
				CallOnSuspend();
			}

			if (WindowsEmbedded.IsDriveProtected (SystemDrive)) {
				if (e.Mode == PowerModes.Suspend) {
					Console.WriteLine ("Suspending Windows...");
					if (WindowsEmbedded.EnsureHORMActivated (SystemDrive))
						Console.WriteLine ("HORM Active.");
					else
						Console.WriteLine ("Error: Cannot activate HORM.");

					// Closes the persistent files so no stream of this process stays open on the
					// drives locked below.
					int cSuspended = PersistentFile.Suspend ();
					Console.WriteLine ("{0} files suspended.", cSuspended);

					// A zero timeout takes a count if one is free; only the instance that gets
					// none locks the drives.
					if (!suspendResumeSyncSem.WaitOne(0)) {
						driveLocksList = new List<SafeFileHandle>();
						foreach (string drvStr in Environment.GetLogicalDrives()) {
							char drvLetter = drvStr [0];
							if (drvLetter != SystemDrive) {
								// A null handle means the lock failed; that drive is not tracked
								// and will not be unlocked on resume.
								SafeFileHandle hFileHandle = WindowsEmbedded.LockAndUnmountDrive (drvLetter);
								if (hFileHandle != null) {
									driveLocksList.Add (hFileHandle);
									Console.WriteLine ("Drive {0} locked.", drvLetter);
								}
								else {
									Console.WriteLine ("Cannot lock drive {0}.", drvLetter);
								}
							}
						}
						// Makes the other instances block on resume until this one has unlocked
						// the drives.
						suspendResumeEvent.Reset();
					}
				}
				else if (e.Mode == PowerModes.Resume) {
					Console.WriteLine ("Windows Resumed...");

					// A non-null list marks this instance as the one that locked the drives on the
					// last suspend.
					bool lockedDrives = driveLocksList != null;
					if (lockedDrives) {
						foreach (SafeFileHandle hFileHandle in driveLocksList) {
							if (!WindowsEmbedded.UnlockDrive (hFileHandle))
								Console.WriteLine ("Error: Cannot unlock drive.");
						}
						driveLocksList = null;
						suspendResumeEvent.Set ();
					}
					// Non-locking instances block here until the event is set; the locking
					// instance has just set it and passes straight through.
					suspendResumeEvent.WaitOne();
					Console.WriteLine ("Drives where unlocked.");
					int cResumed = PersistentFile.Resume ();
					// Gives back the count taken during suspend so the next suspend
					// decides the locking instance the same way.
					if (!lockedDrives) suspendResumeSyncSem.Release ();
					Console.WriteLine ("{0} files resumed.", cResumed);
				}
			}
			else {
				Console.WriteLine ("Error: Drive {0} not protected.", SystemDrive);
			}

			if (e.Mode == PowerModes.Resume) {
				CallOnResume();
			}
		}

		/// <summary>
		/// Handles of the drives this instance locked, or null when it did no locking.
		/// </summary>
		private List<SafeFileHandle> driveLocksList;
		private EventWaitHandle suspendResumeEvent;
		private Semaphore suspendResumeSyncSem;

		private void RegisterCommands() {
			CmdDelegate cmdDelCallOnResume = new CmdDelegate (CallOnResumeCmd);
			CmdDelegate cmdDelCallOnSuspend = new CmdDelegate (CallOnSuspendCmd);
			CmdDelegate cmdDelInfo = new CmdDelegate (InfoCmd);
			CmdLevel cmdLvl = Singleton<Interp>.Instance.FindOrAddLevel ("EMBED", "Windows Embedded commands");
			cmdLvl.AddCmd(new Cmd("CALLRES", "Call registered OnResume callback objects", cmdDelCallOnResume));
			cmdLvl.AddCmd(new Cmd("CALLSUSP", "Call registered OnSuspend callback objects", cmdDelCallOnSuspend));
			cmdLvl.AddCmd(new Cmd("INFO", "Show info about embedded config", cmdDelInfo));
		}
		/// <summary>
		/// Lets an operator raise the callbacks from the command interpreter without a real power
		/// event.
		/// </summary>
		private void CallOnSuspendCmd() {
			CallOnSuspend ();
		}

		private void CallOnResumeCmd() {
			CallOnResume ();
		}

		private void InfoCmd() {
			bool bIsEmb = UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded;
			Console.WriteLine ("Running on Windows Embedded: {0}", bIsEmb);
			if (bIsEmb)
				Console.WriteLine ("HORM on Drive C: is {0}", WindowsEmbedded.IsHORMActivated ('C') ? "Activated" : "Deactivated");
		}

		// OnSuspend event
		public event Action OnSuspend;

		private void CallOnSuspend() {
			// The local copy keeps a subscriber removed on another thread between the check and
			// the call from causing a NullReferenceException.
			var targetList = OnSuspend;
			if (targetList != null)
				targetList ();
		}
		// OnResume event
		public event Action OnResume;

		private void CallOnResume() {
			var targetList = OnResume;
			if (targetList != null)
				targetList ();
		}
	}
}
