/*
 * Collects a hardware inventory of the machine into static fields and exports it as a CSV file to
 * a removable drive. BuildData resets all state and then runs one Init step per component. Each
 * step creates labelled HardwareInformationItem objects, appends them to the master
 * HardwareInformationItems list, and fills their values from a serial-number file or from WMI
 * queries through GetPropertyString. Several steps skip their queries and record "N/A" unless
 * ProcessUtil reports a console or PretendOnAConsole is set. ExportUniqueConsoleIdData reads the
 * master list in insertion order, so BuildData must run first; otherwise the export holds only a
 * line terminator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.TalbeVik
{
    public static class HardwareInformation
    {
        /// <summary>
        /// Folder created under the export root of the removable drive. Together with
        /// ExportFileName it fixes where the CSV lands, e.g. E:\&lt;export
        /// root&gt;\UniqueConsoleIdData\PRIRORA_ID.csv.
        /// </summary>
        private const string ExportDirName = "UniqueConsoleIdData";
        private const string ExportFileName = "PRIRORA_ID.csv";
        /// <summary>
        /// Value recorded when a reading is skipped, missing or fails, so the exported row keeps a
        /// visible value instead of being blank.
        /// </summary>
        private const string NotAvailable = "N/A";
        /// <summary>
        /// Only the first line of this file is used as the console serial number. A missing or
        /// empty file gives "N/A".
        /// </summary>
        private const string SerialNumberFilePath = @"D:\SerialNumber.txt";
        /// <summary>
        /// Single-instance items are set to null by ClearData and replaced by fresh objects on each
        /// BuildData. References that callers took from an earlier build keep the old objects and
        /// are not updated.
        /// </summary>
        private static HardwareInformationItem consoleSerialNumber;
        private static HardwareInformationItem ssdSerialNumber;
        private static HardwareInformationItem ssdModel;
        private static HardwareInformationItem processorName;
        private static HardwareInformationItem processorDescription;
        private static HardwareInformationItem motherboardManufacturer;
        private static HardwareInformationItem motherboardProduct;
        private static HardwareInformationItem biosManufacturer;
        private static HardwareInformationItem biosVersion;
        private static HardwareInformationItem biosReleaseDate;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HardwareInformation", SourceLevels.Information);
        /// <summary>
        /// Per-device lists hold one item per WMI result, in result order, with labels numbered
        /// from 1. The same objects are also present in hardwareInformationItems.
        /// </summary>
        private static readonly List<HardwareInformationItem> physicalMemoryManufacturer = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> physicalMemorySerialNumber = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> physicalMemoryCapacity = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> networkAdapterManufacturer = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> networkAdapterName = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> networkAdapterMacAddress = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> videoControllerName = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> videoControllerDriverDate = new List<HardwareInformationItem>();
        private static readonly List<HardwareInformationItem> videoControllerDriverVersion = new List<HardwareInformationItem>();
        /// <summary>
        /// Master list in the order BuildData created the items. This order becomes the row order
        /// of the exported CSV.
        /// </summary>
        private static readonly List<HardwareInformationItem> hardwareInformationItems = new List<HardwareInformationItem>();
        /// <summary>
        /// Rebuilds the whole inventory. ClearData must run first, because the Init steps append to
        /// lists and a second call would otherwise duplicate every item. The order of the Init
        /// calls sets the order of items in HardwareInformationItems.
        /// </summary>
        public static void BuildData()
        {
            ClearData();
            InitConsoleSerialNumberData();
            InitSsdData();
            InitProcessorData();
            InitPhysicalMemoryData();
            InitNetworkAdapterData();
            InitVideoControllerData();
            InitMotherboardData();
            InitBiosData();
        }

        /// <summary>
        /// The getter returns null until BuildData has run. The setter is private, so only the Init
        /// steps replace the item; the other single-item properties follow the same pattern.
        /// </summary>
        public static HardwareInformationItem ConsoleSerialNumber
        {
            get => consoleSerialNumber;
            private set => consoleSerialNumber = value;
        }

        public static HardwareInformationItem SsdSerialNumber
        {
            get => ssdSerialNumber;
            private set => ssdSerialNumber = value;
        }

        public static HardwareInformationItem SsdModel
        {
            get => ssdModel;
            private set => ssdModel = value;
        }

        public static HardwareInformationItem ProcessorName
        {
            get => processorName;
            private set => processorName = value;
        }

        public static HardwareInformationItem ProcessorDescription
        {
            get => processorDescription;
            private set => processorDescription = value;
        }

        /// <summary>
        /// The list properties hand out the live list objects. Callers therefore see each list
        /// cleared and refilled by every BuildData, and can also modify the list contents
        /// themselves.
        /// </summary>
        public static List<HardwareInformationItem> PhysicalMemoryManufacturer => physicalMemoryManufacturer;

        public static List<HardwareInformationItem> PhysicalMemorySerialNumber => physicalMemorySerialNumber;

        public static List<HardwareInformationItem> PhysicalMemoryCapacity => physicalMemoryCapacity;

        public static List<HardwareInformationItem> NetworkAdapterManufacturer => networkAdapterManufacturer;

        public static List<HardwareInformationItem> NetworkAdapterName => networkAdapterName;

        public static List<HardwareInformationItem> NetworkAdapterMacAddress => networkAdapterMacAddress;

        public static List<HardwareInformationItem> VideoControllerName => videoControllerName;

        public static List<HardwareInformationItem> VideoControllerDriverDate => videoControllerDriverDate;

        public static List<HardwareInformationItem> VideoControllerDriverVersion => videoControllerDriverVersion;

        public static HardwareInformationItem MotherboardManufacturer
        {
            get => motherboardManufacturer;
            private set => motherboardManufacturer = value;
        }

        public static HardwareInformationItem MotherboardProduct
        {
            get => motherboardProduct;
            private set => motherboardProduct = value;
        }

        public static HardwareInformationItem BiosManufacturer
        {
            get => biosManufacturer;
            private set => biosManufacturer = value;
        }

        public static HardwareInformationItem BiosVersion
        {
            get => biosVersion;
            private set => biosVersion = value;
        }

        public static HardwareInformationItem BiosReleaseDate
        {
            get => biosReleaseDate;
            private set => biosReleaseDate = value;
        }

        public static List<HardwareInformationItem> HardwareInformationItems => hardwareInformationItems;

        /// <summary>
        /// Nulls every single item and empties every list, including the master list, so the Init
        /// steps that follow start from nothing.
        /// </summary>
        private static void ClearData()
        {
            ConsoleSerialNumber = null;
            SsdSerialNumber = null;
            SsdModel = null;
            ProcessorName = null;
            ProcessorDescription = null;
            PhysicalMemoryManufacturer.Clear();
            PhysicalMemorySerialNumber.Clear();
            PhysicalMemoryCapacity.Clear();
            NetworkAdapterManufacturer.Clear();
            NetworkAdapterName.Clear();
            NetworkAdapterMacAddress.Clear();
            VideoControllerName.Clear();
            VideoControllerDriverDate.Clear();
            VideoControllerDriverVersion.Clear();
            MotherboardManufacturer = null;
            MotherboardProduct = null;
            BiosManufacturer = null;
            BiosVersion = null;
            BiosReleaseDate = null;
            HardwareInformationItems.Clear();
        }

        /// <summary>
        /// Reads the console serial number from SerialNumberFilePath. The item is added to the
        /// master list before any value is set, so it appears in the export even on the early "N/A"
        /// exits. When not on a console and not pretending, the file is never opened.
        /// </summary>
        private static void InitConsoleSerialNumberData()
        {
            ConsoleSerialNumber = new HardwareInformationItem("Console Serial Number");
            HardwareInformationItems.Add(ConsoleSerialNumber);
            if (!UtilsLib.ProcessUtil.IsOnAConsole && !UtilsLib.ProcessUtil.PretendOnAConsole)
            {
                ConsoleSerialNumber.Value = NotAvailable;
                return;
            }
            try
            {
                if (!File.Exists(SerialNumberFilePath))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Console Serial Number file not found");
                    ConsoleSerialNumber.Value = NotAvailable;
                    return;
                }
                // All lines are read but only the first is kept. For example, a file containing
                // "ABC123" followed by a blank line yields "ABC123".
                var strArray = File.ReadAllLines(SerialNumberFilePath);
                if (strArray.Length == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Console Serial Number file empty");
                    ConsoleSerialNumber.Value = NotAvailable;
                    return;
                }
                var str = strArray[0];
                if (str == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Console Serial Number read is null");
                    ConsoleSerialNumber.Value = NotAvailable;
                    return;
                }
                ConsoleSerialNumber.Value = str;
            }
            catch (Exception ex)
            {
                // Any exception from the file access is logged by its message and turned into
                // "N/A", so BuildData continues with the next component.
                s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                ConsoleSerialNumber.Value = NotAvailable;
            }
        }

        /// <summary>
        /// Records the SSD serial number and model from the first Win32_DiskDrive whose
        /// InterfaceType is "IDE". This step is gated on IsRunningOnWindowsEmbedded from the
        /// platform ProcessUtil instead of IsOnAConsole; PretendOnAConsole still forces the query
        /// to run.
        /// </summary>
        private static void InitSsdData()
        {
            SsdSerialNumber = new HardwareInformationItem("SSD Serial Number");
            HardwareInformationItems.Add(SsdSerialNumber);
            SsdModel = new HardwareInformationItem("SSD Model");
            HardwareInformationItems.Add(SsdModel);
            if (!UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded && !UtilsLib.ProcessUtil.PretendOnAConsole)
            {
                SsdSerialNumber.Value = NotAvailable;
                SsdModel.Value = NotAvailable;
                return;
            }
            // The using declaration disposes the query when the method returns, after the values
            // have been copied out as strings.
            using var wmiQuery = new WmiQuery("SELECT * FROM Win32_DiskDrive WHERE InterfaceType=\"IDE\"", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "No hard-drives attached via IDE/SATA detected");
                SsdSerialNumber.Value = NotAvailable;
                SsdModel.Value = NotAvailable;
            }
            else
            {
                // With several matching drives, only a warning is logged and the first result is
                // used; the other drives are ignored.
                if (wmiQuery.NumResults > 1)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "More than one hard-drive attached via IDE/SATA");
                }
                var resultsList = wmiQuery.ResultsList[0];
                SsdSerialNumber.Value = GetPropertyString(resultsList, "SerialNumber");
                SsdModel.Value = GetPropertyString(resultsList, "Model");
            }
        }

        /// <summary>
        /// Queries only the processor whose DeviceID is "CPU0" and runs regardless of console
        /// state. Both items fall back to "N/A" when nothing matches.
        /// </summary>
        private static void InitProcessorData()
        {
            ProcessorName = new HardwareInformationItem("Processor Name");
            HardwareInformationItems.Add(ProcessorName);
            ProcessorDescription = new HardwareInformationItem("Processor Description");
            HardwareInformationItems.Add(ProcessorDescription);
            using var wmiQuery = new WmiQuery("SELECT * FROM Win32_Processor WHERE DeviceID=\"CPU0\"", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InitProcessorData: Unexpected WMI query result: No results found");
                ProcessorName.Value = NotAvailable;
                ProcessorDescription.Value = NotAvailable;
            }
            else
            {
                if (wmiQuery.NumResults > 1)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "InitProcessorData: Unexpected WMI query result: {0} results found", wmiQuery.NumResults);
                }
                var resultsList = wmiQuery.ResultsList[0];
                ProcessorName.Value = GetPropertyString(resultsList, "Name");
                ProcessorDescription.Value = GetPropertyString(resultsList, "Description");
            }
        }

        /// <summary>
        /// Adds three items per memory module reported by Win32_PhysicalMemory, with no console
        /// check. Two modules give "Memory 1 Manufacturer", "Memory 1 Serial Number" and "Memory 1
        /// Capacity", then the same three for "Memory 2": six items in all, appended to both the
        /// per-field lists and the master list. With no results nothing is added and only an error
        /// is logged.
        /// </summary>
        private static void InitPhysicalMemoryData()
        {
            using var wmiQuery = new WmiQuery("SELECT * FROM Win32_PhysicalMemory", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InitPhysicalMemoryData: Unexpected WMI query result: no results found");
            }
            else
            {
                for (var index = 0; index < wmiQuery.NumResults; ++index)
                {
                    var resultsList = wmiQuery.ResultsList[index];
                    // Labels are 1-based, so result index 0 becomes "Memory 1".
                    var num = index + 1;
                    var informationItem1 = new HardwareInformationItem($"Memory {num} Manufacturer")
                    {
                        Value = GetPropertyString(resultsList, "Manufacturer")
                    };
                    PhysicalMemoryManufacturer.Add(informationItem1);
                    HardwareInformationItems.Add(informationItem1);
                    var informationItem2 = new HardwareInformationItem($"Memory {num} Serial Number")
                    {
                        Value = GetPropertyString(resultsList, "SerialNumber")
                    };
                    PhysicalMemorySerialNumber.Add(informationItem2);
                    HardwareInformationItems.Add(informationItem2);
                    var informationItem3 = new HardwareInformationItem($"Memory {num} Capacity")
                    {
                        Value = GetPropertyString(resultsList, "Capacity")
                    };
                    PhysicalMemoryCapacity.Add(informationItem3);
                    HardwareInformationItems.Add(informationItem3);
                }
            }
        }

        /// <summary>
        /// Unlike the other console-gated steps, this returns before creating any item when not on
        /// a console. No network adapter rows appear at all, rather than rows holding "N/A".
        /// </summary>
        private static void InitNetworkAdapterData()
        {
            if (!UtilsLib.ProcessUtil.IsOnAConsole && !UtilsLib.ProcessUtil.PretendOnAConsole)
            {
                return;
            }
            // The WHERE clause leaves out adapters whose PhysicalAdapter is false or that report
            // no MAC address. Only the three selected properties are fetched.
            using var wmiQuery = new WmiQuery("SELECT Manufacturer, Name, MACAddress FROM Win32_NetworkAdapter WHERE PhysicalAdapter = TRUE AND NOT MACAddress = NULL", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InitNetworkAdapterData: Unexpected WMI query result: no results found");
            }
            else
            {
                for (var index = 0; index < wmiQuery.NumResults; ++index)
                {
                    var resultsList = wmiQuery.ResultsList[index];
                    // Numbering works as for memory: the first adapter is labelled "N/w Adapter
                    // 1".
                    var num = index + 1;
                    var informationItem1 = new HardwareInformationItem($"N/w Adapter {num} Manufacturer")
                    {
                        Value = GetPropertyString(resultsList, "Manufacturer")
                    };
                    NetworkAdapterManufacturer.Add(informationItem1);
                    HardwareInformationItems.Add(informationItem1);
                    var informationItem2 = new HardwareInformationItem($"N/w Adapter {num} Name")
                    {
                        Value = GetPropertyString(resultsList, "Name")
                    };
                    NetworkAdapterName.Add(informationItem2);
                    HardwareInformationItems.Add(informationItem2);
                    var informationItem3 = new HardwareInformationItem($"N/w Adapter {num} MAC Address")
                    {
                        Value = GetPropertyString(resultsList, "MACAddress")
                    };
                    NetworkAdapterMacAddress.Add(informationItem3);
                    HardwareInformationItems.Add(informationItem3);
                }
            }
        }

        /// <summary>
        /// Adds the name, driver date and driver version for every video controller, three items
        /// each, with no console check. The driver date is stored as the string form of the WMI
        /// value and is not parsed as a date.
        /// </summary>
        private static void InitVideoControllerData()
        {
            using var wmiQuery = new WmiQuery("SELECT Name, DriverDate, DriverVersion FROM Win32_VideoController", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InitVideoControllerData: Unexpected WMI query result: no results found");
            }
            else
            {
                for (var index = 0; index < wmiQuery.NumResults; ++index)
                {
                    var resultsList = wmiQuery.ResultsList[index];
                    var num = index + 1;
                    var informationItem1 = new HardwareInformationItem($"Video Controller {num} Name")
                    {
                        Value = GetPropertyString(resultsList, "Name")
                    };
                    VideoControllerName.Add(informationItem1);
                    HardwareInformationItems.Add(informationItem1);
                    var informationItem2 = new HardwareInformationItem($"Video Controller {num} Driver Date")
                    {
                        Value = GetPropertyString(resultsList, "DriverDate")
                    };
                    VideoControllerDriverDate.Add(informationItem2);
                    HardwareInformationItems.Add(informationItem2);
                    var informationItem3 = new HardwareInformationItem($"Video Controller {num} Driver Version")
                    {
                        Value = GetPropertyString(resultsList, "DriverVersion")
                    };
                    VideoControllerDriverVersion.Add(informationItem3);
                    HardwareInformationItems.Add(informationItem3);
                }
            }
        }

        /// <summary>
        /// Takes motherboard data from the first Win32_BaseBoard result. When not on a console,
        /// both items are "N/A" and no query runs.
        /// </summary>
        private static void InitMotherboardData()
        {
            MotherboardManufacturer = new HardwareInformationItem("Motherboard Manufacturer");
            HardwareInformationItems.Add(MotherboardManufacturer);
            MotherboardProduct = new HardwareInformationItem("Motherboard Product");
            HardwareInformationItems.Add(MotherboardProduct);
            if (!UtilsLib.ProcessUtil.IsOnAConsole && !UtilsLib.ProcessUtil.PretendOnAConsole)
            {
                MotherboardManufacturer.Value = NotAvailable;
                MotherboardProduct.Value = NotAvailable;
                return;
            }
            using var wmiQuery = new WmiQuery("SELECT Manufacturer, Product FROM Win32_BaseBoard", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InitMotherboardData: Unexpected WMI query result: no results found");
            }
            else
            {
                // If several boards are reported, only a warning is logged and the first one is
                // used.
                if (wmiQuery.NumResults > 1)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "More than one motherboard WMI query result found");
                }
                var resultsList = wmiQuery.ResultsList[0];
                MotherboardManufacturer.Value = GetPropertyString(resultsList, "Manufacturer");
                MotherboardProduct.Value = GetPropertyString(resultsList, "Product");
            }
        }

        /// <summary>
        /// Takes the BIOS manufacturer, version and release date from the first Win32_BIOS result,
        /// using the same console gate as the motherboard step.
        /// </summary>
        private static void InitBiosData()
        {
            BiosManufacturer = new HardwareInformationItem("BIOS Manufacturer");
            HardwareInformationItems.Add(BiosManufacturer);
            BiosVersion = new HardwareInformationItem("BIOS Version");
            HardwareInformationItems.Add(BiosVersion);
            BiosReleaseDate = new HardwareInformationItem("BIOS Release Date");
            HardwareInformationItems.Add(BiosReleaseDate);
            if (!UtilsLib.ProcessUtil.IsOnAConsole && !UtilsLib.ProcessUtil.PretendOnAConsole)
            {
                BiosManufacturer.Value = NotAvailable;
                BiosVersion.Value = NotAvailable;
                BiosReleaseDate.Value = NotAvailable;
                return;
            }
            using var wmiQuery = new WmiQuery("SELECT Manufacturer, BIOSVersion, ReleaseDate FROM Win32_BIOS", s_trace);
            wmiQuery.Run();
            if (wmiQuery.NumResults == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InitBiosData: Unexpected WMI query result: no results found");
            }
            else
            {
                if (wmiQuery.NumResults > 1)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "More than one BIOS WMI query result found");
                }
                var resultsList = wmiQuery.ResultsList[0];
                BiosManufacturer.Value = GetPropertyString(resultsList, "Manufacturer");
                // BIOSVersion can come back as a string array; GetPropertyString joins it into one
                // comma-separated value.
                BiosVersion.Value = GetPropertyString(resultsList, "BIOSVersion");
                // ReleaseDate is kept as the string WMI returns and is not parsed.
                BiosReleaseDate.Value = GetPropertyString(resultsList, "ReleaseDate");
            }
        }

        /// <summary>
        /// Turns one WMI property into text. A string array is joined with ", ", so {"A","B","C"}
        /// gives "A, B, C". A null object or null value gives "N/A", and any other value uses
        /// ToString. Any exception, such as an unknown property name or Aggregate on an empty
        /// array, returns "N/A", so one bad property does not stop the build.
        /// </summary>
        private static string GetPropertyString(ManagementBaseObject managementObject, string propertyName)
        {
            try
            {
                var objA = managementObject?.GetPropertyValue(propertyName);
                if (objA is string[] strArray)
                {
                    return strArray.Aggregate((current, next) => current + $", {next}");
                }
                return objA?.ToString() ?? NotAvailable;
            }
            catch (Exception)
            {
                return NotAvailable;
            }
        }

        /// <summary>
        /// Concatenates each item's GetCsv output in master-list order. No separator is added here,
        /// so any line breaks between items must come from GetCsv itself.
        /// </summary>
        private static string GetCsvData()
        {
            var str = "";
            foreach (var informationItem in HardwareInformationItems)
            {
                str += informationItem.GetCsv();
            }
            return str;
        }

        /// <summary>
        /// Writes the CSV to the first drive that DriveInfo.GetDrives reports as removable; if
        /// there is none, only an error is logged. The directory is created if it is absent, and
        /// the StreamWriter replaces any existing file of the same name. Every exception, such as a
        /// write-protected or removed drive, is logged with its details and not rethrown.
        /// </summary>
        public static void ExportUniqueConsoleIdData()
        {
            try
            {
                var driveInfo = DriveInfo.GetDrives().FirstOrDefault(drive => drive.DriveType == DriveType.Removable);
                if (driveInfo == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "No removable drives found.");
                }
                else
                {
                    // driveInfo.Name is a root such as "E:\", so the combined path is rooted on
                    // that drive.
                    var str = Path.Combine(driveInfo.Name, SystemFilePaths.ProductExportRootDirName, ExportDirName);
                    if (!Directory.Exists(str))
                    {
                        Directory.CreateDirectory(str);
                    }
                    using var streamWriter = new StreamWriter(Path.Combine(str, ExportFileName));
                    // WriteLine adds a final line terminator after the concatenated data.
                    streamWriter.WriteLine(GetCsvData());
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to export unique ID data with {0}", ex);
            }
        }
    }
}
