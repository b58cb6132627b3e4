using System;
using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Web report lock and licence. Files before format 131 carry no clerk count. The other keys
    /// (report generator, web permissions) are read by no caller.
    /// </summary>
    public class WebKartLockAdaptor : LockAdaptor
    {
        public WebKartLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetWebKartLockAdaptorProperties(dictionary);
        }

        public WebKartLockAdaptor(string lockData)
            : base(lockData)
        {
            SetWebKartLockAdaptorProperties(dictionary);
        }

        private void SetWebKartLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            // As for parking, the clerk count is the instance limit and defaults to one clerk when
            // the key is absent or empty. Text that is not a number throws out of the constructor.
            dictionary.TryGetValue("NUMBEROFCLERK", out Value);
            MaxApplicationInstanceCount = string.IsNullOrEmpty(Value) ? 1 : Convert.ToInt32(Value);
        }
    }
}
