using System;
using System.IO;

namespace Briraria.Lock
{
    public static class Tools
    {
        /// <summary>
        /// Changes the file date attributes.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="dateTime">The date time.</param>
        public static void ChangeFileDateAttributes(string path, DateTime dateTime)
        {
            try
            {
                File.SetCreationTime(path, dateTime);
                File.SetLastAccessTime(path, dateTime);
                File.SetLastWriteTime(path, dateTime);
            }
            catch { }
        }

        /// <summary>
        /// Keeps only the digits and joins them: "A1-2b3" gives 123.
        /// </summary>
        public static long ForceToNumeric(this string inputString)
        {
            // Replace everything that is not a digit with nothing
            string result = System.Text.RegularExpressions.Regex.Replace(inputString, @"[^\d]", "");
            // then parse it into a long
            long myLong = 0;
            // Returns 0 when there are no digits or when the joined digits overflow a long.
            long.TryParse(result, out myLong);
            return myLong;
        }
    }
}
