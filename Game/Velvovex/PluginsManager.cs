using UnityEngine;

namespace Velvovex
{
    // The scene object that starts the ad plug-in and holds its managers.
    public class PluginsManager : MonoBehaviour
    {
        public string adServerAddress;
        public int adServerApplicationCode;

        public static PluginsManager Instance { get; private set; }

        // Init runs in Awake so that the game's Awake (SaveController) can turn the periodic ads off afterwards.
        void Awake()
        {
            Instance = this;
            AdServer.Init(adServerAddress, adServerApplicationCode);
        }

        void Start()
        {
            AdServer.EnablePluginWork();
        }

        void OnApplicationQuit()
        {
            AdServer.Stop();
        }

        public T AddCustomManager<T>() where T : MonoBehaviour
        {
            GameObject holder = new GameObject(typeof(T).Name);
            holder.transform.parent = transform;
            return holder.AddComponent<T>();
        }
    }
}
