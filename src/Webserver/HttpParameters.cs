/*
 * Gives typed read access to request parameters held in a dictionary and returns a caller-supplied
 * default when a key is absent.
 */
using System.Collections.Generic;

namespace TalsaZo.Webserver
{
    public class HttpParameters
    {
        /// <summary>
        /// Key matching follows whatever comparer the passed dictionary uses.
        /// </summary>
        private Dictionary<string, string> httpParams;

        public HttpParameters(Dictionary<string, string> httpParams)
        {
            this.httpParams = httpParams;
        }

        public string GetString(string key, string defaultValue)
        {
            if (httpParams.ContainsKey(key))
            {
                return httpParams[key];
            }
            else
            {
                return defaultValue;
            }
        }

        public int GetInt(string key, int defaultValue)
        {
            if (httpParams.ContainsKey(key))
            {
                int result = defaultValue;
                // The default is also returned when the value is not a valid int, such as "12a" or
                // a number beyond int range.
                return int.TryParse(httpParams[key], out result) ? result : defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }
    }
}
