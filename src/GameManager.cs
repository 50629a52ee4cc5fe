/*
 * Persists across scene loads, activates Google Play Games and starts sign-in, and makes its
 * buttons interactable only after a successful login. isReady becomes true as soon as the platform
 * is activated, before the login result arrives, and StartGame checks it before loading scene 1.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

	public static bool isReady = false;
	[SerializeField] Button[] buttons;

	void Awake () {
	  DontDestroyOnLoad(gameObject);
	}

	void Start () {
	  ActivateButtons(false);

	  GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
	  GooglePlayGames.PlayGamesPlatform.Activate();
	  isReady = true;
	  Social.localUser.Authenticate((bool success) => {
	    if(success){
	      ActivateButtons(true);
	      Debug.Log("player logged in");
	    }else{
	      Debug.Log("login failed");
	    }
	  });
	}

	void ActivateButtons(bool val = true){
	  for(int i = 0; i < buttons.Length; i++){
	      buttons[i].interactable = val;
	    }
	}

	public void ShowLeaderBoardUI(){
	  Debug.Log( "ShowLeaderBoardUI" );
	  Social.ShowLeaderboardUI();
	}
	public void ShowAchievementsdUI(){
	  Debug.Log( "ShowAchievementsUI" );
	  Social.ShowAchievementsUI();
	}
}
