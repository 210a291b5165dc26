// Stand-in for the Flurry analytics plug-in: logged events are printed.
using System.Collections.Generic;
using UnityEngine;

public static class Flurry
{
    /// <summary>
    /// Only logs to the Unity console; nothing is sent to Flurry.
    /// </summary>
    public static void LogEvent(string eventName)
    {
        Debug.Log("Flurry: " + eventName);
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> pair in parameters)
            pairs.Add(pair.Key + "=" + pair.Value);
        Debug.Log("Flurry: " + eventName + " " + string.Join(", ", pairs.ToArray()));
    }

    public static void EndSession()
    {
        Debug.Log("Flurry: EndSession");
    }
}
