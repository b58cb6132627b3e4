// A stand-in for the Windows WMI service: the Win32_ classes GetHardwareInfo queries, read from
// this machine's /proc and /sys files and the kernel's own answers (readlink, statfs).
// A value this machine does not have is null, as WMI leaves it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    internal static class Win32Classes
    {
        // The Linux flag names of CPUID leaf 1's EDX bits, bit 0 first ("" for reserved bits).
        private static readonly string[] EdxFlags =
        {
            "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
            "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe"
        };

        [DllImport("libc")]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        [DllImport("libc")]
        private static extern int statfs(string path, byte[] buffer);

        /// <summary>
        /// The instances of a Win32_ class, each a property table; a class not known here has none.
        /// </summary>
        internal static List<Dictionary<string, object>> GetInstances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_diskdrive":
                    return Disks().Select(d => Instance("Model", Read(d + "/device/model"), "InterfaceType", InterfaceType(d))).ToList();
                case "win32_physicalmedia":
                    return Disks().Select(d => Instance("SerialNumber", DiskSerial(d))).ToList();
                case "win32_processor":
                    return Processors().Select(p => Instance("ProcessorId", ProcessorId(p))).ToList();
                case "win32_logicaldisk":
                    return new List<Dictionary<string, object>> { Instance("DeviceID", "C:", "VolumeSerialNumber", RootVolumeSerial()) };
                case "win32_computersystemproduct":
                    return new List<Dictionary<string, object>> { Instance("Vendor", Read("/sys/class/dmi/id/sys_vendor")) };
                case "win32_baseboard":
                    return new List<Dictionary<string, object>> { Instance("SerialNumber", Read("/sys/class/dmi/id/board_serial")) };
                case "win32_bios":
                    return new List<Dictionary<string, object>> { Instance("SerialNumber", Read("/sys/class/dmi/id/product_serial")) };
                default:
                    return new List<Dictionary<string, object>>();
            }
        }

        private static Dictionary<string, object> Instance(params object[] namesAndValues)
        {
            var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < namesAndValues.Length; i += 2)
            {
                properties[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return properties;
        }

        /// <summary>
        /// The file's text, trimmed; null when it is missing, unreadable or empty.
        /// </summary>
        private static string Read(string file)
        {
            try
            {
                var text = File.ReadAllText(file).Trim('\0', ' ', '\n');
                return text.Length == 0 ? null : text;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string LinkTarget(string path)
        {
            var buffer = new byte[4096];
            var length = (int)readlink(path, buffer, (IntPtr)buffer.Length);
            return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, length);
        }

        /// <summary>
        /// The physical disks (/sys/block entries with a device, CD drives aside), in name order.
        /// </summary>
        private static IEnumerable<string> Disks()
        {
            return Directory.GetDirectories("/sys/block").OrderBy(d => d)
                            .Where(d => Directory.Exists(d + "/device") && !Path.GetFileName(d).StartsWith("sr"));
        }

        /// <summary>
        /// WMI's names: USB for a USB disk, IDE for an ATA one, SCSI for the rest (NVMe and virtio too).
        /// </summary>
        private static string InterfaceType(string disk)
        {
            var devicePath = LinkTarget(disk) ?? string.Empty;
            return devicePath.Contains("/usb") ? "USB" : devicePath.Contains("/ata") ? "IDE" : "SCSI";
        }

        private static string DiskSerial(string disk)
        {
            var serial = Read(disk + "/device/serial") ?? Read(disk + "/serial");
            if (serial == null && File.Exists(disk + "/device/vpd_pg80"))
            {
                // The SCSI unit serial number page: a 4-byte header, then the serial.
                serial = Read(disk + "/device/vpd_pg80");
                serial = serial != null && serial.Length > 4 ? serial.Substring(4).Trim('\0', ' ') : null;
            }
            return serial;
        }

        /// <summary>
        /// /proc/cpuinfo's blocks, one per processor package ("physical id").
        /// </summary>
        private static IEnumerable<Dictionary<string, string>> Processors()
        {
            return File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                       .Select(block => block.Split('\n').Where(l => l.Contains(':'))
                                             .GroupBy(l => l.Substring(0, l.IndexOf(':')).Trim())
                                             .ToDictionary(g => g.Key, g => g.First().Substring(g.First().IndexOf(':') + 1).Trim()))
                       .Where(p => p.ContainsKey("processor"))
                       .GroupBy(p => p.ContainsKey("physical id") ? p["physical id"] : p["processor"]).Select(g => g.First());
        }

        /// <summary>
        /// WMI's ProcessorId: CPUID leaf 1's EDX then EAX in hex, here rebuilt from the flags and the
        /// family, model and stepping. An Arm processor's is its Main ID register, rebuilt from the
        /// implementer, variant, architecture, part and revision. Null for one that reports neither set.
        /// </summary>
        private static string ProcessorId(Dictionary<string, string> processor)
        {
            if (processor.ContainsKey("CPU implementer") && processor.ContainsKey("CPU part"))
            {
                Func<string, uint> field = name => Convert.ToUInt32(processor[name], processor[name].StartsWith("0x") ? 16 : 10);
                var mainId = field("CPU implementer") << 24 | field("CPU variant") << 20 | field("CPU architecture") << 16 |
                             field("CPU part") << 4 | field("CPU revision");
                return mainId.ToString("X16");
            }
            if (!processor.ContainsKey("cpu family") || !processor.ContainsKey("flags"))
            {
                return null;
            }
            var flags = processor["flags"].Split(' ');
            var edx = Enumerable.Range(0, 32).Where(bit => flags.Contains(EdxFlags[bit])).Aggregate(0u, (sum, bit) => sum | 1u << bit);
            var family = uint.Parse(processor["cpu family"]);
            var model = uint.Parse(processor["model"]);
            var eax = uint.Parse(processor["stepping"]) | (model & 0xF) << 4 | Math.Min(family, 0xF) << 8 |
                      (model >> 4) << 16 | (family > 0xF ? family - 0xF : 0) << 20;
            return edx.ToString("X8") + eax.ToString("X8");
        }

        /// <summary>
        /// C: is the root file system; its serial is the file system id statfs gives ("stat -f /"'s ID),
        /// which ext4 and btrfs derive from the file system's UUID. Null when statfs fails.
        /// </summary>
        private static string RootVolumeSerial()
        {
            // struct statfs of 64-bit Linux: seven 8-byte fields, then f_fsid, two ints.
            var buffer = new byte[256];
            return statfs("/", buffer) != 0
                ? null
                : BitConverter.ToUInt32(buffer, 56).ToString("X8") + BitConverter.ToUInt32(buffer, 60).ToString("X8");
        }
    }
}
