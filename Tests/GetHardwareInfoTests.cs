/*
 * Compares what GetHardwareInfo reports with values read directly from the Linux machine running
 * the tests, through sysfs files and the stat command. It then checks that HardwareCheckLock
 * accepts or refuses a record by its disk and CPU serials, and that ComputerId gives the same id
 * twice.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Briraria.Lock;
using Briraria.LockAdaptor;
using Briraria.Logging;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// GetHardwareInfo reads this machine through the WMI stand-in (stubs/System.Management).
    /// </summary>
    public class GetHardwareInfoTests
    {
        private static readonly GetHardwareInfo Info = new GetHardwareInfo();

        /// <summary>
        /// Builds a lock whose record turns the hardware check on and carries the given disk and
        /// CPU serials.
        /// </summary>
        private static HardwareCheckLock Check(string hddSerial, string cpuSerial)
        {
            var adaptor = new ParkingLockAdaptor("ISBASEDONHARDWAREINFOCHECK=True<>HDDSERIALNO=" + hddSerial + "<>CPUSERIALNO=" + cpuSerial);
            return new HardwareCheckLock(adaptor, new TraceSourceLogProvider(), null, null);
        }

        [Fact]
        public void GetHardwareInfoReturnsThisMachinesValues()
        {
            // Both ids are expected as exactly 16 upper-case hex digits.
            Assert.Matches("^[0-9A-F]{16}$", Info.GetCpuId());
            Assert.Matches("^[0-9A-F]{16}$", Info.GetProcessorId());

            string model, type, serial;
            Info.GetHwInfo(out model, out type, out serial);
            // Picks the first block device by sorted name that has a device directory and whose
            // name does not start with sr, to match the disk the reader reports.
            var disk = Directory.GetDirectories("/sys/block").OrderBy(d => d).First(d => Directory.Exists(d + "/device") && !Path.GetFileName(d).StartsWith("sr"));
            // A disk with no model file is expected to report the text None.
            Assert.Equal(File.Exists(disk + "/device/model") ? File.ReadAllText(disk + "/device/model").Trim() : "None", model);
            Assert.Contains(type, new[] { "IDE", "SCSI", "USB" });
            Assert.NotEmpty(serial);

            var stat = Process.Start(new ProcessStartInfo("stat", "-f -c %i /") { RedirectStandardOutput = true, UseShellExecute = false });
            // For drive C, the volume serial is compared with the root file system id that stat -f
            // prints, after leading zeros are dropped and the text is lower-cased.
            Assert.Equal(stat.StandardOutput.ReadToEnd().Trim(), Info.GetVolumeSerial("C").TrimStart('0').ToLower());

            var vendor = "/sys/class/dmi/id/sys_vendor";
            // A missing vendor file is expected to give empty text.
            Assert.Equal(File.Exists(vendor) ? File.ReadAllText(vendor).Trim() : string.Empty, Info.GetSystemInfo("ComputerSystemProduct", "Vendor"));
        }

        [Fact]
        public void HardwareCheckLockRefusesSerialsNotOfThisMachine()
        {
            Assert.Equal(LockStatus.CheckHardwareSpecificationFailed, Check("X", "Y").VerifyLock(string.Empty));
        }

        [Fact]
        public void HardwareCheckLockAcceptsThisMachinesCpuIdWhenTheDiskSerialDiffers()
        {
            // One matching serial is enough: the CPU id matches and the disk serial X does not,
            // yet the lock reports Ok.
            Assert.Equal(LockStatus.Ok, Check("X", Info.GetCpuId()).VerifyLock(string.Empty));
        }

        [Fact]
        public void ComputerIdIsTheSameOnTwoCalls()
        {
            var id = new ComputerId(ApplicationType.None, new TraceSourceLogProvider()).GetComputerId();
            // The id is 25 characters long and stays the same across two separate ComputerId
            // objects.
            Assert.Equal(25, id.Length);
            Assert.Equal(id, new ComputerId(ApplicationType.None, new TraceSourceLogProvider()).GetComputerId());
        }
    }
}
