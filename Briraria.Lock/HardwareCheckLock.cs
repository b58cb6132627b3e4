/*
 * Implements ILock by comparing hardware serials against the HDDSerialNo and CpuSerialNo stored in
 * the lock adaptor. If the constructor receives a non-empty HDD or CPU serial, those supplied
 * values are compared. Otherwise the check reads the disk serial and CPU id from the machine
 * through GetHardwareInfo. VerifyLock runs the check only when the adaptor's
 * IsBasedOnHardwareInfoCheck is set, and it logs a fatal entry when the check fails.
 */
using System;
using Briraria.Logging;
using Briraria.LockAdaptor;

namespace Briraria.Lock
{
    public class HardwareCheckLock : ILock
    {
        private LockAdaptor.LockAdaptor _adaptor;
        private ILogProvider _LogProvider { get; set; }
        private bool _lowCheck = false;
        private string _hddSerial = string.Empty;
        private string _cpuSerial = string.Empty;

        private string _lastSavedApplicationVersionEmp = "0";
        private string _lastSavedApplicationVersionTA = "0";
        public HardwareCheckLock(LockAdaptor.LockAdaptor adaptor, ILogProvider LogProvider, string hddSerial, string cpuSerial,
                                    string lastSavedApplicationVersionEmp = "0", string lastSavedApplicationVersionTA = "0")
        {
            _adaptor = adaptor;
            _LogProvider = LogProvider;
            _hddSerial = hddSerial;
            _cpuSerial = cpuSerial;

            // Fixed at construction: true when either supplied serial is non-empty. It selects
            // which comparison branch CheckForHardwareInfo takes.
            _lowCheck = (!string.IsNullOrEmpty(_hddSerial) || !string.IsNullOrEmpty(_cpuSerial));

            _lastSavedApplicationVersionEmp = lastSavedApplicationVersionEmp;
            _lastSavedApplicationVersionTA = lastSavedApplicationVersionTA;
        }

        /// <summary>
        /// releaseDate is not read. The result is Ok unless the hardware check is enabled and
        /// fails.
        /// </summary>
        public LockStatus VerifyLock(string releaseDate)
        {
            string errorMessage;

            if (_adaptor.IsBasedOnHardwareInfoCheck)
            {
                if (!CheckForHardwareInfo(out errorMessage))
                {
                    _LogProvider.Log(string.Format("CheckForHardwareInfo Error \r\n {0}", errorMessage),
                                     LogLevel.Fatal);
                    return LockStatus.CheckHardwareSpecificationFailed;
                }
            }

            return LockStatus.Ok;
        }

        public void Dispose()
        {
            // No resources are released here; the method only suppresses finalization.
            GC.SuppressFinalize(this);
        }

        private bool CheckForHardwareInfo(out string err)
        {
            // The result is true exactly when err is still empty at the end.
            bool isHddSerialTheSame = true;
            err = string.Empty;

            var model = string.Empty;
            var type = string.Empty;
            string serial, cpuSerial;
            if (!_lowCheck)
            {
                GetHardwareInfo(out model, out type, out serial, out cpuSerial);

                serial = serial.ToUpper();
                cpuSerial = cpuSerial.ToUpper();
            }
            else
            {
                // In the supplied-serial branch, both sides drop hyphens and spaces and are
                // uppercased, so "ab-12 cd" matches "AB12CD". Matching either the HDD or the CPU
                // serial is enough, and err is never set on this path.
                string hDDSerial = _hddSerial.Replace("-", "").Replace(" ", String.Empty).ToUpper();
                string cpuSerail = _cpuSerial.Replace("-", "").Replace(" ", String.Empty).ToUpper();
               return _adaptor.HDDSerialNo.Trim().Replace("-", "").Replace(" ", String.Empty).ToUpper().Equals(hDDSerial) ||
                       _adaptor.CpuSerialNo.Trim().Replace("-", "").Replace(" ", String.Empty).ToUpper().Equals(cpuSerail);
            }

            // When both serials are stored, the check fails only if neither one matches. When only
            // one is stored, that one must match. When neither is stored, nothing is compared and
            // the check passes.
            if (!_adaptor.HDDSerialNo.Trim().Equals(string.Empty) && !_adaptor.CpuSerialNo.Trim().Equals(string.Empty))
            {
                // This branch uppercases and trims but keeps hyphens and spaces, unlike the
                // supplied-serial branch.
                if (!_adaptor.HDDSerialNo.Trim().ToUpper().Equals(serial) &&
                    !_adaptor.CpuSerialNo.ToUpper().Trim().Equals(cpuSerial))
                {
                    isHddSerialTheSame = false;
                }
            }
            else if (!_adaptor.HDDSerialNo.Trim().Equals(string.Empty))
            {
                if (!_adaptor.HDDSerialNo.Trim().ToUpper().Equals(serial))
                {
                    isHddSerialTheSame = false;
                }
            }
            else if (!_adaptor.CpuSerialNo.Trim().Equals(string.Empty))
            {
                if (!_adaptor.CpuSerialNo.Trim().ToUpper().Equals(cpuSerial))
                {
                    isHddSerialTheSame = false;
                }
            }

            if (!isHddSerialTheSame)
            {
                // This fixed message is what VerifyLock logs.
                err = "مشخصات قفل << سیستم >> نامعتبر می باشد";
            }

            return string.IsNullOrEmpty(err.Trim());
        }


        /// <summary>
        /// Reads the CPU id first, then the first disk's details. The caller compares only serial
        /// and cpuID.
        /// </summary>
        private void GetHardwareInfo(out string type, out string model, out string serial, out string cpuID)
        {
            var hwInfo = new GetHardwareInfo();

            cpuID = hwInfo.GetCpuId();

            hwInfo.GetHwInfo(out type, out model, out serial);
        }
    }
}
