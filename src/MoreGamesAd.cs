/*
 * Starts a RevMob session for the current platform when the object starts, and opens its link on
 * request; ShowMoreGamesAd needs Start to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoreGamesAd : MonoBehaviour
{

	private static readonly Dictionary<string, string> 
	REVMOB_APP_IDS = new Dictionary<string, string>()
	{
		{ "Android", "REVMOB_ANDROID_APP_ID" },
		{ "IOS", "REVMOB_IOS_APP_ID" }
	};
	
	private RevMob revmob;
	private RevMobLink link;

	private void Start()
	{
		revmob = RevMob.Start (REVMOB_APP_IDS, gameObject.name);
		link = revmob.CreateLink();
	}

    public void ShowMoreGamesAd()
	{
		link.Open();
	}
}
