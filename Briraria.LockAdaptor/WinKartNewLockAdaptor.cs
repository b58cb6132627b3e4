/*
 * Turns this product's license key/value pairs, already split by the base class into `dictionary`,
 * into typed feature flags and counts. It then decodes a caret-separated reserved block that can
 * add or remove features, and can serialize part of the state back through CreateLockData. The
 * reserved block may be stored reversed, and it carries a Persian-calendar contract date. While
 * that date is in the future, later items can switch on extra features; once it has passed, those
 * items are cleared, and the rewritten list is stored reversed in ReservedItemsByte.
 * MaxApplicationInstanceCount is derived last, from the final web-request flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Globalization;
using System.Security.Permissions;

namespace Briraria.LockAdaptor
{
  public class WinKartNewLockAdaptor : LockAdaptor
  {
    public int NumberOfClerk { get; private set; }
    public bool HasCamera { get; private set; }
    public bool HasMultiDB { get; private set; }
    public bool WorkWithSqlServer { get; private set; }
    public bool HasWinkartPro { get; private set; }
    public int NumberOfPerson { get; private set; }
    public bool HasCalcService { get; private set; }
    public string SupportEndTimeForCalcService { get; private set; }
    public bool HasFaceClock { get; private set; }
    public bool HasNewShiftkar { get; private set; }
    public bool HasWebkartPlus { get; private set; }
    public int NumberOfUsersWebkartPlus { get; private set; }
    public bool HasClockToolsPermission { get; private set; }
    public PersonelNumLimitationSystem PersonelNumLimitationSystem { get; private set; }
    public RepGen RepGenType { get; private set; }
    public RepGen RepGenTypeOrdered { get; private set; }
    public bool HasWebRequest { get; private set; }
    public string BackerContractDateStr { get; private set; }
    public bool HasWebRequestDesktop { get; private set; }
    public bool HasWebRequestMobile { get; private set; }
    public bool HasMorkhasiMamooriat { get; private set; }
    public bool HasActiveDirectoryLogin { get; private set; }
    public int GeoFenceCount { get; private set; }
    public bool HasWinServiceWithDefaultFeatures { get; private set; }
    private static bool addedOneForWebCard;
    protected override string CreateLockData()
    {
      // Appends fourteen "<>KEY=value" pairs to the base string, with RepGenType written as its
      // Int16 number and PersonelNumLimitationSystem as its int value. Values decoded from the
      // reserved block, such as HasWebRequest or GeoFenceCount, are not written here.
      return base.CreateLockData() + string.Format("<>NUMBEROFCLERK={0}<>HASCAMERA={1}<>HASMULTIDB={2}<>WORKWITHSQLSERVER" + 
                   "={3}<>HASWINKARTPRO={4}<>NUMBEROFPERSON={5}<>HASCALCSERVICE={6}<>SUPPORTENDTIMEFORCALCSERVICE={7}<>HASFACECLOCK" + 
                   "={8}<>REPGENTYPE={9}<>HASNEWSHIFTKAR={10}<>PERSONELNUMLIMITATIONSYSTEM={11}<>HASWEBKARTPLUS={12}<>NUMBEROFUSE" + 
                   "RSWEBKARTPLUS={13}", NumberOfClerk, HasCamera, HasMultiDB, WorkWithSqlServer, HasWinkartPro, NumberOfPerson, 
                   HasCalcService, SupportEndTimeForCalcService, HasFaceClock, Convert.ToString(Convert.ToInt16(RepGenType)), 
                   HasNewShiftkar.ToString(), Convert.ToString((int)PersonelNumLimitationSystem), HasWebkartPlus.ToString(), 
                   NumberOfUsersWebkartPlus.ToString());
    }
    public WinKartNewLockAdaptor(IList<string> listLockData)
      : base(listLockData)
    {
      // The base constructor runs first and fills `dictionary`, so the properties below can only
      // be set after it.
      SetWinKartNewLockAdaptorProperties(dictionary);
    }
    public WinKartNewLockAdaptor(string lockData)
      : base(lockData)
    {
      SetWinKartNewLockAdaptorProperties(dictionary);
    }

    private void SetWinKartNewLockAdaptorProperties(Dictionary<string, string> dictionary)
    {
      // TryGetValue leaves propertyValue null for a missing key, and Convert.ToInt32 and
      // Convert.ToBoolean turn null into 0 and false. An empty string would throw instead, so
      // these first fields are unguarded only against missing keys.
      string propertyValue = string.Empty;
      dictionary.TryGetValue("NUMBEROFCLERK", out propertyValue);
      NumberOfClerk = Convert.ToInt32(propertyValue);
      dictionary.TryGetValue("HASCAMERA", out propertyValue);
      HasCamera = Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("HASMULTIDB", out propertyValue);
      HasMultiDB = Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("WORKWITHSQLSERVER", out propertyValue);
      WorkWithSqlServer = Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("HASWINKARTPRO", out propertyValue);
      // Unlike the other flags, HasWinkartPro defaults to true when the key is missing or empty.
      HasWinkartPro = String.IsNullOrEmpty(propertyValue) || Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("NUMBEROFPERSON", out propertyValue);
      NumberOfPerson = Convert.ToInt32(propertyValue);
      dictionary.TryGetValue("HASCALCSERVICE", out propertyValue);
      HasCalcService = !String.IsNullOrEmpty(propertyValue) && Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("SUPPORTENDTIMEFORCALCSERVICE", out propertyValue);
      SupportEndTimeForCalcService = (String.IsNullOrEmpty(propertyValue)) ? String.Empty : propertyValue;
      dictionary.TryGetValue("HASFACECLOCK", out propertyValue);
      HasFaceClock = !String.IsNullOrEmpty(propertyValue) && Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("REPGENTYPE", out propertyValue);
      // The number is parsed as Int16 and cast to RepGen, so a missing or empty value gives enum
      // value 0.
      RepGenType = (RepGen)(!String.IsNullOrEmpty(propertyValue) ? Convert.ToInt16(propertyValue) : 0);
      dictionary.TryGetValue("HASNEWSHIFTKAR", out propertyValue);
      HasNewShiftkar = !String.IsNullOrEmpty(propertyValue) && Convert.ToBoolean(propertyValue);
      // These package fields are base-class members, filled from this product's dictionary.
      dictionary.TryGetValue("PACKAGENAME", out propertyValue);
      PackageName = propertyValue;
      dictionary.TryGetValue("NUMOFPERSON", out propertyValue);
      NumOfPerson = (String.IsNullOrEmpty(propertyValue)) ? 0 : Convert.ToInt32(propertyValue);
      dictionary.TryGetValue("YEARLYUSAGEPERMISSION", out propertyValue);
      YearlyUsagePermission = !String.IsNullOrEmpty(propertyValue) && Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("PACKAGEDAYSREMAIN", out propertyValue);
      PackageDaysRemain = (String.IsNullOrEmpty(propertyValue)) ? 0 : Convert.ToInt32(propertyValue);
      dictionary.TryGetValue("PERSONELNUMLIMITATIONSYSTEM", out propertyValue);
      PersonelNumLimitationSystem = (PersonelNumLimitationSystem)((String.IsNullOrEmpty(propertyValue)) ? 
                                                                   0 : Convert.ToInt32(propertyValue));
      dictionary.TryGetValue("HASWEBKARTPLUS", out propertyValue);
      HasWebkartPlus = !String.IsNullOrEmpty(propertyValue) && Convert.ToBoolean(propertyValue);
      dictionary.TryGetValue("NUMBEROFUSERSWEBKARTPLUS", out propertyValue);
      NumberOfUsersWebkartPlus = (String.IsNullOrEmpty(propertyValue)) ? 0 : Convert.ToInt32(propertyValue);
      dictionary.TryGetValue("RESERVEDITEMSBYTE", out propertyValue);
      if (propertyValue != null && !String.IsNullOrEmpty(propertyValue))
      {
        // The length is taken from the raw value, before the "^False" normalization below can
        // shorten it.
        ReservedItemsLen = propertyValue.Length;
        if (propertyValue.Trim().Equals("^False"))
        {
          propertyValue = "False";
        }
        ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(propertyValue);

        try
        {
          string itemsValue = Encoding.BigEndianUnicode.GetString(ReservedItemsByte);
          // A block that contains the reversed spellings of the boolean words, in any case, is
          // un-reversed as a whole before splitting, so both stored orientations parse the same
          // way.
          if (itemsValue.ToLower().Contains("eslaf") || itemsValue.ToLower().Contains("eurt"))
          {
            itemsValue = ReverseArray(itemsValue);
          }

          string[] items = itemsValue.Split('^');
          // A clock serial list is recognized only in the first item, only if it contains '$', and
          // only when there is at least one caret.
          if (items.Length - 1 > 0 && items[0].Contains("$"))
          {
            SetValidClockList(items[0]);
          }

          if (items != null)
          {
            // A two-item block carries just the computer-id flag. Longer blocks use fixed
            // positions 1–5 and 7–9, and index 6 is not read. A block with no caret fails at
            // items[1] and ends in the catch.
            if (items.Length == 2)
            {
              DoNotCheckComputerId = Convert.ToBoolean(items[1]);
            }
            else
            {
              HasWebRequest = Convert.ToBoolean(items[1]);
              HasWebRequestDesktop = Convert.ToBoolean(items[2]);
              HasWebRequestMobile = Convert.ToBoolean(items[3]);
              HasActiveDirectoryLogin = Convert.ToBoolean(items[4]);
              HasMorkhasiMamooriat = Convert.ToBoolean(items[5]);
              RepGenTypeOrdered = Convert.ToBoolean(items[7])?RepGen.Repgen:RepGen.Uknown;
              GeoFenceCount = Convert.ToInt32(items[8]);
              DoNotCheckComputerId = Convert.ToBoolean(items[9]);

              if (items.Length > 9)
              {
                // Characters 0–3, 5–6 and 8–9 of items[10] give the Persian year, month and day,
                // so the separators at positions 4 and 7 are skipped.
                int num1 = int.Parse(items[10].Trim().Substring(0, 4));
                int num2 = int.Parse(items[10].Trim().Substring(5, 2));
                int num3 = int.Parse(items[10].Trim().Substring(8, 2));
                // The date is converted to a Gregorian DateTime at 23:59, so the contract still
                // counts on its last day until one minute before midnight.
                var dt = (new PersianCalendar()).ToDateTime(num1, num2, num3, 23, 59, 0, 0, 0);
                BackerContractDateStr = dt.ToString("yyyy/MM/dd");
                // For an expired contract, items 11 and 16 are cleared. Items 12–15 are forced to
                // "False" only where the matching feature was not already granted by the earlier
                // fields, so the stored list keeps the features the license itself carries.
                if (dt < DateTime.Now)
                {
                  HasWinServiceWithDefaultFeatures = false;
                  items[11] = "False";
                  items[16] = "0";
                  if (!HasCalcService && items[12].Equals("True")) items[12] = "False";
                  if (!HasWebRequest && items[13].Equals("True")) items[13] = "False";
                  if (!HasWebRequestMobile && items[14].Equals("True")) items[14] = "False";
                  if (GeoFenceCount == 0 && items[15].Equals("True")) items[15] = "False";
                }
                else
                {
                  // For a valid contract, items 12–15 can only switch on features that are still
                  // off. They never turn off a feature that earlier fields enabled.
                  HasWinServiceWithDefaultFeatures = Convert.ToBoolean(items[11] );
                  if (!HasCalcService) HasCalcService = Convert.ToBoolean(items[12]);
                  if (!HasWebRequest) HasWebRequest = Convert.ToBoolean(items[13]);
                  // When desktop web request is off, it copies HasWebRequest and then overwrites
                  // the Active Directory and MorkhasiMamooriat flags read from items 4 and 5.
                  if (!HasWebRequestDesktop)
                  {
                    HasWebRequestDesktop = HasWebRequest;
                    HasActiveDirectoryLogin = HasWebRequestDesktop;
                    HasMorkhasiMamooriat = HasWebRequestDesktop;
                  }
                  if (!HasWebRequestMobile)
                  {
                    HasWebRequestMobile = Convert.ToBoolean(items[14]);
                    if (!HasMorkhasiMamooriat)
                    {
                      HasMorkhasiMamooriat = HasWebRequestMobile;
                    }
                  }

                  if (GeoFenceCount == 0)
                  {
                    // A geofence is granted only when none came from items[8], items[15] is true
                    // and mobile web request ended up enabled. That yields exactly 1.
                    GeoFenceCount = Convert.ToBoolean(items[15]) && HasWebRequestMobile ? 1 : 0;
                  }
                }
                // The list is rejoined and stored reversed, so ReservedItemsByte reflects any
                // expiry changes made to items 11–16.
                String concatedItemList = String.Join("^", items);
                ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(ReverseArray(concatedItemList));
              }
            }
          }

        }
        catch
        {
          // Any conversion or index failure in the block lands here. Properties already assigned
          // keep their values, and only HasClockToolsPermission is set to false.
          HasClockToolsPermission = false;
        }
      }
      else
      {
        // With no reserved block, the default serial list is used and ReservedItemsByte holds
        // "False" reversed, matching the reversed storage used above.
        ClockSerialList = InitalizingClockSerialList();
        string tmpStr = "False";
        tmpStr = ReverseArray(tmpStr);
        ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(tmpStr);
      }
      // Web request costs one extra instance slot. For example, NumberOfClerk 3 with HasWebRequest
      // gives 4, and without it gives 3.
      MaxApplicationInstanceCount = (HasWebRequest) ? NumberOfClerk+1 : NumberOfClerk;
    }
  }
}
