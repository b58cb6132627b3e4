/*
 * Turns a lock or licence record into typed members: the constructors split the text into
 * KEY=value items and fill dictionary, then SetLockAdaptorProperties converts each common key with
 * GetValue, GetBool, GetInt or GetEnum, falling back to null, false, 0 or the enum's zero member.
 * Product subclasses read dictionary in their own constructors after this one returns, and
 * LockData writes a subset of the members back in the same format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Base of every product adaptor: parses lock text "KEY=value&lt;&gt;KEY=value" into
    /// dictionary and sets the members every lock and licence record carries.
    /// </summary>
    public abstract class LockAdaptor
    {
        /// <summary>
        /// Keys are trimmed and upper-cased, values kept as written; a repeated key keeps its last
        /// value.
        /// </summary>
        protected Dictionary<string, string> dictionary = new Dictionary<string, string>();

        public ApplicationType ApplicationType { get; set; }
        public string CustomerName { get; protected set; }
        public string SerialNumber { get; private set; }
        public string Userkey { get; private set; }
        public string HDDSerialNo { get; private set; } = string.Empty;
        public string CpuSerialNo { get; private set; } = string.Empty;
        public bool IsBasedOnHardwareInfoCheck { get; private set; }
        public LockType LockType { get; private set; }
        public VersionType VersionType { get; private set; }
        public int ValidTrialTime { get; private set; }
        public DateTime ValidUpdateDate { get; private set; }
        public int ValidActiveTime { get; private set; }
        public bool IsAmani { get; private set; }
        public string FileSerial { get; private set; }
        public string ComputerId { get; private set; }
        public string ProductId { get; private set; }
        public bool DoNotCheckComputerId { get; protected set; }
        public int MaxApplicationInstanceCount { get; protected set; }
        public int MaxETSServiceInstanceCount_Employee { get; protected set; }
        public int MaxETSServiceInstanceCount_TimeAttendance { get; protected set; }
        public byte[] ReservedItemsByte { get; protected set; }
        public int ReservedItemsLen { get; protected set; }
        public string PackageName { get; protected set; }
        public int NumOfPerson { get; protected set; }
        public bool YearlyUsagePermission { get; protected set; }
        public int PackageDaysRemain { get; protected set; }
        public List<string> ClockSerialList { get; protected set; }

        /// <summary>
        /// Rebuilt from the members on every read, so it carries only the keys CreateLockData
        /// writes, not the text that was parsed.
        /// </summary>
        public string LockData
        {
            get { return CreateLockData(); }
        }

        /// <summary>
        /// Splits on "&lt;&gt;" and drops empty pieces; null text gives no items, so every member
        /// takes its fallback.
        /// </summary>
        protected LockAdaptor(string lockData)
            : this((lockData ?? string.Empty).Split(new[] { "<>" }, StringSplitOptions.RemoveEmptyEntries))
        {
        }

        protected LockAdaptor(IList<string> listLockData)
        {
            foreach (string item in listLockData ?? new List<string>())
            {
                // Items with no '=' or with '=' in first place are skipped; " serialnumber = 12"
                // gives key SERIALNUMBER and value " 12".
                int index = item.IndexOf('=');
                if (index > 0)
                    dictionary[item.Substring(0, index).Trim().ToUpper()] = item.Substring(index + 1);
            }
            // Runs inside the base constructor, before any subclass constructor body, so subclass
            // setters see these members already set and may overwrite the protected ones.
            SetLockAdaptorProperties();
        }

        private void SetLockAdaptorProperties()
        {
            ApplicationType = GetEnum<ApplicationType>("APPLICATIONTYPE");
            CustomerName = GetValue("CUSTOMERNAME");
            SerialNumber = GetValue("SERIALNUMBER");
            Userkey = GetValue("USERKEY");
            HDDSerialNo = GetValue("HDDSERIALNO") ?? string.Empty;
            CpuSerialNo = GetValue("CPUSERIALNO") ?? string.Empty;
            IsBasedOnHardwareInfoCheck = GetBool("ISBASEDONHARDWAREINFOCHECK");
            LockType = GetEnum<LockType>("LOCKTYPE");
            VersionType = GetEnum<VersionType>("VERSIONTYPE");
            ValidTrialTime = GetInt("VALIDTRIALTIME");
            DateTime validUpdateDate;
            // Read with the invariant culture; a missing or unreadable date gives
            // DateTime.MinValue.
            ValidUpdateDate = DateTime.TryParse(GetValue("VALIDUPDATEDATE"), CultureInfo.InvariantCulture, DateTimeStyles.None, out validUpdateDate)
                ? validUpdateDate : DateTime.MinValue;
            ValidActiveTime = GetInt("VALIDACTIVETIME");
            IsAmani = GetBool("ISAMANI");
            FileSerial = GetValue("FILESERIAL");
            ComputerId = GetValue("COMPUTERID");
            ProductId = GetValue("PRODUCTID");
            // Null, empty and "0" count as no reserved data; a product adaptor may read the string further.
            string reservedItems = GetValue("RESERVEDITEMSBYTE");
            if (!string.IsNullOrEmpty(reservedItems) && reservedItems != "0")
            {
                // Len counts characters; the bytes are twice as many, two per UTF-16 code unit, so
                // "AB" gives 2 and four bytes.
                ReservedItemsLen = reservedItems.Length;
                ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(reservedItems);
            }
        }

        protected virtual string CreateLockData()
        {
            // Enums go out as numbers and the bool as True or False, which GetEnum and GetBool
            // read back; null strings are written as empty values.
            return string.Format("CUSTOMERNAME={0}<>SERIALNUMBER={1}<>USERKEY={2}<>HDDSERIALNO={3}<>CPUSERIALNO={4}" +
                                 "<>ISBASEDONHARDWAREINFOCHECK={5}<>LOCKTYPE={6}<>VERSIONTYPE={7}<>VALIDTRIALTIME={8}" +
                                 "<>APPLICATIONTYPE={9}<>RESERVEDITEMSBYTE={10}",
                                 CustomerName, SerialNumber, Userkey, HDDSerialNo, CpuSerialNo, IsBasedOnHardwareInfoCheck,
                                 (int)LockType, (int)VersionType, ValidTrialTime, (int)ApplicationType,
                                 ReservedItemsByte == null ? string.Empty : Encoding.BigEndianUnicode.GetString(ReservedItemsByte));
        }

        protected List<string> InitalizingClockSerialList()
        {
            return new List<string>();
        }

        /// <summary>
        /// Keeps the clock serials of a '$'-separated list, for example "A1$B2$" gives A1 and B2.
        /// </summary>
        protected void SetValidClockList(string serials)
        {
            // Blank pieces left after trimming are dropped too: "A1$ $B2" gives A1 and B2.
            ClockSerialList = serials.Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries)
                                     .Select(serial => serial.Trim()).Where(serial => serial.Length > 0).ToList();
        }

        protected string ReverseArray(string text)
        {
            // Reverses UTF-16 code units, so "abc" gives "cba".
            var charArray = text.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        private string GetValue(string key)
        {
            string value;
            // The raw value, untrimmed, or null for a missing key.
            return dictionary.TryGetValue(key, out value) ? value : null;
        }

        private bool GetBool(string key)
        {
            bool value;
            // Only text that parses as true gives true; absent or other text gives false.
            return bool.TryParse(GetValue(key), out value) && value;
        }

        private int GetInt(string key)
        {
            int value;
            // 0 for a missing key or text that is not a whole int, such as "2.5".
            return int.TryParse(GetValue(key), out value) ? value : 0;
        }

        private T GetEnum<T>(string key) where T : struct
        {
            T value;
            // Case-insensitive, and numeric text parses too: "3" and "licensed" both give
            // VersionType.Licensed; anything else gives the zero value.
            return Enum.TryParse(GetValue(key), true, out value) ? value : default(T);
        }
    }
}
