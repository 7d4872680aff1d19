using UnityEngine;
using UnityEngine.Advertisements;

public class InterstitialsAds : MonoBehaviour
{
    public static InterstitialsAds Instance;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject); //The delayed ad of GoHome shows after the scene has changed
    }

    public void ShowDelayedAd(float delay)
    {
        // Called by name, so renaming ShowAd gives no compile error and the ad never shows.
        Invoke("ShowAd", delay);
    }

    private void ShowAd()
    {
        if (Advertisement.IsReady("video"))
            Advertisement.Show("video");
    }
}
