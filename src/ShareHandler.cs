/*
 * Builds a share message whose subject includes the player's total score when it is positive, then
 * opens the Android native share dialog through Prime31's EtceteraAndroid.
 */
using UnityEngine;
using Prime31;

public class ShareHandler : MonoBehaviour {


	public static ShareHandler Instance;

	void Awake(){
		Instance = this;
	}

	public void Share(){
		HandleShare();
	}



	void HandleShare(){

		string text = "I'm playing Traffic Racing. #trafficracing Android: https://share.example/android iPhone/iPad: https://share.example/ios";

		string subject = Game.Instance != null && Game.Instance.TotalScore > 0 ? "Beat my Score in'Traffic Racing' game : " + Game.Instance.TotalScore : "Check out 'Traffic Racing' game";

		EtceteraAndroid.shareWithNativeShareIntent(text,subject,subject,null);
	}
}
