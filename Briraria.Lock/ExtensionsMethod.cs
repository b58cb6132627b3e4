/*
 * Strips every character that is not an ASCII letter or digit and returns what is left in upper
 * case.
 */
using System;
using System.Collections.Generic;

namespace Briraria.Lock
{
    public static class ExtensionsMethod
    {
        public static string RemoveUseLessChar(this string value)
        {
            try
            {
                char item;
                // The loop runs backwards so that removing index i never shifts a position still
                // to be checked; for example "a-b 1" becomes "AB1".
                for (int i = value.Length - 1; i >= 0; i--)
                {
                    item = char.ToUpper(value[i]);
                    if (!(item >= 'A' && item <= 'Z'))
                    {
                        if (!(item >= '0' && item <= '9'))
                        {
                            value = value.Remove(i, 1);
                        }
                    }
                }
            }
            catch
            {

            }

            return value.ToUpper();
        }
    }
}
