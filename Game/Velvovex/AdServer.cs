/*
 * Runs a static ad scheduler for a Unity game. Init stores the server address and application
 * code, creates a helper object through PluginsManager, and starts a coroutine that first parses
 * cached or packed JSON properties, then waits for network reachability, downloads fresh
 * properties and caches them under persistent storage. The parsed AdServerProperty arrays drive
 * everything else: named lookups feed the startup, custom, quit-time, time-interval and
 * tap-interval interstitials, and every shown ad goes through ShowInterstitialWithProps or
 * ShowIntervalInterstitialWithProps. Both of those refuse to start while isInterstitialOpened or
 * isMoreAppsOpened is set. UpdatePlugin and the two periodic Update methods must be called from
 * outside after Init for the automatic ads to fire, and state changes go out as SendMessage events
 * on the helper object.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;

namespace Velvovex
{
    public static class AdServer
    {
        #region AdServerEnums
        /// <summary>
        /// Values are single bits, so a property's "type" can combine several networks; for example
        /// 5 selects the values 1 and 4, and ShowInterstitialWithProps splits it back apart with a
        /// bitwise test.
        /// </summary>
        public enum AdServerInterstitialType : int
        {
            Chartboost = 1,
            AdBuddiz = 2,
            AppSponsor = 4,
            AdMob = 8
        }

        /// <summary>
        /// Declared order gives the values 0 through 8, which is what the "pivot" byte in banner
        /// properties maps to; Center is 4 and is the default.
        /// </summary>
        public enum AdServerBannerPivot : int
        {
            TopLeft,
            Top,
            TopRight,
            Left,
            Center,
            Right,
            BottomLeft,
            Bottom,
            BottomRight
        }

        /// <summary>
        /// Chooses how ShowInterstitialWithProps orders its networks: One (0) tries them in random
        /// order and stops at the first success, while Queue (1) shows every selected network in
        /// ascending flag order.
        /// </summary>
        public enum AdServerShowType : int
        {
            One,
            Queue,
        }
        #endregion

        #region AdServerStructs
        /// <summary>
        /// Read-only view over one parsed JSON object. Every property reads the table again on each
        /// access and falls back to a default instead of throwing, so a default struct with a null
        /// table answers with defaults throughout.
        /// </summary>
        public struct AdServerProperty
        {
            /// <summary>
            /// Matched against the "platform" field of entries in the "links" array; both sides are
            /// compared as strings, so a JSON value of 1 or "1" matches ANDROID_PLATFORM_ID.
            /// </summary>
            private const int ANDROID_PLATFORM_ID = 1;
            private const int IPHONE_PLATFORM_ID = 2;

            Hashtable json;

            public AdServerProperty(Hashtable json)
            {
                this.json = json;
            }

            /// <summary>
            /// Top-level lookup: a missing key or a null table gives defaultValue. A value that
            /// Convert.ChangeType cannot turn into T, such as "abc" for int or a null entry for a
            /// value type, also gives defaultValue through the catch.
            /// </summary>
            T GetParameter<T>(string name, T defaultValue)
            {
                if (json == null || !json.ContainsKey(name))
                    return defaultValue;
                try
                {
                    return (T)Convert.ChangeType(json[name], typeof(T));
                }
                catch { return defaultValue; }
            }

            /// <summary>
            /// Two-level lookup into a nested object such as "info"; if the parent value is not a
            /// Hashtable, the cast throws and the catch returns defaultValue.
            /// </summary>
            T GetParameter<T>(string parent, string name, T defaultValue)
            {
                if (json == null || !json.ContainsKey(parent))
                    return defaultValue;
                try
                {
                    Hashtable parent_json = (Hashtable)json[parent];
                    if (!parent_json.ContainsKey(name))
                        return defaultValue;
                    return (T)Convert.ChangeType(parent_json[name], typeof(T));
                }
                catch { return defaultValue; }
            }

            /// <summary>
            /// Scans the "links" array for the first entry whose platform matches. That entry alone
            /// decides, so if it lacks the requested key the default comes back without later
            /// entries being checked. A missing array, an element that is not a Hashtable, or a
            /// failed conversion all end in defaultValue.
            /// </summary>
            T GetParameter<T>(int platform, string name, T defaultValue)
            {
                if (json == null || !json.ContainsKey("links"))
                    return defaultValue;
                try
                {
                    ArrayList platformLinks = (ArrayList)json["links"];
                    foreach (Hashtable platformLink in platformLinks)
                    {
                        if (platformLink.ContainsKey("platform") && (platformLink["platform"].ToString() == platform.ToString()))
                        {
                            if (!platformLink.ContainsKey(name))
                                return defaultValue;
                            return (T)Convert.ChangeType(platformLink[name], typeof(T));
                        }
                    }
                    return defaultValue;
                }
                catch { return defaultValue; }
            }

            public bool isEnabled
            {
                // Enabled only when "enable" converts to exactly 1; an absent key or any other
                // number means disabled.
                get { return GetParameter("enable", 0) == 1; }
            }
            /// <summary>
            /// ID and AppCode read the same "id" key but differ when it is absent: -1 here, 0 for
            /// AppCode.
            /// </summary>
            public int ID
            {
                get { return GetParameter("id", -1); }
            }

            #region ApplicationProperties
            public string AppName
            {
                get { return GetParameter("name", string.Empty); }
            }
            public int AppCode
            {
                get { return GetParameter("id", 0); }
            }
            public int AppGroup
            {
                get { return GetParameter("group", 0); }
            }
            [Obsolete("Use lnk_AndroidHotLink", true)]
            public string AppAndroidHotLink
            {
                get { return GetParameter("android_hotlink", string.Empty); }
            }
            [Obsolete("Use lnk_iOSHotLink", true)]
            public string AppiOSHotLink
            {
                get { return GetParameter("ios_hotlink", string.Empty); }
            }
            [Obsolete("Use lnk_AndroidHotLink_Icon and lnk_iOSHotLink_Icon", true)]
            public string AppIconLink
            {
                get { return GetParameter("icon_link", (string)null); }
            }
            
            public string lnk_AndroidHotLink
            {
                get { return GetParameter(ANDROID_PLATFORM_ID, "link", string.Empty); }
            }
            public string lnk_iOSHotLink
            {
                get { return GetParameter(IPHONE_PLATFORM_ID, "link", string.Empty); }
            }

            public string lnk_AndroidHotLink_Icon
            {
                get { return GetParameter(ANDROID_PLATFORM_ID, "icon", (string)null); }
            }
            public string lnk_iOSHotLink_Icon
            {
                get { return GetParameter(IPHONE_PLATFORM_ID, "icon", (string)null); }
            }

            /// <summary>
            /// Resolves to the platform-1 link on every platform; ExecuteHotLink opens this value.
            /// </summary>
            public string lnk_CurrentHotLink
            {
                get { return lnk_AndroidHotLink; }
            }

            /// <summary>
            /// Same platform-1 choice for the icon URL, which LoadPropertiesFromServer downloads
            /// after a successful refresh.
            /// </summary>
            public string lnk_CurrentHotLink_Icon
            {
                get
                { return lnk_AndroidHotLink_Icon; }
            }
            #endregion

            #region ScreenAdProperties
            public bool scrAd_isStart
            {
                // All four scrAd_is flags test the same "name" key against the reserved names
                // "start", "end", "interval" and "tap".
                get { return GetParameter("name", string.Empty) == "start"; }
            }
            public bool scrAd_isClose
            {
                get { return GetParameter("name", string.Empty) == "end"; }
            }
            public bool scrAd_isTimeInterval
            {
                get { return GetParameter("name", string.Empty) == "interval"; }
            }
            public bool scrAd_isTapInterval
            {
                get { return GetParameter("name", string.Empty) == "tap"; }
            }
            public bool scrAd_isCustom
            {
                get
                {
                    string temp = GetParameter("name", string.Empty);
                    // Any other name counts as custom, including an empty or missing one, so
                    // ShowInterstitial can reach every entry that does not use a reserved name.
                    return (temp != "end") && (temp != "start") && (temp != "tap") && (temp != "interval");
                }
            }
            
            public AdServerInterstitialType scrAd_InterstitialType
            {
                // The raw byte is cast without a range check, so a value such as 3 yields the
                // combination of flags 1 and 2 rather than a named member.
                get { return (AdServerInterstitialType)GetParameter("type", (byte)0); }
            }

            //Start interstitial
            public float scrAd_StartDelay
            {
                // Seconds that ShowStartupInterstitialCoroutine waits before showing, read from
                // info.delay; 0 when absent.
                get { return GetParameter("info", "delay", 0F); }
            }
            public AdServerShowType scrAd_StartShowType
            {
                // Read for every interstitial passed to ShowInterstitialWithProps, not only the
                // startup one; an absent value means One.
                get { return (AdServerShowType)GetParameter<byte>("info", "showtype", (byte)0); }
            }

            //Time interval interstitial
            public float scrAd_TimeInterval_interval
            {
                // Seconds of accumulated frame time before the time-interval interstitial fires;
                // 60 when absent.
                get { return GetParameter("info", "interval", 60F); }
            }
            [Obsolete("Use scrAd_Interval_Chance(type)")]
            public float scrAd_Interval_CB_Chance
            {
                get { return GetParameter("info", "Chartboost", 0F);}
            }
            [Obsolete("Use scrAd_Interval_Chance(type)")]
            public float scrAd_Interval_AB_Chance
            {
                get { return GetParameter("info", "AdBuddiz", 0F);}
            }
            /// <summary>
            /// Weight of one network in the interval roll, read from "info" under the member name
            /// that ToString produces; 0 when absent.
            /// </summary>
            public float scrAd_Interval_Chance(AdServerInterstitialType type)
            {
                return GetParameter("info", type.ToString(), 0F);
            }

            //Tap interval interstitial
            public int scrAd_TapInterval_interval
            {
                // Taps needed before the tap-interval interstitial. UpdateTapIntervalInterstitial
                // fires only once the running count exceeds this value, so the default 15 fires on
                // the 16th counted tap.
                get { return GetParameter("info", "count", 15);}
            }

            //Custom periodic interstitial
            public int scrAd_Custom_period
            {
                // Makes ShowInterstitial show only on every Nth call for this entry; 0 or a
                // negative value means every call.
                get { return GetParameter("info", "everycall", 0); }
            }
            public string scrAd_Custom_name
            {
                // Reads the same "name" key as ban_Custom_name; both Find methods match entries
                // through this getter.
                get { return GetParameter("name", string.Empty); }
            }
            #endregion

            #region BannerAdProperties
            public string ban_Custom_name
            {
                get { return GetParameter("name", string.Empty); }
            }
            public int ban_Xoffset
            {
                get { return GetParameter("shiftx", 0); }
            }
            public int ban_Yoffset
            {
                get { return GetParameter("shifty", 0); }
            }
            public AdServerBannerPivot ban_Pivot
            {
                // The default Center is passed as a byte, so GetParameter converts the JSON value
                // to byte before it is cast back to the enum.
                get { return (AdServerBannerPivot)GetParameter("pivot", (byte)AdServerBannerPivot.Center); }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Seconds the server request may stay pending, counted only once PluginIsWorked, before
        /// the startup interstitial is shown from the locally cached properties.
        /// </summary>
        private const float TIMEOUT_FOR_STATUP_INTERSTITIAL = 4F;
        /// <summary>
        /// Asset locations of the packed defaults. At runtime they are read through Resources.Load
        /// with the Resources-relative paths "AdServer/DefaultProps" and
        /// "AdServer/DefaultHotLinkIcon".
        /// </summary>
        internal const string PACKED_FILE_PATH = "Assets/Resources/AdServer/DefaultProps";
        internal const string PACKED_FILE_DIRECTORY = "Assets/Resources/AdServer/";
        public const string PACKED_HOTLINK_ICON_PATH = "Assets/Resources/AdServer/DefaultHotLinkIcon.png";

        /// <summary>
        /// Helper MonoBehaviour that hosts every coroutine here and receives the SendMessage
        /// events; it is null until Init runs.
        /// </summary>
        static AdServerCustomManager customManager;
        /// <summary>
        /// Both paths are set by Init under persistentDataPath: localFile holds the cached JSON and
        /// localIconFile holds the cached PNG.
        /// </summary>
        static string localFile;
        static string localIconFile;
        
        internal static string ServerAddress { private set; get;}
        public static int ApplicationCode { private set; get; }
        public static bool isInited { private set; get; }
        internal static bool DevMode { set; get; }
        internal static bool DebugMode { set; get; }
        
        /// <summary>
        /// True from the moment a network's show call is made until its close callback runs; both
        /// show methods refuse to start while this or isMoreAppsOpened is set.
        /// </summary>
        public static bool isInterstitialOpened { private set; get; }
        /// <summary>
        /// Set once the startup interstitial actually starts, after its delay, and never cleared in
        /// this class, so it shows at most once per run.
        /// </summary>
        static bool startupInterstitialAlreadyOpened = false;

        public static bool isMoreAppsOpened { private set; get; }
        static bool onCloseInterstitialOpened = false;
        
        /// <summary>
        /// Gate set by EnablePluginWork. The periodic timers and the startup timeout do nothing
        /// until it is true, and Init resets it to false.
        /// </summary>
        public static bool PluginIsWorked { private set; get; }
        
        /// <summary>
        /// Timer, switch and props for the two periodic interstitials. ParseProperties sets them,
        /// and each Update method pauses and restores them around a show.
        /// </summary>
        static float timeIntervalInterstitial_timer = 0;
        static bool timeIntervalInterstitial_enabled = false;
        static AdServerProperty timeIntervalInterstitial_props;
        
        static int tapIntervalInterstitial_taps = 0;
        static bool tapIntervalInterstitial_enabled = false;
        static AdServerProperty tapIntervalInterstitial_props;
        
        public static AdServerCustomManager AdServerManager { get { return customManager; } }
        public static bool EnableShowTimePeriodicInterstitial { set; get; }
        public static bool EnableShowTapPeriodicInterstitial { set; get; }
        /// <summary>
        /// Write-only shortcut that sets both periodic switches together; Init sets it to true.
        /// </summary>
        public static bool EnableShowPeriodicInterstitial { set { EnableShowTapPeriodicInterstitial = value; EnableShowTimePeriodicInterstitial = value; } }

        /// <summary>
        /// Creates the helper only once; a second call logs a warning and keeps the existing
        /// object.
        /// </summary>
        static void CreateCustomManager()
        {
            if (customManager == null)
            {
                customManager = PluginsManager.Instance.AddCustomManager<AdServerCustomManager>();
                customManager.name = "AdServerCM";
            }
            else
            {
                AdServerUtils.LogWarning("Duplicate creating custom manager for AdServer. Check that.");
            }
        }

        static void EVENT(string eventName)
        {
            // DontRequireReceiver lets an event go out even when no component on the helper
            // handles it; before CreateCustomManager runs, events are dropped.
            if (customManager != null)
                customManager.SendMessage(eventName, SendMessageOptions.DontRequireReceiver);
        }

        #region SearchProperties
        /// <summary>
        /// Filled by ParseProperties from the parsed JSON. Before the first parse the structs are
        /// default and the arrays are null.
        /// </summary>
        internal static AdServerProperty LinksProperties;
        internal static AdServerProperty AppProperties;
        internal static AdServerProperty[] ScreenAdsProperties;
        internal static AdServerProperty[] BannersProperties;
        
        /// <summary>
        /// Linear search by the "name" key where the first match wins; a fromProps array takes the
        /// place of the loaded list. It returns null silently when there is no list, and null with
        /// a warning when nothing matches, which also happens for optional entries such as
        /// "interval" and "tap".
        /// </summary>
        public static AdServerProperty? FindScreenAdProperties(string adName, AdServerProperty[] fromProps = null)
        {
            var props = fromProps ?? ScreenAdsProperties;
            if (props == null)
            {
                return null;
            }
            for (int i = 0; i < props.Length; i++)
            {
                if (props[i].scrAd_Custom_name.Equals(adName))
                    return props[i];
            }
            AdServerUtils.LogWarning_E("Properties for screenAd '" + adName + "' not founded");
            return null;
        }

        /// <summary>
        /// Same search over banner entries; the null check returns early only when both fromProps
        /// and the loaded list are null.
        /// </summary>
        public static AdServerProperty? FindBannerAdProperties(string adName, AdServerProperty[] fromProps = null)
        {
            var props = fromProps ?? BannersProperties;
            if (props == null && BannersProperties == null)
            {
                return null;
            }
            for (int i = 0; i < props.Length; i++)
            {
                if (props[i].scrAd_Custom_name.Equals(adName))
                    return props[i];
            }
            AdServerUtils.LogWarning_E("Properties for bannerAd '" + adName + "' not founded");
            return null;
        }

        internal static AdServerProperty GetApplicationProperties()
        {
            return AppProperties;
        }
        #endregion

        /// <summary>
        /// Shows one interstitial described by prop and returns true if at least one network was
        /// selected. finalOnClose works as a stack: index 0 is the final close step and the network
        /// show actions are pushed above it. Popping from the end therefore tries the networks in
        /// turn and reaches the close step last.
        /// </summary>
        static bool ShowInterstitialWithProps(AdServerProperty prop, Action onClose)
        {
            //Exist other opened interstitial or more apps, return;
            if (isInterstitialOpened || isMoreAppsOpened)
            {
                AdServerUtils.LogWarning_E("Intertitial already opened. New interstitial canceled");
                return false;
            }

            //load interstitial properties
            AdServerInterstitialType showedInterstitialType = prop.scrAd_InterstitialType;
            AdServerShowType showType = prop.scrAd_StartShowType;

            //prepare Close callback
            List<Action> finalOnClose = new List<Action>();
            // Bottom of the stack: it clears isInterstitialOpened and fires the closed event
            // before the caller's onClose, so onClose may start another interstitial.
            finalOnClose.Add(() =>
                {
                    isInterstitialOpened = false;
                    EVENT("AdServer_OnInterstitialClosed");
                    if (onClose != null)
                    {
                        onClose();
                    }
                });

            // Given to every network as its close callback along with a success flag. On failure,
            // or in Queue mode, it pops the next entry, which is another network or finally the
            // close step. In One mode a success jumps straight to index 0, the close step, and
            // drops the networks not yet tried.
            Action<bool> FinalOnCloseIterator = (b) =>
                {
                    if (showType == AdServerShowType.Queue || !b)
                    {
                        //for sequence and if FAIL show interstitial - runs last exists interstitial
                        if (finalOnClose.Count > 0)
                        {
                            var action = finalOnClose[finalOnClose.Count - 1];
                            finalOnClose.RemoveAt(finalOnClose.Count - 1);
                            action();
                        }
                    }
                    else if (finalOnClose.Count > 0)
                    {
                        //for random, if SUCCESS show interstitial - run first( order as chance ). all other clear
                        var action = finalOnClose[0];
                        finalOnClose.Clear();
                        action();
                    }
                };

            //if no internet connection, executing onClose callback
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The offline exit runs onClose directly and fires no closed event, since nothing
                // was opened.
                isInterstitialOpened = false;
                AdServerUtils.LogWarning_E("Internet not reachable. Interstitial canceled");
                if (onClose != null)
                {
                    onClose();
                }
                return false;
            }

            //prepare interstitial loading methods
            List<AdServerInterstitialType> avalibleInterstitialTypes = new List<AdServerInterstitialType>();
            List<AdServerInterstitialType> tempInterstitialTypes = new List<AdServerInterstitialType>();
            
            // Enum.GetValues returns the members sorted by value (1, 2, 4, 8), so the lists below
            // stay in ascending flag order.
            AdServerInterstitialType[] avalibleTypes = (AdServerInterstitialType[])Enum.GetValues(typeof(AdServerInterstitialType));
            for (int i = 0; i < avalibleTypes.Length; i++)
            {
                // Keeps each flag that is fully present in the type; with type 6 this keeps 2 and
                // 4, and with type 0 it keeps nothing.
                if ((showedInterstitialType & avalibleTypes[i]) == avalibleTypes[i])
                {
                    avalibleInterstitialTypes.Add(avalibleTypes[i]);
                    tempInterstitialTypes.Add(avalibleTypes[i]);
                }
            }

            if (showType == AdServerShowType.One)
            {
                // Draws the remaining types at random without repetition; because the last one
                // pushed is popped first, the last one drawn is tried first.
                while (tempInterstitialTypes.Count > 0)
                {
                    int rnd = UnityEngine.Random.Range(0, tempInterstitialTypes.Count);
                    switch (tempInterstitialTypes[rnd])
                    {
                        case AdServerInterstitialType.Chartboost:
                            finalOnClose.Add(() =>
                                {
                                    isInterstitialOpened = true;
                                    AdBuddizChartboostInterstitialDummy.ChartBoostHelper.OpenInterstitial(FinalOnCloseIterator);
                                });
                            break;
                        case AdServerInterstitialType.AdBuddiz:
                            finalOnClose.Add(() =>
                                {
                                    isInterstitialOpened = true;
                                    AdBuddizChartboostInterstitialDummy.AdBuddizHelper.OpenInterstitial(FinalOnCloseIterator);
                                });
                            break;
                        case AdServerInterstitialType.AppSponsor:
                            finalOnClose.Add(() =>
                                {
                                    isInterstitialOpened = true;
                                    AppSponsorDummy.AppSponsorPlugin.OpenInterstitial(FinalOnCloseIterator);
                                });
                            break;
                        case AdServerInterstitialType.AdMob:
                            finalOnClose.Add(() =>
                            {
                                isInterstitialOpened = true;
                                AdMobDummy.AdMobPlugin.OpenInterstitial(FinalOnCloseIterator);
                            });
                            break;
                    }
                    tempInterstitialTypes.RemoveAt(rnd);
                }
            }
            else
            {
                // Pushed in reverse so that popping from the end shows the lowest flag first; for
                // type 5 the stack becomes close, 4, 1, and the flag-1 network opens first.
                for (int i = avalibleInterstitialTypes.Count - 1; i > -1; i--)
                {
                    switch (avalibleInterstitialTypes[i])
                    {
                        case AdServerInterstitialType.Chartboost:
                            finalOnClose.Add(() =>
                                {
                                    isInterstitialOpened = true;
                                    AdBuddizChartboostInterstitialDummy.ChartBoostHelper.OpenInterstitial(FinalOnCloseIterator);
                                });
                            break;
                        case AdServerInterstitialType.AdBuddiz:
                            finalOnClose.Add(() =>
                                {
                                    isInterstitialOpened = true;
                                    AdBuddizChartboostInterstitialDummy.AdBuddizHelper.OpenInterstitial(FinalOnCloseIterator);
                                });
                            break;
                        case AdServerInterstitialType.AppSponsor:
                            finalOnClose.Add(() =>
                                {
                                    isInterstitialOpened = true;
                                    AppSponsorDummy.AppSponsorPlugin.OpenInterstitial(FinalOnCloseIterator);
                                });
                            break;
                        case AdServerInterstitialType.AdMob:
                            finalOnClose.Add(() =>
                            {
                                isInterstitialOpened = true;
                                AdMobDummy.AdMobPlugin.OpenInterstitial(FinalOnCloseIterator);
                            });
                            break;
                    }
                }
            }
            // Starts the chain by popping the top entry. With no networks selected, that entry is
            // the close step, so onClose runs at once and the method returns false.
            FinalOnCloseIterator(false);
            
            //load interstitial for success return
            if (avalibleInterstitialTypes.Count > 0)
            {
                // Fired after the chain has started, so it comes after the first network's show
                // call.
                EVENT("AdServer_OnInterstitialOpen");
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Shows one network chosen by a weighted roll over the four "info" chances. Unlike
        /// ShowInterstitialWithProps, it has no fallback to another network and returns nothing.
        /// </summary>
        static void ShowIntervalInterstitialWithProps(AdServerProperty prop, Action onClose)
        {
            //Exist other opened interstitial or more apps, return;
            if (isInterstitialOpened || isMoreAppsOpened)
            {
                AdServerUtils.LogWarning_E("Intertitial already opened. New interstitial canceled");
                return;
            }
            
            //if no internet connection, executing onClose callback
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                isInterstitialOpened = false;
                AdServerUtils.LogWarning_E("Internet not reachable. Interstitial canceled");
                if (onClose != null)
                {
                    onClose();
                }
                return;
            }

            //load loading chance
            float chance = prop.scrAd_Interval_Chance(AdServerInterstitialType.AdBuddiz) + prop.scrAd_Interval_Chance(AdServerInterstitialType.Chartboost) + prop.scrAd_Interval_Chance(AdServerInterstitialType.AppSponsor) + prop.scrAd_Interval_Chance(AdServerInterstitialType.AdMob);
            // Rolls uniformly between 0 and the total. With weights 2, 1, 1, 0 in check order
            // (flag 1, flag 2, flag 4, flag 8) the total is 4; a roll of 2.5 fails the first test,
            // becomes 0.5, and opens the flag-2 network.
            chance = UnityEngine.Random.value * chance;

            // The close callback ignores the success flag; it clears isInterstitialOpened and
            // fires the interval close event before onClose.
            Action<bool> FinalOnClose = (b) =>
                {
                    isInterstitialOpened = false;
                    EVENT("AdServer_OnIntervalInterstitialClose");
                    if (onClose != null)
                    {
                        onClose();
                    }
                };

            // Marked open and announced before the roll picks a network.
            isInterstitialOpened = true;
            EVENT("AdServer_OnIntervalInterstitialOpen");
            //load interstitials
            if (chance < prop.scrAd_Interval_Chance(AdServerInterstitialType.Chartboost))
            {
                // The first test is strict and the later ones use <=, so when every chance is 0
                // the roll is 0 and the flag-2 network opens.
                AdBuddizChartboostInterstitialDummy.ChartBoostHelper.OpenInterstitial(FinalOnClose);
            }
            else
            {
                chance -= prop.scrAd_Interval_Chance(AdServerInterstitialType.Chartboost);
                if (chance <= prop.scrAd_Interval_Chance(AdServerInterstitialType.AdBuddiz))
                {
                    AdBuddizChartboostInterstitialDummy.AdBuddizHelper.OpenInterstitial(FinalOnClose);
                }
                else
                {
                    chance -= prop.scrAd_Interval_Chance(AdServerInterstitialType.AdBuddiz);
                    if (chance <= prop.scrAd_Interval_Chance(AdServerInterstitialType.AppSponsor))
                    {
                        AppSponsorDummy.AppSponsorPlugin.OpenInterstitial(FinalOnClose);
                    }
                    else
                    {
                        chance -= prop.scrAd_Interval_Chance(AdServerInterstitialType.AppSponsor);
                        if (chance <= prop.scrAd_Interval_Chance(AdServerInterstitialType.AdMob))
                        {
                            AdMobDummy.AdMobPlugin.OpenInterstitial(FinalOnClose);
                        }
                    }
                }
            }
        }
            
        /// <summary>
        /// Per-code call counts for custom interstitials; they live for the whole process and are
        /// not reset by Init.
        /// </summary>
        static Dictionary<string, int> InterstitialShowNums = new Dictionary<string, int>();
        /// <summary>
        /// Returns the count from before the increment, so the first call for a code yields 0, the
        /// second 1, and so on.
        /// </summary>
        static int IncShowNumForInterstitial(string interstitialCode)
        {
            if (!InterstitialShowNums.ContainsKey(interstitialCode))
            {
                InterstitialShowNums.Add(interstitialCode, 0);
            }
            int inum = InterstitialShowNums[interstitialCode];
            InterstitialShowNums[interstitialCode] = inum + 1;
            return inum;
        }

        /// <summary>
        /// Can be called every frame from UpdatePlugin. During the startup delay each call starts
        /// another coroutine; after the delay only the first to resume shows, and the rest stop at
        /// the flag check inside the coroutine.
        /// </summary>
        static void ShowStartupInterstitial()
        {
            if (startupInterstitialAlreadyOpened)
                return;

            customManager.StartCoroutine(ShowStartupInterstitialCoroutine());
        }

        static IEnumerator ShowStartupInterstitialCoroutine()
        {
            var StatupAdProp = FindScreenAdProperties("start");
            // A missing or disabled "start" entry ends the coroutine without setting the flag, so
            // later calls keep repeating the lookup.
            bool enabled = StatupAdProp != null && StatupAdProp.Value.isEnabled;
            if (enabled)
            {
                AdServerProperty prop = StatupAdProp.Value;

                //wait startupDelayTime
                yield return new WaitForSeconds(prop.scrAd_StartDelay);

                // Checked again after the wait, because the other coroutines started during the
                // delay resume here too.
                if (startupInterstitialAlreadyOpened)
                    yield break;
                startupInterstitialAlreadyOpened = true;
                // The result is ignored, so the flag stays set even when being offline or another
                // open interstitial prevented the show.
                ShowInterstitialWithProps(prop, () =>
                    {
                        EVENT("AdServer_OnStartupInterstitialClosed");
                    });
            }
        }
        
        #region PublicMethods
        /// <summary>
        /// Shows a named custom interstitial; reserved names, unknown names and disabled entries
        /// return false without counting a call.
        /// </summary>
        public static bool ShowInterstitial(string interstitialCode, Action OnClosed)
        {
            var customAd = FindScreenAdProperties(interstitialCode);
            bool enabled = customAd != null && customAd.Value.isEnabled && customAd.Value.scrAd_isCustom;
            if (!enabled)
                return false;
            
            AdServerProperty prop = customAd.Value;

            //increment interstitial loading num
            //for show at periodic call num
            int period = prop.scrAd_Custom_period;
            int showNum = IncShowNumForInterstitial(interstitialCode);
            // With period 3, the counts 0, 1, 2, 3 show on the first and fourth calls; a count of
            // 0 always passes, so the first call for a code always shows.
            if (period <= 0 || showNum % period == 0)
            {
                return ShowInterstitialWithProps(prop, OnClosed);
                    
            }
            return false;
        }

        /// <summary>
        /// For interstitial to appear, call this method in the OnApplicationQuit application
        /// </summary>
        public static bool OnCloseInterstitial()
        {
            //if plugin work then show close interstitial
            if (isInited && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // The return value tells whether quitting may go ahead. Not being initialised,
                // being offline, or having no enabled "end" entry all allow it.
                var endAd = FindScreenAdProperties("end");
                bool enabled = endAd != null && endAd.Value.isEnabled;
            
                if (!enabled)
                    return true;

                // An interstitial still on screen holds the quit.
                if (isInterstitialOpened)
                {
                    return false;
                }

                //if chartboost more apps not showed, for case where not do callback before close application
                if (!AdBuddizChartboostInterstitialDummy.ChartBoostHelper.CanCloseMoreApps() && !onCloseInterstitialOpened)
                {
                    // On the first blocked quit this opens the more-apps screen and holds the
                    // quit. A later call skips this block because onCloseInterstitialOpened stays
                    // set, and returns true.
                    isMoreAppsOpened = true;
                    AdBuddizChartboostInterstitialDummy.ChartBoostHelper.OpenMoreApps();//show more apps
                    onCloseInterstitialOpened = true;
                    return false;
                }
            }
            return true;
        }
        
        public static void EnablePluginWork()
        {
            if (!PluginIsWorked)
                AdServerUtils.LogInfo_E("Plugin start working");
            // Only the first switch from false logs; later calls just set the flag again.
            PluginIsWorked = true;
        }
        
        public static void ExecuteHotLink()
        {
            if (isInited)
            {
                // Opens the platform-1 link of the links entry; before local loading has finished,
                // nothing happens.
                Application.OpenURL(LinksProperties.lnk_CurrentHotLink);
            }
        }

        public static void GetHotLinkIcon(Action<Texture2D> onLoadIcon)
        {
            if (isInited)
            {
                // The callback runs later from the coroutine, with null if no icon could be
                // loaded; when not initialised it runs right away with null.
                customManager.StartCoroutine(LoadHotLinkIconFromLocal(onLoadIcon));
            }
            else
            {
                onLoadIcon(null);
            }
        }
        #endregion

        /// <summary>
        /// Runs once, and a repeat call only warns. Each plugin check returns early with isInited
        /// still false, so nothing else in the class starts. isInited becomes true only inside
        /// LoadProperties, after the local properties are parsed.
        /// </summary>
        internal static void Init(string serverAddress, int applicationCode)
        {
            if (isInited)
            {
                AdServerUtils.LogWarning("Duplicate initialization for AdServer. Check that.");
                return;
            }
            if (!AdBuddizChartboostInterstitialDummy.HasAdBuddiz)
            {
                AdServerUtils.LogError("AdBuddiz plugin not installed. AdServer shutdown.");
                return;
            }
            if (!AdBuddizChartboostInterstitialDummy.HasChartboost)
            {
                AdServerUtils.LogError("Chartboost plugin not installed. AdServer shutdown.");
                return;
            }
            if (!MoPubDummy.HasMoPubPlugin)
            {
                AdServerUtils.LogError("MoPub plugin not installed. AdServer shutdown.");
                return;
            }

            ServerAddress = serverAddress;
            ApplicationCode = applicationCode;
            isInterstitialOpened = false;
            // Per-application cache folder: with code 42 the folder is persistentDataPath/42d/,
            // the JSON is stored as 42d/_p, and the icon as 42d/_hli.
            localFile = Application.persistentDataPath + "/" + applicationCode + "d/";
            if (!Directory.Exists(localFile))
                Directory.CreateDirectory(localFile);
            localIconFile = localFile + "_hli";
            localFile += "_p";
            PluginIsWorked = false;
            // Periodic interstitials start out allowed but still wait for PluginIsWorked.
            EnableShowPeriodicInterstitial = true;

            DataLoadedFromServer = false;
            ActualPropertiesLoadedEvented = false;

            // Values set before Init are overwritten here. DevMode is read only when the server
            // request is built, after local loading.
            DevMode = false;
            DebugMode = false;

            CreateCustomManager();
            // The helper must exist first because it hosts the loading coroutine.
            customManager.StartCoroutine(LoadProperties());
        }

        internal static void Stop()
        {
            if (isInited)
            {
                // Stops the network helper only after initialisation has completed.
                AdBuddizChartboostInterstitialDummy.ChartBoostHelper.Stop();
            }
        }

        internal static void UpdatePlugin(float deltaTime)
        {
            // The startup interstitial waits for the server round to finish; on a slow request,
            // LoadPropertiesFromServer may trigger it earlier through its timeout.
            if (isInited && PluginIsWorked && DataLoadedFromServer && !startupInterstitialAlreadyOpened)
            {
                ShowStartupInterstitial();
            }
        }

        internal static void UpdateTimeIntervalInterstitial(float deltaTime)
        {
            // Frame time counts only while no interstitial or more-apps screen is open, so time
            // spent on an ad does not count toward the next one.
            if (PluginIsWorked && !isInterstitialOpened && !isMoreAppsOpened && EnableShowTimePeriodicInterstitial)
            {
                if (timeIntervalInterstitial_enabled && timeIntervalInterstitial_props.isEnabled)
                {
                    timeIntervalInterstitial_timer += deltaTime;
                    // Strict comparison: with the default 60, the ad fires on the first frame
                    // after more than 60 seconds have accumulated.
                    if (timeIntervalInterstitial_timer > timeIntervalInterstitial_props.scrAd_TimeInterval_interval)
                    {
                        timeIntervalInterstitial_enabled = false;
                        AdServerUtils.LogInfo_E("Open time interval interstitial");
                        // Tap ads are paused during the time ad. The close callback restores the
                        // saved switch and restarts the timer at 0; when offline, that callback
                        // runs immediately.
                        bool temp_TapInterval_enabled = tapIntervalInterstitial_enabled;
                        tapIntervalInterstitial_enabled = false;
                        ShowIntervalInterstitialWithProps(timeIntervalInterstitial_props, () =>
                            {
                                timeIntervalInterstitial_timer = 0;
                                timeIntervalInterstitial_enabled = true;
                                tapIntervalInterstitial_enabled = temp_TapInterval_enabled;
                            });
                    }
                }
                else
                    timeIntervalInterstitial_timer = 0;
            }
        }
        
        internal static void UpdateTapIntervalInterstitial(int countTaps)
        {
            if (PluginIsWorked && !isInterstitialOpened && !isMoreAppsOpened && EnableShowTapPeriodicInterstitial)
            {
                if (tapIntervalInterstitial_enabled && tapIntervalInterstitial_props.isEnabled)
                {
                    // Counts taps only while nothing is open; while the tap entry is disabled, the
                    // counter stays at 0.
                    tapIntervalInterstitial_taps += countTaps;
                    if (tapIntervalInterstitial_taps > tapIntervalInterstitial_props.scrAd_TapInterval_interval)
                    {
                        AdServerUtils.LogInfo_E("Open tap interval interstitial");
                        // Mirrors the time path: the time interstitial is paused while this one
                        // shows, then restored in the close callback along with a tap count reset
                        // to 0.
                        tapIntervalInterstitial_enabled = false;
                        bool temp_TimeInterval_enabled = timeIntervalInterstitial_enabled;
                        timeIntervalInterstitial_enabled = false;
                        ShowIntervalInterstitialWithProps(tapIntervalInterstitial_props, () =>
                            {
                                tapIntervalInterstitial_taps = 0;
                                tapIntervalInterstitial_enabled = true;
                                timeIntervalInterstitial_enabled = temp_TimeInterval_enabled;
                            });
                    }
                }
                else
                    tapIntervalInterstitial_taps = 0;
            }
        }

        /// <summary>
        /// Makes AdServer_OnLoadActualParameters fire once per Init, on whichever comes first:
        /// being offline, the startup timeout, or the end of the server round.
        /// </summary>
        static bool ActualPropertiesLoadedEvented = false;
        static IEnumerator LoadProperties()
        {
            AdServerUtils.LogInfo_E("Load local properties");
            // Local properties are parsed before isInited is set, so everything gated on isInited
            // sees parsed data.
            yield return customManager.StartCoroutine(LoadPropertesFromLocal());

            isInited = true;

            AdServerUtils.LogInfo_E("Wait internet connection");
            // While offline, the event fires once so listeners can use the cached properties, then
            // the loop polls each frame until reachability returns.
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if(!ActualPropertiesLoadedEvented)
                {
                    ActualPropertiesLoadedEvented = true;
                    EVENT("AdServer_OnLoadActualParameters");
                }
                yield return null;
            }

            AdServerUtils.LogInfo_E("Load properties from server");
            yield return customManager.StartCoroutine(LoadPropertiesFromServer());
            AdServerUtils.LogInfo_E("AdServer complete load properties");
            if(!ActualPropertiesLoadedEvented)
            {
                ActualPropertiesLoadedEvented = true;
                EVENT("AdServer_OnLoadActualParameters");
            }
            // Set even when the request failed or the reply did not validate, so UpdatePlugin can
            // then show the startup interstitial from the cached properties.
            DataLoadedFromServer = true;
        }

        static bool DataLoadedFromServer = false;
        static IEnumerator LoadPropertiesFromServer()
        {
            // DevMode is read here, when the request starts, not at Init.
            string url = AdServerUtils.GetAPIURLForApplication(ServerAddress, ApplicationCode, DevMode);
            float TimeoutForStatupInterstitial = AdServer.TIMEOUT_FOR_STATUP_INTERSTITIAL;
            WWW www = new WWW(url);
            while (!www.isDone)
            {
                // The startup timeout counts frame time only while PluginIsWorked. On reaching 0
                // it fires the parameters event if that is still pending and shows the startup
                // interstitial from local data, then stays at 0 so this happens once per request.
                if (PluginIsWorked && TimeoutForStatupInterstitial > 0)
                {
                    TimeoutForStatupInterstitial -= Time.deltaTime;
                    if(TimeoutForStatupInterstitial <= 0)
                    {
                        if(!ActualPropertiesLoadedEvented)
                        {
                            ActualPropertiesLoadedEvented = true;
                            EVENT("AdServer_OnLoadActualParameters");
                        }
                        TimeoutForStatupInterstitial = 0;
                        ShowStartupInterstitial();
                    }
                }
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
            {
                // Validated before writing, so a reply that fails parsing does not replace the
                // cached file.
                if (AdServerUtils.ParseReceivedPropertiesWithoutErrors(www.text, url))
                {
                    // Saved first and then parsed by reloading the file, so server and cached data
                    // go through the same parse, which also resets the periodic timer and tap
                    // count.
                    File.WriteAllText(localFile, www.text);
                    yield return customManager.StartCoroutine(LoadPropertesFromLocal());
                    // The icon is fetched only after a valid server reply.
                    yield return customManager.StartCoroutine(LoadHotLinkIcon(LinksProperties.lnk_CurrentHotLink_Icon));
                }
                else
                {
                    yield break;
                }
            }
            else AdServerUtils.LogError("Error receive data: " + www.error);
        }

        static IEnumerator LoadPropertesFromLocal()
        {
            // On first run or after storage is cleared, the cache file is seeded from the packed
            // default so the file read below has a source.
            if (!File.Exists(localFile))
            {
                // The packed file ships in Resources, which a built player reads only through Resources.Load.
                TextAsset packed = Resources.Load("AdServer/DefaultProps") as TextAsset;
                if (packed == null)
                {
                    AdServerUtils.LogError("Can't find packed file with default server settings. Generate packed file in editor.");
                    yield break;
                }
                File.WriteAllText(localFile, packed.text);
            }

            // A Windows path starts with its drive, so the file URL takes one more slash there;
            // other platforms' paths start with their own.
            WWW www = new WWW("file://" + (Application.platform == RuntimePlatform.WindowsEditor ? "/" : string.Empty) + localFile);
            while (!www.isDone)
            {
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
            {
                // Parse errors are left to AdServerUtils; an empty file takes the else branch and
                // is reported like a read error.
                ParseProperties(www.text);
            }
        else Debug.LogError("Error load local data. " + www.error);
        }

        /// <summary>
        /// Replaces both ad arrays outright, but keeps the previous application and link entries
        /// when the new content lacks them.
        /// </summary>
        static void ParseProperties(string content)
        {
            AdServerProperty? AppProps;
            AdServerProperty? LinkProps;
            AdServerUtils.ParseProperties(content, out AppProps, out ScreenAdsProperties, out BannersProperties, out LinkProps);
            if (AppProps != null)
                AppProperties = AppProps.Value;
            if (LinkProps != null)
                LinksProperties = LinkProps.Value;
            //config for Time interstitial
            var time_props = FindScreenAdProperties("interval");
            // Finding an "interval" entry turns the timer on and restarts it at 0 even if the
            // entry itself is disabled; isEnabled is checked on every update instead.
            if (time_props != null)
            {
                timeIntervalInterstitial_enabled = true;
                timeIntervalInterstitial_props = time_props.Value;
                timeIntervalInterstitial_timer = 0;
            }
            else
            {
                timeIntervalInterstitial_enabled = false;
                timeIntervalInterstitial_timer = 0;
            }

            //config for tap interstitial
            var tap_props = FindScreenAdProperties("tap");
            // Same as the interval case: a found "tap" entry turns counting on and restarts it at
            // 0, and isEnabled is checked per update.
            if (tap_props != null)
            {
                tapIntervalInterstitial_enabled = true;
                tapIntervalInterstitial_props = tap_props.Value;
                tapIntervalInterstitial_taps = 0;
            }
            else
            {
                tapIntervalInterstitial_enabled = false;
                tapIntervalInterstitial_taps = 0;
            }
        }

        /// <summary>
        /// Downloads the icon and stores it re-encoded as PNG in the local cache; a failure only
        /// logs and keeps whatever icon was cached before.
        /// </summary>
        static IEnumerator LoadHotLinkIcon(string link)
        {
            if (!string.IsNullOrEmpty(link))
            {
                WWW www = new WWW(link);
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    Texture2D icon = www.texture;
                    File.WriteAllBytes(localIconFile, icon.EncodeToPNG());
                }
                else
                {
                    AdServerUtils.LogInfo_E("cant load icon from " + link);
                }
            }
            else
            {
                AdServerUtils.LogWarning_E("cant load icon from empty link");
            }
        }

        /// <summary>
        /// The finally block makes the callback run once however the coroutine ends, including the
        /// early yield break when no packed icon exists, in which case result is still null.
        /// </summary>
        static IEnumerator LoadHotLinkIconFromLocal(Action<Texture2D> onLoadIcon)
        {
            Texture2D result = null;
            try
            {
                if (!File.Exists(localIconFile))
                {
                    Texture2D packedIcon = Resources.Load("AdServer/DefaultHotLinkIcon") as Texture2D;
                    if (packedIcon == null)
                    {
                        AdServerUtils.LogError("Can't find packed hot link icon. Generate packed file in editor.");
                        yield break;
                    }
                    // Seeds the cache from the packed icon so the file read below has a source.
                    File.WriteAllBytes(localIconFile, packedIcon.EncodeToPNG());
                }

                WWW www = new WWW("file://" + (Application.platform == RuntimePlatform.WindowsEditor ? "/" : string.Empty) + localIconFile);
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    result = www.texture;
                }
                else AdServerUtils.LogError("Error load local hot link icon. " + www.error);
            }
            finally
            {
                if (onLoadIcon != null)
                    onLoadIcon(result);
            }
        }
    }
}
