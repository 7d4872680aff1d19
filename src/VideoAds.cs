/*
 * Plays rewarded video ads through Unity Ads; only the credits variant registers a callback, and a
 * finished view adds NumCredits to GameVars.Credits, saves them and refreshes the start screen
 * text.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAds : MonoBehaviour
{
	public static VideoAds Instance;

    public int NumCredits = 2000;
  
	void Awake(){ Instance = this;
    }

	public void ShowRewardedAd()
    {
		// Shown without options, so no result is handled and no reward is given here.
		Advertisement.Show ("rewardedVideo");
	}
    public void ShowRewardedCreditsAd()
    {
        Debug.Log("Show Credits Rewarded");
        // Check if UnityAds ready before calling Show method:
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleCreditsShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            Debug.Log("No Rewarded Available");
        }
    }

    void HandleCreditsShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Reward the player with credits.

                GameVars.Credits += NumCredits;
                GameVars.SaveCredits();
                StartUI.Instance.UpdateCreditsText();

                break;
            // Skipped and failed views are only logged and grant nothing.
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
