/*
 * Reads machine identifiers from WMI (System.Management), the network interface API, the
 * environment and the file system, and returns them as strings. The private helpers for the MAC
 * address, generic WMI queries and OS version catch every exception and return an empty string,
 * and thin public wrappers expose them. The disk, CPU and drive methods let exceptions propagate.
 * GetHwInfo pairs Win32_DiskDrive and Win32_PhysicalMedia rows by position into HardDrive objects
 * and reports only the first one. No state is kept between calls, and each method runs its own
 * queries.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Briraria.Lock
{
    public class GetHardwareInfo
    {
        /// <summary>
        /// Takes the physical address of the first Ethernet interface that is up. If no interface
        /// matches, FirstOrDefault gives null and Trim throws, which the catch turns into an empty
        /// string. A value of "NONE" in any casing is also mapped to empty.
        /// </summary>
        private static string GetMacAddress()
        {
            try
            {
                var macAddress = NetworkInterface.GetAllNetworkInterfaces()
                                                .Where(nic => nic.NetworkInterfaceType ==
                                                              NetworkInterfaceType.Ethernet &&
                                                              nic.OperationalStatus == OperationalStatus.Up)
                                                .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault().Trim();
                if (string.IsNullOrEmpty(macAddress))
                {
                    macAddress = string.Empty;
                }

                if (macAddress.ToUpper().Equals("NONE"))
                {
                    macAddress = string.Empty;
                }

                return macAddress;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the WQL text from the category, so ("ComputerSystemProduct", "Vendor") reads
        /// Vendor from the first Win32_ComputerSystemProduct instance. Any failure ends in the
        /// catch and returns empty: an unknown class, no instances, or a null property whose
        /// ToString throws. A value of "NONE" is also mapped to empty.
        /// </summary>
        private static string RunQuery(string category, string property)
        {
            try
            {
                var query = new ManagementObjectSearcher("Select * from Win32_" + category);
                var queryCollection = query.Get();

                var retValue =
                    queryCollection.Cast<ManagementObject>()
                                   .Select(s => s[property])
                                   .FirstOrDefault()
                                   .ToString()
                                   .Trim();
                if (string.IsNullOrEmpty(retValue))
                {
                    retValue = string.Empty;
                }
                if (retValue.ToUpper().Equals("NONE"))
                {
                    retValue = string.Empty;
                }

                return retValue;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetOsVersion()
        {
            try
            {

                var osVersion = Environment.OSVersion;
                // Major and minor are joined with no separator, so version 6.1 gives "61" and 10.0
                // gives "100".
                return string.Format("{0}{1}",
                                    osVersion.Version.Major, osVersion.Version.Minor).Trim();
            }
            catch
            {
                return string.Empty;
            }
        }

        public string GetVolumeSerial(string strDriveLetter)
        {
            // An empty or whitespace letter falls back to "C". A null argument throws from Trim,
            // and nothing in this method catches it.
            if (strDriveLetter.Trim().Equals(string.Empty))
            {
                strDriveLetter = "C";
            }

            // A colon is appended to form the WMI key, so "D" becomes
            // win32_logicaldisk.deviceid="D:".
            var disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + strDriveLetter + @":""");
            // Get binds the object to that instance so its properties can be read. An unknown
            // drive throws here rather than returning empty.
            disk.Get();

            return disk["VolumeSerialNumber"].ToString();
        }

        public string GetCpuId()
        {
            var cpuInfo = string.Empty;

            ManagementClass managClass = new ManagementClass("Win32_Processor");
            ManagementObjectCollection managCollec = managClass.GetInstances();

            // Only assigns while the result is still blank, so the first processor with a
            // non-empty ProcessorId wins. A null Value throws on ToString.
            foreach (ManagementObject managObj in managCollec)
            {
                if (cpuInfo.Trim() == string.Empty)
                {
                    cpuInfo = managObj.Properties["ProcessorId"].Value.ToString();
                }
            }

            return cpuInfo.Trim();
        }

        /// <summary>
        /// Returns root strings such as "C:\" for fixed drives only, in the order GetLogicalDrives
        /// lists them. Removable, network and optical drives are skipped.
        /// </summary>
        public ArrayList GetTotalFixedDrive()
        {

            var arrDrives = Directory.GetLogicalDrives();
            var arrFixedDrive = new ArrayList();

            foreach (string arrDrive in arrDrives)
            {
                //get the drive info
                var driveInfo = new DriveInfo(arrDrive);

                if (driveInfo.DriveType.Equals(DriveType.Fixed))
                {
                    arrFixedDrive.Add(arrDrive);
                }
            }

            return arrFixedDrive;
        }

        /// <summary>
        /// Collects every disk's model and interface type, then assigns serial numbers from
        /// Win32_PhysicalMedia to those disks by index. The outputs describe only element zero, so
        /// at least one disk drive instance must exist or the indexing throws.
        /// </summary>
        public void GetHwInfo(out string model, out string type, out string serialNo)
        {
            var arrHardDsk = new ArrayList();

            ManagementObjectSearcher modelSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject modelMgmtObject in modelSearcher.Get())
            {
                var hDrive = new HardDrive();

                //Model Info
                if (modelMgmtObject["Model"] == null)
                {
                    // A missing model becomes the literal "None", and unlike RunQuery it is not
                    // mapped back to empty.
                    hDrive.Model = "None";
                }
                else
                {
                    hDrive.Model = modelMgmtObject["Model"].ToString();
                }

                //physical drive info
                hDrive.Type = modelMgmtObject["InterfaceType"].ToString();

                arrHardDsk.Add(hDrive);
            }

            // get the Serial Number of the hard drive

            var i = 0;
            ManagementObjectSearcher serialSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject serialMgmtObject in serialSearcher.Get())
            {
                // Extra media rows beyond the disk count are ignored. If there are fewer rows than
                // disks, the later disks keep a null SerialNo.
                if (i >= arrHardDsk.Count)
                {
                    break;
                }
                var hardDrive = (HardDrive)arrHardDsk[i];

                if (serialMgmtObject["SerialNumber"] == null)
                {
                    hardDrive.SerialNo = "None";
                }
                else
                {
                    hardDrive.SerialNo =
                        serialMgmtObject["SerialNumber"].ToString();
                }

                i++;
            }

            // Null fields become empty strings; other fields are trimmed.
            serialNo = ((HardDrive)arrHardDsk[0]).SerialNo != null ? ((HardDrive)arrHardDsk[0]).SerialNo.Trim() : string.Empty;
            type = ((HardDrive)arrHardDsk[0]).Type != null ? ((HardDrive)arrHardDsk[0]).Type.Trim() : string.Empty;
            model = ((HardDrive)arrHardDsk[0]).Model != null ? ((HardDrive)arrHardDsk[0]).Model.Trim() : string.Empty;
        }


        public string GetProcessorId()
        {

            string serial = string.Empty;
            //Processor Info
            var cPuh = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");
            // Unlike GetCpuId, each instance overwrites the result, so the last processor listed
            // wins. The cast yields null when the property is null.
            foreach (ManagementObject oReturn in cPuh.Get())
            {
                serial = (string)oReturn["ProcessorId"];
            }

            return serial;

        }


        public string GetSystemInfo(string category, string property)
        {
            return RunQuery(category, property);
        }

        public string GetOperationSystemInfo()
        {
            return GetOsVersion();
        }

        public string GetNetworkAdapterInfo()
        {
            return GetMacAddress();
        }

    }

    /// <summary>
    /// Holds one disk's Model, interface Type and SerialNo while GetHwInfo builds its list.
    /// </summary>
    public class HardDrive
    {
        public string Model { get; set; }

        public string Type { get; set; }

        public string SerialNo { get; set; }
    }

}
