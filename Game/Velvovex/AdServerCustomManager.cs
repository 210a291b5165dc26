using UnityEngine;
using System;

namespace Velvovex
{
    // Created by AdServer on the plug-in object: runs its coroutines, receives its messages and drives it each frame.
    public class AdServerCustomManager : MonoBehaviour
    {
        public static event Action OnLoadedActualPropertiesFromServer;

        void Update()
        {
            AdServer.UpdatePlugin(Time.deltaTime);
            AdServer.UpdateTimeIntervalInterstitial(Time.deltaTime);

            int taps = 0;
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                    taps++;
            }
            AdServer.UpdateTapIntervalInterstitial(taps);
        }

        void AdServer_OnLoadActualParameters()
        {
            if (OnLoadedActualPropertiesFromServer != null)
                OnLoadedActualPropertiesFromServer();
        }
    }
}
