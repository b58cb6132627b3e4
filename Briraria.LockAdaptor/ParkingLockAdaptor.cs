/*
 * Holds parking permissions: clerk count, a WinKart output flag, traffic count, cargo flag, plate
 * recognition module and cloud permission. The first two come from their own keys in the inherited
 * dictionary. The other four come from the comma-separated reserved items text, with fixed
 * defaults when that text is absent or unreadable. The clerk count also sets
 * MaxApplicationInstanceCount, and CreateLockData writes all six as "<>KEY=value" pairs after the
 * base text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    public class ParkingLockAdaptor : LockAdaptor
    {
        /// <summary>
        /// None is -1 and marks a missing or unknown module; only "0" and "1" map to the other
        /// members.
        /// </summary>
        public enum PlateRecognationModuleType
        {
            None = -1,
            Khodregar = 0,
            Shahab = 1,
        }
        public bool HasWinKartOutput { get; private set; }
        public int NumberOfTrafic { get; private set; }
        public int NumberOfClerk { get; private set; }
        public bool HasCargoTransportation { get; private set; }
        public PlateRecognationModuleType ModuleType{ get; private set; }
        public bool HasCloudParkingPermission { get; private set; }
        
        protected override string CreateLockData()
        {
              return base.CreateLockData() + string.Format("<>HASWINKARTOUTPUT={0}<>NUMBEROFCLERK={1}<>NUMBEROFTRAFIC={2}<>HASCARGOTRANSPORTATION={3}<>PLATERECOGNATIONMODULETYPE={4}<>CLOUDPARKINGPERMISSION={5}",
                                                           HasWinKartOutput.ToString(), NumberOfClerk.ToString(), NumberOfTrafic.ToString(), HasCargoTransportation.ToString(), ModuleType.ToString(), HasCloudParkingPermission.ToString());
        }

        public ParkingLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetParkingLockAdaptorProperties(dictionary);
        }

        public ParkingLockAdaptor(string lockData)
            : base(lockData)
        {
            SetParkingLockAdaptorProperties(dictionary);
        }

        private void SetParkingLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            dictionary.TryGetValue("HASWINKARTOUTPUT", out Value);
            // The empty check keeps Convert.ToBoolean from throwing on ""; null or empty gives
            // false, while other non-boolean text still throws.
            HasWinKartOutput = !string.IsNullOrEmpty(Value) && Convert.ToBoolean(Value);

            // One clerk is the default when the key is missing or empty; a non-numeric value
            // throws out of the constructor.
            NumberOfClerk = 1;
            dictionary.TryGetValue("NUMBEROFCLERK", out Value);
            if (Value != null && !string.IsNullOrEmpty(Value))
            {
                NumberOfClerk = Convert.ToInt32(Value);
            }

            dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
            // There is no "0" test here, so "0" splits into a one-item list and the four fields
            // keep their defaults: 0, false, the zero-valued Khodregar and false.
            if (Value != null && !string.IsNullOrEmpty(Value))
            {
                ReservedItemsLen = Value.Length;
                ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(Value);

                try
                {
                    var retrievedItems = Encoding.BigEndianUnicode.GetString(ReservedItemsByte).Split(new char[] { ',' });
                    // Expected order is traffic,cargo,module,cloud: "12,true,1,false" gives 12,
                    // true, Shahab, false. With "12,true,1" the missing fourth item throws and the
                    // inner catch sets cloud to false. With only two items, reading index 2 throws
                    // and the outer catch replaces all four with defaults.
                    if (retrievedItems != null && retrievedItems.Length > 1)
                    {
                        NumberOfTrafic = int.Parse(retrievedItems[0]);
                        HasCargoTransportation = Convert.ToBoolean(retrievedItems[1]);
                        ModuleType = GetPlateRecognationModuleType(retrievedItems[2]);
                        try
                        {
                            HasCloudParkingPermission = Convert.ToBoolean(retrievedItems[3]);
                        }
                        catch
                        {
                            HasCloudParkingPermission = false;
                        }
                    }
                }
                catch
                {
                    // 99999 is the traffic value used whenever the reserved text is missing or
                    // cannot be parsed.
                    NumberOfTrafic = 99999;
                    HasCargoTransportation = false;
                    ModuleType = PlateRecognationModuleType.None;
                    HasCloudParkingPermission = false;
                }
            }
            else
            {
                ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes("99999");
                NumberOfTrafic = 99999;
                HasCargoTransportation = false;
                ModuleType = PlateRecognationModuleType.None;
                HasCloudParkingPermission = false;
            }

            // Set last so it takes the parsed clerk count, or 1 by default.
            MaxApplicationInstanceCount = NumberOfClerk;
        }

        private PlateRecognationModuleType GetPlateRecognationModuleType(string moduleType)
        {
            if (moduleType.Equals("0"))
                return PlateRecognationModuleType.Khodregar;
            if (moduleType.Equals("1"))
                return PlateRecognationModuleType.Shahab;
            return PlateRecognationModuleType.None;
        }
    }

}
