/*
 * Decodes the license lock sections of five applications into a flat "KEY=value<>KEY=value"
 * string, and returns that string only if an RSA signature over it verifies. Each reader method
 * takes a BinaryReader already positioned at its section, plus the lock file format version. It
 * consumes a fixed sequence of length-prefixed fields, decrypting most of them with
 * Crypto.RijendaelDecrypt, and reads newer fields only when the format version is high enough. The
 * SOFTWAREVERSION field, read midway, decides whether a trailing LOCKTYPE field exists; the
 * signature bytes come after it. The collected string is filtered by an application-specific
 * method and verified against those bytes, and the method returns either the full string or
 * string.Empty.
 */
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Management;
using Briraria.Logging;
using System.Security;

namespace Briraria.Lock
{
    public partial class LockControl
    {
        /// <summary>
        /// Reads the access control section in the exact order it was written: customer name,
        /// NUMBEROFCLOCK, then the hardware binding, key and version fields shared with the other
        /// readers. A skipped or reordered read shifts every later field. Returns the full decoded
        /// string when the signature matches; otherwise it logs and returns string.Empty, so
        /// callers must treat an empty result as rejection.
        /// </summary>
        private string GetAccessControlItemsString(BinaryReader br, int version)
        {
            int selfVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.AccessControl).Replace(".", string.Empty));

            // Every decoded item is added as KEY=value followed by the "<>" separator, for example
            // CUSTOMERNAME=abc<>NUMBEROFCLOCK=3<>. The same text, after filtering, is what the
            // signature is checked against.
            StringBuilder stringBuilder = new StringBuilder();

            //CUSTOMER
            int len = br.ReadInt32();
            // Each field is a little-endian Int32 byte count followed by that many encrypted
            // bytes. ReadInt32 throws at the end of the stream, a negative count makes ReadBytes
            // throw, and a short stream makes ReadBytes return fewer bytes than asked.
            stringBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
            stringBuilder.Append("<>");

            //number of
            int len1 = br.ReadInt32();
            // The clock count is specific to this reader; the other readers go straight from the
            // customer name to their own items.
            stringBuilder.Append("NUMBEROFCLOCK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len1), _oldVersion));
            stringBuilder.Append("<>");

            // RESERVEDITEMSBYTE exists only from lock format 152 on. For older files no length is
            // read here, so the next Int32 belongs to ISBASEDONHARDWAREINFOCHECK.
            if (version >= 152)
            {
                int lenReservedItems = br.ReadInt32();
                stringBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenReservedItems), _oldVersion));
                stringBuilder.Append("<>");
            }


            //is based on
            int len2 = br.ReadInt32();
            // The hardware check flag is kept as decrypted text; nothing here interprets it.
            stringBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len2), _oldVersion));
            stringBuilder.Append("<>");


            //HDD
            int len3 = br.ReadInt32();
            // A blank or whitespace-only HDD serial is replaced with one non-breaking space
            // (U+00A0), so the item is never HDDSERIALNO followed by nothing, and the replaced
            // text is what reaches the signature check.
            string hdd = Crypto.RijendaelDecrypt(br.ReadBytes(len3), _oldVersion);
            if (hdd.Trim().Equals(string.Empty))
                hdd = "\x00A0";
            stringBuilder.Append("HDDSERIALNO=" + hdd);
            stringBuilder.Append("<>");


            //CPU
            int len4 = br.ReadInt32();
            // Same substitution as for the HDD serial: an empty or whitespace-only CPU serial
            // becomes U+00A0 before it is appended.
            string cpu = Crypto.RijendaelDecrypt(br.ReadBytes(len4), _oldVersion);
            if (cpu.Trim().Equals(string.Empty))
                cpu = "\x00A0";
            stringBuilder.Append("CPUSERIALNO=" + cpu);
            stringBuilder.Append("<>");


            //is multi user
            int len5 = br.ReadInt32();
            // ISMULTIUSER, USERKEY and SERIALNUMBER follow one after another with no version gate
            // in every reader here.
            stringBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len5), _oldVersion));
            stringBuilder.Append("<>");


            //user key
            int len6 = br.ReadInt32();
            stringBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(len6), _oldVersion));
            stringBuilder.Append("<>");


            //serial key
            int len7 = br.ReadInt32();
            stringBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len7), _oldVersion));
            stringBuilder.Append("<>");


            //version
            int len8 = br.ReadInt32();
            // Unlike the other fields, the software version is stored unencrypted as big-endian
            // UTF-16 text. It is kept in a variable because it later decides whether LOCKTYPE is
            // read.
            string version_str_Copy = Encoding.BigEndianUnicode.GetString(br.ReadBytes(len8));
            stringBuilder.Append("SOFTWAREVERSION=" + version_str_Copy);
            stringBuilder.Append("<>");


            //software type
            int len9 = br.ReadInt32();
            // SPECIALID is the last item present in every format version before the gated trial
            // fields.
            stringBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(len9), _oldVersion));
            stringBuilder.Append("<>");


            //VersionType
            //VALIDTRIALTIME
            if (version >= 131)
            {
                // VERSIONTYPE and VALIDTRIALTIME come as a pair, and both are present only when
                // the lock format version is 131 or higher.
                int len91 = br.ReadInt32();
                stringBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len91), _oldVersion));
                stringBuilder.Append("<>");

                //Calc ValidTrial 
                int len92 = br.ReadInt32();
                stringBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len92), _oldVersion));
                stringBuilder.Append("<>");
            }

            // The stored software version, with its dots removed, decides whether a LOCKTYPE field
            // follows. "1.2.1" becomes 121 and is read; "1.2.0" becomes 120 and is skipped; "1.10"
            // becomes 110. Text other than digits and dots makes Convert.ToInt32 throw
            // FormatException.
            if (Convert.ToInt32(version_str_Copy.Replace(".", string.Empty)) >= 121)
            {
                //LockType
                int len93 = br.ReadInt32();
                // LOCKTYPE is appended without a trailing "<>", so the built string ends with a
                // separator only when this field is absent.
                stringBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len93), _oldVersion));
            }
       
            //Signed Value
            int lenSignedValue = br.ReadInt32();
            // The signature is the last field of the section, so after this read the stream sits
            // just past the section.
            byte[] dataSigned = br.ReadBytes(lenSignedValue);

            // The verified payload is the built string passed through the access-control filter
            // method and encoded as big-endian UTF-16. On success the method returns the
            // unfiltered string, not that payload.
            if (Crypto.RSAVerifyData(
                Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_AccessControl(stringBuilder.ToString())),
                dataSigned, _oldVersion))
                return stringBuilder.ToString();
            else
            {
                // A failed check logs at Fatal level but does not throw; the message text is the
                // same in every reader here, and only the method label differs.
                LogProvider.Log(string.Format("GetAccessControlString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"),
                                     LogLevel.Fatal);
                // string.Empty is the only failure signal. Exceptions from bad lengths or a
                // non-numeric version string still propagate to the caller.
                return string.Empty;
            }

        }

        /// <summary>
        /// Same layout and verification as the access control reader, except that no NUMBEROFCLOCK
        /// field follows the customer name. The hardware check flag is therefore the second field,
        /// or the third when RESERVEDITEMSBYTE is present from format 152. The WinPay filter method
        /// prepares the signed payload.
        /// </summary>
        private string GetWinPayItemsString(BinaryReader br, int version)
        {
            int selfVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.WinPay).Replace(".", string.Empty));
            StringBuilder stringBuilder = new StringBuilder();

            //CUSTOMER
            int len = br.ReadInt32();
            stringBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
            stringBuilder.Append("<>");

            // RESERVEDITEMSBYTE sits directly after the customer name here and is gated at format
            // 152, as in the access control reader.
            if (version >= 152)
            {
                int lenReservedItems = br.ReadInt32();
                stringBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenReservedItems), _oldVersion));
                stringBuilder.Append("<>");
            }

            //is based on
            int len2 = br.ReadInt32();
            // Read with no version gate, so this length must always be present in a WinPay
            // section.
            stringBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len2), _oldVersion));
            stringBuilder.Append("<>");


            //HDD
            int len3 = br.ReadInt32();
            // Empty or whitespace-only HDD serials are replaced with U+00A0 before being appended.
            string hdd = Crypto.RijendaelDecrypt(br.ReadBytes(len3), _oldVersion);
            if (hdd.Trim().Equals(string.Empty))
                hdd = "\x00A0";
            stringBuilder.Append("HDDSERIALNO=" + hdd);
            stringBuilder.Append("<>");


            //CPU
            int len4 = br.ReadInt32();
            // Same U+00A0 substitution for an empty CPU serial.
            string cpu = Crypto.RijendaelDecrypt(br.ReadBytes(len4), _oldVersion);
            if (cpu.Trim().Equals(string.Empty))
                cpu = "\x00A0";
            stringBuilder.Append("CPUSERIALNO=" + cpu);
            stringBuilder.Append("<>");


            //is multi user
            int len5 = br.ReadInt32();
            stringBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len5), _oldVersion));
            stringBuilder.Append("<>");


            //user key
            int len6 = br.ReadInt32();
            stringBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(len6), _oldVersion));
            stringBuilder.Append("<>");


            //serial key
            int len7 = br.ReadInt32();
            stringBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len7), _oldVersion));
            stringBuilder.Append("<>");


            //version
            int len8 = br.ReadInt32();
            // Read as plain big-endian UTF-16, not decrypted; its digits gate LOCKTYPE below.
            string version_str_Copy = Encoding.BigEndianUnicode.GetString(br.ReadBytes(len8));
            stringBuilder.Append("SOFTWAREVERSION=" + version_str_Copy);
            stringBuilder.Append("<>");


            //software type
            int len9 = br.ReadInt32();
            stringBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(len9), _oldVersion));
            stringBuilder.Append("<>");


            //VersionType
            //VALIDTRIALTIME
            if (version >= 131)
            {
                // Trial fields exist only from format 131, read as a pair.
                int len91 = br.ReadInt32();
                stringBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len91), _oldVersion));
                stringBuilder.Append("<>");

                //Calc ValidTrial 
                int len92 = br.ReadInt32();
                stringBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len92), _oldVersion));
                stringBuilder.Append("<>");
            }

            // A stored version of "1.2.1" gives 121 and enables the LOCKTYPE read; any lower
            // number skips it.
            if (Convert.ToInt32(version_str_Copy.Replace(".", string.Empty)) >= 121)
            {
                //LockType
                int len93 = br.ReadInt32();
                // No separator follows LOCKTYPE, so it ends the string when present.
                stringBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len93), _oldVersion));
            }

            // The signature bytes always come last, after every gated item has been consumed.
            int lenSignedValue = br.ReadInt32();
            byte[] dataSigned = br.ReadBytes(lenSignedValue);

            // The signature is checked over the WinPay-filtered text as big-endian UTF-16 bytes,
            // and the unfiltered string is returned on success.
            if (Crypto.RSAVerifyData(
                Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_WinPay(stringBuilder.ToString())),
                dataSigned, _oldVersion))
                return stringBuilder.ToString();
            else
            {
                // A mismatch is logged at Fatal level, and the caller receives an empty string
                // instead of an exception.
                LogProvider.Log(string.Format("GetWinPayString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"),
                                     LogLevel.Fatal);
                // Callers must treat an empty result as an invalid lock section.
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the smart traffic section. Its field order matches the WinPay reader field for
        /// field; only the filter method used for the signed payload and the log label differ.
        /// </summary>
        private string GetStpItemsString(BinaryReader br, int version)
        {
            int selfVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.SmartTraffic).Replace(".", string.Empty));

            StringBuilder stringBuilder = new StringBuilder();

            //CUSTOMER
            int len = br.ReadInt32();
            stringBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
            stringBuilder.Append("<>");

            // Reserved bytes follow the customer name only from format 152.
            if (version >= 152)
            {
                int lenReservedItems = br.ReadInt32();
                stringBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenReservedItems), _oldVersion));
                stringBuilder.Append("<>");
            }

            //is based on
            int len2 = br.ReadInt32();
            stringBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len2), _oldVersion));
            stringBuilder.Append("<>");


            //HDD
            int len3 = br.ReadInt32();
            // A blank HDD serial becomes U+00A0, which keeps the HDDSERIALNO value non-empty.
            string hdd = Crypto.RijendaelDecrypt(br.ReadBytes(len3), _oldVersion);
            if (hdd.Trim().Equals(string.Empty))
                hdd = "\x00A0";
            stringBuilder.Append("HDDSERIALNO=" + hdd);
            stringBuilder.Append("<>");


            //CPU
            int len4 = br.ReadInt32();
            // A blank CPU serial becomes U+00A0 in the same way.
            string cpu = Crypto.RijendaelDecrypt(br.ReadBytes(len4), _oldVersion);
            if (cpu.Trim().Equals(string.Empty))
                cpu = "\x00A0";
            stringBuilder.Append("CPUSERIALNO=" + cpu);
            stringBuilder.Append("<>");


            //is multi user
            int len5 = br.ReadInt32();
            stringBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len5), _oldVersion));
            stringBuilder.Append("<>");


            //user key
            int len6 = br.ReadInt32();
            stringBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(len6), _oldVersion));
            stringBuilder.Append("<>");


            //serial key
            int len7 = br.ReadInt32();
            stringBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len7), _oldVersion));
            stringBuilder.Append("<>");


            //version
            int len8 = br.ReadInt32();
            // The version text is stored raw; it is needed again for the LOCKTYPE decision.
            string version_str_Copy = Encoding.BigEndianUnicode.GetString(br.ReadBytes(len8));
            stringBuilder.Append("SOFTWAREVERSION=" + version_str_Copy);
            stringBuilder.Append("<>");


            //software type
            int len9 = br.ReadInt32();
            stringBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(len9), _oldVersion));
            stringBuilder.Append("<>");


            //VersionType
            //VALIDTRIALTIME
            if (version >= 131)
            {
                // VERSIONTYPE and VALIDTRIALTIME are read only for format 131 and above.
                int len91 = br.ReadInt32();
                stringBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len91), _oldVersion));
                stringBuilder.Append("<>");

                //Calc ValidTrial 
                int len92 = br.ReadInt32();
                stringBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len92), _oldVersion));
                stringBuilder.Append("<>");
            }

            // Removing dots turns "1.2.1" into 121, which passes the 121 threshold and reads
            // LOCKTYPE.
            if (Convert.ToInt32(version_str_Copy.Replace(".", string.Empty)) >= 121)
            {
                //LockType
                int len93 = br.ReadInt32();
                // Appended without "<>" after it.
                stringBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len93), _oldVersion));
            }
            

            // The signature length and bytes are the final field of the section.
            int lenSignedValue = br.ReadInt32();
            byte[] dataSigned = br.ReadBytes(lenSignedValue);

            // Verification uses the STP filter method over the built text and returns the
            // unfiltered string when it passes.
            if (Crypto.RSAVerifyData(
                Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_STP(stringBuilder.ToString())),
                dataSigned, _oldVersion))
                return stringBuilder.ToString();
            else
            {
                // Logged at Fatal level with the STP label before the empty result is returned.
                LogProvider.Log(string.Format("GetStpString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"),
                                     LogLevel.Fatal);
                // An empty string tells the caller the section failed verification.
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the Wintas section. It has an unconditional HASFACEDETECTIONSUPPORT field after
        /// the customer name, then REPGENTYPE from format 152 and RESERVEDITEMSBYTE from format
        /// 153, one version later than the reserved bytes in the other readers. It is also the only
        /// reader here that logs a Debug entry on a successful check.
        /// </summary>
        private string GetWintasItemsString(BinaryReader br, int version)
        {
            int selfVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.Wintas).Replace(".", string.Empty));
            StringBuilder stringBuilder = new StringBuilder();

            //CUSTOMER
            int len = br.ReadInt32();
            stringBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
            stringBuilder.Append("<>");

            //HAS FACEDETECTION SUPPORT
            int hasFaceDetection = br.ReadInt32();
            // Present in every Wintas lock format, so it is read before any version check.
            stringBuilder.Append("HASFACEDETECTIONSUPPORT=" + Crypto.RijendaelDecrypt(br.ReadBytes(hasFaceDetection), _oldVersion));
            stringBuilder.Append("<>");


            // The checks are cumulative and ordered: a format 152 file has REPGENTYPE but no
            // reserved bytes; a format 153 file has both, REPGENTYPE first.
            if (version >= 152)
            {
                int repGenType = br.ReadInt32();
                stringBuilder.Append("REPGENTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(repGenType), _oldVersion));
                stringBuilder.Append("<>");
            }
            // Reserved bytes here start at format 153, not 152 as in the other readers.
            if (version >= 153)
            {
                int lenReservedItems = br.ReadInt32();
                stringBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenReservedItems), _oldVersion));
                stringBuilder.Append("<>");
            }


            //is based on
            int len2 = br.ReadInt32();
            // The common hardware and key fields start here, after all Wintas-specific items.
            stringBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len2), _oldVersion));
            stringBuilder.Append("<>");


            //HDD
            int len3 = br.ReadInt32();
            // An empty HDD serial becomes U+00A0 before being appended and signature-checked.
            string hdd = Crypto.RijendaelDecrypt(br.ReadBytes(len3), _oldVersion);
            if (hdd.Trim().Equals(string.Empty))
                hdd = "\x00A0";
            stringBuilder.Append("HDDSERIALNO=" + hdd);
            stringBuilder.Append("<>");


            //CPU
            int len4 = br.ReadInt32();
            // An empty CPU serial becomes U+00A0 as well.
            string cpu = Crypto.RijendaelDecrypt(br.ReadBytes(len4), _oldVersion);
            if (cpu.Trim().Equals(string.Empty))
                cpu = "\x00A0";
            stringBuilder.Append("CPUSERIALNO=" + cpu);
            stringBuilder.Append("<>");


            //is multi user
            int len5 = br.ReadInt32();
            stringBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len5), _oldVersion));
            stringBuilder.Append("<>");


            //user key
            int len6 = br.ReadInt32();
            stringBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(len6), _oldVersion));
            stringBuilder.Append("<>");


            //serial key
            int len7 = br.ReadInt32();
            stringBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len7), _oldVersion));
            stringBuilder.Append("<>");


            //version
            int len8 = br.ReadInt32();
            // Raw big-endian UTF-16 version text, reused below to decide whether LOCKTYPE is read.
            string version_str_Copy = Encoding.BigEndianUnicode.GetString(br.ReadBytes(len8));
            stringBuilder.Append("SOFTWAREVERSION=" + version_str_Copy);
            stringBuilder.Append("<>");


            //software type
            int len9 = br.ReadInt32();
            stringBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(len9), _oldVersion));
            stringBuilder.Append("<>");


            //VersionType
            //VALIDTRIALTIME
            if (version >= 131)
            {
                // The trial pair is present only for format 131 and above.
                int len91 = br.ReadInt32();
                stringBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len91), _oldVersion));
                stringBuilder.Append("<>");

                //Calc ValidTrial 
                int len92 = br.ReadInt32();
                stringBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len92), _oldVersion));
                stringBuilder.Append("<>");
            }

            // A dotless version of 121 or more means one more encrypted field, LOCKTYPE, precedes
            // the signature.
            if (Convert.ToInt32(version_str_Copy.Replace(".", string.Empty)) >= 121)
            {
                //LockType
                int len93 = br.ReadInt32();
                // No trailing separator is written after LOCKTYPE.
                stringBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len93), _oldVersion));
            }


            //Signed Value
            int lenSignedValue = br.ReadInt32();
            // The signature bytes end the section.
            byte[] dataSigned = br.ReadBytes(lenSignedValue);


            // The result is kept in a variable so the success branch can also log it.
            bool isValidData=Crypto.RSAVerifyData(
                Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Wintas(stringBuilder.ToString())),
                dataSigned, _oldVersion);
            if (isValidData)
            {
                // Debug entry written only on success; the failure branch logs at Fatal level
                // instead.
                LogProvider.Log(string.Format("GetWintasItemsString \r\n isValidData : {0}", isValidData),
                                             LogLevel.Debug);
                return stringBuilder.ToString();
            }
            else
            {
                // On a signature mismatch the decoded text is discarded and only the label and
                // message are logged.
                LogProvider.Log(string.Format("GetWintasString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"),
                                     LogLevel.Fatal);
                // An empty string signals rejection to the caller.
                return string.Empty;
            }

        }

        /// <summary>
        /// Reads the WinKartNew section, which carries the most product-specific items. Five are
        /// unconditional (customer, clerk count, camera, SQL Server, multi-database), followed by a
        /// ladder of fields added at format versions 122 through 156, and only then the common
        /// hardware, key and version fields. A format 153 file, for example, supplies everything
        /// through YEARLYUSAGEPERMISSION, but not PERSONELNUMLIMITATIONSYSTEM, the WebKart items or
        /// RESERVEDITEMSBYTE.
        /// </summary>
        private string GetWinKartNewItemsString(BinaryReader br, int version)
        {
            int selfVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.WinKartNew).Replace(".", string.Empty));

            StringBuilder stringBuilder = new StringBuilder();

            //CUSTOMER
            int lenCustomer = br.ReadInt32();
            stringBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenCustomer), _oldVersion));
            stringBuilder.Append("<>");

            //number of clerk
            int len1 = br.ReadInt32();
            // The clerk count replaces the clock count used by the access control reader.
            stringBuilder.Append("NUMBEROFCLERK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len1), _oldVersion));
            stringBuilder.Append("<>");


            //has camera
            int len1_1 = br.ReadInt32();
            // HASCAMERA, WORKWITHSQLSERVER and HASMULTIDB have no version gate, so every
            // WinKartNew file carries them in this order.
            stringBuilder.Append("HASCAMERA=" + Crypto.RijendaelDecrypt(br.ReadBytes(len1_1), _oldVersion));
            stringBuilder.Append("<>");


            //Work With Sql Server
            int len1_2 = br.ReadInt32();
            stringBuilder.Append("WORKWITHSQLSERVER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len1_2), _oldVersion));
            stringBuilder.Append("<>");

            //HasMultiDb
            int len1_3 = br.ReadInt32();
            stringBuilder.Append("HASMULTIDB=" + Crypto.RijendaelDecrypt(br.ReadBytes(len1_3), _oldVersion));
            stringBuilder.Append("<>");

            //HAS WinKartPro
            if (version >= 122)
            {
                // HASWINKARTPRO appears only from format 122.
                int lenWKP = br.ReadInt32();
                stringBuilder.Append("HASWINKARTPRO=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenWKP), _oldVersion));
                stringBuilder.Append("<>");
            }

            //Number Of Person
            if (version >= 131)
            {
                // NUMBEROFPERSON and HASCALCSERVICE share the 131 threshold but sit in separate
                // blocks; their order must still match the file, person count first.
                int lenNOP = br.ReadInt32();
                stringBuilder.Append("NUMBEROFPERSON=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenNOP), _oldVersion));
                stringBuilder.Append("<>");
            }

            //HASCALCSERVICE
            if (version >= 131)
            {
                int lenCS = br.ReadInt32();
                stringBuilder.Append("HASCALCSERVICE=" + Crypto.RijendaelDecrypt(br.ReadBytes(lenCS), _oldVersion));
                stringBuilder.Append("<>");
            }

            //SUPPORTENDTIMEFORCALCSERVICE
            if (version >= 141)
            {
                // Each gated block declares its own len, which is allowed because the blocks are
                // separate scopes. The blocks stay in ascending version order to match the file
                // layout.
                int len = br.ReadInt32();
                stringBuilder.Append("SUPPORTENDTIMEFORCALCSERVICE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");
            }

            //HASFACECLOCK
            if (version >= 142)
            {
                // HASFACECLOCK is read only from format 142.
                int len = br.ReadInt32();
                stringBuilder.Append("HASFACECLOCK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");
            }


            //REPGEN TYPE
            if (version >= 151)
            {
                // REPGENTYPE starts at format 151 here, whereas Wintas reads it from 152.
                int len = br.ReadInt32();
                stringBuilder.Append("REPGENTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");
            }


            //HASNEWSHIFTKAR
            if (version >= 152)
            {
                // HASNEWSHIFTKAR is read only from format 152.
                int len = br.ReadInt32();
                stringBuilder.Append("HASNEWSHIFTKAR=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");
            }



            //PACKAGENAME
            //NUMOFPERSON
            //YEARLYUSAGEPERMISSION
            if (version >= 153)
            {
                // Format 153 adds three consecutive fields: PACKAGENAME, NUMOFPERSON and
                // YEARLYUSAGEPERMISSION.
                int len = br.ReadInt32();
                stringBuilder.Append("PACKAGENAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");

               // The same len variable is reused for each of the three fields and is read right
               // before that field's bytes.
               len = br.ReadInt32();
                stringBuilder.Append("NUMOFPERSON=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");

                len = br.ReadInt32();
                stringBuilder.Append("YEARLYUSAGEPERMISSION=" + Crypto.RijendaelDecrypt(br.ReadBytes(len), _oldVersion));
                stringBuilder.Append("<>");
           }



           if (version >= 154)
           {
               int length = br.ReadInt32();
               // Unlike the other items, this value is parsed as an integer and written back, so
               // "025" is appended as 25. A non-numeric value throws FormatException and aborts
               // the whole read.
               stringBuilder.Append("PERSONELNUMLIMITATIONSYSTEM=" 
                   + Convert.ToInt32(Crypto.RijendaelDecrypt(br.ReadBytes(length), _oldVersion)).ToString());
               stringBuilder.Append("<>");
           }


           if (version >= 155)
           { 
               // Format 155 adds the WebKart flag and its user count as a pair.
               int length = br.ReadInt32();
               stringBuilder.Append("HASWEBKARTPLUS=" + Crypto.RijendaelDecrypt(br.ReadBytes(length), _oldVersion));
               stringBuilder.Append("<>");

               
               length = br.ReadInt32();
               stringBuilder.Append("NUMBEROFUSERSWEBKARTPLUS=" + Crypto.RijendaelDecrypt(br.ReadBytes(length), _oldVersion));
               stringBuilder.Append("<>");

           }



           if (version >= 156)
           {
               int length = br.ReadInt32();
               // From format 156 the reserved bytes are the last product-specific item, after the
               // WebKart fields.
               var reservedItems = Crypto.RijendaelDecrypt(br.ReadBytes(length), _oldVersion);
               stringBuilder.Append("RESERVEDITEMSBYTE=" + reservedItems);
               stringBuilder.Append("<>");
           }



            //is based on
            int len2 = br.ReadInt32();
            // The common fields begin here, after every gated WinKartNew item.
            stringBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(len2), _oldVersion));
            stringBuilder.Append("<>");


            //HDD
            int len3 = br.ReadInt32();
            // An empty or whitespace-only HDD serial becomes U+00A0.
            string hdd = Crypto.RijendaelDecrypt(br.ReadBytes(len3), _oldVersion);
            if (hdd.Trim().Equals(string.Empty))
                hdd = "\x00A0";
            stringBuilder.Append("HDDSERIALNO=" + hdd);
            stringBuilder.Append("<>");


            //CPU
            int len4 = br.ReadInt32();
            // An empty or whitespace-only CPU serial becomes U+00A0.
            string cpu = Crypto.RijendaelDecrypt(br.ReadBytes(len4), _oldVersion);
            if (cpu.Trim().Equals(string.Empty))
                cpu = "\x00A0";
            stringBuilder.Append("CPUSERIALNO=" + cpu);
            stringBuilder.Append("<>");


            //is multi user
            int len5 = br.ReadInt32();
            stringBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len5), _oldVersion));
            stringBuilder.Append("<>");


            //user key
            int len6 = br.ReadInt32();
            stringBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(len6), _oldVersion));
            stringBuilder.Append("<>");


            //serial key
            int len7 = br.ReadInt32();
            stringBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(len7), _oldVersion));
            stringBuilder.Append("<>");


            //version
            int len8 = br.ReadInt32();
            // Stored unencrypted as big-endian UTF-16; its dotless numeric value gates LOCKTYPE
            // below.
            string version_str_Copy = Encoding.BigEndianUnicode.GetString(br.ReadBytes(len8));
            stringBuilder.Append("SOFTWAREVERSION=" + version_str_Copy);
            stringBuilder.Append("<>");


            //software type
            int len9 = br.ReadInt32();
            stringBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(len9), _oldVersion));
            stringBuilder.Append("<>");


            //VersionType
            //VALIDTRIALTIME
            if (version >= 131)
            {
                // VERSIONTYPE and VALIDTRIALTIME are present only from format 131.
                int len91 = br.ReadInt32();
                stringBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len91), _oldVersion));
                stringBuilder.Append("<>");

                //Calc ValidTrial 
                int len92 = br.ReadInt32();
                stringBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(len92), _oldVersion));
                stringBuilder.Append("<>");
            }

            // With "1.2.1" stored, 121 meets the threshold and LOCKTYPE is read; a lower number
            // skips straight to the signature.
            if (Convert.ToInt32(version_str_Copy.Replace(".", string.Empty)) >= 121)
            {
                //LockType
                int len93 = br.ReadInt32();
                // Appended without "<>", so it closes the string when present.
                stringBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(len93), _oldVersion));
            }

            //Signed Value
            int lenSignedValue = br.ReadInt32();
            // The signature bytes are read last, after all product and common fields.
            byte[] dataSigned = br.ReadBytes(lenSignedValue);

            // The WinkartNew filter method prepares the payload that is checked as big-endian
            // UTF-16. The unfiltered string is returned when it matches.
            if (Crypto.RSAVerifyData(
                Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_WinkartNew(stringBuilder.ToString())),
                dataSigned, _oldVersion))
            {
                return stringBuilder.ToString();
            }
            else
            {
                // A failed check is logged at Fatal level under the WinKartNew label.
                LogProvider.Log(string.Format("GetWinKartNewItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"),
                                     LogLevel.Fatal);
                // Returns string.Empty as the rejection signal; parse and read errors above still
                // surface as exceptions.
                return string.Empty;
            }
        }
    }
}
