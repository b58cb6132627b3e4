/*
 * Reads a license record for one of several product kinds from a BinaryReader and rebuilds its
 * items as one "KEY=value<>KEY=value" string. It returns that string only if an RSA signature
 * stored after the items verifies. Each field is a 4-byte length followed by that many bytes;
 * almost all are passed to Crypto.RijendaelDecrypt with the shared _oldVersion field, while
 * SOFTWAREVERSION is plain UTF-16 big-endian text. Which optional fields exist depends on the
 * caller's version argument and on the software version read from the record itself, so the reads
 * must stay in exactly this order or every later length prefix is taken from the wrong bytes. The
 * signature is checked against the built string after it passes through a
 * DeleteExteraWorldItemsToMatchWithSignedValue_ method, and a failed check logs a Fatal entry and
 * yields string.Empty.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;

namespace Briraria.Lock
{
    /// <summary>
    /// دسترسی به قفل - لایه پایین قفل 
    /// </summary>
    public partial class LockControl
    {
        #region GetItemsString

        /// <summary>
        /// Parses a time-attendance record in this order: count and package fields, an optional
        /// RESERVEDITEMSBYTE, hardware fields, identity fields, then the version-gated trial,
        /// update-date and LOCKTYPE fields. The reader must sit at the record's first length
        /// prefix. If nothing throws, it ends just past the signature bytes whether or not
        /// verification succeeds.
        /// </summary>
        private string GetETSTimeAttendanceItemsString(BinaryReader br, int version)
        {
            // The installed app version with its dots removed becomes an integer, e.g. "1.5.0"
            // gives 150. Convert.ToInt32 throws FormatException if the remaining text is not
            // numeric.
            int etsLockVersions = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.EtsTimeAttendance).Replace(".", string.Empty));
            StringBuilder sb = new StringBuilder();
            // Each field is a little-endian Int32 length followed by that many bytes. ReadInt32
            // throws EndOfStreamException on a truncated stream, while ReadBytes just returns
            // fewer bytes, so a short field reaches the decryptor shortened.
            int dataLen = br.ReadInt32();
            sb.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen), _oldVersion));
            // Every item except LOCKTYPE is followed by "<>", which gives the result the shape
            // CUSTOMERNAME=a<>NUMBEROFCLERK=b<>...
            sb.Append("<>");
            int dataLen1 = br.ReadInt32();
            sb.Append("NUMBEROFCLERK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen1), _oldVersion));
            sb.Append("<>");
            int dataLen2 = br.ReadInt32();
            sb.Append("HASSHIFTKAR=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen2), _oldVersion));
            sb.Append("<>");
            int dataLen3 = br.ReadInt32();
            sb.Append("NUMBEROFSERVICEINSTANCE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen3), _oldVersion));
            sb.Append("<>");
            //نام بسته خریداری شده توسط مشتری 
            int dataLen4 = br.ReadInt32();
            sb.Append("PACKAGENAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen4), _oldVersion));
            sb.Append("<>");
            int dataLen5 = br.ReadInt32();
            sb.Append("YEARLYUSAGEPERMISSION=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen5), _oldVersion));
            sb.Append("<>");
            // The second clause adds reads only when the installed version is below 152. With
            // etsLockVersions 140, a record of version 145 reads RESERVEDITEMSBYTE here; with
            // etsLockVersions 160, only version 152 or above does. Adding or skipping this read
            // shifts every following length prefix.
            if (version >= 152 || version >= etsLockVersions)
            {
                int dataLen6 = br.ReadInt32();
                sb.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen6), _oldVersion));
                sb.Append("<>");
            }
            int dataLen7 = br.ReadInt32();
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen7), _oldVersion));
            sb.Append("<>");
            int dataLen8 = br.ReadInt32();
            // A blank or whitespace-only serial is replaced by a single U+00A0 character, so the
            // item reads "HDDSERIALNO=" followed by that character instead of nothing. The
            // signature is then checked over text that contains this substitute.
            string tmpHDDSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen8), _oldVersion);
            if (tmpHDDSerialNo.Trim().Equals(string.Empty))
            {
                tmpHDDSerialNo = "\u00A0";
            }
            sb.Append("HDDSERIALNO=" + tmpHDDSerialNo);
            sb.Append("<>");
            int dataLen9 = br.ReadInt32();
            // The CPU serial gets the same U+00A0 substitution when it decrypts to blank or
            // whitespace.
            string tmpCpuserialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen9), _oldVersion);
            if (tmpCpuserialNo.Trim().Equals(string.Empty))
            {
                tmpCpuserialNo = "\u00A0";
            }
            sb.Append("CPUSERIALNO=" + tmpCpuserialNo);
            sb.Append("<>");
            int dataLen10 = br.ReadInt32();
            sb.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen10), _oldVersion));
            sb.Append("<>");
            int dataLen11 = br.ReadInt32();
            sb.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen11), _oldVersion));
            sb.Append("<>");
            int dataLen12 = br.ReadInt32();
            sb.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen12), _oldVersion));
            sb.Append("<>");
            int dataLen13 = br.ReadInt32();
            // SOFTWAREVERSION is not decrypted: it is decoded directly as UTF-16 big-endian, and
            // the same value later decides whether LOCKTYPE is read.
            string softVersionNo = Encoding.BigEndianUnicode.GetString(br.ReadBytes(dataLen13));
            sb.Append("SOFTWAREVERSION=" + softVersionNo);
            sb.Append("<>");
            int dataLen14 = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen14), _oldVersion));
            sb.Append("<>");
            // With version 140 this block reads VERSIONTYPE and VALIDTRIALTIME while the 153 check
            // below stays false; with 130 neither block runs.
            if (version >= 131) // نسخه جدید قفل
            {
                int dataLen15 = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen15), _oldVersion));
                sb.Append("<>");
                int dataLen16 = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen16), _oldVersion));
                sb.Append("<>");
            }
            // Among these readers, VALIDUPDATEDATE is read only here and in the employee reader,
            // and only from record version 153 on.
            if (version >= 153)
            {
                int dataLen17 = br.ReadInt32();
                sb.Append("VALIDUPDATEDATE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen17), _oldVersion));
                sb.Append("<>");

            }
            // The digits of the record's own software version are joined: "1.2.1" gives 121 and
            // reads LOCKTYPE, "1.2.0" gives 120 and skips it, and "1.10.0" gives 1100, so the
            // comparison is on the joined digits, not on separate version parts.
            if (Convert.ToInt32(softVersionNo.Replace(".", string.Empty)) >= 121)
            {
                int dataLen17 = br.ReadInt32();
                // LOCKTYPE gets no trailing "<>", so the string ends with it when it is present
                // and ends with "<>" when it is absent.
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen17), _oldVersion));
            }
            // The signature follows the last item with its own length prefix. It is read before
            // verification, so the whole record has been consumed either way.
            int signatureInfoLen = br.ReadInt32();
            byte[] signatureInfo = br.ReadBytes(signatureInfoLen);
            // Verification runs on the UTF-16 big-endian bytes of the string after
            // DeleteExteraWorldItemsToMatchWithSignedValue_ETSTimeAttendance transforms it, but
            // the untransformed string is what gets returned.
            byte[] byteDataForVerify = Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_ETSTimeAttendance(sb.ToString()));
            if (Crypto.RSAVerifyData(byteDataForVerify, signatureInfo, _oldVersion))
            {
                return sb.ToString();
            }
            else
            {
                // A failed check is logged at Fatal level and the caller gets string.Empty rather
                // than an exception, so an empty result is the failure signal.
                LogProvider.Log(string.Format("GetETSTimeAttendanceItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Logging.LogLevel.Fatal);
                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the time-attendance layout, but NUMBEROFPERSON takes the third slot and there is
        /// no PACKAGENAME or YEARLYUSAGEPERMISSION, so RESERVEDITEMSBYTE comes right after
        /// NUMBEROFSERVICEINSTANCE.
        /// </summary>
        private string GetETSEmployeeItemsString(BinaryReader br, int version)
        {
            // Derived from the employee app version, e.g. "1.4.8" gives 148, and used only in the
            // RESERVEDITEMSBYTE condition below.
            int etsLockVersions = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.EtsEmployee).Replace(".", string.Empty));
            StringBuilder sb = new StringBuilder();
            int dataLen = br.ReadInt32();
            sb.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen), _oldVersion));
            sb.Append("<>");
            int dataLen1 = br.ReadInt32();
            sb.Append("NUMBEROFCLERK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen1), _oldVersion));
            sb.Append("<>");
            int dataLen2 = br.ReadInt32();
            sb.Append("NUMBEROFPERSON=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen2), _oldVersion));
            sb.Append("<>");
            int dataLen3 = br.ReadInt32();
            sb.Append("NUMBEROFSERVICEINSTANCE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen3), _oldVersion));
            sb.Append("<>");
            // Reads RESERVEDITEMSBYTE for record version 152 or higher, or for any version at or
            // above etsLockVersions. With etsLockVersions 148, a record of version 150 takes this
            // branch.
            if (version >= 152 || version >= etsLockVersions)
            {
                int dataLen4 = br.ReadInt32();
                sb.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen4), _oldVersion));
                sb.Append("<>");
            }
            int dataLen5 = br.ReadInt32();
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen5), _oldVersion));
            sb.Append("<>");
            int dataLen6 = br.ReadInt32();
            // A blank HDD serial becomes U+00A0, so the HDDSERIALNO item never has an empty value
            // and the signed text includes the substitute.
            string tmpHDDSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen6), _oldVersion);
            if (tmpHDDSerialNo.Trim().Equals(string.Empty))
            {
                tmpHDDSerialNo = "\u00A0";
            }
            sb.Append("HDDSERIALNO=" + tmpHDDSerialNo);
            sb.Append("<>");
            int dataLen7 = br.ReadInt32();
            // The CPU serial gets the same blank-to-U+00A0 substitution as the HDD serial.
            string tmpCpuserialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen7), _oldVersion);
            if (tmpCpuserialNo.Trim().Equals(string.Empty))
            {
                tmpCpuserialNo = "\u00A0";
            }
            sb.Append("CPUSERIALNO=" + tmpCpuserialNo);
            sb.Append("<>");
            int dataLen8 = br.ReadInt32();
            sb.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen8), _oldVersion));
            sb.Append("<>");
            int dataLen9 = br.ReadInt32();
            sb.Append("USERKEY=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen9), _oldVersion)));
            sb.Append("<>");
            int dataLen10 = br.ReadInt32();
            sb.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen10), _oldVersion));
            sb.Append("<>");
            int dataLen11 = br.ReadInt32();
            // This field is plain UTF-16 big-endian text, not Rijendael data; its joined digits
            // gate LOCKTYPE further down.
            string softVersionNo = Encoding.BigEndianUnicode.GetString(br.ReadBytes(dataLen11));
            sb.Append("SOFTWAREVERSION=" + softVersionNo);
            sb.Append("<>");
            int dataLen12 = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen12), _oldVersion));
            sb.Append("<>");
            // Records below version 131 have neither VERSIONTYPE nor VALIDTRIALTIME, so the next
            // length prefix belongs to VALIDUPDATEDATE or LOCKTYPE.
            if (version >= 131) // نسخه جدید قفل
            {
                int dataLen13 = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen13), _oldVersion));
                sb.Append("<>");
                int dataLen14 = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen14), _oldVersion)));
                sb.Append("<>");
            }
            // Version 153 and above adds VALIDUPDATEDATE before LOCKTYPE; with version 152 the
            // reader goes straight to the LOCKTYPE check.
            if (version >= 153)
            {
                int dataLen15 = br.ReadInt32();
                sb.Append("VALIDUPDATEDATE=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen15), _oldVersion)));
                sb.Append("<>");

            }
            // "1.3.0" becomes 130, which is at least 121, so LOCKTYPE is read as the final item
            // without a trailing separator.
            if (Convert.ToInt32(softVersionNo.Replace(".", string.Empty)) >= 121)
            {
                int dataLen15 = br.ReadInt32();
                sb.Append("LOCKTYPE=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen15), _oldVersion)));
            }
            int signatureInfoLen = br.ReadInt32();
            byte[] signatureInfo = br.ReadBytes(signatureInfoLen);
            // The employee-specific transform prepares the text for verification only; the
            // returned value is the full string built above.
            byte[] byteDataForVerify = Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_ETSEmployee(sb.ToString()));
            if (Crypto.RSAVerifyData(byteDataForVerify, signatureInfo, _oldVersion))
            {
                return sb.ToString();
            }
            else
            {
                // An empty string, not an exception, tells the caller that verification failed.
                LogProvider.Log(string.Format("GetETSEmployeeItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Logging.LogLevel.Fatal);
                return string.Empty;
            }
        }

        /// <summary>
        /// This is the shortest layout: CUSTOMERNAME, two HASSELECTIONOPTION flags, an optional
        /// RESERVEDITEMSBYTE, hardware fields, identity fields and LOCKTYPE. It has no VERSIONTYPE
        /// or VALIDTRIALTIME block and consults no installed app version.
        /// </summary>
        private string GetPublicSystemsString(BinaryReader br, int version)
        {
            StringBuilder sb = new StringBuilder();
            int dataLen = br.ReadInt32();
            sb.Append("CUSTOMERNAME=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen), _oldVersion)));
            sb.Append("<>");
            int dataLen1 = br.ReadInt32();
            sb.Append("HASSELECTIONOPTION1=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen1), _oldVersion)));
            sb.Append("<>");
            int dataLen2 = br.ReadInt32();
            sb.Append("HASSELECTIONOPTION2=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen2), _oldVersion)));
            sb.Append("<>");
            // Only the record version decides here. With version 151, RESERVEDITEMSBYTE is absent
            // and the next length prefix is read as ISBASEDONHARDWAREINFOCHECK.
            if (version >= 152)
            {
                int dataLen3 = br.ReadInt32();
                sb.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen3), _oldVersion));
                sb.Append("<>");
            }
            int dataLen4 = br.ReadInt32();
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen4), _oldVersion));
            sb.Append("<>");
            int dataLen5 = br.ReadInt32();
            // Blank serials become U+00A0 here as in the other readers, and the signed text
            // contains that character.
            string tmpHDDSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen5), _oldVersion);
            if (tmpHDDSerialNo.Trim().Equals(string.Empty))
            {
                tmpHDDSerialNo = "\u00A0";
            }
            sb.Append("HDDSERIALNO=" + (tmpHDDSerialNo));
            sb.Append("<>");
            int dataLen6 = br.ReadInt32();
            string tmpCpuserialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen6), _oldVersion);
            if (tmpCpuserialNo.Trim().Equals(string.Empty))
            {
                tmpCpuserialNo = "\u00A0";
            }
            sb.Append("CPUSERIALNO=" + tmpCpuserialNo);
            sb.Append("<>");
            int dataLen7 = br.ReadInt32();
            sb.Append("ISMULTIUSER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen7), _oldVersion)));
            sb.Append("<>");
            int dataLen8 = br.ReadInt32();
            sb.Append("USERKEY=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen8), _oldVersion)));
            sb.Append("<>");
            int dataLen9 = br.ReadInt32();
            sb.Append("SERIALNUMBER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen9), _oldVersion)));
            sb.Append("<>");
            int dataLen10 = br.ReadInt32();
            // SOFTWAREVERSION is read without decryption as UTF-16 big-endian text.
            string softVersionNo = Encoding.BigEndianUnicode.GetString(br.ReadBytes(dataLen10));
            sb.Append("SOFTWAREVERSION=" + softVersionNo);
            sb.Append("<>");
            int dataLen11 = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen11), _oldVersion));
            sb.Append("<>");
            // With no 131 block in this layout, LOCKTYPE follows SPECIALID directly in the byte
            // stream whenever the joined version digits reach 121 or more.
            if (Convert.ToInt32(softVersionNo.Replace(".", string.Empty)) >= 121)
            {
                int dataLen12 = br.ReadInt32();
                sb.Append("LOCKTYPE=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen12), _oldVersion)));
            }
            int signatureInfoLen = br.ReadInt32();
            byte[] signatureInfo = br.ReadBytes(signatureInfoLen);
            // The check uses DeleteExteraWorldItemsToMatchWithSignedValue_PublicSystems, so this
            // layout's signed text depends on that method's output.
            byte[] byteDataForVerify = Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_PublicSystems(sb.ToString()));
            if (Crypto.RSAVerifyData(byteDataForVerify, signatureInfo, _oldVersion))
            {
                return sb.ToString();
            }
            else
            {
                // Logs at Fatal level and returns string.Empty.
                LogProvider.Log(string.Format("GetPublicSystemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Logging.LogLevel.Fatal);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads CUSTOMERNAME, an optional RESERVEDITEMSBYTE, hardware fields, identity fields, the
        /// version-gated VERSIONTYPE and VALIDTRIALTIME, then LOCKTYPE. No count fields sit between
        /// CUSTOMERNAME and the reserved item.
        /// </summary>
        private string GetGuardSystemItemsString(BinaryReader br, int version)
        {
            int softwareVersion = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.GuardSystem).Replace(".", string.Empty));
            StringBuilder sb = new StringBuilder();
            int dataLen = br.ReadInt32();
            sb.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen), _oldVersion));
            sb.Append("<>");

            // Version 152 or above inserts RESERVEDITEMSBYTE right after CUSTOMERNAME; otherwise
            // the second length prefix belongs to ISBASEDONHARDWAREINFOCHECK.
            if (version >= 152)
            {
                int dataLen12 = br.ReadInt32();
                sb.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen12), _oldVersion));
                sb.Append("<>");
            }
            int dataLen1 = br.ReadInt32();
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen1), _oldVersion));
            sb.Append("<>");
            int dataLen2 = br.ReadInt32();
            // A blank serial is stored in the result as a single U+00A0, not as an empty value.
            string tmpHDDSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen2), _oldVersion);
            if (tmpHDDSerialNo.Trim().Equals(string.Empty))
            {
                tmpHDDSerialNo = "\u00A0";
            }
            sb.Append("HDDSERIALNO=" + (tmpHDDSerialNo));
            sb.Append("<>");
            int dataLen3 = br.ReadInt32();
            string tmpCpuserialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen3), _oldVersion);
            if (tmpCpuserialNo.Trim().Equals(string.Empty))
            {
                tmpCpuserialNo = "\u00A0";
            }
            sb.Append("CPUSERIALNO=" + (tmpCpuserialNo));
            sb.Append("<>");
            int dataLen4 = br.ReadInt32();
            sb.Append("ISMULTIUSER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen4), _oldVersion)));
            sb.Append("<>");
            int dataLen5 = br.ReadInt32();
            sb.Append("USERKEY=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen5), _oldVersion)));
            sb.Append("<>");
            int dataLen6 = br.ReadInt32();
            sb.Append("SERIALNUMBER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen6), _oldVersion)));
            sb.Append("<>");
            int dataLen7 = br.ReadInt32();
            // This is the only undecrypted field, read as UTF-16 big-endian.
            string softVersionNo = Encoding.BigEndianUnicode.GetString(br.ReadBytes(dataLen7));
            sb.Append("SOFTWAREVERSION=" + softVersionNo);
            sb.Append("<>");
            int dataLen8 = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen8), _oldVersion));
            sb.Append("<>");
            // Version 131 or above adds VERSIONTYPE and VALIDTRIALTIME; this layout has no
            // VALIDUPDATEDATE.
            if (version >= 131) // نسخه جدید قفل
            {
                int dataLen9 = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen9), _oldVersion));
                sb.Append("<>");
                int dataLen10 = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen10), _oldVersion));
                sb.Append("<>");
            }
            // "1.2.5" joins to 125, so LOCKTYPE is read; "1.1.9" joins to 119, so the signature
            // length comes next.
            if (Convert.ToInt32(softVersionNo.Replace(".", string.Empty)) >= 121)
            {
                int dataLen11 = br.ReadInt32();
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen11), _oldVersion));
            }
            int signatureInfoLen = br.ReadInt32();
            byte[] signatureInfo = br.ReadBytes(signatureInfoLen);
            // The text passed through DeleteExteraWorldItemsToMatchWithSignedValue_Guard is what
            // the signature must match, but the full string is what gets returned.
            byte[] byteDataForVerify = Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Guard(sb.ToString()));
            if (Crypto.RSAVerifyData(byteDataForVerify, signatureInfo, _oldVersion))
            {
                return sb.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetGuardSystemItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Logging.LogLevel.Fatal);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the same item sequence as the guard reader, field for field. It also verifies
        /// through DeleteExteraWorldItemsToMatchWithSignedValue_Guard, so changes to that method
        /// affect both readers.
        /// </summary>
        private string GetStpSystemItemsString(BinaryReader br, int version)
        {
            int stpLockVersions = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.SmartTraffic).Replace(".", string.Empty));
            StringBuilder sb = new StringBuilder();
            int dataLen = br.ReadInt32();
            sb.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen), _oldVersion));
            sb.Append("<>");

            // Version 152 or above reads RESERVEDITEMSBYTE right after CUSTOMERNAME, and every
            // later prefix shifts by one field.
            if (version >= 152)
            {
                int dataLen1 = br.ReadInt32();
                sb.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen1), _oldVersion));
                sb.Append("<>");
            }
            int dataLen2 = br.ReadInt32();
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen2), _oldVersion));
            sb.Append("<>");
            int dataLen3 = br.ReadInt32();
            // A blank HDD serial becomes U+00A0, so the item is never left without a value.
            string tmpHDDSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen3), _oldVersion);
            if (tmpHDDSerialNo.Trim().Equals(string.Empty))
            {
                tmpHDDSerialNo = "\u00A0";
            }
            sb.Append("HDDSERIALNO=" + (tmpHDDSerialNo));
            sb.Append("<>");
            int dataLen4 = br.ReadInt32();
            string tmpCpuserialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen4), _oldVersion);
            if (tmpCpuserialNo.Trim().Equals(string.Empty))
            {
                tmpCpuserialNo = "\u00A0";
            }
            sb.Append("CPUSERIALNO=" + tmpCpuserialNo);
            sb.Append("<>");
            int dataLen5 = br.ReadInt32();
            sb.Append("ISMULTIUSER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen5), _oldVersion)));
            sb.Append("<>");
            int dataLen6 = br.ReadInt32();
            sb.Append("USERKEY=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen6), _oldVersion)));
            sb.Append("<>");
            int dataLen7 = br.ReadInt32();
            sb.Append("SERIALNUMBER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen7), _oldVersion)));
            sb.Append("<>");
            int dataLen8 = br.ReadInt32();
            // SOFTWAREVERSION is decoded as plain UTF-16 big-endian and drives the LOCKTYPE check
            // below.
            string softVersionNo = Encoding.BigEndianUnicode.GetString(br.ReadBytes(dataLen8));
            sb.Append("SOFTWAREVERSION=" + softVersionNo);
            sb.Append("<>");
            int dataLen9 = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen9), _oldVersion));
            sb.Append("<>");
            // With version 131 or above, VERSIONTYPE and VALIDTRIALTIME sit between SPECIALID and
            // LOCKTYPE.
            if (version >= 131) // نسخه جدید قفل
            {
                int dataLen10 = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen10), _oldVersion));
                sb.Append("<>");
                int dataLen11 = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen11), _oldVersion));
                sb.Append("<>");
            }
            // The joined digits decide: "1.2.1" gives 121 and reads LOCKTYPE, while "1.2.0" gives
            // 120 and moves on to the signature.
            if (Convert.ToInt32(softVersionNo.Replace(".", string.Empty)) >= 121)
            {
                int dataLen12 = br.ReadInt32();
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen12), _oldVersion));

            }
            int signatureInfoLen = br.ReadInt32();
            byte[] signatureInfo = br.ReadBytes(signatureInfoLen);
            // Verification covers the transformed text; a mismatch leads to the Fatal log and an
            // empty result below.
            byte[] byteDataForVerify = Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Guard(sb.ToString()));
            if (Crypto.RSAVerifyData(byteDataForVerify, signatureInfo, _oldVersion))
            {
                return sb.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetStpSystemItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Logging.LogLevel.Fatal);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads CUSTOMERNAME and NUMBEROFCLOCK, an optional RESERVEDITEMSBYTE, hardware fields,
        /// identity fields, the version-gated VERSIONTYPE and VALIDTRIALTIME, then LOCKTYPE.
        /// </summary>
        private string GetFaceManagementItemsString(BinaryReader br, int version)
        {
            int faceManagementLockVersions = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.FaceManagement).Replace(".", string.Empty));
            StringBuilder sb = new StringBuilder();
            int dataLen = br.ReadInt32();
            sb.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen), _oldVersion));
            sb.Append("<>");
            int dataLen1 = br.ReadInt32();
            sb.Append("NUMBEROFCLOCK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen1), _oldVersion));
            sb.Append("<>");
            // Version 152 or above inserts RESERVEDITEMSBYTE after NUMBEROFCLOCK; with version 150
            // the next prefix is ISBASEDONHARDWAREINFOCHECK.
            if (version >= 152)
            {
                int dataLen2 = br.ReadInt32();
                sb.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen2), _oldVersion));
                sb.Append("<>");
            }
            int dataLen3 = br.ReadInt32();
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen3), _oldVersion));
            sb.Append("<>");
            int dataLen4 = br.ReadInt32();
            // Blank or whitespace-only serials are replaced by U+00A0 before they are appended and
            // signed.
            string tmpHDDSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen4), _oldVersion);
            if (tmpHDDSerialNo.Trim().Equals(string.Empty))
            {
                tmpHDDSerialNo = "\u00A0";
            }
            sb.Append("HDDSERIALNO=" + (tmpHDDSerialNo));
            sb.Append("<>");
            int dataLen5 = br.ReadInt32();
            string tmpCpuserialNo = Crypto.RijendaelDecrypt(br.ReadBytes(dataLen5), _oldVersion);
            if (tmpCpuserialNo.Trim().Equals(string.Empty))
            {
                tmpCpuserialNo = "\u00A0";
            }
            sb.Append("CPUSERIALNO=" + (tmpCpuserialNo));
            sb.Append("<>");
            int dataLen6 = br.ReadInt32();
            sb.Append("ISMULTIUSER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen6), _oldVersion)));
            sb.Append("<>");
            int dataLen7 = br.ReadInt32();
            sb.Append("USERKEY=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen7), _oldVersion)));
            sb.Append("<>");
            int dataLen8 = br.ReadInt32();
            sb.Append("SERIALNUMBER=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen8), _oldVersion)));
            sb.Append("<>");
            int dataLen9 = br.ReadInt32();
            // Decoded without decryption as UTF-16 big-endian; the same text is both a result item
            // and the LOCKTYPE gate.
            string softVersionNo = Encoding.BigEndianUnicode.GetString(br.ReadBytes(dataLen9));
            sb.Append("SOFTWAREVERSION=" + softVersionNo);
            sb.Append("<>");
            int dataLen10 = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen10), _oldVersion));
            sb.Append("<>");
            // Below version 131 this block is skipped, so LOCKTYPE or the signature length follows
            // SPECIALID directly.
            if (version >= 131) // نسخه جدید قفل
            {
                int dataLen11 = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen11), _oldVersion));
                sb.Append("<>");
                int dataLen12 = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(dataLen12), _oldVersion));
                sb.Append("<>");
            }
            // "1.3.0" joins to 130 and reads LOCKTYPE as the last item, with no "<>" after it.
            if (Convert.ToInt32(softVersionNo.Replace(".", string.Empty)) >= 121)
            {
                int dataLen13 = br.ReadInt32();
                sb.Append("LOCKTYPE=" + (Crypto.RijendaelDecrypt(br.ReadBytes(dataLen13), _oldVersion)));
            }
            int signatureInfoLen = br.ReadInt32();
            byte[] signatureInfo = br.ReadBytes(signatureInfoLen);
            // The signature is checked over the text produced by
            // DeleteExteraWorldItemsToMatchWithSignedValue_FaceManagement, while the returned
            // string keeps every item.
            byte[] byteDataForVerify = Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_FaceManagement(sb.ToString()));
            if (Crypto.RSAVerifyData(byteDataForVerify, signatureInfo, _oldVersion))
            {
                return sb.ToString();
            }
            else
            {
                // Returns string.Empty after logging at Fatal level, which matches the failure
                // result of the other readers.
                LogProvider.Log(string.Format("GetFaceManagementString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Logging.LogLevel.Fatal);
                return string.Empty;
            }
        }
        #endregion
    }
}
