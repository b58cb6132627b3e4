/*
 * Turns the body of a binary lock file into one text record of KEY=value items joined by "<>".
 * There is one reader method per product kind: restaurant, camera, Bioka, school, WinService and
 * Parkometer. Each method reads fields from the BinaryReader strictly in order, each as a 32-bit
 * length followed by that many bytes, and decrypts most of them with Crypto.RijendaelDecrypt.
 * Optional fields are read only when the version argument or the SOFTWAREVERSION value stored in
 * the file is high enough. A length-prefixed signature follows the fields and is checked with
 * Crypto.RSAVerifyData. On success the whole record is returned; otherwise an error is logged and
 * an empty string comes back. Every decrypt and verify call shares the _oldVersion field.
 */
using System;
using System.Linq;
using System.Text;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;
using System.Management;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Threading;
using System.Resources;
using System.IO;
using Briraria.Logging;


namespace Briraria.Lock
{
    public partial class LockControl
    {
        /// <summary>
        /// Reads the restaurant field sequence and returns it as a "KEY=value&lt;&gt;KEY=value..."
        /// string, or an empty string when the signature check fails. The caller must pass a reader
        /// already positioned at the first field and the file's format version. The reads must
        /// follow the writer's order exactly: each field is an Int32 byte count followed by its
        /// bytes, so one read too many or too few shifts every later field and makes the signature
        /// check fail. If the stream ends early, ReadInt32 throws EndOfStreamException.
        /// </summary>
        private string GetResturantItemsString(BinaryReader br, int version)
        {
            int currentProductVersion = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.Restaurant).Replace(".", string.Empty));

            StringBuilder lockItems = new StringBuilder();


            // Field pattern used throughout: read the length, read that many bytes, decrypt them
            // to text, then append "NAME=value" and the "<>" separator. So a customer value of
            // "Ali" gives "CUSTOMERNAME=Ali<>".
            var customerNameLength = br.ReadInt32();
            lockItems.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(customerNameLength), _oldVersion));
            lockItems.Append("<>");


            var nameSendToClockLength = br.ReadInt32();
            lockItems.Append("NAMESENTTOCLOCK=" + Crypto.RijendaelDecrypt(br.ReadBytes(nameSendToClockLength), _oldVersion));
            lockItems.Append("<>");

            var resturantPersonAddessLength = br.ReadInt32();
            lockItems.Append("ADDRESTURANTPERSON=" + Crypto.RijendaelDecrypt(br.ReadBytes(resturantPersonAddessLength), _oldVersion));
            lockItems.Append("<>");


            var hawWinkartworkLength = br.ReadInt32();
            lockItems.Append("WORKWITHWINKART=" + Crypto.RijendaelDecrypt(br.ReadBytes(hawWinkartworkLength), _oldVersion));
            lockItems.Append("<>");

            var hasReserveLength = br.ReadInt32();
            lockItems.Append("HASRESERVE=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasReserveLength), _oldVersion));
            lockItems.Append("<>");

            var hasKiosklength = br.ReadInt32();
            lockItems.Append("HASKIOSK=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasKiosklength), _oldVersion));
            lockItems.Append("<>");

            // The version argument gates fields by format number. HASACCOUNTING exists only from
            // 142, AUTOSAVEFOODORDESER from 152 and RESERVEDITEMSBYTE from 153. For a version 150
            // file, only HASACCOUNTING is read from these three blocks, and the next bytes are
            // taken as ISBASEDONHARDWAREINFOCHECK.
            if (version >= 142)
            {
                var hasAccountClength = br.ReadInt32();
                lockItems.Append("HASACCOUNTING=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasAccountClength), _oldVersion));
                lockItems.Append("<>");
            }

            if (version >= 152)
            {
                var autoSaveFoodOrdersLength = br.ReadInt32();
                lockItems.Append("AUTOSAVEFOODORDESER=" + Crypto.RijendaelDecrypt(br.ReadBytes(autoSaveFoodOrdersLength), _oldVersion));
                lockItems.Append("<>");
            }

            if (version >= 153)
            {
                var reservedItemsByteLength = br.ReadInt32();
                lockItems.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(reservedItemsByteLength), _oldVersion));
                lockItems.Append("<>");
            }

            // From here the fields are common to all product layouts in this class: the hardware
            // check flag, HDD and CPU serials, multi-user flag, user key, serial number, software
            // version and special id.
            var isBasedOnHardwareInfoCheckLength = br.ReadInt32();
            lockItems.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(isBasedOnHardwareInfoCheckLength), _oldVersion));
            lockItems.Append("<>");

            // The HDD serial is decrypted into a local variable first so that an empty value can
            // be replaced before it is appended.
            var hddSerialNoLength = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(hddSerialNoLength), _oldVersion);
            // A decrypted serial that is empty or whitespace becomes a single non-breaking space
            // (U+00A0). This way "HDDSERIALNO=" is never followed directly by "<>", and the
            // appended text must match what the signature covers.
            if (hddSerialNo.Trim().Equals(String.Empty))
                hddSerialNo = "\u00A0";
            lockItems.Append("HDDSERIALNO=" + hddSerialNo);
            lockItems.Append("<>");

            var cpuSerialNoLength = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(cpuSerialNoLength), _oldVersion);
            if (cpuSerialNo.Trim().Equals(String.Empty))
                cpuSerialNo = "\u00A0";
            lockItems.Append("CPUSERIALNO=" + cpuSerialNo);
            lockItems.Append("<>");


            var isMultiUserLength = br.ReadInt32();
            lockItems.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(isMultiUserLength), _oldVersion));
            lockItems.Append("<>");

            var userKeyLength = br.ReadInt32();
            lockItems.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(userKeyLength), _oldVersion));
            lockItems.Append("<>");

            var serialNumberLength = br.ReadInt32();
            lockItems.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(serialNumberLength), _oldVersion));
            lockItems.Append("<>");

            // SOFTWAREVERSION is the one field here that is not decrypted. Its bytes are read as
            // UTF-16 big-endian text, and the text decides below whether LOCKTYPE is present.
            var softwareVersionLength = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(softwareVersionLength));
            lockItems.Append("SOFTWAREVERSION=" + softwareVersion);
            lockItems.Append("<>");

            var specialIdLength = br.ReadInt32();
            lockItems.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(specialIdLength), _oldVersion));
            lockItems.Append("<>");

            // VERSIONTYPE and VALIDTRIALTIME are read together, and only when the format version
            // is 131 or higher.
            if (version >= 131)
            {
                var versionTypeLength = br.ReadInt32();
                lockItems.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(versionTypeLength), _oldVersion));
                lockItems.Append("<>");

                var validTrialTimeLength = br.ReadInt32();
                lockItems.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(validTrialTimeLength), _oldVersion));
                lockItems.Append("<>");
            }


            // This check uses the software version stored in the file, not the version argument.
            // Its dots are removed and the remaining digits are parsed as an integer. For example,
            // "1.2.1" becomes 121, so LOCKTYPE is read, while "1.2.0" becomes 120 and it is
            // skipped. Text that is not all digits after removing dots makes Convert.ToInt32 throw
            // FormatException. LOCKTYPE is appended without a trailing "<>", so the record ends
            // with the separator only when LOCKTYPE is absent.
            if (Convert.ToInt32(softwareVersion.Replace(".", string.Empty)) >= 121)
            {
                var lockTypeLength = br.ReadInt32();
                lockItems.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lockTypeLength), _oldVersion));
            }


            // The signature is the last length-prefixed block in the record. After these reads the
            // reader sits just past it.
            var hashLength = br.ReadInt32();
            var hash = br.ReadBytes(hashLength);

            // The record first goes through the restaurant-specific
            // DeleteExteraWorldItemsToMatchWithSignedValue_Restaurant. The result is encoded as
            // UTF-16 big-endian and verified against the signature bytes. Only the verification
            // uses the transformed text; the caller receives the full record built above.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Restaurant(lockItems.ToString())), hash, _oldVersion))
            {
                return lockItems.ToString();
            }
            else
            {
                // A failed verification is logged at error level and turned into an empty string
                // rather than an exception, so callers must treat an empty result as a rejected
                // lock file.
                LogProvider.Log(string.Format("GetResturantItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
                return string.Empty;
            }

        }



        /// <summary>
        /// Reads the camera field sequence and returns the same kind of "KEY=value&lt;&gt;" record,
        /// or an empty string on a signature mismatch. The only field before the common block is
        /// CUSTOMERNAME, plus an optional RESERVEDITEMSBYTE. The version argument is checked only
        /// for that reserved field.
        /// </summary>
        private string GetCameraItemsString(BinaryReader br, int version)
        {

            StringBuilder lockItems = new StringBuilder();


            var customerNameLength = br.ReadInt32();
            lockItems.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(customerNameLength), _oldVersion));
            lockItems.Append("<>");

            // For camera files RESERVEDITEMSBYTE appears from format 152 onward, one version
            // earlier than in the restaurant layout. The per-product thresholds are not
            // interchangeable.
            if (version >= 152)
            {
                var reservedItemsByteLength = br.ReadInt32();
                lockItems.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(reservedItemsByteLength), _oldVersion));
                lockItems.Append("<>");
            }

            var isBasedOnHardwareInfoCheckLength = br.ReadInt32();
            lockItems.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(isBasedOnHardwareInfoCheckLength), _oldVersion));
            lockItems.Append("<>");

            var hddSerialNoLength = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(hddSerialNoLength), _oldVersion);
            if (hddSerialNo.Trim().Equals(String.Empty))
                hddSerialNo = "\u00A0";
            lockItems.Append("HDDSERIALNO=" + hddSerialNo);
            lockItems.Append("<>");

            var cpuSerialNoLength = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(cpuSerialNoLength), _oldVersion);
            if (cpuSerialNo.Trim().Equals(String.Empty))
                cpuSerialNo = "\u00A0";
            lockItems.Append("CPUSERIALNO=" + cpuSerialNo);
            lockItems.Append("<>");


            var isMultiUserLength = br.ReadInt32();
            lockItems.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(isMultiUserLength), _oldVersion));
            lockItems.Append("<>");

            var userKeyLength = br.ReadInt32();
            lockItems.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(userKeyLength), _oldVersion));
            lockItems.Append("<>");

            var serialNumberLength = br.ReadInt32();
            lockItems.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(serialNumberLength), _oldVersion));
            lockItems.Append("<>");

            var softwareVersionLength = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(softwareVersionLength));
            lockItems.Append("SOFTWAREVERSION=" + softwareVersion);
            lockItems.Append("<>");

            var specialIdLength = br.ReadInt32();
            lockItems.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(specialIdLength), _oldVersion));
            lockItems.Append("<>");

            // As in the other layouts, the dot-stripped SOFTWAREVERSION text must be 121 or more
            // for LOCKTYPE to be read. For example, "1.3.0" gives 130 and LOCKTYPE is read.
            // LOCKTYPE again carries no trailing separator.
            if (Convert.ToInt32(softwareVersion.Replace(".", string.Empty)) >= 121)
            {
                var lockTypeLength = br.ReadInt32();
                lockItems.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lockTypeLength), _oldVersion));
            }


            var hashLength = br.ReadInt32();
            var hash = br.ReadBytes(hashLength);

            // The camera record is checked through
            // DeleteExteraWorldItemsToMatchWithSignedValue_Camera. A mismatch logs an error and
            // returns an empty string instead of the record.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Camera(lockItems.ToString())), hash, _oldVersion))
            {
                return lockItems.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetCameraItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
                return string.Empty;
            }

        }


        /// <summary>
        /// Reads the Bioka field sequence: CUSTOMERNAME and then the common block directly. This
        /// method never checks the version argument, so every Bioka file must have exactly this
        /// field list, plus LOCKTYPE when the stored software version is at least 121.
        /// </summary>
        private string GetBiokaItemsString(BinaryReader br, int version)
        {

            StringBuilder lockItems = new StringBuilder();


            var customerNameLength = br.ReadInt32();
            lockItems.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(customerNameLength), _oldVersion));
            lockItems.Append("<>");

            var isBasedOnHardwareInfoCheckLength = br.ReadInt32();
            lockItems.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(isBasedOnHardwareInfoCheckLength), _oldVersion));
            lockItems.Append("<>");

            var hddSerialNoLength = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(hddSerialNoLength), _oldVersion);
            if (hddSerialNo.Trim().Equals(String.Empty))
                hddSerialNo = "\u00A0";
            lockItems.Append("HDDSERIALNO=" + hddSerialNo);
            lockItems.Append("<>");

            var cpuSerialNoLength = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(cpuSerialNoLength), _oldVersion);
            if (cpuSerialNo.Trim().Equals(String.Empty))
                cpuSerialNo = "\u00A0";
            lockItems.Append("CPUSERIALNO=" + cpuSerialNo);
            lockItems.Append("<>");


            var isMultiUserLength = br.ReadInt32();
            lockItems.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(isMultiUserLength), _oldVersion));
            lockItems.Append("<>");

            var userKeyLength = br.ReadInt32();
            lockItems.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(userKeyLength), _oldVersion));
            lockItems.Append("<>");

            var serialNumberLength = br.ReadInt32();
            lockItems.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(serialNumberLength), _oldVersion));
            lockItems.Append("<>");

            var softwareVersionLength = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(softwareVersionLength));
            lockItems.Append("SOFTWAREVERSION=" + softwareVersion);
            lockItems.Append("<>");

            var specialIdLength = br.ReadInt32();
            lockItems.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(specialIdLength), _oldVersion));
            lockItems.Append("<>");

            // LOCKTYPE is present only when the stored software version, with its dots removed,
            // parses to 121 or more.
            if (Convert.ToInt32(softwareVersion.Replace(".", string.Empty)) >= 121)
            {
                var lockTypeLength = br.ReadInt32();
                lockItems.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lockTypeLength), _oldVersion));
            }


            var hashLength = br.ReadInt32();
            var hash = br.ReadBytes(hashLength);

            // Verification goes through the Bioka-specific transformation before the RSA check. On
            // success the untransformed record is returned; on failure an empty string is returned
            // and the error is logged.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Bioka(lockItems.ToString())), hash, _oldVersion))
            {
                return lockItems.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetBiokaItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
                return string.Empty;
            }

        }


        /// <summary>
        /// Reads the school field sequence. Unlike the other layouts, it begins with SCHOOLNAME
        /// instead of CUSTOMERNAME, and several values are parsed into typed values before being
        /// appended. Because of that parsing, a malformed decrypted value throws FormatException
        /// from Convert here, rather than producing a record that later fails verification.
        /// </summary>
        private string GetSchoolItemsString(BinaryReader br, int version)
        {

            StringBuilder lockItems = new StringBuilder();


            var schoolNameLength = br.ReadInt32();
            lockItems.Append("SCHOOLNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(schoolNameLength), _oldVersion));
            lockItems.Append("<>");

            // SCHOOLCODE is parsed with Convert.ToInt32 and then appended as the integer's text,
            // so a stored "007" is appended as "SCHOOLCODE=7".
            var schoolCodeLength = br.ReadInt32();
            lockItems.Append("SCHOOLCODE=" + Convert.ToInt32(Crypto.RijendaelDecrypt(br.ReadBytes(schoolCodeLength), _oldVersion)));
            lockItems.Append("<>");

            var hasBuffetLength = br.ReadInt32();
            // The feature flags go through Convert.ToBoolean, which accepts "true" or "false" in
            // any letter case. The appended text is always "True" or "False", whatever case was
            // stored. Any other text throws FormatException.
            lockItems.Append("HASBUFFET=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(hasBuffetLength), _oldVersion)));
            lockItems.Append("<>");

            var hasSmsLength = br.ReadInt32();
            lockItems.Append("HASSMS=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(hasSmsLength), _oldVersion)));
            lockItems.Append("<>");

            var hasKiosklength = br.ReadInt32();
            lockItems.Append("HASKIOSK=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(hasKiosklength), _oldVersion)));
            lockItems.Append("<>");

            var hasSiteLength = br.ReadInt32();
            lockItems.Append("HASSITE=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(hasSiteLength), _oldVersion)));
            lockItems.Append("<>");

            var exportFishLength = br.ReadInt32();
            lockItems.Append("EXPORTFISH=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(exportFishLength), _oldVersion)));
            lockItems.Append("<>");

            var workWithGaurdLength = br.ReadInt32();
            lockItems.Append("WORKWITHGAURD=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(workWithGaurdLength), _oldVersion)));
            lockItems.Append("<>");

            var hasShahedFeature = br.ReadInt32();
            lockItems.Append("HASSHAHEDFEATURE=" + Convert.ToBoolean(Crypto.RijendaelDecrypt(br.ReadBytes(hasShahedFeature), _oldVersion)));
            lockItems.Append("<>");

            // RESERVEDITEMSBYTE follows the school flags only when the format version is 152 or
            // higher. It stays as decrypted text and is not parsed.
            if (version >= 152)
            {
                var reservedItemsByteLength = br.ReadInt32();
                lockItems.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(reservedItemsByteLength), _oldVersion));
                lockItems.Append("<>");
            }

            var isBasedOnHardwareInfoCheckLength = br.ReadInt32();
            lockItems.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(isBasedOnHardwareInfoCheckLength), _oldVersion));
            lockItems.Append("<>");

            var hddSerialNoLength = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(hddSerialNoLength), _oldVersion);
            if (hddSerialNo.Trim().Equals(String.Empty))
                hddSerialNo = "\u00A0";
            lockItems.Append("HDDSERIALNO=" + hddSerialNo);
            lockItems.Append("<>");

            var cpuSerialNoLength = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(cpuSerialNoLength), _oldVersion);
            if (cpuSerialNo.Trim().Equals(String.Empty))
                cpuSerialNo = "\u00A0";
            lockItems.Append("CPUSERIALNO=" + cpuSerialNo);
            lockItems.Append("<>");


            var isMultiUserLength = br.ReadInt32();
            lockItems.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(isMultiUserLength), _oldVersion));
            lockItems.Append("<>");

            var userKeyLength = br.ReadInt32();
            lockItems.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(userKeyLength), _oldVersion));
            lockItems.Append("<>");

            var serialNumberLength = br.ReadInt32();
            lockItems.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(serialNumberLength), _oldVersion));
            lockItems.Append("<>");

            var softwareVersionLength = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(softwareVersionLength));
            lockItems.Append("SOFTWAREVERSION=" + softwareVersion);
            lockItems.Append("<>");

            var specialIdLength = br.ReadInt32();
            lockItems.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(specialIdLength), _oldVersion));
            lockItems.Append("<>");

            // LOCKTYPE for school files follows the same rule based on the stored software
            // version: the dot-stripped value must be 121 or more. It is appended without a
            // trailing separator.
            if (Convert.ToInt32(softwareVersion.Replace(".", string.Empty)) >= 121)
            {
                var lockTypeLength = br.ReadInt32();
                lockItems.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lockTypeLength), _oldVersion));
            }


            var hashLength = br.ReadInt32();
            var hash = br.ReadBytes(hashLength);

            // The school record, with its normalized integer and boolean values, is passed through
            // DeleteExteraWorldItemsToMatchWithSignedValue_School, then verified. The method
            // returns the record or an empty string.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_School(lockItems.ToString())), hash, _oldVersion))
            {
                return lockItems.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetSchoolItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
                return string.Empty;
            }

        }


        /// <summary>
        /// Reads the WinService field sequence: customer name, hardware type, clock and clerk
        /// counts, and output and monitoring flags. Optional third-party and reserved fields come
        /// next, followed by the common block and the trial fields. The format version decides
        /// which optional blocks are present.
        /// </summary>
        private string GetWinServiceItemsString(BinaryReader br, int version)
        {
            int currentProductVersion = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.WinService).Replace(".", string.Empty));

            StringBuilder lockItems = new StringBuilder();

            var customerNameLength = br.ReadInt32();
            lockItems.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(customerNameLength), _oldVersion));
            lockItems.Append("<>");

            var hardwareTypeLength = br.ReadInt32();
            // HARDWARETYPE is parsed with Convert.ToInt32 before appending, which normalizes
            // leading zeros. Non-numeric text throws FormatException. NUMBEROFCLOCK and
            // NUMBEROFCLERK, by contrast, are appended as decrypted text.
            lockItems.Append("HARDWARETYPE=" + Convert.ToInt32(Crypto.RijendaelDecrypt(br.ReadBytes(hardwareTypeLength), _oldVersion)));
            lockItems.Append("<>");


            var numberOfClockLength = br.ReadInt32();
            lockItems.Append("NUMBEROFCLOCK=" + Crypto.RijendaelDecrypt(br.ReadBytes(numberOfClockLength), _oldVersion));
            lockItems.Append("<>");

            var hasDBOutputLength = br.ReadInt32();
            lockItems.Append("HASDBOUTPUT=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasDBOutputLength), _oldVersion));
            lockItems.Append("<>");

            var hasWinkartOutputLenght = br.ReadInt32();
            lockItems.Append("HASWINKARTOUTPUT=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasWinkartOutputLenght), _oldVersion));
            lockItems.Append("<>");

            var hasMonitoringLength = br.ReadInt32();
            lockItems.Append("HASMONITORING=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasMonitoringLength), _oldVersion));
            lockItems.Append("<>");

            var numberOfClerkLength = br.ReadInt32();
            lockItems.Append("NUMBEROFCLERK=" + Crypto.RijendaelDecrypt(br.ReadBytes(numberOfClerkLength), _oldVersion));
            lockItems.Append("<>");


            // HASTHIRDPARTYOUTPUT exists from format 131 onward and RESERVEDITEMSBYTE from 152. A
            // version 140 file has the first and not the second.
            if (version >= 131)
            {
                var hasThirPartyOutputLength = br.ReadInt32();
                lockItems.Append("HASTHIRDPARTYOUTPUT=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasThirPartyOutputLength), _oldVersion));
                lockItems.Append("<>");
            }


            if (version >= 152)
            {
                var reservedItemsByteLength = br.ReadInt32();
                lockItems.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(reservedItemsByteLength), _oldVersion));
                lockItems.Append("<>");
            }

            var isBasedOnHardwareInfoCheckLength = br.ReadInt32();
            lockItems.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(isBasedOnHardwareInfoCheckLength), _oldVersion));
            lockItems.Append("<>");

            var hddSerialNoLength = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(hddSerialNoLength), _oldVersion);
            if (hddSerialNo.Trim().Equals(String.Empty))
                hddSerialNo = "\u00A0";
            lockItems.Append("HDDSERIALNO=" + hddSerialNo);
            lockItems.Append("<>");

            var cpuSerialNoLength = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(cpuSerialNoLength), _oldVersion);
            if (cpuSerialNo.Trim().Equals(String.Empty))
                cpuSerialNo = "\u00A0";
            lockItems.Append("CPUSERIALNO=" + cpuSerialNo);
            lockItems.Append("<>");


            var isMultiUserLength = br.ReadInt32();
            lockItems.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(isMultiUserLength), _oldVersion));
            lockItems.Append("<>");

            var userKeyLength = br.ReadInt32();
            lockItems.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(userKeyLength), _oldVersion));
            lockItems.Append("<>");

            var serialNumberLength = br.ReadInt32();
            lockItems.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(serialNumberLength), _oldVersion));
            lockItems.Append("<>");

            var softwareVersionLength = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(softwareVersionLength));
            lockItems.Append("SOFTWAREVERSION=" + softwareVersion);
            lockItems.Append("<>");


            var specialIdLength = br.ReadInt32();
            lockItems.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(specialIdLength), _oldVersion));
            lockItems.Append("<>");

            // As in the restaurant and Parkometer layouts, VERSIONTYPE and VALIDTRIALTIME follow
            // SPECIALID only from format 131 onward.
            if (version >= 131)
            {
                var versionTypeLength = br.ReadInt32();
                lockItems.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(versionTypeLength), _oldVersion));
                lockItems.Append("<>");

                var validTrialTimeLength = br.ReadInt32();
                lockItems.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(validTrialTimeLength), _oldVersion));
                lockItems.Append("<>");
            }


            // The LOCKTYPE decision uses the stored SOFTWAREVERSION text, with dots removed,
            // compared against 121.
            if (Convert.ToInt32(softwareVersion.Replace(".", string.Empty)) >= 121)
            {
                var lockTypeLength = br.ReadInt32();
                lockItems.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lockTypeLength), _oldVersion));
            }


            var hashLength = br.ReadInt32();
            var hash = br.ReadBytes(hashLength);

            // The WinService record is verified after
            // DeleteExteraWorldItemsToMatchWithSignedValue_WinService. A mismatch is logged and
            // produces an empty string.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_WinService(lockItems.ToString())), hash, _oldVersion))
            {
                return lockItems.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetWinServiceItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
                return string.Empty;
            }

        }


        /// <summary>
        /// Reads the Parkometer field sequence: customer name and module type, then up to four
        /// fields gated by format version, then the common block, the trial fields and LOCKTYPE.
        /// The order of the version-gated blocks must match the writer. For example, a version 142
        /// file has HASKEYSETGENERATOR, CUSTOMERCODE and CITYCODE but no RESERVEDITEMSBYTE.
        /// </summary>
        private string GetParkometerItemsString(BinaryReader br, int version)
        {
            int currentProductVersion = Convert.ToInt32((new SoftwareVersion()).GetAppVersion(ApplicationType.Parkometer).Replace(".", string.Empty));

            StringBuilder lockItems = new StringBuilder();

            var customerNameLength = br.ReadInt32();
            lockItems.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(customerNameLength), _oldVersion));
            lockItems.Append("<>");

            var parkometerModuleTypeLength = br.ReadInt32();
            // PARKOMETERMODULETYPE is parsed with Convert.ToInt32 and appended as an integer. Text
            // that is not a valid integer throws FormatException before the signature is ever
            // checked.
            lockItems.Append("PARKOMETERMODULETYPE=" + Convert.ToInt32(Crypto.RijendaelDecrypt(br.ReadBytes(parkometerModuleTypeLength), _oldVersion)));
            lockItems.Append("<>");

            // HASKEYSETGENERATOR is present from format 122, the lowest threshold in this class.
            if (version >= 122)
            {
                var hasKeySetGeneratorLength = br.ReadInt32();
                lockItems.Append("HASKEYSETGENERATOR=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasKeySetGeneratorLength), _oldVersion));
                lockItems.Append("<>");
            }

            // CUSTOMERCODE and CITYCODE are read as a pair from format 142 onward.
            if (version >= 142)
            {
                var customerCodeLength = br.ReadInt32();
                lockItems.Append("CUSTOMERCODE=" + Crypto.RijendaelDecrypt(br.ReadBytes(customerCodeLength), _oldVersion));
                lockItems.Append("<>");

                var cityCodeLength = br.ReadInt32();
                lockItems.Append("CITYCODE=" + Crypto.RijendaelDecrypt(br.ReadBytes(cityCodeLength), _oldVersion));
                lockItems.Append("<>");
            }

            // RESERVEDITEMSBYTE comes after the code pair for Parkometer files from format 152
            // onward.
            if (version >= 152)
            {
                var reservedItemsByteLength = br.ReadInt32();
                lockItems.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(reservedItemsByteLength), _oldVersion));
                lockItems.Append("<>");
            }


            var isBasedOnHardwareInfoCheckLength = br.ReadInt32();
            lockItems.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(isBasedOnHardwareInfoCheckLength), _oldVersion));
            lockItems.Append("<>");

            var hddSerialNoLength = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(hddSerialNoLength), _oldVersion);
            if (hddSerialNo.Trim().Equals(String.Empty))
                hddSerialNo = "\u00A0";
            lockItems.Append("HDDSERIALNO=" + hddSerialNo);
            lockItems.Append("<>");

            var cpuSerialNoLength = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(cpuSerialNoLength), _oldVersion);
            if (cpuSerialNo.Trim().Equals(String.Empty))
                cpuSerialNo = "\u00A0";
            lockItems.Append("CPUSERIALNO=" + cpuSerialNo);
            lockItems.Append("<>");


            var isMultiUserLength = br.ReadInt32();
            lockItems.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(isMultiUserLength), _oldVersion));
            lockItems.Append("<>");

            var userKeyLength = br.ReadInt32();
            lockItems.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(userKeyLength), _oldVersion));
            lockItems.Append("<>");

            var serialNumberLength = br.ReadInt32();
            lockItems.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(serialNumberLength), _oldVersion));
            lockItems.Append("<>");


            var softwareVersionLength = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(softwareVersionLength));
            lockItems.Append("SOFTWAREVERSION=" + softwareVersion);
            lockItems.Append("<>");

            var specialIdLength = br.ReadInt32();
            lockItems.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(specialIdLength), _oldVersion));
            lockItems.Append("<>");

            if (version >= 131)
            {
                var versionTypeLength = br.ReadInt32();
                lockItems.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(versionTypeLength), _oldVersion));
                lockItems.Append("<>");

                var validTrialTimeLength = br.ReadInt32();
                lockItems.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(validTrialTimeLength), _oldVersion));
                lockItems.Append("<>");
            }

            // LOCKTYPE is read when the stored software version, with dots removed, is at least
            // 121. For example, "1.2.1" gives 121 and it is read.
            if (Convert.ToInt32(softwareVersion.Replace(".", string.Empty)) >= 121)
            {
                var lockTypeLength = br.ReadInt32();
                lockItems.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lockTypeLength), _oldVersion));
            }


            var hashLength = br.ReadInt32();
            var hash = br.ReadBytes(hashLength);

            // The Parkometer record is checked through
            // DeleteExteraWorldItemsToMatchWithSignedValue_Parkometer and the RSA signature. The
            // method returns the full record on success, or logs and returns an empty string on
            // failure.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Parkometer(lockItems.ToString())), hash, _oldVersion))
            {
                return lockItems.ToString();
            }
            else
            {
                LogProvider.Log(string.Format("GetParkometerItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
                return string.Empty;
            }

        }
    }
}
