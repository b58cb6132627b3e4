using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Briraria.LockAdaptor;
using Briraria.Logging;

namespace Briraria.Lock
{
    /// <summary>
    /// This machine's id as a licence carries it: 25 characters, five blocks of five, each block
    /// the first five hex digits of the SHA-256 of one hardware value. LicenseCheck compares the
    /// blocks one by one, so a machine that changes one part still matches on the others.
    /// </summary>
    public class ComputerId
    {
        private readonly ILogProvider _logProvider;

        /// <summary>
        /// The id is the machine's, the same for every application type.
        /// </summary>
        public ComputerId(ApplicationType applicationType, ILogProvider logProvider)
        {
            _logProvider = logProvider;
        }

        /// <summary>
        /// Blocks from the CPU id, the first disk's serial, the network card's address, the board
        /// serial and the OS version. Empty when the hardware cannot be read.
        /// </summary>
        public string GetComputerId()
        {
            return Build(info => new[] { info.GetCpuId(), GetDiskSerial(info), info.GetNetworkAdapterInfo(),
                                         info.GetSystemInfo("BaseBoard", "SerialNumber"), info.GetOperationSystemInfo() });
        }

        /// <summary>
        /// The Wintas form: only values that a network or OS change leaves alone, the CPU id, the
        /// first disk's serial, the board and BIOS serials and the C: volume serial.
        /// </summary>
        public string GetComputerId_JustForWintas()
        {
            return Build(info => new[] { info.GetCpuId(), GetDiskSerial(info), info.GetSystemInfo("BaseBoard", "SerialNumber"),
                                         info.GetSystemInfo("BIOS", "SerialNumber"), info.GetVolumeSerial("C") });
        }

        private static string GetDiskSerial(GetHardwareInfo info)
        {
            string model, type, serial;
            info.GetHwInfo(out model, out type, out serial);
            return serial;
        }

        private string Build(Func<GetHardwareInfo, string[]> values)
        {
            try
            {
                using (var sha = SHA256.Create())
                {
                    var all = values(new GetHardwareInfo()).Select(value => (value ?? string.Empty).Trim().ToUpper()).ToArray();
                    // A value the machine does not report is replaced by all the values with its
                    // position, so machines that lack the same value do not match on it.
                    return string.Concat(all.Select((value, i) => BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(
                        value.Length > 0 ? value : i + string.Join("|", all)))).Replace("-", string.Empty).Substring(0, 5)));
                }
            }
            catch (Exception ex)
            {
                _logProvider?.Log(string.Format("GetComputerId Error \r\n {0}", ex.Message), LogLevel.Error);
                return string.Empty;
            }
        }
    }
}
