// Stand-in for the MoPub plug-in: no banner is ever loaded.
using System;

public static class MoPubCrossManager
{
#pragma warning disable 0067 // no banner is created
    public static event Action onAdLoadedEvent;
#pragma warning restore 0067
}
