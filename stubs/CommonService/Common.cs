// Stand-in for the host's CommonService framework, which can't be had here: JSON and the host's settings.
using System.Configuration;
using Newtonsoft.Json;

namespace CommonService.Utils.Common
{
    public static class JsonHelper
    {
        // ignoreNull: null values are left out, on writing and on reading alike.
        static JsonSerializerSettings Settings(bool ignoreNull)
        {
            return new JsonSerializerSettings { NullValueHandling = ignoreNull ? NullValueHandling.Ignore : NullValueHandling.Include };
        }

        public static string ToJson(object obj, bool ignoreNull = false)
        {
            return JsonConvert.SerializeObject(obj, Settings(ignoreNull));
        }

        public static T FromJson<T>(string json, bool ignoreNull = false)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings(ignoreNull));
        }
    }

    public static class ConfigUtils
    {
        /// <summary>
        /// The key's value in the host program's config file (appSettings), "" where it is absent.
        /// </summary>
        public static string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? "";
        }
    }
}
