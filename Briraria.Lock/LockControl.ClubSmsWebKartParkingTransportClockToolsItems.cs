/*
 * Reads the product sections of a lock file for six application types: Club, SMS service, WebKart,
 * parking, transport management and clock tools. Each method pulls a fixed run of length-prefixed
 * fields from the shared BinaryReader, decrypts most of them, and joins them into one
 * "KEY=value<>" string. Which fields exist depends on the version argument and on the software
 * version string stored in the section itself, so the reads must follow the writer's order
 * exactly. The reader must already sit at the start of the section, and each method leaves it just
 * past the signature. The text is returned only when the RSA signature check passes; otherwise an
 * error is logged and an empty string is returned.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;

namespace Briraria.Lock
{ 
    public partial class LockControl
    {
        #region Read real lock file

        /// <summary>
        /// Builds the Club section text. The fields are name, code, six boolean feature flags,
        /// RESERVEDITEMSBYTE (only for version 152 and up), the hardware-check flag, the HDD and
        /// CPU serials, the multi-user flag, the user key, the serial number, the software version
        /// and SPECIALID. VERSIONTYPE and VALIDTRIALTIME follow for version 131 and up, and
        /// LOCKTYPE follows when the stored software version is 121 or more. The result looks like
        /// SONANAME=value&lt;&gt;SONACODE=value&lt;&gt;HASBUFFET=True&lt;&gt;...
        /// </summary>
        private String GetClubItemsString(BinaryReader br, int version)
        {
            var _newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.Club).Replace(".", String.Empty)); 
            String Value;
            StringBuilder sb = new StringBuilder();
            // Every record is a 4-byte little-endian Int32 length followed by that many bytes.
            // ReadInt32 throws EndOfStreamException when the stream runs out. ReadBytes returns a
            // shorter array when fewer bytes remain, and a negative length makes it throw
            // ArgumentOutOfRangeException.
            int intResultDecryptLenght = br.ReadInt32();
            // name of club 
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // Each entry is appended as an uppercase key, "=" and the raw decrypted value, and the
            // "<>" separator follows it. The signature check later runs over this text, so the key
            // spellings and their order are part of what gets verified.
            sb.Append("SONANAME="  + Value);
            sb.Append("<>");
            // club code
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SONACODE=" + Value);
            sb.Append("<>");
            // buffet
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding
            // whitespace, and throws FormatException on anything else. Converting back with
            // ToString normalizes the value, so a stored "true" becomes "True" in the built text.
            // The same applies to the next five flags.
            sb.Append("HASBUFFET=" + Convert.ToBoolean(Value).ToString());
            sb.Append("<>");
            // sms
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("HASSMS=" + Convert.ToBoolean(Value).ToString());
            sb.Append("<>");
            // kiosk
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("HASKIOSK=" + Convert.ToBoolean(Value).ToString());
            sb.Append("<>");
            // site 
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("HASSITE=" + Convert.ToBoolean(Value).ToString());
            sb.Append("<>");
            // export fish
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("EXPORTFISH=" + Convert.ToBoolean(Value).ToString());
            sb.Append("<>");
            // gaurd
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("WORKWITHGAURD=" + Convert.ToBoolean(Value).ToString());
            sb.Append("<>");
            // reserved items
            if (version >= 152)
            {
                // This record exists only for version 152 and up. For version 151 the next Int32
                // already belongs to the hardware-check flag, so changing this bound shifts every
                // later read.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("RESERVEDITEMSBYTE=" + Value);
                sb.Append("<>");
            }
            // This read is unconditional. Its place in the stream depends on whether the
            // reserved-items record above was read.
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Value);
            sb.Append("<>");
            // hardware infos
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // A blank or whitespace-only HDD serial is replaced by U+00A0, the non-breaking space,
            // so the text between "=" and "<>" is never empty. The replaced value is what goes
            // into the verified text.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0"; //Hexadecimal 0xA0
            sb.Append("HDDSERIALNO=" + Value);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // The CPU serial gets the same blank-to-U+00A0 replacement as the HDD serial.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0";//Hexadecimal 0xA0
            sb.Append("CPUSERIALNO=" + Value);
            sb.Append("<>");
            // multi user
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISMULTIUSER=" + Value);
            sb.Append("<>");
            // user key
            intResultDecryptLenght = br.ReadInt32();
            String _public = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("USERKEY=" + _public);
            sb.Append("<>");
            // serial number 
            intResultDecryptLenght = br.ReadInt32();
            String _serialNum = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SERIALNUMBER=" + _serialNum);
            sb.Append("<>");
            // software version
            intResultDecryptLenght = br.ReadInt32();
            // The software version is stored as plain UTF-16 big-endian text and is not decrypted.
            // Each character takes two bytes, so "1.2.1" occupies 10 bytes.
            string _softwareVersion = System.Text.Encoding.BigEndianUnicode.GetString(br.ReadBytes(intResultDecryptLenght));
            sb.Append("SOFTWAREVERSION=" + _softwareVersion);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            sb.Append("<>");
            // VERSIONTYPE and VALIDTRIALTIME are read together, and only for version 131 and up.
            if (version >= 131)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
            }

            // The LOCKTYPE gate uses the version text read from the file, not the version
            // argument. Dots are removed and the rest is parsed: "1.2.1" becomes 121 and LOCKTYPE
            // is read, while "1.2.0" becomes 120 and it is skipped. Empty or non-numeric text
            // makes Convert.ToInt32 throw FormatException.
            if (Convert.ToInt32(_softwareVersion.Replace(".", String.Empty)) >= 121)
            {
                intResultDecryptLenght = br.ReadInt32();
                // LOCKTYPE gets no trailing "<>". When it is present the text ends with its value;
                // otherwise the text ends with the separator of SPECIALID or VALIDTRIALTIME.
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            }
            // sign 
            int _singLenght;
            byte[] _sign;
            // The signature is the last record. It is length-prefixed like the fields but is kept
            // as raw bytes with no decryption.
            _singLenght = br.ReadInt32();
            _sign = br.ReadBytes(_singLenght);
            // The text is passed through DeleteExteraWorldItemsToMatchWithSignedValue_Club before
            // encoding. The bytes checked are that method's output in UTF-16 big-endian, while the
            // string returned on success is the full unreshaped text.
            String _tempCheckSign = DeleteExteraWorldItemsToMatchWithSignedValue_Club(sb.ToString());
            Byte[] tempByteCheckSign = Encoding.BigEndianUnicode.GetBytes(_tempCheckSign);
            // The check is Crypto.RSAVerifyData over the reshaped bytes and the read signature,
            // with the _oldVersion field passed along, as the decrypt calls do.
            if (Crypto.RSAVerifyData(tempByteCheckSign, _sign, _oldVersion))
            {
                return sb.ToString();
            }
            else
                LogProvider.Log(String.Format("GetClubItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Briraria.Logging.LogLevel.Error);
            // An empty string is how callers see a failed signature. Stream and parse errors
            // raised earlier propagate as exceptions instead.
            return String.Empty;
        }
        /// <summary>
        /// Builds the SMS service section text. Its fields are customer name, code, password and
        /// initial credit, then HASSMSSHELL for version 152 and up and RESERVEDITEMSBYTE for
        /// version 153 and up. After those comes the shared tail read in the same order as the Club
        /// section: hardware check, serials, multi-user, user key, serial number, software version,
        /// SPECIALID, the 131-gated pair and the LOCKTYPE gate.
        /// </summary>
        private String GetSmsServiceItemsString(BinaryReader br, int version)
        {
            var _newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.SmsService).Replace(".", String.Empty)); 
            String Value;
            StringBuilder sb = new StringBuilder();
            // Each record is an Int32 length followed by that many bytes. All fields before the
            // software version are decrypted with Crypto.RijendaelDecrypt.
            int intResultDecryptLenght = br.ReadInt32();
            // name of customer 
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERNAME=" + Value);
            sb.Append("<>");
            // customer code
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERCODE=" + Value);
            sb.Append("<>");
            // customer password
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // The password and credit values are appended as decrypted text, with no parsing, so
            // any format is carried through unchanged.
            sb.Append("CUSTOMERPASSWORD=" + Value);
            sb.Append("<>");
            // customer init credit
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERINITCREDIT=" + Value);
            sb.Append("<>");
            // has smsshell
            if (version >= 152)
            {
                // For version 152 only HASSMSSHELL is present, and for 153 and up both this record
                // and the reserved one are read. A version below 152 goes straight to the
                // hardware-check record.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("HASSMSSHELL=" + Value);
                sb.Append("<>");
            }
            // reserved items
            if (version >= 153)
            {
                // The reserved record has a higher bound here (153) than in the Club and parking
                // sections (152).
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("RESERVEDITEMSBYTE=" + Value);
                sb.Append("<>");
            }
            // This read is unconditional. Its position in the stream depends on the two version
            // gates above.
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Value);
            sb.Append("<>");
            // hardware infos
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // A blank HDD serial becomes U+00A0, and the CPU serial below gets the same treatment,
            // so neither entry is empty in the verified text.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0"; //Hexadecimal 0xA0
            sb.Append("HDDSERIALNO=" + Value);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0";//Hexadecimal 0xA0
            sb.Append("CPUSERIALNO=" + Value);
            sb.Append("<>");
            // multi user
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISMULTIUSER=" + Value);
            sb.Append("<>");
            // user key
            intResultDecryptLenght = br.ReadInt32();
            String _public = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("USERKEY=" + _public);
            sb.Append("<>");
            // serial number 
            intResultDecryptLenght = br.ReadInt32();
            String _serialNum = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SERIALNUMBER=" + _serialNum);
            sb.Append("<>");
            //software version
            intResultDecryptLenght = br.ReadInt32();
            // The version is raw UTF-16 big-endian text. Decoding it with any other encoding would
            // change both the SOFTWAREVERSION entry and the LOCKTYPE decision.
            string _softwareVersion = System.Text.Encoding.BigEndianUnicode.GetString(br.ReadBytes(intResultDecryptLenght));
            sb.Append("SOFTWAREVERSION=" + _softwareVersion);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            sb.Append("<>");

            // VERSIONTYPE and VALIDTRIALTIME are read only for version 131 and up, and always as a
            // pair.
            if (version >= 131)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
            }
            // For example, the stored version "1.2.1" gives 121, so LOCKTYPE is read. Text that
            // still contains anything other than digits after the dots are removed makes
            // Convert.ToInt32 throw.
            if (Convert.ToInt32(_softwareVersion.Replace(".", String.Empty)) >= 121)
            {
                intResultDecryptLenght = br.ReadInt32();
                // LOCKTYPE is the last entry and has no "<>" after it.
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            }
            // sign 
            int _singLenght;
            byte[] _sign;
            // The signature follows LOCKTYPE, or VALIDTRIALTIME or SPECIALID when those are
            // absent, and is not decrypted.
            _singLenght = br.ReadInt32();
            _sign = br.ReadBytes(_singLenght);
            // The SMS-service variant of the reshaping method prepares the text the signature is
            // checked against. The returned value is still the full built text.
            String _tempCheckSign = DeleteExteraWorldItemsToMatchWithSignedValue_SmsService(sb.ToString());
            Byte[] tempByteCheckSign = Encoding.BigEndianUnicode.GetBytes(_tempCheckSign);
            // RSA verification runs over the UTF-16 big-endian bytes of the reshaped text.
            if (Crypto.RSAVerifyData(tempByteCheckSign, _sign, _oldVersion))
            {
                return sb.ToString();
            }
            else
                LogProvider.Log(String.Format("GetSmsServiceItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Briraria.Logging.LogLevel.Error);
            // This is reached only after the failure has been logged. The caller receives an empty
            // string rather than partial data.
            return String.Empty;
        }
        /// <summary>
        /// Builds the WebKart section text: customer name and two feature flags, then NUMBEROFCLERK
        /// (131 and up), REPGENTYPE (151 and up), REPGENTYPEORDERED (152 and up) and
        /// RESERVEDITEMSBYTE (153 and up), followed by the same shared tail as the other sections.
        /// With version 151, for example, NUMBEROFCLERK and REPGENTYPE are read and the next record
        /// is the hardware-check flag.
        /// </summary>
        private String GetWebKartItemsString(BinaryReader br, int version)
        {
            var _newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.WebKart).Replace(".", String.Empty)); 
            String Value;
            StringBuilder sb = new StringBuilder();
            // Records are length-prefixed, with a 4-byte Int32 count followed by the bytes, and
            // are read strictly in sequence.
            int intResultDecryptLenght = br.ReadInt32();
            // name of customer 
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERNAME=" + Value);
            sb.Append("<>");
            // has moerkhas mamoriat
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // Unlike the Club flags, these values are not run through Convert.ToBoolean. ToString
            // on a string returns the same text, so whatever was decrypted is appended as is.
            sb.Append("HASMORKHASI_MAMOORIAT=" + Value.ToString());
            sb.Append("<>");
            // has active directory
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("HASACTIVEDIRECTORYLOGIN=" + Value.ToString());
            sb.Append("<>");
            // Each gate below adds one record. Their order matches the stream, so they must stay
            // in ascending version order.
            if (version >= 131)
            {
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("NUMBEROFCLERK=" + Value);
                sb.Append("<>");
            }
            // REPGENTYPE appears from version 151.
            if (version >= 151)
            {
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("REPGENTYPE=" + Value);
                sb.Append("<>");
            }
            // REPGENTYPEORDERED appears from version 152.
            if (version >= 152)
            {
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("REPGENTYPEORDERED=" + Value);
                sb.Append("<>");
            }
            // reserved items
            if (version >= 153)
            {
                // The reserved record comes last among the gated fields for WebKart, and only for
                // version 153 and up.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("RESERVEDITEMSBYTE=" + Value);
                sb.Append("<>");
            }

            // This read is unconditional. It starts right after the last gated record that was
            // read.
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Value);
            sb.Append("<>");
            // hardware infos
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // A blank serial is replaced by U+00A0, and the CPU serial below is treated the same
            // way.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0"; //Hexadecimal 0xA0
            sb.Append("HDDSERIALNO=" + Value);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0";//Hexadecimal 0xA0
            sb.Append("CPUSERIALNO=" + Value);
            sb.Append("<>");
            // multi user
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISMULTIUSER=" + Value);
            sb.Append("<>");
            // user key
            intResultDecryptLenght = br.ReadInt32();
            String _public = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("USERKEY=" + _public);
            sb.Append("<>");
            // serial number 
            intResultDecryptLenght = br.ReadInt32();
            String _serialNum = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SERIALNUMBER=" + _serialNum);
            sb.Append("<>");
            // software version
            intResultDecryptLenght = br.ReadInt32();
            // The stored software version is plain UTF-16 big-endian text.
            string _softwareVersion = System.Text.Encoding.BigEndianUnicode.GetString(br.ReadBytes(intResultDecryptLenght));
            sb.Append("SOFTWAREVERSION=" + _softwareVersion);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            sb.Append("<>");
            // VERSIONTYPE and VALIDTRIALTIME are read for version 131 and up.
            if (version >= 131)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
            }
            // LOCKTYPE is read when the dot-free stored version parses to 121 or more.
            if (Convert.ToInt32(_softwareVersion.Replace(".", String.Empty)) >= 121)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            }

            // sign 
            int _singLenght;
            byte[] _sign;
            _singLenght = br.ReadInt32();
            _sign = br.ReadBytes(_singLenght);
            // The WebKart variant of the reshaping method produces the text whose UTF-16
            // big-endian bytes are verified.
            String _tempCheckSign = DeleteExteraWorldItemsToMatchWithSignedValue_WebKart(sb.ToString());
            Byte[] tempByteCheckSign = Encoding.BigEndianUnicode.GetBytes(_tempCheckSign);
            // On success the full built text, with every gated entry, is returned.
            if (Crypto.RSAVerifyData(tempByteCheckSign, _sign, _oldVersion))
            {
                return sb.ToString();
            }
            else
                LogProvider.Log(String.Format("GetWebKartItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Briraria.Logging.LogLevel.Error);
            // An empty result means the signature did not verify, and the failure has already been
            // logged.
            return String.Empty;
        }
        /// <summary>
        /// Builds the parking section text: customer name, then HASWINKARTOUTPUT (122 and up),
        /// RESERVEDITEMSBYTE (152 and up) and NUMBEROFCLERK (153 and up), followed by the shared
        /// tail. With version 152, for example, the winkart and reserved records are read but
        /// NUMBEROFCLERK is not.
        /// </summary>
        private String GetParkingItemsString(BinaryReader br, int version)
        {
            var _newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.ParkometerNewVersion).Replace(".", String.Empty)); 
            String Value;
            StringBuilder sb = new StringBuilder();
            int intResultDecryptLenght = br.ReadInt32();
            // The customer name is the first length-prefixed record and is decrypted like the
            // rest.
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERNAME=" + Value);
            sb.Append("<>");
            // A version below 122 has no winkart-output record, so the next Int32 would be the
            // hardware-check length.
            if (version >= 122)
            {
                // has winkart output
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("HASWINKARTOUTPUT=" + Value);
                sb.Append("<>");
            }
            // reserved items
            if (version >= 152)
            {
                // The reserved record comes before NUMBEROFCLERK here, while transport management
                // and clock tools read both under a single 152 gate.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("RESERVEDITEMSBYTE=" + Value);
                sb.Append("<>");
            }
            if (version >= 153)
            {
                // NUMBEROFCLERK is read only for version 153 and up.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("NUMBEROFCLERK=" + Value);
                sb.Append("<>");
            }
            // This read is unconditional and follows whichever gated records were present.
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Value);
            sb.Append("<>");
            // hardware infos
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // A blank HDD serial becomes U+00A0, and the CPU serial below likewise.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0"; //Hexadecimal 0xA0
            sb.Append("HDDSERIALNO=" + Value);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0";//Hexadecimal 0xA0
            sb.Append("CPUSERIALNO=" + Value);
            sb.Append("<>");
            // multi user
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISMULTIUSER=" + Value);
            sb.Append("<>");
            // user key
            intResultDecryptLenght = br.ReadInt32();
            String _public = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("USERKEY=" + _public);
            sb.Append("<>");
            // serial number 
            intResultDecryptLenght = br.ReadInt32();
            String _serialNum = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SERIALNUMBER=" + _serialNum);
            sb.Append("<>");
            // software version
            intResultDecryptLenght = br.ReadInt32();
            // The software version is raw UTF-16 big-endian text, not decrypted.
            string _softwareVersion = System.Text.Encoding.BigEndianUnicode.GetString(br.ReadBytes(intResultDecryptLenght));
            sb.Append("SOFTWAREVERSION=" + _softwareVersion);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            sb.Append("<>");
            // VERSIONTYPE and VALIDTRIALTIME are read for version 131 and up.
            if (version >= 131)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
            }
            // LOCKTYPE is read when the stored version without dots is 121 or more; "1.2.2", for
            // example, gives 122.
            if (Convert.ToInt32(_softwareVersion.Replace(".", String.Empty)) >= 121)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            }
            // sign 
            int _singLenght;
            byte[] _sign;
            _singLenght = br.ReadInt32();
            _sign = br.ReadBytes(_singLenght);
            // The parking variant of the reshaping method shapes the text that is checked against
            // the signature.
            String _tempCheckSign = DeleteExteraWorldItemsToMatchWithSignedValue_Parking(sb.ToString());
            Byte[] tempByteCheckSign = Encoding.BigEndianUnicode.GetBytes(_tempCheckSign);
            // Verification uses UTF-16 big-endian bytes, matching how the version field is stored.
            if (Crypto.RSAVerifyData(tempByteCheckSign, _sign, _oldVersion))
            {
                return sb.ToString();
            }
            else
                LogProvider.Log(String.Format("GetParkingItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Briraria.Logging.LogLevel.Error);
            // An empty string is returned after the logged signature failure.
            return String.Empty;
        }
        /// <summary>
        /// Builds the transport management section text: customer name, then RESERVEDITEMSBYTE and
        /// NUMBEROFCLERK together for version 152 and up, then the shared tail with VERSIONTYPE and
        /// VALIDTRIALTIME gated at 131.
        /// </summary>
        private String GetTransportManagementItemsString(BinaryReader br, int version)
        {
            var _newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.TransportManagement).Replace(".", String.Empty)); 
            String Value;
            StringBuilder sb = new StringBuilder();
            // The first record is the customer name, read with the usual Int32 length prefix.
            int intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERNAME=" + Value);
            sb.Append("<>");
            // reserved items
            if (version >= 152)
            {
                // Both gated records appear together from version 152. A version of 151 skips both
                // and reads the hardware-check flag next.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("RESERVEDITEMSBYTE=" + Value);
                sb.Append("<>");
                // NUMBEROFCLERK directly follows the reserved record in this layout.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("NUMBEROFCLERK=" + Value);
                sb.Append("<>");
            }
            // This read is unconditional and is the first record of the shared tail.
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Value);
            sb.Append("<>");
            // hardware infos
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // A blank HDD serial is replaced by U+00A0, and the CPU serial below likewise.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0"; //Hexadecimal 0xA0
            sb.Append("HDDSERIALNO=" + Value);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0";//Hexadecimal 0xA0
            sb.Append("CPUSERIALNO=" + Value);
            sb.Append("<>");
            // multi user
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISMULTIUSER=" + Value);
            sb.Append("<>");
            // user key
            intResultDecryptLenght = br.ReadInt32();
            String _public = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("USERKEY=" + _public);
            sb.Append("<>");
            // serial number 
            intResultDecryptLenght = br.ReadInt32();
            String _serialNum = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SERIALNUMBER=" + _serialNum);
            sb.Append("<>");
            // software version
            intResultDecryptLenght = br.ReadInt32();
            // The software version is read as raw UTF-16 big-endian text.
            string _softwareVersion = System.Text.Encoding.BigEndianUnicode.GetString(br.ReadBytes(intResultDecryptLenght));
            sb.Append("SOFTWAREVERSION=" + _softwareVersion);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            sb.Append("<>");
            // VERSIONTYPE and VALIDTRIALTIME are read for version 131 and up.
            if (version >= 131)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
            }
            // LOCKTYPE is read when the dot-free stored version parses to 121 or more.
            if (Convert.ToInt32(_softwareVersion.Replace(".", String.Empty)) >= 121)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            }
            // sign 
            int _singLenght;
            byte[] _sign;
            _singLenght = br.ReadInt32();
            _sign = br.ReadBytes(_singLenght);
            // The transport-management variant of the reshaping method produces the text that is
            // verified.
            String _tempCheckSign = DeleteExteraWorldItemsToMatchWithSignedValue_TransportManagement(sb.ToString());
            Byte[] tempByteCheckSign = Encoding.BigEndianUnicode.GetBytes(_tempCheckSign);
            if (Crypto.RSAVerifyData(tempByteCheckSign, _sign, _oldVersion))
            {
                return sb.ToString();
            }
            else
                LogProvider.Log(String.Format("GetTransportManagementItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Briraria.Logging.LogLevel.Error);
            // The caller gets an empty string when the signature does not verify.
            return String.Empty;
        }
        /// <summary>
        /// Builds the clock tools section text. The layout matches transport management except that
        /// VERSIONTYPE and VALIDTRIALTIME are gated at version 152 instead of 131. For version 140,
        /// for example, neither pair is read, and the record after SPECIALID is LOCKTYPE or the
        /// signature.
        /// </summary>
        private String GetClockToolsItemsString(BinaryReader br, int version)
        {
            var _newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.ClockTools).Replace(".", String.Empty)); 
            String Value;
            StringBuilder sb = new StringBuilder();
            // The customer name is the first record, read with its Int32 length prefix.
            int intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("CUSTOMERNAME=" + Value);
            sb.Append("<>");
            // reserved items
            if (version >= 152)
            {
                // RESERVEDITEMSBYTE and NUMBEROFCLERK appear together for version 152 and up.
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("RESERVEDITEMSBYTE=" + Value);
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
                sb.Append("NUMBEROFCLERK=" + Value);
                sb.Append("<>");
            }
            // This read is unconditional and starts the shared tail.
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISBASEDONHARDWAREINFOCHECK=" + Value);
            sb.Append("<>");
            // hardware infos
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            // A blank HDD serial becomes U+00A0, and the CPU serial below likewise.
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0"; //Hexadecimal 0xA0
            sb.Append("HDDSERIALNO=" + Value);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            if (Value.Trim().Equals(String.Empty))
                Value = "\u00A0";//Hexadecimal 0xA0
            sb.Append("CPUSERIALNO=" + Value);
            sb.Append("<>");
            // multi user
            intResultDecryptLenght = br.ReadInt32();
            Value = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("ISMULTIUSER=" + Value);
            sb.Append("<>");
            // user key
            intResultDecryptLenght = br.ReadInt32();
            String _public = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("USERKEY=" + _public);
            sb.Append("<>");
            // serial number 
            intResultDecryptLenght = br.ReadInt32();
            String _serialNum = Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion);
            sb.Append("SERIALNUMBER=" + _serialNum);
            sb.Append("<>");
            // software version
            intResultDecryptLenght = br.ReadInt32();
            // The software version is raw UTF-16 big-endian text.
            string _softwareVersion = System.Text.Encoding.BigEndianUnicode.GetString(br.ReadBytes(intResultDecryptLenght));
            sb.Append("SOFTWAREVERSION=" + _softwareVersion);
            sb.Append("<>");
            intResultDecryptLenght = br.ReadInt32();
            sb.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            sb.Append("<>");
            // This pair uses the 152 bound, so for versions 131 through 151 it is absent in this
            // section even though other sections read it.
            if (version >= 152)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
                sb.Append("<>");
            }
            // LOCKTYPE is read when the stored version without dots is 121 or more.
            if (Convert.ToInt32(_softwareVersion.Replace(".", String.Empty)) >= 121)
            {
                intResultDecryptLenght = br.ReadInt32();
                sb.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(intResultDecryptLenght), _oldVersion));
            }
            // sign 
            int _singLenght;
            byte[] _sign;
            _singLenght = br.ReadInt32();
            _sign = br.ReadBytes(_singLenght);
            // The clock-tools variant of the reshaping method produces the text whose UTF-16
            // big-endian bytes are verified.
            String _tempCheckSign = DeleteExteraWorldItemsToMatchWithSignedValue_ClockTools(sb.ToString());
            Byte[] tempByteCheckSign = Encoding.BigEndianUnicode.GetBytes(_tempCheckSign);
            if (Crypto.RSAVerifyData(tempByteCheckSign, _sign, _oldVersion))
            {
                return sb.ToString();
            }
            else
                LogProvider.Log(String.Format("GetClockToolsItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), Briraria.Logging.LogLevel.Error);
            // An empty string is returned when verification fails, after the error has been
            // logged.
            return String.Empty;
        }
        #endregion
    }
}
