/*
 * Reads this service product's license fields from the base-class dictionary into typed properties
 * and parses a caret-separated reserved block, which is not reversed here. Clock serials are
 * searched at positions counted from the end of that block, and each later group of positions is
 * parsed in its own try, so a bad entry resets only its own group to false or 0. Without a block,
 * a default serial list and empty bytes are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Briraria.LockAdaptor
{
  public class WinServiceLockAdaptor : LockAdaptor
  {
    public int NumberOfClock { get; private set; }
    public HardwareType HardwareType { get; private set; }
    public bool HasMonitoring { get; private set; }
    public bool HasDBOutput { get; private set; }
    public bool HasWinKartOutput { get; private set; }
    public int NumberOfClerk { get; protected set; }
    public int NumberOfMonitoringClerk { get; protected set; }
    public bool HasThirdPartyOutPut { get; private set; }
    public bool HasVirdiDeviceDumping { get; private set; }
    public bool HasWebServiceCallingForNortaTec { get; private set; }
    public bool HasWebServiceCalling { get; private set; }
    public bool HasDatabaseTableDumpingPermission { get; private set; }
    public int DatabaseTableDumpingClockCount { get; private set; }
    public int DatabaseTableDumpingPersonCount { get; private set; }
    public bool HasReadPersonItemsFromExcelFile { get; private set; }
    protected override string CreateLockData()
    {
      // Writes eight keys after the base data, with HardwareType as its int value. Nothing from
      // the reserved block is included.
      return base.CreateLockData() + string.Format("<>NUMBEROFCLOCK={0}<>HARDWARETYPE={1}<>HASMONITORING={2}" + 
                    "<>HASDBOUTPUT={3}<>HASWINKARTOUTPUT={4}<>NUMBEROFCLERK={5}<>NUMBEROFMONITORINGCLERK={6}<>HASTHIRD" + 
                    "PARTYOUTPUT={7}", NumberOfClock, Convert.ToString((int)HardwareType), HasMonitoring, HasDBOutput, 
                    HasWinKartOutput, NumberOfClerk, NumberOfMonitoringClerk, HasThirdPartyOutPut);
    }
    public WinServiceLockAdaptor(IList<string> listLockData)
      : base(listLockData)
    {
      SetWinServiceLockAdaptorProperties(dictionary);
    }
    public WinServiceLockAdaptor(string lockData)
      : base(lockData)
    {
      SetWinServiceLockAdaptorProperties(dictionary);
    }

    private void SetWinServiceLockAdaptorProperties(Dictionary<string, string> dictionary)
    {
      string propertyValue = string.Empty;
      dictionary.TryGetValue("NUMBEROFCLOCK", out propertyValue);
      // A missing key gives 0 through Convert's null handling, while an empty string would throw.
      NumberOfClock = Convert.ToInt32(propertyValue);

      dictionary.TryGetValue("HARDWARETYPE", out propertyValue);
      HardwareType = (HardwareType)(Convert.ToInt32(propertyValue));

      dictionary.TryGetValue("HASMONITORING", out propertyValue);
      HasMonitoring = Convert.ToBoolean(propertyValue);

      dictionary.TryGetValue("HASDBOUTPUT", out propertyValue);
      HasDBOutput = Convert.ToBoolean(propertyValue);

      dictionary.TryGetValue("HASWINKARTOUTPUT", out propertyValue);
      HasWinKartOutput = Convert.ToBoolean(propertyValue);

      dictionary.TryGetValue("NUMBEROFCLERK", out propertyValue);
      // A missing or empty clerk count defaults to 1, and the monitoring clerk count always
      // mirrors it.
      NumberOfClerk = Convert.ToInt32((string.IsNullOrEmpty(propertyValue) ? "1" : propertyValue));

      NumberOfMonitoringClerk = NumberOfClerk;

      dictionary.TryGetValue("HASTHIRDPARTYOUTPUT", out propertyValue);
      HasThirdPartyOutPut = Convert.ToBoolean(propertyValue);

      dictionary.TryGetValue("RESERVEDITEMSBYTE", out propertyValue);
      // A value of "0" is treated the same as no reserved block.
      if (propertyValue != null && propertyValue != "0" && !String.IsNullOrEmpty(propertyValue))
      {
        ReservedItemsLen = propertyValue.Length;
        ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(propertyValue);
        try
        {
          string[] items = Encoding.BigEndianUnicode.GetString(ReservedItemsByte).Split('^');

          //----serials
          bool webServicePermission = false;
          // A single item that contains '$' is the serial list. Otherwise, with more than two
          // items, the 3rd, 5th, 8th and 9th items from the end are checked in that order; for
          // example, 10 items means indexes 7, 5, 2 and 1. With two items, only index 0 is
          // checked. The assignment inside the first test records whether the 3rd-from-end item
          // held the serials.
          if (items.Length == 1 && items[0].Contains("$"))
          {
            SetValidClockList(items[0]);
          }
          else if ((webServicePermission = items[items.Length - ((items.Length > 2) ? 3 : 2)].Contains("$"))
            || items[items.Length - ((items.Length > 2) ? 5 : 2)].Contains("$")
            || items[items.Length - ((items.Length > 2) ? 8 : 2)].Contains("$")
            || items[items.Length - ((items.Length > 2) ? 9 : 2)].Contains("$"))
          {
            // Picks the item that matched, following the same order as the test above: 3rd from
            // the end when webServicePermission is set, otherwise 5th, then 8th, then 9th.
            string stringSerials = items[items.Length - ((items.Length > 2) ? webServicePermission ? 3 : 5 : 2)];
            if (!stringSerials.Contains("$"))
            {
              stringSerials = items[items.Length - ((items.Length > 2) ? webServicePermission ? 3 : 8 : 2)];
            }

            if (!stringSerials.Contains("$"))
            {
              stringSerials = items[items.Length - ((items.Length > 2) ? webServicePermission ? 3 : 9 : 2)];
            }

            SetValidClockList(stringSerials);
          }

          //----DoNotCheckComputerId
          try
          {
            if (items != null && items.Length > 1)
            {
              // Index 4 is read under a guard of more than one item. With fewer than five items
              // the index fails, and the catch leaves the flag false.
              DoNotCheckComputerId = Convert.ToBoolean(items[4]);
            }
          }
          catch
          {
            DoNotCheckComputerId = false;
          }
          
          //----HasVirdiDeviceDumping
          try
          {
            if (items.Length > 2)
            {
              HasVirdiDeviceDumping = Convert.ToBoolean(items[1]);
            }
          }
          catch
          {
            HasVirdiDeviceDumping = false;
          }

          try //HasWebServiceCallingForNortaTec & HasWebServiceCalling
          {
            if (items.Length > 3)
            {
              HasWebServiceCallingForNortaTec = Convert.ToBoolean(items[2]);
              HasWebServiceCalling = Convert.ToBoolean(items[3]);
            }
          }
          catch
          {
            HasWebServiceCallingForNortaTec = false;
            HasWebServiceCalling = false;
          }

          try // HasDatabaseTableDumpingPermission
          {
            if (items.Length > 4)
            {
              // This group reads indexes 5–7. Any failure resets the permission and both counts
              // together, so they are never left half set.
              HasDatabaseTableDumpingPermission = Convert.ToBoolean(items[5]);
              DatabaseTableDumpingClockCount = Convert.ToInt32(items[6]);
              DatabaseTableDumpingPersonCount = Convert.ToInt32(items[7]);
            }
          }
          catch
          {
            HasDatabaseTableDumpingPermission = false;
            DatabaseTableDumpingClockCount = 0;
            DatabaseTableDumpingPersonCount = 0;
          }

          try
          {
            if (items.Length > 5)
            {
              HasReadPersonItemsFromExcelFile = Convert.ToBoolean(items[8]);
            }
          }
          catch
          {
            HasReadPersonItemsFromExcelFile = false;
          }
        }
        catch
        {
        }
      }
      else
      {
        // No block, or a block of "0", gives the default serial list and empty reserved bytes.
        ClockSerialList = InitalizingClockSerialList();
        ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(string.Empty);
      }
    }
  }
}
