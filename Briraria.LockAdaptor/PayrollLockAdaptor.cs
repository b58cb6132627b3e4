/*
 * Parses payroll licence limits (package code, staff count, user count) out of lock data that the
 * base LockAdaptor receives. Each constructor hands its input to the base constructor and then
 * passes the inherited dictionary to SetPayrollLockAdaptorProperties. That method reads the
 * "RESERVEDITEMSBYTE" entry, splits it on '^', and sets the properties and PackageName.
 * GetPackageName must run only after PackageCode is assigned.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// LockAdaptor nesnesinden devralınmış Payroll LockData ya karşılık gelen nesne
    /// </summary>
    public class PayrollLockAdaptor : LockAdaptor
    {
        #region Properties

        /// <summary>
        /// Paket kodu
        /// </summary>
        public int PackageCode { get; private set; }
        /// <summary>
        /// Personel sayısı
        /// </summary>
        public int PersonelNumber { get; private set; }
        /// <summary>
        /// Kullanıcı sayısı
        /// </summary>
        public int UserNumber { get; private set; }
        #endregion
        #region Methods
        /// <summary>
        /// Adds nothing to the base lock data string and returns it unchanged.
        /// </summary>
        protected override string CreateLockData()
        {
            return base.CreateLockData();
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Payroll nesnesini oluşturur
        /// </summary>
        /// <param name="listLockData"></param>
        #endregion

        public PayrollLockAdaptor(IList<string> listLockData):base(listLockData)
        {
            // Runs after the base constructor, so it reads the dictionary the base class holds.
            SetPayrollLockAdaptorProperties(dictionary);
        }
        /// <summary>
        /// LockAdaptor nesnesini oluşturur
        /// </summary>
        /// <param name="lockData"></param>
        public PayrollLockAdaptor(string lockData):base(lockData)
        {
            SetPayrollLockAdaptorProperties(dictionary);

        }

        /// <summary>
        /// A missing, empty or "0" entry gives the defaults: package 0, 25 staff, 1 user.
        /// </summary>
        private void SetPayrollLockAdaptorProperties(Dictionary<string,string> dictionary)
        {
            string reservedItemsByte = string.Empty;

            try
            {
                // When the key is missing, TryGetValue sets reservedItemsByte to null, so the
                // check below sends it to the default branch.
                dictionary.TryGetValue("RESERVEDITEMSBYTE", out reservedItemsByte);

                if (reservedItemsByte != null && reservedItemsByte != "0" && !string.IsNullOrEmpty(reservedItemsByte))
                {
                    // ReservedItemsLen holds the character count; the UTF-16 byte array below is
                    // twice as long.
                    this.ReservedItemsLen = reservedItemsByte.Length;
                    this.ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(reservedItemsByte);

                    // Decoding the bytes with the same big-endian UTF-16 encoding gives back the
                    // original text.
                    string strReservedItemsByte = Encoding.BigEndianUnicode.GetString(this.ReservedItemsByte);
                    string[] listReservedItemsByte = strReservedItemsByte.Split('^');

                    if (listReservedItemsByte.Length > 1)
                    {
                        // The stored code is one-based. For example, "3^50^2" gives PackageCode 2
                        // and "PR-M2", with 50 staff and 2 users.
                        PackageCode = int.Parse(listReservedItemsByte[0].ToString()) - 1;
                        PackageName = GetPackageName();
                        PersonelNumber = int.Parse(listReservedItemsByte[1].ToString());
                        UserNumber = int.Parse(listReservedItemsByte[2].ToString());
                    }
                }
                else
                {
                    this.ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(string.Empty);
                    PackageCode = 0;
                    PersonelNumber = 25;
                    UserNumber = 1;
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetPackageName()
        {
            string packageName = string.Empty;

            // Codes 0 to 4 map to a package name; any other code leaves it as an empty string.
            switch (PackageCode)
            {
                case 0:
                    packageName = "PR-M0";
                    break;
                case 1:
                    packageName = "PR-M1";
                    break;
                case 2:
                    packageName = "PR-M2";
                    break;
                case 3:
                    packageName = "PR-M3";
                    break;
                case 4:
                    packageName = "PR-M4";
                    break;
                default:
                    break;

            }

            return packageName;
        }
    }
}
