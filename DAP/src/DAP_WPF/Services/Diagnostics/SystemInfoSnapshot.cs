using System;
using System.Collections.Generic;

namespace DAP_WPF.Services.Diagnostics
{
    /// <summary>
    /// Hardware, firmware and process figures of the support bundle (see SystemInfoHelper.GetSupportBundleSnapshot).
    /// </summary>
    public sealed record SystemInfoSnapshot(
        string MachineName,
        string? JoinKind,
        string? Manufacturer,
        string? Model,
        string? BiosVendor,
        string? BiosVersion,
        string? BiosReleaseDate,
        string FirmwareType,
        string SecureBoot,
        string TpmPresent,
        string CpuName,
        int PhysicalCores,
        int LogicalCores,
        string CpuMaxClockMhz,
        string CpuArchitecture,
        string TotalRamDisplay,
        long TotalRamBytes,
        long? FreePhysicalMemoryBytes,
        string GpuName,
        string? GpuDriverVersion,
        IReadOnlyList<SystemDiskInfo> Disks,
        bool IsVirtualMachine,
        string HypervisorName,
        long ProcessWorkingSetBytes,
        long ProcessPeakWorkingSetBytes,
        int ProcessHandleCount,
        string DotNetRuntimeVersion,
        string DotNetBitness,
        TimeSpan Uptime);
}
