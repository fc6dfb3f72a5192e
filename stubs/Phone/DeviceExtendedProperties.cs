// Stand-in for Microsoft.Phone.Info.DeviceExtendedProperties (the phone OS's device information, not
// available here): answers plain values of this machine. The maker comes from the firmware tables where the
// OS publishes them (empty otherwise), the name is the machine name, the firmware the OS, the hardware the
// processor architecture and the memory the bytes available to the process.
namespace Microsoft.Phone.Info
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    public static class DeviceExtendedProperties
    {
        private const string SystemVendorPath = "/sys/class/dmi/id/sys_vendor";

        public static object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "DeviceManufacturer":
                    return File.Exists(SystemVendorPath) ? File.ReadAllText(SystemVendorPath).Trim() : string.Empty;
                case "DeviceName":
                    return Environment.MachineName;
                case "DeviceFirmwareVersion":
                    return RuntimeInformation.OSDescription;
                case "DeviceHardwareVersion":
                    return RuntimeInformation.OSArchitecture.ToString();
                case "DeviceTotalMemory":
                    return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
                default:
                    throw new ArgumentOutOfRangeException(nameof(propertyName), propertyName, "Unknown device property.");
            }
        }
    }
}
