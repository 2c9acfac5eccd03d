/*
 * Joins key/value pairs into a "key=value&key=value" string in the dictionary's sorted key order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalvaNix.Utils
{
  public  class WebUtils
    {

        public static string CreateLinkString(SortedDictionary<string, string> dicArray)
        {
           
            StringBuilder strBuild = new StringBuilder();


            foreach (KeyValuePair<string, string> temp in dicArray)
            {
                // Pairs with null or empty values are skipped, so a=1, b="", c=3 gives "a=1&c=3".
                // An empty dictionary gives an empty string.
                if (!string.IsNullOrEmpty(temp.Value))
                {
                    strBuild.Append((strBuild.Length > 0 ? "&" : "") + temp.Key + "=" + temp.Value);
                }
            }

            return strBuild.ToString();
        }
    }
}
