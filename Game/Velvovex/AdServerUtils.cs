/*
 * Turns the server's JSON into Hashtable and ArrayList trees through Json.NET and splits the tree
 * into the app, link, screen-ad and banner properties. ParseReceivedPropertiesWithoutErrors only
 * checks that a text parses to an object, while ParseProperties repeats the parse and builds the
 * AdServerProperty values; both catch parse errors and log them instead of throwing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvovex
{
    // Logs, the properties request URL and the properties JSON. Layout:
    // { "app": {...}, "links": [...], "screenads": [...], "banners": [...] }; the root object is the links object.
    public static class AdServerUtils
    {
        private const string LOG_PREFIX = "AdServer: ";

        public static void LogError(string message)
        {
            Debug.LogError(LOG_PREFIX + message);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(LOG_PREFIX + message);
        }

        // The _E variants print only in debug mode.
        public static void LogInfo_E(string message)
        {
            if (AdServer.DebugMode)
                Debug.Log(LOG_PREFIX + message);
        }

        public static void LogWarning_E(string message)
        {
            if (AdServer.DebugMode)
                Debug.LogWarning(LOG_PREFIX + message);
        }

        public static string GetAPIURLForApplication(string serverAddress, int applicationCode, bool devMode)
        {
            // TrimEnd strips every trailing slash, so "srv//" with code 12 gives "srv/12_dev.json"
            // in dev mode and "srv/12.json" otherwise.
            return serverAddress.TrimEnd('/') + "/" + applicationCode + (devMode ? "_dev" : string.Empty) + ".json";
        }

        /// <summary>
        /// An array or plain value at the top level, or a parse error, is logged with the URL and
        /// gives false.
        /// </summary>
        public static bool ParseReceivedPropertiesWithoutErrors(string text, string url)
        {
            try
            {
                if (Parse(text) is Hashtable)
                    return true;
                LogError("Properties from " + url + " are not a JSON object");
            }
            catch (Exception e)
            {
                LogError("Error parse properties from " + url + ": " + e.Message);
            }
            return false;
        }

        public static void ParseProperties(string content, out AdServer.AdServerProperty? app, out AdServer.AdServerProperty[] screenAds, out AdServer.AdServerProperty[] banners, out AdServer.AdServerProperty? links)
        {
            // Every output starts as null, so on any failure the caller gets all four null.
            app = null;
            screenAds = null;
            banners = null;
            links = null;
            Hashtable root;
            try
            {
                root = Parse(content) as Hashtable;
            }
            catch (Exception e)
            {
                LogError("Error parse properties: " + e.Message);
                return;
            }
            if (root == null)
            {
                LogError("Properties are not a JSON object");
                return;
            }
            // The whole root becomes the links property, so it also carries the app, screenads and
            // banners keys.
            links = new AdServer.AdServerProperty(root);
            // A missing key reads as null from the Hashtable, so app stays null unless "app" is an
            // object.
            Hashtable appJson = root["app"] as Hashtable;
            if (appJson != null)
                app = new AdServer.AdServerProperty(appJson);
            // A missing or non-array "screenads" or "banners" gives null, not an empty array.
            screenAds = ToProperties(root["screenads"] as ArrayList);
            banners = ToProperties(root["banners"] as ArrayList);
        }

        static AdServer.AdServerProperty[] ToProperties(ArrayList list)
        {
            if (list == null)
                return null;
            AdServer.AdServerProperty[] result = new AdServer.AdServerProperty[list.Count];
            for (int i = 0; i < list.Count; i++)
                result[i] = new AdServer.AdServerProperty(list[i] as Hashtable);
            return result;
        }

        // Objects become Hashtable, arrays ArrayList, the rest plain values (long, double, string, bool, null).
        static object Parse(string text)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
            {
                // Keeps date-like strings as strings instead of turning them into DateTime values.
                reader.DateParseHandling = DateParseHandling.None;
                JToken token = JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
                // Reading on to the end makes any text after the first JSON value raise a reader
                // error, which the callers catch.
                while (reader.Read())
                {
                }
                return ToPlain(token);
            }
        }

        static object ToPlain(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                Hashtable table = new Hashtable();
                foreach (JProperty property in obj.Properties())
                    table[property.Name] = ToPlain(property.Value);
                return table;
            }
            JArray array = token as JArray;
            if (array != null)
            {
                ArrayList list = new ArrayList();
                foreach (JToken item in array)
                    list.Add(ToPlain(item));
                return list;
            }
            // Any other token is cast to JValue; one that is not a JValue throws, which both
            // callers also catch.
            return ((JValue)token).Value;
        }
    }
}
