using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Camera archive lock: the common keys and the reserved item string only.
    /// </summary>
    public class CameraLockAdaptor : LockAdaptor
    {
        public CameraLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetCameraLockAdaptorProperties(dictionary);
        }

        public CameraLockAdaptor(string lockData)
            : base(lockData)
        {
            SetCameraLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetCameraLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
            if (Value != null && Value != "0" && !string.IsNullOrEmpty(Value))
            {
                ReservedItemsLen = Value.Length;
                ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(Value);
            }
        }
    }
}
