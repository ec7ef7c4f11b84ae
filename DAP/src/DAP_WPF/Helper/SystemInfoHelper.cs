/*
 * Gathers machine hardware, OS, disk and virtualization details through WMI queries, DriveInfo,
 * the registry and the runtime, for telemetry and support diagnostics. Initialize runs the private
 * collectors once and stores the results in static properties, which start as placeholders such as
 * "Unknown" or 0 and keep them wherever a query fails. GetTelemetryProperties, ReportSnapshot and
 * GetDebugDisplayString only read those cached properties, so they show placeholders until
 * Initialize has run. GetSupportBundleSnapshot instead runs its own fresh queries on every call
 * and merges them with the cached CPU, RAM, GPU name and VM values. Every collection step swallows
 * its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.ApplicationInsights;
using DAP_WPF.Services.Diagnostics;
using Microsoft.Win32;

namespace DAP_WPF.Helper
{
    /// <summary>
    /// Collects system information for telemetry diagnostics.
    /// All data is cached after first access to avoid repeated WMI queries.
    /// </summary>
    public static class SystemInfoHelper
    {
        /// <summary>
        /// Volatile so that a flag set by the thread that ran Initialize is seen by readers on
        /// other threads; the two int guards below are only changed through Interlocked.
        /// </summary>
        private static volatile bool _isInitialized = false;
        private static volatile bool _initializationFailed = false;
        private static int _initGuard = 0;
        private static int _snapshotReportGuard = 0;

        /// <summary>
        /// Each property keeps its placeholder when its query fails or returns no rows; the private
        /// setters mean only the collectors in this class change them.
        /// </summary>
        public static string CpuName { get; private set; } = "Unknown";
        public static string CpuMaxSpeed { get; private set; } = "Unknown";
        public static string CpuArchitecture { get; private set; } = "Unknown";
        public static int PhysicalCores { get; private set; } = 0;
        public static int LogicalCores { get; private set; } = 0;

        public static string TotalRAM { get; private set; } = "Unknown";
        public static long TotalRAMBytes { get; private set; } = 0;
        public static bool IsVirtualMachine { get; private set; } = false;
        public static string HypervisorName { get; private set; } = "None";

        public static string GpuName { get; private set; } = "Unknown";
        public static string GpuDriverVersion { get; private set; } = "Unknown";

        public static string OsEdition { get; private set; } = "Unknown";
        public static string OsBuild { get; private set; } = "Unknown";
        public static string OsArchitecture { get; private set; } = "Unknown";

        public static string SystemDiskTotal { get; private set; } = "Unknown";
        public static string SystemDiskFree { get; private set; } = "Unknown";
        /// <summary>
        /// True once an Initialize attempt has finished, whether or not it succeeded;
        /// InitializationFailed tells the two cases apart.
        /// </summary>
        public static bool IsInitialized => _isInitialized;
        public static bool InitializationFailed => _initializationFailed;

        public static void Initialize()
        {
            // Only the first caller ever runs collection; every later or concurrent caller returns
            // at once, possibly while the first is still collecting, so IsInitialized can still
            // read false right after such a call returns.
            if (Interlocked.CompareExchange(ref _initGuard, 1, 0) != 0) return;
            try
            {
                // Each collector catches its own exceptions, so one failed query leaves only its
                // own properties at placeholders and does not stop the steps after it.
                CollectCpuInfo();
                CollectMemoryAndVmInfo();
                CollectGpuInfo();
                CollectOsInfo();
                CollectDiskInfo();
                // Set after the collectors from the OS architecture the runtime reports, such as
                // X64 or Arm64, not from WMI.
                CpuArchitecture = RuntimeInformation.OSArchitecture.ToString();

                _isInitialized = true;
            }
            catch (Exception)
            {
                // Reaching here still sets IsInitialized to true; any values not yet collected
                // keep their placeholders.
                _initializationFailed = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Returns telemetry properties for App Insights snapshot — the "ready-to-diagnose"
        /// summary. Only safe properties are included.
        /// </summary>
        public static Dictionary<string, string> GetTelemetryProperties()
        {
            // Builds a new dictionary on each call from the current cached values, so it never
            // triggers WMI work; runtime version and bitness are read live from Environment.
            // Numbers and the VM flag become strings, for example "True" or "False".
            return new Dictionary<string, string>
            {
                { "CpuName", CpuName },
                { "CpuMaxSpeed", CpuMaxSpeed },
                { "CpuArchitecture", CpuArchitecture },
                { "CpuPhysicalCores", PhysicalCores.ToString() },
                { "CpuLogicalCores", LogicalCores.ToString() },
                { "TotalRAM", TotalRAM },
                { "TotalRAMBytes", TotalRAMBytes.ToString() },
                { "IsVirtualMachine", IsVirtualMachine.ToString() },
                { "HypervisorName", HypervisorName },
                { "GpuName", GpuName },
                { "GpuDriverVersion", GpuDriverVersion },
                { "OsEdition", OsEdition },
                { "OsBuild", OsBuild },
                { "OsArchitecture", OsArchitecture },
                { "SystemDiskTotal", SystemDiskTotal },
                { "SystemDiskFree", SystemDiskFree },
                { "DotNetRuntimeVersion", Environment.Version.ToString() },
                { "DotNetBitness", Environment.Is64BitProcess ? "x64" : "x86" }
            };
        }

        /// <summary>
        /// Emits the once-per-launch hardware snapshot as a "WPF_SystemInfo" custom event.
        /// Reads only cached properties, so it is safe to
        /// call after Initialize() and cannot slow launch.
        /// </summary>
        public static void ReportSnapshot(TelemetryClient telemetryClient)
        {
            // A null client returns before the guard is taken, so a later call with a real client
            // can still send the event.
            if (telemetryClient == null) return;
            // The guard flips to 1 before sending and is only reset by the test helper, so a
            // TrackEvent that throws is not retried and the event is attempted at most once per
            // process.
            if (Interlocked.CompareExchange(ref _snapshotReportGuard, 1, 0) != 0) return;
            try
            {
                // IsInitialized is not checked here; calling before Initialize finishes sends the
                // placeholder values.
                telemetryClient.TrackEvent("WPF_SystemInfo", GetTelemetryProperties());
            }
            catch (Exception)
            {
                // Telemetry must never surface to the user.
            }
        }

        /// <summary>
        /// Test-only: resets the snapshot-report once-guard so a test that drives
        /// Initialize() can assert a <c>WPF_SystemInfo</c> event is fired.
        /// </summary>
        internal static void ResetSnapshotReportGuardForTests()
            => Interlocked.Exchange(ref _snapshotReportGuard, 0);

        /// <summary>
        /// Full text version for debug display (e.g. About dialog or System Information page)
        /// </summary>
        public static string GetDebugDisplayString()
        {
            // Lays out the cached values as six headed plain-text sections; TotalRAMBytes and the
            // runtime fields are not shown.
            var sb = new StringBuilder();
            sb.AppendLine("HARDWARE");
            sb.AppendLine("--------------------");
            sb.AppendLine($"CPU: {CpuName}");
            sb.AppendLine($"Speed: {CpuMaxSpeed}");
            sb.AppendLine($"Architecture: {CpuArchitecture}");
            sb.AppendLine($"Physical Cores: {PhysicalCores}");
            sb.AppendLine($"Logical Cores: {LogicalCores}");
            sb.AppendLine();

            sb.AppendLine("MEMORY");
            sb.AppendLine("--------------------");
            sb.AppendLine($"Total RAM: {TotalRAM}");
            sb.AppendLine();

            sb.AppendLine("GPU");
            sb.AppendLine("--------------------");
            sb.AppendLine($"GPU: {GpuName}");
            sb.AppendLine($"Driver: {GpuDriverVersion}");
            sb.AppendLine();

            sb.AppendLine("OPERATING SYSTEM");
            sb.AppendLine("--------------------");
            sb.AppendLine($"Edition: {OsEdition}");
            sb.AppendLine($"Build: {OsBuild}");
            sb.AppendLine($"Architecture: {OsArchitecture}");
            sb.AppendLine();

            sb.AppendLine("STORAGE");
            sb.AppendLine("--------------------");
            sb.AppendLine($"System Drive: {SystemDiskTotal} total, {SystemDiskFree} free");
            sb.AppendLine();

            sb.AppendLine("VIRTUALIZATION");
            sb.AppendLine("--------------------");
            sb.AppendLine($"Virtual Machine: {(IsVirtualMachine ? "Yes" : "No")}");
            sb.AppendLine($"Hypervisor: {HypervisorName}");

            return sb.ToString();
        }

        private static void CollectCpuInfo()
        {
            try
            {
                // Only the first processor instance returned is read, so name, speed and core
                // counts all come from that one entry.
                using var searcher = new ManagementObjectSearcher(
                    "SELECT Name, MaxClockSpeed, NumberOfCores, NumberOfLogicalProcessors FROM Win32_Processor");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // A missing Name gives "Unknown"; present names are trimmed of surrounding
                    // whitespace.
                    CpuName = obj["Name"]?.ToString()?.Trim() ?? "Unknown";

                    var clockSpeed = obj["MaxClockSpeed"];
                    // A missing speed keeps the "Unknown" placeholder; a value of 3600 becomes
                    // "3600 MHz".
                    if (clockSpeed != null)
                        CpuMaxSpeed = $"{clockSpeed} MHz";

                    // Missing counts become 0 through the null-coalesce before conversion.
                    PhysicalCores = Convert.ToInt32(obj["NumberOfCores"] ?? 0);
                    LogicalCores = Convert.ToInt32(obj["NumberOfLogicalProcessors"] ?? 0);
                    break;
                }
            }
            catch (Exception)
            {
            }
        }

        private static void CollectMemoryAndVmInfo()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT TotalPhysicalMemory, Model, Manufacturer FROM Win32_ComputerSystem");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Example: 8,589,000,000 bytes gives 8191 MB by integer division, then 8191 /
                    // 1024.0 = 7.999, formatted as "8191 MB (8.0 GB)". The exact byte count is
                    // kept separately in TotalRAMBytes.
                    long totalBytes = Convert.ToInt64(obj["TotalPhysicalMemory"] ?? 0);
                    TotalRAMBytes = totalBytes;
                    long totalMB = totalBytes / (1024 * 1024);
                    double totalGB = totalMB / 1024.0;
                    TotalRAM = $"{totalMB} MB ({totalGB:F1} GB)";

                    string model = obj["Model"]?.ToString() ?? "";
                    string manufacturer = obj["Manufacturer"]?.ToString() ?? "";

                    // Only the first computer-system row is inspected before breaking out.
                    DetectVirtualMachine(model, manufacturer);
                    break;
                }
            }
            catch (Exception)
            {
            }

            // The BIOS check is a fallback that runs whenever model and manufacturer did not flag
            // a VM, including when the query above threw.
            if (!IsVirtualMachine)
            {
                DetectVmFromBios();
            }
        }

        /// <summary>
        /// Compares lower-cased strings in a fixed order and stops at the first match, so order
        /// decides the name: model "Virtual Machine" from manufacturer "Microsoft Corporation" is
        /// Hyper-V, while the same model from another vendor falls through to "Unknown Hypervisor".
        /// When nothing matches, IsVirtualMachine and HypervisorName keep false and "None".
        /// </summary>
        private static void DetectVirtualMachine(string model, string manufacturer)
        {
            string lowerModel = model.ToLowerInvariant();
            string lowerMfg = manufacturer.ToLowerInvariant();

            if (lowerModel.Contains("virtual") && lowerMfg.Contains("microsoft"))
            {
                IsVirtualMachine = true;
                HypervisorName = "Hyper-V";
            }
            else if (lowerMfg.Contains("vmware") || lowerModel.Contains("vmware"))
            {
                IsVirtualMachine = true;
                HypervisorName = "VMware";
            }
            else if (lowerMfg.Contains("parallels") || lowerModel.Contains("parallels"))
            {
                IsVirtualMachine = true;
                HypervisorName = "Parallels";
            }
            else if (lowerMfg.Contains("innotek") || lowerModel.Contains("virtualbox"))
            {
                IsVirtualMachine = true;
                HypervisorName = "VirtualBox";
            }
            else if (lowerMfg.Contains("qemu") || lowerModel.Contains("qemu") ||
                     lowerModel.Contains("kvm") || lowerModel.Contains("standard pc"))
            {
                IsVirtualMachine = true;
                HypervisorName = "QEMU/KVM";
            }
            else if (lowerMfg.Contains("xen"))
            {
                IsVirtualMachine = true;
                HypervisorName = "Xen";
            }
            else if (lowerModel.Contains("virtual"))
            {
                IsVirtualMachine = true;
                HypervisorName = "Unknown Hypervisor";
            }
        }

        /// <summary>
        /// Looks at the first BIOS row only; the serial prefix test ignores case and the
        /// manufacturer is lower-cased before matching. A row that matches none of the three
        /// vendors leaves the VM fields unchanged.
        /// </summary>
        private static void DetectVmFromBios()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT SerialNumber, Manufacturer FROM Win32_BIOS");
                foreach (ManagementObject obj in searcher.Get())
                {
                    string serial = obj["SerialNumber"]?.ToString() ?? "";
                    string mfg = obj["Manufacturer"]?.ToString()?.ToLowerInvariant() ?? "";

                    if (mfg.Contains("vmware") || serial.StartsWith("VMware", StringComparison.OrdinalIgnoreCase))
                    {
                        IsVirtualMachine = true;
                        HypervisorName = "VMware";
                    }
                    else if (mfg.Contains("parallels"))
                    {
                        IsVirtualMachine = true;
                        HypervisorName = "Parallels";
                    }
                    else if (mfg.Contains("innotek") || mfg.Contains("virtualbox"))
                    {
                        IsVirtualMachine = true;
                        HypervisorName = "VirtualBox";
                    }
                    break;
                }
            }
            catch (Exception)
            {
            }
        }

        private static void CollectGpuInfo()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT Name, DriverVersion FROM Win32_VideoController");
                // Skips adapters whose trimmed name is null or empty and keeps the first named one
                // together with its driver version; with no named adapter both fields keep
                // "Unknown".
                foreach (ManagementObject obj in searcher.Get())
                {
                    string name = obj["Name"]?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(name))
                    {
                        GpuName = name;
                        GpuDriverVersion = obj["DriverVersion"]?.ToString() ?? "Unknown";
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void CollectOsInfo()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT Caption, BuildNumber, OSArchitecture FROM Win32_OperatingSystem");
                // Only the first operating-system row is read; any missing column becomes
                // "Unknown".
                foreach (ManagementObject obj in searcher.Get())
                {
                    OsEdition = obj["Caption"]?.ToString()?.Trim() ?? "Unknown";
                    OsBuild = obj["BuildNumber"]?.ToString() ?? "Unknown";
                    OsArchitecture = obj["OSArchitecture"]?.ToString() ?? "Unknown";
                    break;
                }
            }
            catch (Exception)
            {
            }
        }

        private static void CollectDiskInfo()
        {
            try
            {
                // Root of the system directory's path, for example "C:\" from
                // "C:\Windows\system32".
                string? systemDrive = Path.GetPathRoot(Environment.SystemDirectory);
                if (systemDrive != null)
                {
                    var drive = new DriveInfo(systemDrive);
                    // A drive that is not ready leaves both disk values at "Unknown".
                    if (drive.IsReady)
                    {
                        // Sizes use 1024³ bytes per GB in floating point: 512,110,190,592 bytes
                        // gives 476.94, shown as "476.9 GB".
                        double totalGB = drive.TotalSize / (1024.0 * 1024 * 1024);
                        double freeGB = drive.AvailableFreeSpace / (1024.0 * 1024 * 1024);
                        SystemDiskTotal = $"{totalGB:F1} GB";
                        SystemDiskFree = $"{freeGB:F1} GB";
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the support-bundle snapshot (v9.6).
        /// Computer identity: the domain name when the machine is domain-joined, otherwise
        /// the workgroup name. Secure Boot and firmware type come from the platform registry
        /// keys, TPM presence from WMI. Disks come from DriveInfo (no WMI).
        /// </summary>
        public static SystemInfoSnapshot GetSupportBundleSnapshot()
        {
            // Each section below declares its results up front and fills them inside its own try,
            // so a failing query leaves those values null or "Unknown" while the other sections
            // still run.
            string? joinKind = null, manufacturer = null, model = null;
            try
            {
                using var cs = new ManagementObjectSearcher(
                    "SELECT Manufacturer, Model, Domain, Workgroup, PartOfDomain FROM Win32_ComputerSystem");
                foreach (ManagementObject obj in cs.Get())
                {
                    manufacturer = obj["Manufacturer"]?.ToString();
                    model = obj["Model"]?.ToString();
                    // A null or non-boolean PartOfDomain counts as false, so the workgroup name is
                    // reported instead of a domain.
                    bool partOfDomain = obj["PartOfDomain"] is bool pd && pd;
                    joinKind = partOfDomain ? obj["Domain"]?.ToString() : obj["Workgroup"]?.ToString();
                    break;
                }
            }
            catch { }

            string? biosVendor = null, biosVersion = null, biosDate = null;
            try
            {
                using var bios = new ManagementObjectSearcher(
                    "SELECT Manufacturer, SMBIOSBIOSVersion, ReleaseDate FROM Win32_BIOS");
                foreach (ManagementObject obj in bios.Get())
                {
                    biosVendor = obj["Manufacturer"]?.ToString();
                    biosVersion = obj["SMBIOSBIOSVersion"]?.ToString();
                    // ReleaseDate arrives as a WMI datetime string; it is reformatted as
                    // year-month-day, and if conversion throws the raw string is kept.
                    if (obj["ReleaseDate"] is string dtmf)
                    {
                        try { biosDate = ManagementDateTimeConverter.ToDateTime(dtmf).ToString("yyyy-MM-dd"); }
                        catch { biosDate = dtmf; }
                    }
                    break;
                }
            }
            catch { }

            // Firmware / Secure Boot from the platform registry, TPM from WMI.
            string firmwareType = "Unknown", secureBoot = "Unknown", tpmPresent = "Unknown";
            try
            {
                using var ss = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SecureBoot\State", false);
                // The value is matched as int: 1 reads as Enabled and any other integer as
                // Disabled, while a missing key or a value of another type leaves "Unknown".
                if (ss?.GetValue("UEFISecureBootEnabled") is int sb)
                    secureBoot = sb == 1 ? "Enabled" : "Disabled";
            }
            catch { }
            try
            {
                using var pe = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control", false);
                // Same pattern as Secure Boot: 2 maps to UEFI, any other integer to Legacy,
                // absence or another type to "Unknown".
                if (pe?.GetValue("PEFirmwareType") is int fw)
                    firmwareType = fw == 2 ? "UEFI" : "Legacy";
            }
            catch { }
            try
            {
                using var tpm = new ManagementObjectSearcher(
                    @"root\CIMV2\Security\MicrosoftTpm", "SELECT IsEnabled_InitialValue FROM Win32_Tpm");
                // Queries the TPM class in its own security namespace; any returned instance
                // counts as present, and a failed query resets the value to "Unknown".
                tpmPresent = tpm.Get().Count > 0 ? "Yes" : "No";
            }
            catch { tpmPresent = "Unknown"; }

            // Stays null when the value is missing or not a ulong, so consumers can tell "not
            // read" from zero.
            long? freePhysicalMemory = null;
            try
            {
                using var os = new ManagementObjectSearcher(
                    "SELECT FreePhysicalMemory FROM Win32_OperatingSystem");
                foreach (ManagementObject obj in os.Get())
                {
                    // The value is kilobytes, cast to long before multiplying: 4,194,304 KB
                    // becomes 4,294,967,296 bytes.
                    if (obj["FreePhysicalMemory"] is ulong kb)
                        freePhysicalMemory = (long)kb * 1024L;
                    break;
                }
            }
            catch { }

            // Takes the first video controller row without the name filter CollectGpuInfo applies,
            // and stays null on failure.
            string? gpuDriverVersion = null;
            try
            {
                using var gpu = new ManagementObjectSearcher(
                    "SELECT DriverVersion FROM Win32_VideoController");
                foreach (ManagementObject obj in gpu.Get())
                {
                    gpuDriverVersion = obj["DriverVersion"]?.ToString();
                    break;
                }
            }
            catch { }

            // Only ready fixed drives are kept; not-ready drives are skipped before their format
            // or sizes are read, and names lose the trailing backslash, "C:\" becoming "C:". A
            // failure partway keeps the drives already added.
            var disks = new List<SystemDiskInfo>();
            try
            {
                foreach (var di in DriveInfo.GetDrives())
                {
                    if (!di.IsReady || di.DriveType != DriveType.Fixed) continue;
                    disks.Add(new SystemDiskInfo(
                        di.Name.TrimEnd('\\'), di.DriveFormat, di.TotalSize, di.AvailableFreeSpace));
                }
            }
            catch { }

            // Process figures stay 0 if reading them fails.
            long workingSet = 0, peakWorkingSet = 0;
            int handles = 0;
            try
            {
                var proc = System.Diagnostics.Process.GetCurrentProcess();
                workingSet = proc.WorkingSet64;
                peakWorkingSet = proc.PeakWorkingSet64;
                handles = proc.HandleCount;
            }
            catch { }

            string dotNetRuntimeVersion = Environment.Version.ToString();
            string dotNetBitness = Environment.Is64BitProcess ? "x64" : "x86";

            TimeSpan uptime;
            // TickCount64 counts milliseconds since system start, so this is machine uptime rather
            // than process uptime.
            try { uptime = TimeSpan.FromMilliseconds(Environment.TickCount64); }
            catch { uptime = TimeSpan.Zero; }

            // CPU, RAM, GPU name and VM fields come from the cached properties, so they hold
            // placeholders unless Initialize has run; everything else comes from the queries
            // above.
            return new SystemInfoSnapshot(
                MachineName: Environment.MachineName,
                JoinKind: joinKind,
                Manufacturer: manufacturer,
                Model: model,
                BiosVendor: biosVendor,
                BiosVersion: biosVersion,
                BiosReleaseDate: biosDate,
                FirmwareType: firmwareType,
                SecureBoot: secureBoot,
                TpmPresent: tpmPresent,
                CpuName: CpuName,
                PhysicalCores: PhysicalCores,
                LogicalCores: LogicalCores,
                CpuMaxClockMhz: CpuMaxSpeed,
                CpuArchitecture: CpuArchitecture,
                TotalRamDisplay: TotalRAM,
                TotalRamBytes: TotalRAMBytes,
                FreePhysicalMemoryBytes: freePhysicalMemory,
                GpuName: GpuName,
                GpuDriverVersion: gpuDriverVersion,
                Disks: disks,
                IsVirtualMachine: IsVirtualMachine,
                HypervisorName: HypervisorName,
                ProcessWorkingSetBytes: workingSet,
                ProcessPeakWorkingSetBytes: peakWorkingSet,
                ProcessHandleCount: handles,
                DotNetRuntimeVersion: dotNetRuntimeVersion,
                DotNetBitness: dotNetBitness,
                Uptime: uptime);
        }
    }
}
