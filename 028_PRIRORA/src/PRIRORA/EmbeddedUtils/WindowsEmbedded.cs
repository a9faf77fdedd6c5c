/*
 * Wraps Windows Embedded power calls and Enhanced Write Filter (EWF) volume calls behind static
 * methods that take a drive letter. Most failures are written to the console, and the method
 * returns false, null or nothing instead of throwing. Each EWF method builds a device path with
 * makeDevicePath, opens the volume with EwfMgrOpenProtected, makes one or two EWF calls and
 * disposes the handle in a finally block, so none of those handles outlives the call.
 * LockAndUnmountDrive instead returns its open handle, which keeps the volume locked until the
 * caller passes it to UnlockDrive, which unlocks and disposes it. The power methods call Powrprof
 * directly or start shutdown.exe and return without waiting for it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace PRIRORA.EmbeddedUtils
{
    /// <summary>
    /// Every member is static and the only field is one constant, so calls share nothing but the
    /// operating system objects they open.
    /// </summary>
    public class WindowsEmbedded
    {
        /// <summary>
        /// The first argument selects hibernation (true) or sleep (false); Suspend and Sleep both
        /// pass false for the other two.
        /// </summary>
        [DllImport("Powrprof.dll", SetLastError = true)]
        static extern bool SetSuspendState(bool Hibernate, bool ForceCritical, bool DisableWakeEvent);

        /// <summary>
        /// Checked by Suspend before it requests hibernation.
        /// </summary>
        [DllImport("Powrprof.dll")]
        static extern bool IsPwrHibernateAllowed();

        /// <summary>
        /// The MarshalAs U4 attributes send the FileAccess, FileShare, FileMode and FileAttributes
        /// enum values as plain 32-bit values. A failed open returns a SafeFileHandle whose
        /// IsInvalid is true rather than throwing.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFile
            (
                string lpFileName, [MarshalAs(UnmanagedType.U4)] FileAccess dwDesiredAccess, [MarshalAs(UnmanagedType.U4)] FileShare dwShareMode, IntPtr lpSecurityAttributes,
                [MarshalAs(UnmanagedType.U4)] FileMode dwCreationDisposition, [MarshalAs(UnmanagedType.U4)] FileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile
            );

        /// <summary>
        /// Called here only with null buffers and zero sizes, so lpBytesReturned is needed only to
        /// satisfy the signature and its value is never read.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool DeviceIoControl
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hDevice, IoControlCode dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize,
                IntPtr lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped
            );

        /// <summary>
        /// The activation, deactivation, enable and commit imports set SetLastError, so the hex
        /// codes logged after a false return are read from these calls.
        /// </summary>
        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrActivateHORM
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrDeactivateHORM
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        /// <summary>
        /// Declared without SetLastError, so a false result carries no readable error code; callers
        /// treat false simply as not activated.
        /// </summary>
        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto)]
        static extern bool EwfMgIsHORMActivated
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrEnable
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hvolume
            );

        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrCommit
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrDisable
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrCommitAndDisableLive
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        /// <summary>
        /// The only import declared with CharSet.Unicode, so the path from makeDevicePath is passed
        /// as a UTF-16 string. Every EWF method here opens its volume through it and checks
        /// IsInvalid before any other call.
        /// </summary>
        [DllImport("Ewfapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern Microsoft.Win32.SafeHandles.SafeFileHandle EwfMgrOpenProtected
            (
                string volumeName
            );

        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EwfMgrClose
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hVolume
            );

        /// <summary>
        /// Returns a pointer to a configuration block, or IntPtr.Zero on failure;
        /// IsVolumeProtectionEnabled releases the block with LocalFree.
        /// </summary>
        [DllImport("Ewfapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr EwfMgrGetProtectedVolumeConfig
            (
                Microsoft.Win32.SafeHandles.SafeFileHandle hvolume
            );

        [DllImport("Kernel32", SetLastError = true)]
        static extern IntPtr LocalFree
            (
                IntPtr hMem
            );

        /// <summary>
        /// Passed through the FileAttributes-typed parameter because CreateFile's
        /// dwFlagsAndAttributes carries flags and attributes in one 32-bit value.
        /// </summary>
        private const uint FILE_FLAG_NO_BUFFERING = 0x20000000;

        /// <summary>
        /// Values are passed straight through as dwIoControlCode, and the uint base type matches
        /// that 32-bit argument. LockAndUnmountDrive and UnlockDrive use FsctlLockVolume,
        /// FsctlDismountVolume and FsctlUnlockVolume.
        /// </summary>
        [Flags]
        private enum IoControlCode : uint
        {
            StorageBase = 0x0000002D,
            StorageCheckVerify = 0x002D4800,
            StorageCheckVerify2 = 0x002D0800,
            StorageMediaRemoval = 0x002D4804,
            StorageEjectMedia = 0x002D4808,
            StorageLoadMedia = 0x002D480C,
            StorageLoadMedia2 = 0x002D080C,
            StorageReserve = 0x002D4810,
            StorageRelease = 0x002D4814,
            StorageFindNewDevices = 0x002D4818,
            StorageEjectionControl = 0x002D0940,
            StorageMcnControl = 0x002D0944,
            StorageGetMediaTypes = 0x002D0C00,
            StorageGetMediaTypesEx = 0x002D0C04,
            StorageResetBus = 0x002D5000,
            StorageResetDevice = 0x002D5004,
            StorageGetDeviceNumber = 0x002D1080,
            StoragePredictFailure = 0x002D1100,
            StorageObsoleteResetBus = 0x002DD000,
            StorageObsoleteResetDevice = 0x002DD004,
            DiskBase = 0x00000007,
            DiskGetDriveGeometry = 0x00070000,
            DiskGetPartitionInfo = 0x00074004,
            DiskSetPartitionInfo = 0x0007C008,
            DiskGetDriveLayout = 0x0007400C,
            DiskSetDriveLayout = 0x0007C010,
            DiskVerify = 0x00070014,
            DiskFormatTracks = 0x0007C018,
            DiskReassignBlocks = 0x0007C01C,
            DiskPerformance = 0x00070020,
            DiskIsWritable = 0x00070024,
            DiskLogging = 0x00070028,
            DiskFormatTracksEx = 0x0007C02C,
            DiskHistogramStructure = 0x00070030,
            DiskHistogramData = 0x00070034,
            DiskHistogramReset = 0x00070038,
            DiskRequestStructure = 0x0007003C,
            DiskRequestData = 0x00070040,
            DiskControllerNumber = 0x00070044,
            DiskSmartGetVersion = 0x00074080,
            DiskSmartSendDriveCommand = 0x0007C084,
            DiskSmartRcvDriveData = 0x0007C088,
            DiskUpdateDriveSize = 0x0007C0C8,
            DiskGrowPartition = 0x0007C0D0,
            DiskGetCacheInformation = 0x000740D4,
            DiskSetCacheInformation = 0x0007C0D8,
            DiskDeleteDriveLayout = 0x0007C100,
            DiskFormatDrive = 0x0007C3CC,
            DiskSenseDevice = 0x000703E0,
            DiskCheckVerify = 0x00074800,
            DiskMediaRemoval = 0x00074804,
            DiskEjectMedia = 0x00074808,
            DiskLoadMedia = 0x0007480C,
            DiskReserve = 0x00074810,
            DiskRelease = 0x00074814,
            DiskFindNewDevices = 0x00074818,
            DiskGetMediaTypes = 0x00070C00,
            ChangerBase = 0x00000030,
            ChangerGetParameters = 0x00304000,
            ChangerGetStatus = 0x00304004,
            ChangerGetProductData = 0x00304008,
            ChangerSetAccess = 0x0030C010,
            ChangerGetElementStatus = 0x0030C014,
            ChangerInitializeElementStatus = 0x00304018,
            ChangerSetPosition = 0x0030401C,
            ChangerExchangeMedium = 0x00304020,
            ChangerMoveMedium = 0x00304024,
            ChangerReinitializeTarget = 0x00304028,
            ChangerQueryVolumeTags = 0x0030C02C,
            FsctlRequestOplockLevel1 = 0x00090000,
            FsctlRequestOplockLevel2 = 0x00090004,
            FsctlRequestBatchOplock = 0x00090008,
            FsctlOplockBreakAcknowledge = 0x0009000C,
            FsctlOpBatchAckClosePending = 0x00090010,
            FsctlOplockBreakNotify = 0x00090014,
            FsctlLockVolume = 0x00090018,
            FsctlUnlockVolume = 0x0009001C,
            FsctlDismountVolume = 0x00090020,
            FsctlIsVolumeMounted = 0x00090028,
            FsctlIsPathnameValid = 0x0009002C,
            FsctlMarkVolumeDirty = 0x00090030,
            FsctlQueryRetrievalPointers = 0x0009003B,
            FsctlGetCompression = 0x0009003C,
            FsctlSetCompression = 0x0009C040,
            FsctlMarkAsSystemHive = 0x0009004F,
            FsctlOplockBreakAckNo2 = 0x00090050,
            FsctlInvalidateVolumes = 0x00090054,
            FsctlQueryFatBpb = 0x00090058,
            FsctlRequestFilterOplock = 0x0009005C,
            FsctlFileSystemGetStatistics = 0x00090060,
            FsctlGetNtfsVolumeData = 0x00090064,
            FsctlGetNtfsFileRecord = 0x00090068,
            FsctlGetVolumeBitmap = 0x0009006F,
            FsctlGetRetrievalPointers = 0x00090073,
            FsctlMoveFile = 0x00090074,
            FsctlIsVolumeDirty = 0x00090078,
            FsctlGetHfsInformation = 0x0009007C,
            FsctlAllowExtendedDasdIo = 0x00090083,
            FsctlReadPropertyData = 0x00090087,
            FsctlWritePropertyData = 0x0009008B,
            FsctlFindFilesBySid = 0x0009008F,
            FsctlDumpPropertyData = 0x00090097,
            FsctlSetObjectId = 0x00090098,
            FsctlGetObjectId = 0x0009009C,
            FsctlDeleteObjectId = 0x000900A0,
            FsctlSetReparsePoint = 0x000900A4,
            FsctlGetReparsePoint = 0x000900A8,
            FsctlDeleteReparsePoint = 0x000900AC,
            FsctlEnumUsnData = 0x000900B3,
            FsctlSecurityIdCheck = 0x000940B7,
            FsctlReadUsnJournal = 0x000900BB,
            FsctlSetObjectIdExtended = 0x000900BC,
            FsctlCreateOrGetObjectId = 0x000900C0,
            FsctlSetSparse = 0x000900C4,
            FsctlSetZeroData = 0x000980C8,
            FsctlQueryAllocatedRanges = 0x000940CF,
            FsctlEnableUpgrade = 0x000980D0,
            FsctlSetEncryption = 0x000900D7,
            FsctlEncryptionFsctlIo = 0x000900DB,
            FsctlWriteRawEncrypted = 0x000900DF,
            FsctlReadRawEncrypted = 0x000900E3,
            FsctlCreateUsnJournal = 0x000900E7,
            FsctlReadFileUsnData = 0x000900EB,
            FsctlWriteUsnCloseRecord = 0x000900EF,
            FsctlExtendVolume = 0x000900F0,
            FsctlQueryUsnJournal = 0x000900F4,
            FsctlDeleteUsnJournal = 0x000900F8,
            FsctlMarkHandle = 0x000900FC,
            FsctlSisCopyFile = 0x00090100,
            FsctlSisLinkFiles = 0x0009C104,
            FsctlHsmMsg = 0x0009C108,
            FsctlNssControl = 0x0009810C,
            FsctlHsmData = 0x0009C113,
            FsctlRecallFile = 0x00090117,
            FsctlNssRcontrol = 0x00094118,
            VideoQuerySupportedBrightness = 0x00230494,
            VideoQueryDisplayBrightness = 0x00230498,
            VideoSetDisplayBrightness = 0x0023049C
        }

        [Flags]
        private enum FileDevice : uint
        {
            Beep = 0x00000001,
            CDRom = 0x00000002,
            CDRomFileSystem = 0x00000003,
            Controller = 0x00000004,
            Datalink = 0x00000005,
            Dfs = 0x00000006,
            Disk = 0x00000007,
            DiskFileSystem = 0x00000008,
            FileSystem = 0x00000009,
            InPortPort = 0x0000000A,
            Keyboard = 0x0000000B,
            Mailslot = 0x0000000C,
            MidiIn = 0x0000000D,
            MidiOut = 0x0000000E,
            Mouse = 0x0000000F,
            MultiUncProvider = 0x00000010,
            NamedPipe = 0x00000011,
            Network = 0x00000012,
            NetworkBrowser = 0x00000013,
            NetworkFileSystem = 0x00000014,
            Null = 0x00000015,
            ParallelPort = 0x00000016,
            PhysicalNetcard = 0x00000017,
            Printer = 0x00000018,
            Scanner = 0x00000019,
            SerialMousePort = 0x0000001A,
            SerialPort = 0x0000001B,
            Screen = 0x0000001C,
            Sound = 0x0000001D,
            Streams = 0x0000001E,
            Tape = 0x0000001F,
            TapeFileSystem = 0x00000020,
            Transport = 0x00000021,
            Unknown = 0x00000022,
            Video = 0x00000023,
            VirtualDisk = 0x00000024,
            WaveIn = 0x00000025,
            WaveOut = 0x00000026,
            Port8042 = 0x00000027,
            NetworkRedirector = 0x00000028,
            Battery = 0x00000029,
            BusExtender = 0x0000002A,
            Modem = 0x0000002B,
            Vdm = 0x0000002C,
            MassStorage = 0x0000002D,
            Smb = 0x0000002E,
            Ks = 0x0000002F,
            Changer = 0x00000030,
            Smartcard = 0x00000031,
            Acpi = 0x00000032,
            Dvd = 0x00000033,
            FullscreenVideo = 0x00000034,
            DfsFileSystem = 0x00000035,
            DfsVolume = 0x00000036,
            Serenum = 0x00000037,
            Termsrv = 0x00000038,
            Ksec = 0x00000039,
            Fips = 0x0000003A,
            Infiniband = 0x0000003B,
            Vmbus = 0x0000003E,
            CryptProvider = 0x0000003F,
            Wpd = 0x00000040,
            Bluetooth = 0x00000041,
            MtComposite = 0x00000042,
            MtTransport = 0x00000043,
            Biometric = 0x00000044,
            Pmi = 0x00000045
        }

        [Flags]
        private enum IoMethod : uint
        {
            Buffered = 0x00000000,
            InDirect = 0x00000001,
            OutDirect = 0x00000002,
            Neither = 0x00000003
        }

        /// <summary>
        /// Returns false both when the config cannot be read and when the 32-bit value at byte
        /// offset 4 of the config block is nonzero. A caller can therefore tell an error from an
        /// unprotected volume only by the console message.
        /// </summary>
        private static bool IsVolumeProtectionEnabled(Microsoft.Win32.SafeHandles.SafeFileHandle hVolume)
        {
            IntPtr pConfig = EwfMgrGetProtectedVolumeConfig(hVolume);
            if (pConfig == IntPtr.Zero)
            {
                // {0:X} prints the Win32 error code in hex, so error 5 appears as 5 and error 87
                // appears as 57.
                Console.WriteLine("Error calling EwfMgrGetProtectedVolumeConfig: {0:X}.", Marshal.GetLastWin32Error());
                return false;
            }
            // Read before LocalFree, because the block must not be touched after it is released.
            int state = Marshal.ReadInt32(pConfig, 4);
            LocalFree(pConfig);
            return (state == 0);
        }

        /// <summary>
        /// For drive 'C' this yields \\.\C:, the device-namespace path of the volume rather than
        /// its root directory. The letter is used as given, so 'c' yields \\.\c:.
        /// </summary>
        private static string makeDevicePath(char drive)
        {
            return (@"\\.\" + drive + @":");
        }

        /// <summary>
        /// Opens the volume, then delegates to IsVolumeProtectionEnabled; every failure path,
        /// including an exception, yields false.
        /// </summary>
        public static bool IsDriveProtected(char drive)
        {
            Microsoft.Win32.SafeHandles.SafeFileHandle hVolume = null;
            try
            {
                // A failed open raises no exception, so IsInvalid must be checked before the
                // handle is passed on.
                hVolume = EwfMgrOpenProtected(makeDevicePath(drive));

                // The invalid handle is still disposed by the finally block; disposing a
                // SafeHandle whose IsInvalid is true does not run its release routine.
                if (hVolume.IsInvalid)
                {
                    Console.WriteLine("EwfMgrOpenProtected failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                    return false;
                }

                return (IsVolumeProtectionEnabled(hVolume));
            }
            catch (Exception ex)
            {
                Console.WriteLine("IsDriveProtected exception: {0}.", ex.Message);
            }
            finally
            {
                // hVolume stays null only if the open or makeDevicePath threw, and this check
                // keeps the finally block from throwing NullReferenceException.
                if (null != hVolume)
                {
                    hVolume.Dispose();
                }
            }

            // Reached only after the catch block, since the try returns on every path that does
            // not throw.
            return false;
        }

        /// <summary>
        /// Returns an open handle that holds the volume lock, or null on any failure. The caller
        /// owns the handle and must keep it open for as long as the volume must stay dismounted,
        /// then pass it to UnlockDrive.
        /// </summary>
        public static Microsoft.Win32.SafeHandles.SafeFileHandle LockAndUnmountDrive(char drive)
        {
            Microsoft.Win32.SafeHandles.SafeFileHandle hDrive = null;
            try
            {
                // Read access with ReadWrite sharing lets the open succeed while others still hold
                // the volume open; the lock request below is what then takes exclusive use.
                hDrive = CreateFile(makeDevicePath(drive), FileAccess.Read, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, (FileAttributes)FILE_FLAG_NO_BUFFERING, IntPtr.Zero);
                if (hDrive.IsInvalid)
                {
                    Console.WriteLine("CreateFile failed to open drive {0}: {1:X}", drive, Marshal.GetLastWin32Error());
                    return null;
                }

                uint bytesReturned = 0;
                // Locking must come first, because the dismount is issued only on a locked volume.
                // If locking fails, the handle is disposed and no dismount is attempted.
                if (false == DeviceIoControl(hDrive, IoControlCode.FsctlLockVolume, IntPtr.Zero, 0, IntPtr.Zero, 0, out bytesReturned, IntPtr.Zero))
                {
                    Console.WriteLine("Failed to lock drive {0}: {1:X}", drive, Marshal.GetLastWin32Error());
                    hDrive.Dispose();
                    return null;
                }

                // After a successful dismount the handle stays open and the lock stays held; that
                // handle is what the method returns.
                if (false == DeviceIoControl(hDrive, IoControlCode.FsctlDismountVolume, IntPtr.Zero, 0, IntPtr.Zero, 0, out bytesReturned, IntPtr.Zero))
                {
                    Console.WriteLine("Failed to unmount drive {0}: {1:X}", drive, Marshal.GetLastWin32Error());
                    hDrive.Dispose();
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The handle may already be open when an exception arrives, so it is disposed
                // before null is returned, which also drops any lock it holds.
                Console.WriteLine("Error thrown in LockAndUnmountDrive for drive {0}: {1}", drive, ex.Message);
                if (null != hDrive)
                {
                    hDrive.Dispose();
                }
                return null;
            }

            return hDrive;
        }

        /// <summary>
        /// Takes ownership of the handle from LockAndUnmountDrive. Once the guard passes, the
        /// finally block disposes it whether the unlock succeeds, fails or throws, so the handle
        /// cannot be reused afterward.
        /// </summary>
        public static bool UnlockDrive(Microsoft.Win32.SafeHandles.SafeFileHandle handle)
        {
            // Null, invalid or already-closed handles are rejected before any call, and on this
            // path the handle is not disposed.
            if ((handle == null) || handle.IsInvalid || handle.IsClosed)
            {
                Console.WriteLine("Invalid handle passed in UnlockDrive.");
                return false;
            }

            try
            {
                uint bytesReturned = 0;
                if (false == DeviceIoControl(handle, IoControlCode.FsctlUnlockVolume, IntPtr.Zero, 0, IntPtr.Zero, 0, out bytesReturned, IntPtr.Zero))
                {
                    Console.WriteLine("Failed to unlock drive: {0:X}", Marshal.GetLastWin32Error());
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error thrown in UnlockDrive {0}.", ex.Message);
                return false;
            }
            finally
            {
                // Closing the volume handle ends any lock still held through it, even when
                // FsctlUnlockVolume returned false.
                handle.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Returns the EWF answer directly; false covers both an inactive HORM state and any
        /// failure to open or query the volume.
        /// </summary>
        public static bool IsHORMActivated(char drive)
        {
            Microsoft.Win32.SafeHandles.SafeFileHandle hVolume = null;
            try
            {
                hVolume = EwfMgrOpenProtected(makeDevicePath(drive));
                if (hVolume.IsInvalid)
                {
                    Console.WriteLine("EwfMgrOpenProtected failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                    return false;
                }

                return EwfMgIsHORMActivated(hVolume);
            }
            catch (Exception ex)
            {
                Console.WriteLine("IsHORMActivated exception: {0}.", ex.Message);
                return false;
            }
            finally
            {
                if (null != hVolume)
                {
                    hVolume.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns true without calling EwfMgrActivateHORM when HORM is already active, so repeated
        /// calls make no further change.
        /// </summary>
        public static bool EnsureHORMActivated(char drive)
        {
            Microsoft.Win32.SafeHandles.SafeFileHandle hVolume = null;
            try
            {
                hVolume = EwfMgrOpenProtected(makeDevicePath(drive));
                if (hVolume.IsInvalid)
                {
                    Console.WriteLine("EwfMgrOpenProtected failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                    return false;
                }

                if (EwfMgIsHORMActivated(hVolume))
                {
                    return true;
                }

                // The activation result becomes the method's result, and a failure is logged with
                // the Win32 error in hex.
                bool ret = EwfMgrActivateHORM(hVolume);
                if (false == ret)
                {
                    Console.WriteLine("EwfMgrActivateHORM failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                }
                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine("EnsureHORMActivated exception: {0}.", ex.Message);
                return false;
            }
            finally
            {
                if (null != hVolume)
                {
                    hVolume.Dispose();
                }
            }
        }

        /// <summary>
        /// Turns off HORM if it is active, then commits the overlay and disables protection in one
        /// live call. The method's result reflects only that commit-and-disable step.
        /// </summary>
        public static bool DisableHORMAndUnprotectDrive(char drive)
        {
            Microsoft.Win32.SafeHandles.SafeFileHandle hVolume = null;
            try
            {
                hVolume = EwfMgrOpenProtected(makeDevicePath(drive));
                if (hVolume.IsInvalid)
                {
                    Console.WriteLine("EwfMgrOpenProtected failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                    return false;
                }

                // Deactivation must come before the commit. A failed deactivation is only logged
                // and the commit still runs, so a true result does not show that HORM was turned
                // off.
                if (EwfMgIsHORMActivated(hVolume))
                {
                    if (false == EwfMgrDeactivateHORM(hVolume))
                    {
                        Console.WriteLine("EwfMgrDeactivateHORM failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                    }
                }

                // The handle is disposed in the finally block whether this call succeeds or fails.
                bool ret = EwfMgrCommitAndDisableLive(hVolume);
                if (false == ret)
                {
                    Console.WriteLine("EwfMgrCommitAndDisableLive failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                }
                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DisableHORMAndUnprotectDrive exception: {0}.", ex.Message);
                return false;
            }
            finally
            {
                if (null != hVolume)
                {
                    hVolume.Dispose();
                }
            }
        }

        /// <summary>
        /// Calls EwfMgrEnable once and returns its result; it does not check whether protection is
        /// already on or whether HORM is active.
        /// </summary>
        public static bool ProtectDrive(char drive)
        {
            Microsoft.Win32.SafeHandles.SafeFileHandle hVolume = null;
            try
            {
                hVolume = EwfMgrOpenProtected(makeDevicePath(drive));
                if (hVolume.IsInvalid)
                {
                    Console.WriteLine("EwfMgrOpenProtected failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                    return false;
                }

                bool ret = EwfMgrEnable(hVolume);
                if (false == ret)
                {
                    Console.WriteLine("EwfMgrEnable failed for drive {0}: {1:X}.", drive, Marshal.GetLastWin32Error());
                }
                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ProtectDrive exception: {0}.", ex.Message);
                return false;
            }
            finally
            {
                if (null != hVolume)
                {
                    hVolume.Dispose();
                }
            }
        }

        /// <summary>
        /// Requests hibernation, since SetSuspendState gets true as its first argument, but only
        /// after IsPwrHibernateAllowed allows it. Both the unsupported case and a failed request
        /// are only logged.
        /// </summary>
        public static void Suspend()
        {
            try
            {
                if (false == IsPwrHibernateAllowed())
                {
                    Console.WriteLine("Suspend not supported.");
                    return;
                }

                // The other two arguments are false: the request is not forced critical, and wake
                // events stay enabled.
                if (false == SetSuspendState(true, false, false))
                {
                    Console.WriteLine("Suspend failed.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error while trying to suspend: {0}.", ex.Message);
            }
        }

        /// <summary>
        /// Requests sleep rather than hibernation, with the same false, false flags as Suspend, and
        /// runs no capability check first.
        /// </summary>
        public static void Sleep()
        {
            try
            {
                if (false == SetSuspendState(false, false, false))
                {
                    Console.WriteLine("Sleep failed.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error while trying to sleep: {0}.", ex.Message);
            }
        }

        /// <summary>
        /// Starts shutdown.exe with -r (restart), -f (force running applications to close) and -t 0
        /// (no delay). Process.Start returns once the process is launched, so a failure inside
        /// shutdown.exe is not seen here.
        /// </summary>
        public static void Reboot()
        {
            try
            {
                System.Diagnostics.Process.Start("shutdown.exe", "-r -f -t 0");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error while trying to reboot: {0}.", ex.Message);
            }
        }

        /// <summary>
        /// -p turns the local computer off at once and -f forces applications closed. As with
        /// Reboot, only a failure to launch shutdown.exe reaches the catch block.
        /// </summary>
        public static void PowerOff()
        {
            try
            {
                System.Diagnostics.Process.Start("shutdown.exe", "-p -f");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error while trying to power off: {0}.", ex.Message);
            }
        }
    }
}
