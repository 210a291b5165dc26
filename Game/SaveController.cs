/*
 * Keeps player settings in PlayerPrefs: an ads switch stored as a marker value, the current weapon
 * name, and money and hearts, saved through their own controllers.
 */
using UnityEngine;

public class SaveController : Singleton<SaveController>
{
    bool isFirstPaused = false;

    bool m_isEnableAds;

    public bool IsEnableAds
    {
        get { return m_isEnableAds; }
        set {
            m_isEnableAds = value;
            // Disabling writes the marker and saves at once; both ad controllers follow the flag
            // either way.
            if (!m_isEnableAds)
            {
                PlayerPrefs.SetInt("ads", 133456);
                PlayerPrefs.Save();

                ChartboostController.Instance.IsEnabled = false;
                MoceanController.Instance.IsEnabled = false;
            }
            else
            {
                ChartboostController.Instance.IsEnabled = true;
                MoceanController.Instance.IsEnabled = true;
            }
        }
    }

    void Awake()
    {
        // Ads start disabled only when the stored value equals the marker that the setter writes.
        int ads = PlayerPrefs.GetInt("ads", 0);
        if (ads == 133456)
        {
            IsEnableAds = false;
        }
        else
        {
            IsEnableAds = true;
        }
    }

    void OnApplicationQuit()
    {
        MoneyBar.Instance.Save();
        HeartButton.Instance.Save();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Saves when the app is paused as well as on quit.
        if (pauseStatus)
        {
            MoneyBar.Instance.Save();
            HeartButton.Instance.Save();
        }
    }

    public string GetWeaponName()
    {
        return PlayerPrefs.GetString("currWeapon", string.Empty);
    }

    /// <summary>
    /// Does not call PlayerPrefs.Save, so the name is written when prefs are next saved.
    /// </summary>
    public void SaveWeaponName(string weaponName)
    {
        PlayerPrefs.SetString("currWeapon", weaponName);
    }
}
