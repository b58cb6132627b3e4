/*
 * Verifies a hardware lock through the TINYLib COM component. VerifyLock opens the device under a
 * named semaphore, using the password from the adaptor. CheckForError then turns the device's
 * error code into a message; on code 0 it also checks the CRC of Tiny.ocx, the lock's special ID
 * and its serial number. An empty message means Ok, any message yields ReadError, and any
 * exception yields UnRegistyeredLockError.
 */
using Briraria.Logging;
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace Briraria.Lock
{
    public class TinyLock : ILock
    {
        /// <summary>
        /// Expected CRC32 of Tiny.ocx, compared as the decimal text of the value CheckCRC computes.
        /// </summary>
        private const string _crc_381 = "3487323207";  
        private const string _crc_471 = "2203631261"; 
         
        ILogProvider _LogProvider { get; set; }
        LockAdaptor.LockAdaptor _adaptor { get; set; }
        public TinyLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
        {
            _adaptor = adaptor;
            _LogProvider = logProvider;
        }
        public LockStatus VerifyLock(string releaseDate)
        {            
            string err = string.Empty;
            TINYLib.Tiny myTiny = null;
            // Named system-wide semaphore with a single slot, so only one process at a time talks
            // to the dongle between WaitOne and the Release in finally.
            Semaphore sm = new Semaphore(1, 1, "DongleSemaphore");
            try
            {
                string serverNameOrIP = new AppSettingsReader().GetValue("TinyServerNameOrIP", typeof(string)).ToString();
                TINYLib.Tiny t = new TINYLib.Tiny();
                t.ShowTinyInfo = false;
                myTiny = t;
                sm.WaitOne();
                myTiny.Initialize = true;
                myTiny.UserPassWord = _adaptor.Userkey;
                myTiny.ShowTinyInfo = true;
                err = CheckForError(myTiny.TinyErrCode, myTiny.SpecialID, myTiny.SerialNumber);
                // CheckForError returns an empty string only when the lock answered with code 0
                // and passed the CRC, special ID and serial checks.
                if (!string.IsNullOrEmpty(err))
                {
                    _LogProvider.Log(string.Format("VerifyLock Reading TinyLock Error \r\n {0}", err), LogLevel.Error);
                    return LockStatus.ReadError;
                }                
            }
            catch (Exception ex)
            {
                err = string.Empty;
                // Any exception, such as the COM class not being registered, returns
                // UnRegistyeredLockError.
                if (ex.Message.IndexOf("80040154") > 0 || ex.Message.IndexOf("8007007") > 0 || ex.Message.Contains("Class not registered (Exception from HRESULT: 0x80040154 (REGDB_E_CLASSNOTREG))"))
                {
                    err = ex.Message;
                    return LockStatus.UnRegistyeredLockError;
                }
                else
                {
                    err = ex.Message;
                    return LockStatus.UnRegistyeredLockError;
                }
            }
            finally
            {
                // myTiny is assigned just before WaitOne, so the semaphore is released only on
                // paths that reached the wait, and the device is disconnected before the release.
                if (myTiny != null)
                {
                    myTiny.ShowTinyInfo = false;                
                    myTiny.DisconnectFromTinyHID();                
                    sm.Release(1);
                }
            }            
            return LockStatus.Ok;
        } 
        /// <summary>
        /// Maps the device error code to a message. For example, errCode 1 gives its not-found text
        /// with the prefix "( Code = 1 ) ", while errCode 0 with a matching CRC, special ID and
        /// serial gives an empty string.
        /// </summary>
        private string CheckForError(Int16 errCode, String SpecID, String SerialNo)
        {
            string err = string.Empty;
            switch (errCode)
            {
                case 0:
                    if (!CheckCRC())
                    {
                        err = "Lock CRC Failed";
                    }
                    break;
                case 1:
                    err = "قفل سخت افزاری یافت نشد";
                    break;
                case 2:
                    err = "کلمه عبور قفل نامعتبر است";
                    break;
                case 3:
                    err = "Lock Change";
                    break;
                case 4:
                    err = "Error in writhin";
                    break;
                case 5:
                    err = "Error in Network init";
                    break;
                case 6:
                    err = "سرویس قفل متوقف است یا نام سرور قفل نامشخص میباشد";
                    break;
                case 7:
                    err = "Error Login permission In Lock";
                    break;
                case 8:
                    err = "Error in Packet Sniff";
                    break;
                default:
                    err = "Error Code = " + errCode;
                    break;
            }

            if (String.IsNullOrEmpty(err))
            {
                // The special ID is compared case-insensitively by upper-casing it, and the exact
                // serial number check that follows runs only if this one passed.
                if (!SpecID.ToUpper().Equals("SPECIALID0000001"))
                {
                    err = "شناسه ویژه قفل نادرست است";
                }
                if (string.IsNullOrEmpty(err))
                {
                    if (!SerialNo.Equals(_adaptor.SerialNumber))
                    {
                        err = "شماره سریال قفل نادرست است";
                    }
                }
            }
            if (!err.Trim().Equals(string.Empty))
            {
                err = "( Code = " + errCode.ToString() + " ) " + err;
            }
            return err;
        }
        /// <summary>
        /// Returns false when Tiny.ocx is absent from the system directory, so a missing file
        /// counts as a CRC failure and CheckForError reports "Lock CRC Failed".
        /// </summary>
        private bool CheckCRC()
        {
            bool result = false;
            string strPath;
            strPath = System.Environment.SystemDirectory + "\\" + "Tiny.ocx";
            if (System.IO.File.Exists(strPath))
            {
                using (CrcStream reader = new CrcStream(new FileStream(strPath, FileMode.Open, FileAccess.Read)))
                {
                    byte[] buffer = new byte[reader.Length];
                    result = (reader.GetCRC32(buffer, 0, buffer.Length).ToString().Trim().Equals(TinyLock._crc_381));
                }
            }            
            return result;
        }
    }
}
