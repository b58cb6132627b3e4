/*
 * Reads face-detection support and report-generator type, then decodes a reversed, caret-separated
 * reserved block. In that block, a Persian-calendar date at index 4 decides whether the items at
 * indexes 5, 6 and 8 remain in effect. MaxApplicationInstanceCount is set last, from the customer
 * name and the web-request flag read from the block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Briraria.LockAdaptor
{
  public class WintasLockAdaptor : LockAdaptor
  {
    public bool HasFaceDetectionSupport { get; private set; }
    public RepGen RepGenType { get; private set; }
    public bool HasClockToolsPermission { get; private set; }
    protected override string CreateLockData()
    {
      // Appends two keys, with RepGenType written as its Int16 number.
      return base.CreateLockData() + string.Format("<>HASFACEDETECTIONSUPPORT={0}<>REPGENTYPE={1}", HasFaceDetectionSupport, Convert.ToString(Convert.ToInt16(RepGenType)));
    }
    public WintasLockAdaptor(IList<string> listLockData)
      : base(listLockData)
    {
      SetWintasLockAdaptorProperties(dictionary);
    }
    public WintasLockAdaptor(string lockData)
      : base(lockData)
    {
      SetWintasLockAdaptorProperties(dictionary);
    }

    private void SetWintasLockAdaptorProperties(Dictionary<string, string> dictionary)
    {
      string propertyValue = string.Empty;
      bool hasWebRequestSupport = false;
      dictionary.TryGetValue("HASFACEDETECTIONSUPPORT", out propertyValue);
      HasFaceDetectionSupport = Convert.ToBoolean(propertyValue);

      try
      {
        dictionary.TryGetValue("REPGENTYPE", out propertyValue);
        RepGenType = (RepGen)(!String.IsNullOrEmpty(propertyValue) ? Convert.ToInt16(propertyValue) : 0);
      }
      catch (Exception)
      {
        // A RepGenType value that cannot be parsed as Int16 falls back to Uknown instead of
        // failing construction.
        RepGenType = RepGen.Uknown;
      }

      dictionary.TryGetValue("RESERVEDITEMSBYTE", out propertyValue);
      if (propertyValue != null && propertyValue != "0" && !String.IsNullOrEmpty(propertyValue))
      {
        ReservedItemsLen = propertyValue.Length;
        ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(propertyValue);
        try
        {
          string itemsValue = Encoding.BigEndianUnicode.GetString(ReservedItemsByte);
          // This block is always reversed before splitting, unlike the WinKart adaptor, where
          // reversing depends on the content.
          itemsValue = ReverseArray(itemsValue);
          string[] items = itemsValue.Split('^');

          //----serials
          if (items != null && items.Length > 1 )
            if ( items[1].Contains("$"))
            {
              // Serials sit at index 1, and the computer-id flag at index 2.
              SetValidClockList(items[1]);
            }
          
          if (items != null && items.Length > 2)
          {
            DoNotCheckComputerId = Convert.ToBoolean(items[2]);
          }

          if(items != null && items.Length > 6 && !string.IsNullOrEmpty(items[4]) )
          {
             // The web-request flag is read before any expiry rewrite below, so an expired date
             // clears items[8] in the stored list but not this local value.
             hasWebRequestSupport = items.Length > 8 ? Convert.ToBoolean(items[8]) :false;
            // Characters 0–3, 5–6 and 8–9 of items[4] give the Persian year, month and day. The
            // contract is treated as valid until 23:59 of that day.
            int num1 = int.Parse(items[4].Trim().Substring(0, 4));
            int num2 = int.Parse(items[4].Trim().Substring(5, 2));
            int num3 = int.Parse(items[4].Trim().Substring(8, 2));
            PersianCalendar persianCalendar = new PersianCalendar();
            var dt = persianCalendar.ToDateTime(num1, num2, num3,23,59,0,0,0);
            if (dt < DateTime.Now)
            {
              items[5] = "False";
              items[6] = "0";
              items[8] = "False";               
            }
            string concatedItemList = String.Join("^", items);
            // The possibly rewritten list is stored reversed again, keeping the same orientation
            // it was read in.
            ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(ReverseArray(concatedItemList));
          }
        }
        catch
        {

        }
      }
      else
      {
        ClockSerialList = InitalizingClockSerialList();
        // With no block, the reserved bytes hold the encoding of "3" and the default serial list
        // is used.
        ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes("3");
      }
      try
      {
        dictionary.TryGetValue("CUSTOMERNAME", out propertyValue);
        if (!string.IsNullOrEmpty(propertyValue) && propertyValue != "0" )
        {
          // Spaces are removed from the customer name before it is compared with a fixed name.
          // That name, or web-request support, allows 2000 instances, and anything else allows 1.
          // A missing name, or a name of "0", leaves MaxApplicationInstanceCount unchanged.
          if (!propertyValue.Replace(" ", "") .Equals("شرکتعلموصنعت") && (!hasWebRequestSupport))
            MaxApplicationInstanceCount = 1;
          else
            MaxApplicationInstanceCount = 2000;
        }
      }
      catch
      {
        MaxApplicationInstanceCount = (hasWebRequestSupport)?2000:1;
      }
    }
  }
}
