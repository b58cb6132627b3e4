/*
 * Reads a signed license record for the offline-pose, Mifare and parkometer-service application
 * types from a binary stream and rebuilds it as "LABEL=value<>" text. Each Get method reads
 * length-prefixed fields in a fixed order; some fields appear only when the format version or the
 * stored software version is high enough, and a signature block closes the record. The Delete
 * helpers strip separators, no-break placeholders and every label of one application type, leaving
 * only the concatenated values that the RSA signature covers. A Get method returns the labelled
 * text when the signature matches and string.Empty when it does not, passing the shared
 * _oldVersion field to every decrypt and verify call.
 */
using System;
using System.IO;
using System.Text;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;
using Briraria.Logging;

namespace Briraria.Lock
{
    public partial class LockControl
    {
        /// <summary>
        /// Fields are read in this order: customer name, reserved items (only when version is 152
        /// or more), hardware-check flag, HDD serial, CPU serial, multi-user flag, user key, serial
        /// number, software version, special id, then lock type (only when the stored software
        /// version parses to 121 or more), and finally the signature. The reader must sit at the
        /// start of the customer-name length. Exceptions from reading, decrypting or parsing are
        /// not caught here and reach the caller.
        /// </summary>
        private string GetOfflinePoseItemsString(BinaryReader br, int version)
        {
            var strBuilder = new StringBuilder();
            #region خواندن و تولید متن قفل

            // Every field is an Int32 length prefix, read little-endian by BinaryReader, followed
            // by exactly that many bytes. Reading a length or a body out of order shifts every
            // later field to the wrong offset. ReadInt32 throws EndOfStreamException if the stream
            // ends early.
            int strLength = br.ReadInt32();
            strBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength), _oldVersion));
            // "<>" separates entries in the returned text. Verification strips every "<>", so
            // separators never reach the signed bytes.
            strBuilder.Append("<>");

            // The format version decides whether a reserved-items field exists at all. For
            // example, at version 151 nothing is read here and the next Int32 is the
            // hardware-check flag's length; at 152 this length comes first.
            if (version >= 152)
            {
                int strLength4 = br.ReadInt32();
                strBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength4), _oldVersion));
                strBuilder.Append("<>");
            }

            int strLength5 = br.ReadInt32();
            strBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength5), _oldVersion));
            strBuilder.Append("<>");

            int strLength6 = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(strLength6), _oldVersion);
            // A serial that is empty or only whitespace becomes a single no-break space, so the
            // entry keeps a non-empty value. Trim also removes U+00A0 itself. The verification
            // helper deletes every U+00A0, so for the signature the value counts as empty; it
            // deletes the same character inside any other value too.
            if (hddSerialNo.Trim().Equals(string.Empty))
                hddSerialNo = "\u00A0";
            strBuilder.Append("HDDSERIALNO=" + hddSerialNo);
            strBuilder.Append("<>");

            int strLength7 = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(strLength7), _oldVersion);
            if (cpuSerialNo.Trim().Equals(string.Empty))
                cpuSerialNo = "\u00A0";
            strBuilder.Append("CPUSERIALNO=" + cpuSerialNo);
            strBuilder.Append("<>");

            int strLength8 = br.ReadInt32();
            strBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength8), _oldVersion));
            strBuilder.Append("<>");

            int strLength9 = br.ReadInt32();
            strBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength9), _oldVersion));
            strBuilder.Append("<>");

            int strLength10 = br.ReadInt32();
            strBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength10), _oldVersion));
            strBuilder.Append("<>");

            int strLength11 = br.ReadInt32();
            // Software version is the one field that is not decrypted: its bytes are decoded
            // directly as UTF-16 big-endian text. It is kept in a local because it also decides
            // whether LOCKTYPE is present.
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(strLength11));
            strBuilder.Append("SOFTWAREVERSION=" + softwareVersion);
            strBuilder.Append("<>");
            int strLength12 = br.ReadInt32();
            strBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength12), _oldVersion));
            strBuilder.Append("<>");
            // Dots are removed and the digits parsed as one integer. "1.2.1" gives 121, so
            // LOCKTYPE is read; "1.2.0" gives 120, so it is skipped. "1.10" gives 110 and is
            // skipped even though it looks newer. Empty or non-numeric text makes Convert.ToInt32
            // throw FormatException.
            if (Convert.ToInt32(softwareVersion.Replace(".", "")) >= 121)
            {
                int strLength14 = br.ReadInt32();
                // LOCKTYPE is appended with no trailing "<>", so the text then ends on its value.
                // Without LOCKTYPE the text ends with the "<>" that follows SPECIALID.
                strBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength14), _oldVersion));
            }

            // The signature block follows the last field and uses the same Int32-length-then-bytes
            // layout. If the stream is shorter than srLen, ReadBytes returns fewer bytes instead
            // of throwing, and the signature check then fails.
            int srLen = br.ReadInt32();
            byte[] sigVal = br.ReadBytes(srLen);

            // The check covers the value-only form. The helper strips labels, separators and
            // no-break spaces, and the remainder is encoded as UTF-16 big-endian and verified
            // against sigVal. For example, "CUSTOMERNAME=A<>ISMULTIUSER=1<>" reduces to "A1".
            // Because values are joined without boundaries, only the exact concatenation the
            // signer used will verify.
            if (Crypto.RSAVerifyData(System.Text.Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_OfflinePose(strBuilder.ToString())), sigVal, _oldVersion))
                return strBuilder.ToString();

            // A failed check is logged at Error level and string.Empty is returned. That empty
            // string is the method's only rejection signal; other failures surface as exceptions.
            LogProvider.Log(string.Format("GetOfflinePoseItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
            return string.Empty;

            #endregion
        }

        /// <summary>
        /// Uses the same layout as the offline-pose reader, with five Mifare fields after the
        /// customer name: KEYA, KEYB, CARDTYPE and the two user-defined-key flags. After SPECIALID,
        /// VERSIONTYPE and VALIDTRIALTIME follow when version is 131 or more. For example, at
        /// version 140 the reserved-items field is absent but both trial fields are read.
        /// </summary>
        private string GetMifareItemsString(BinaryReader br, int version)
        {
            int newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(Briraria.LockAdaptor.ApplicationType.Mifare).Replace(".", ""));

            var strBuilder = new StringBuilder();

            #region خواندن و تولید متن قفل

            int strLength = br.ReadInt32();
            strBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength), _oldVersion));
            strBuilder.Append("<>");

            // KEYA and KEYB are decrypted like every other field and put into the returned text in
            // clear, so the result holds card keys in readable form.
            int strLength1 = br.ReadInt32();
            strBuilder.Append("KEYA=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength1), _oldVersion));
            strBuilder.Append("<>");

            int strLength2 = br.ReadInt32();
            strBuilder.Append("KEYB=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength2), _oldVersion));
            strBuilder.Append("<>");

            int strLength3 = br.ReadInt32();
            strBuilder.Append("CARDTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength3), _oldVersion));
            strBuilder.Append("<>");

            int strLength20 = br.ReadInt32();
            strBuilder.Append("ISUSERDEFINEDKEYA=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength20), _oldVersion));
            strBuilder.Append("<>");

            int strLength21 = br.ReadInt32();
            strBuilder.Append("ISUSERDEFINEDKEYB=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength21), _oldVersion));
            strBuilder.Append("<>");

            // The reserved-items field comes after the Mifare-specific fields here. Its byte
            // position therefore differs from the offline-pose layout, although it uses the same
            // 152 gate.
            if (version >= 152)
            {
                int strLength4 = br.ReadInt32();
                strBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength4), _oldVersion));
                strBuilder.Append("<>");
            }

            int strLength5 = br.ReadInt32();
            strBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength5), _oldVersion));
            strBuilder.Append("<>");

            int strLength6 = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(strLength6), _oldVersion);
            // Same placeholder rule as the other readers: a blank serial becomes one U+00A0, and
            // the helper strips it before verification.
            if (hddSerialNo.Trim().Equals(string.Empty))
                hddSerialNo = "\u00A0";
            strBuilder.Append("HDDSERIALNO=" + hddSerialNo);
            strBuilder.Append("<>");

            int strLength7 = br.ReadInt32();

            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(strLength7), _oldVersion);
            if (cpuSerialNo.Trim().Equals(string.Empty))
                cpuSerialNo = "\u00A0";

            strBuilder.Append("CPUSERIALNO=" + cpuSerialNo);
            strBuilder.Append("<>");


            int strLength8 = br.ReadInt32();
            strBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength8), _oldVersion));
            strBuilder.Append("<>");

            int strLength9 = br.ReadInt32();
            strBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength9), _oldVersion));
            strBuilder.Append("<>");

            int strLength10 = br.ReadInt32();
            strBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength10), _oldVersion));
            strBuilder.Append("<>");


            int strLength11 = br.ReadInt32();
            // Decoded without decryption, as in the other readers; this value later drives the
            // LOCKTYPE gate.
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(strLength11));
            strBuilder.Append("SOFTWAREVERSION=" + softwareVersion);
            strBuilder.Append("<>");

            int strLength12 = br.ReadInt32();
            strBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength12), _oldVersion));
            strBuilder.Append("<>");
            // Both trial fields are gated together by the format version. At 130 neither is read,
            // so the next Int32 belongs to LOCKTYPE or, if LOCKTYPE is absent, to the signature.
            if (version >= 131)
            {
                int strLength13 = br.ReadInt32();
                strBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength13), _oldVersion));
                strBuilder.Append("<>");

                int strLength14 = br.ReadInt32();
                strBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength14), _oldVersion));
                strBuilder.Append("<>");
            }
            // This strLength14 lives in a sibling block to the one inside the version-131 branch,
            // so reusing the name compiles. The gate parses the stored software version exactly as
            // in the offline-pose reader.
            if (Convert.ToInt32(softwareVersion.Replace(".", "")) >= 121)
            {
                int strLength14 = br.ReadInt32();
                strBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength14), _oldVersion));
            }
            int srLen = br.ReadInt32();
            byte[] sigVal = br.ReadBytes(srLen);

            // The Mifare text goes through its own label-stripping helper. That helper has to
            // remove KEYA, KEYB, CARDTYPE and both user-defined-key labels as well, or leftover
            // label text would join the verified bytes and the check would fail.
            if (Crypto.RSAVerifyData(System.Text.Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_Mifare(strBuilder.ToString())), sigVal, _oldVersion))
                return strBuilder.ToString();

            LogProvider.Log(string.Format("GetMifareItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
            return string.Empty;
            #endregion
        }

        /// <summary>
        /// Reads the parkometer-service record. After the customer name it reads NUMBEROFDEVICE,
        /// SERVERIP and DEVICESERIALRANGE. The remaining order and gates match the Mifare reader:
        /// reserved items at 152, the two trial fields at 131, and LOCKTYPE when the stored
        /// software version is 121 or more.
        /// </summary>
        private string GetParkometerServiceItemsString(BinaryReader br, int version)
        {
            int newVersion = Convert.ToInt32(new SoftwareVersion().GetAppVersion(Briraria.LockAdaptor.ApplicationType.ParkometerService).Replace(".", ""));

            var strBuilder = new StringBuilder();

            #region خواندن و تولید متن قفل

            int strLength = br.ReadInt32();
            strBuilder.Append("CUSTOMERNAME=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength), _oldVersion));
            strBuilder.Append("<>");

            // The device count, server address and serial range are kept as decrypted strings;
            // nothing here parses or range-checks them.
            int strLength1 = br.ReadInt32();
            strBuilder.Append("NUMBEROFDEVICE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength1), _oldVersion));
            strBuilder.Append("<>");

            int strLength2 = br.ReadInt32();
            strBuilder.Append("SERVERIP=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength2), _oldVersion));
            strBuilder.Append("<>");

            int strLength3 = br.ReadInt32();
            strBuilder.Append("DEVICESERIALRANGE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength3), _oldVersion));
            strBuilder.Append("<>");

            // The reserved-items field sits after the three service fields here, under the same
            // version-152 gate.
            if (version >= 152)
            {
                int strLength4 = br.ReadInt32();
                strBuilder.Append("RESERVEDITEMSBYTE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength4), _oldVersion));
                strBuilder.Append("<>");
            }

            int strLength5 = br.ReadInt32();
            strBuilder.Append("ISBASEDONHARDWAREINFOCHECK=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength5), _oldVersion));
            strBuilder.Append("<>");

            // A blank HDD serial becomes the U+00A0 placeholder, as in the other readers.
            int strLength6 = br.ReadInt32();
            string hddSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(strLength6), _oldVersion);
            if (hddSerialNo.Trim().Equals(string.Empty))
                hddSerialNo = "\u00A0";
            strBuilder.Append("HDDSERIALNO=" + hddSerialNo);
            strBuilder.Append("<>");

            int strLength7 = br.ReadInt32();
            string cpuSerialNo = Crypto.RijendaelDecrypt(br.ReadBytes(strLength7), _oldVersion);
            if (cpuSerialNo.Trim().Equals(string.Empty))
                cpuSerialNo = "\u00A0";
            strBuilder.Append("CPUSERIALNO=" + cpuSerialNo);
            strBuilder.Append("<>");

            int strLength8 = br.ReadInt32();
            strBuilder.Append("ISMULTIUSER=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength8), _oldVersion));
            strBuilder.Append("<>");

            int strLength9 = br.ReadInt32();
            strBuilder.Append("USERKEY=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength9), _oldVersion));
            strBuilder.Append("<>");

            int strLength10 = br.ReadInt32();
            strBuilder.Append("SERIALNUMBER=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength10), _oldVersion));
            strBuilder.Append("<>");

            int strLength11 = br.ReadInt32();
            string softwareVersion = Encoding.BigEndianUnicode.GetString(br.ReadBytes(strLength11));
            strBuilder.Append("SOFTWAREVERSION=" + softwareVersion);
            strBuilder.Append("<>");

            int strLength12 = br.ReadInt32();
            strBuilder.Append("SPECIALID=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength12), _oldVersion));
            strBuilder.Append("<>");
            // Format version 131 or more adds VERSIONTYPE and VALIDTRIALTIME, each followed by a
            // separator.
            if (version >= 131)
            {
                int strLength13 = br.ReadInt32();
                strBuilder.Append("VERSIONTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength13), _oldVersion));
                strBuilder.Append("<>");

                int strLength14 = br.ReadInt32();
                strBuilder.Append("VALIDTRIALTIME=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength14), _oldVersion));
                strBuilder.Append("<>");
            }
            // Same software-version gate as above, so "1.2.1" (121) includes LOCKTYPE and "1.2.0"
            // (120) does not.
            if (Convert.ToInt32(softwareVersion.Replace(".", "")) >= 121)
            {
                int strLength14 = br.ReadInt32();
                strBuilder.Append("LOCKTYPE=" + Crypto.RijendaelDecrypt(br.ReadBytes(strLength14), _oldVersion));
            }
            int srLen = br.ReadInt32();
            byte[] sigVal = br.ReadBytes(srLen);

            // The value-only form comes from the parkometer-service helper, which must remove
            // NUMBEROFDEVICE, SERVERIP and DEVICESERIALRANGE as well as the common labels.
            if (Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(DeleteExteraWorldItemsToMatchWithSignedValue_ParkometerService(strBuilder.ToString())), sigVal, _oldVersion))
                return strBuilder.ToString();

            // On a signature mismatch the reader logs an Error entry and returns string.Empty, the
            // same failure path as the other two readers.
            LogProvider.Log(string.Format("GetWinServiceItemsString Error \r\n {0}", "اطلاعات فایل قفل تغییر یافته است"), LogLevel.Error);
            return string.Empty;

            #endregion
        }

        /// <summary>
        /// Reduces a WinService record's text to its bare values for signature checking.
        /// String.Replace is ordinal and case-sensitive and removes every occurrence anywhere,
        /// including inside values. A value that contains "&lt;&gt;", a no-break space or one of
        /// these labels loses that text before verification. Null input throws, and empty input
        /// returns empty.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_WinService(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HARDWARETYPE=", "")
                    .Replace("NUMBEROFCLOCK=", "")
                    .Replace("HASDBOUTPUT=", "")
                    .Replace("HASWINKARTOUTPUT=", "")
                    .Replace("HASMONITORING=", "")
                    .Replace("NUMBEROFCLERK=", "")

                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("HASTHIRDPARTYOUTPUT=", "")
                    .Replace("LOCKTYPE=", "");
        }

        /// <summary>
        /// Reduces a parkometer record's text to its values by removing the common labels plus the
        /// module-type, key-set-generator, customer-code and city-code labels. The order of calls
        /// only matters where one label contains another; a longer label holding a shorter one
        /// would need to be removed first.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Parkometer(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("PARKOMETERMODULETYPE=", "")
                    .Replace("HASKEYSETGENERATOR=", "")
                    .Replace("CUSTOMERCODE=", "")
                    .Replace("CITYCODE=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Reduces a restaurant record's text to its values by removing the kiosk, reserve,
        /// accounting, auto-save, winkart, person and clock-name labels on top of the common set.
        /// Any label left in the text would join the bytes passed to RSAVerifyData and make the
        /// check fail.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Restaurant(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HASKIOSK=", "")
                    .Replace("HASRESERVE=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("HASACCOUNTING=", "")
                    .Replace("AUTOSAVEFOODORDESER=", "")
                    .Replace("WORKWITHWINKART=", "")
                    .Replace("ADDRESTURANTPERSON=", "")
                    .Replace("NAMESENTTOCLOCK=", "")


                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Reduces a WinkartNew record's text to its values and has the longest label list. Similar
        /// labels such as "NUMBEROFPERSON=", "NUMOFPERSON=" and "PERSONELNUMLIMITATIONSYSTEM=" do
        /// not contain one another, so removing one never cuts into another. A new label added to
        /// this record type must also be added here.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_WinkartNew(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HASWINKARTPRO=", "")
                    .Replace("NUMBEROFCLERK=", "")
                    .Replace("HASCAMERA=", "")
                    .Replace("WORKWITHSQLSERVER=", "")
                    .Replace("HASMULTIDB=", "")
                    .Replace("NUMBEROFPERSON=", "")
                    .Replace("HASCALCSERVICE=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("SUPPORTENDTIMEFORCALCSERVICE=", "")
                    .Replace("HASFACECLOCK=", "")
                    .Replace("REPGENTYPE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("HASNEWSHIFTKAR=", "")
                    .Replace("PACKAGENAME=", "")
                    .Replace("NUMOFPERSON=", "")
                    .Replace("HASWEBKARTPLUS=", "")
                    .Replace("NUMBEROFUSERSWEBKARTPLUS=", "")
                    .Replace("YEARLYUSAGEPERMISSION=", "")
                    .Replace("PERSONELNUMLIMITATIONSYSTEM=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Reduces a parking record's text to its values by removing the clerk-count,
        /// winkart-output, plate-recognition, cargo and cloud-parking labels plus the common set.
        /// Label spellings must match the writer's exactly, because Replace does exact ordinal
        /// matching.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Parking(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("NUMBEROFCLERK=", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HASWINKARTOUTPUT=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("PLATERECOGNATIONMODULETYPE=", "")
                    .Replace("HASCARGOTRANSPORTATION=", "")
                    .Replace("CLOUDPARKINGPERMISSION=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Reduces a transport-management record's text to its values. It removes the same label
        /// set as the ClockTools helper: the common labels plus clerk count, version type and trial
        /// time.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_TransportManagement(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("NUMBEROFCLERK=", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        private string DeleteExteraWorldItemsToMatchWithSignedValue_OfflinePose(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Removes the same labels as the offline-pose helper, so a Bioka record with the same
        /// fields reduces to the same value string.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Bioka(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Offline-pose label set plus the two selection-option labels. Those labels differ only in
        /// their final digit, and neither contains the other.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_PublicSystems(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HASSELECTIONOPTION1=", "")
                    .Replace("HASSELECTIONOPTION2=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Common labels plus clerk count, version type and trial time. This is the same set as the
        /// transport-management helper.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_ClockTools(string str)
        {
            return str.Replace("<>", "")
                .Replace("\u00A0", "")
                .Replace("NUMBEROFCLERK=", "")
                .Replace("CUSTOMERNAME=", "")
                .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                .Replace("HDDSERIALNO=", "")
                .Replace("CPUSERIALNO=", "")
                .Replace("RESERVEDITEMSBYTE=", "")
                .Replace("ISMULTIUSER=", "")
                .Replace("USERKEY=", "")
                .Replace("SERIALNUMBER=", "")
                .Replace("SOFTWAREVERSION=", "")
                .Replace("SPECIALID=", "")
                .Replace("VERSIONTYPE=", "")
                .Replace("VALIDTRIALTIME=", "")
                .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Common labels plus clock count, version type and trial time. This is the same set as the
        /// access-control helper.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_FaceManagement(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("NUMBEROFCLOCK=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Same label set as the face-management helper, so identical field layouts yield identical
        /// value strings.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_AccessControl(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("NUMBEROFCLOCK=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Common labels plus version type and trial time, with no application-specific fields. The
        /// STP helper removes the same set.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_WinPay(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Same label set as the WinPay helper.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_STP(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "");
        }
        /// <summary>
        /// Common labels plus the version, trial, face-detection-support and report-generator-type
        /// labels. The Guard helper removes the same set.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Wintas(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HASFACEDETECTIONSUPPORT=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "")
                    .Replace("REPGENTYPE=", "");
        }
        /// <summary>
        /// Same labels as the Wintas helper, including "REPGENTYPE=" as the last replacement.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Guard(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("HASFACEDETECTIONSUPPORT=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("LOCKTYPE=", "")
                    .Replace("REPGENTYPE=", "");
        }
        /// <summary>
        /// Common labels plus clerk count, person count, service-instance count, version type,
        /// trial time and the update-date label. A record whose text includes "VALIDUPDATEDATE="
        /// needs this helper, because the others leave that label in place.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_ETSEmployee(string str)
        {
            return str.Replace("<>", "")
                    .Replace("\u00A0", "")
                    .Replace("CUSTOMERNAME=", "")
                    .Replace("NUMBEROFCLERK=", "")
                    .Replace("NUMBEROFPERSON=", "")
                    .Replace("ISBASEDONHARDWAREINFOCHECK=", "")
                    .Replace("HDDSERIALNO=", "")
                    .Replace("CPUSERIALNO=", "")
                    .Replace("ISMULTIUSER=", "")
                    .Replace("USERKEY=", "")
                    .Replace("SERIALNUMBER=", "")
                    .Replace("SOFTWAREVERSION=", "")
                    .Replace("SPECIALID=", "")
                    .Replace("VERSIONTYPE=", "")
                    .Replace("NUMBEROFSERVICEINSTANCE=", "")
                    .Replace("RESERVEDITEMSBYTE=", "")
                    .Replace("VALIDTRIALTIME=", "")
                    .Replace("VALIDUPDATEDATE=", "")
                    .Replace("LOCKTYPE=", "");
        }
    }
}
