/*
 * Drives the runner. FixedUpdate holds a fixed horizontal speed and applies queued jumps. Update
 * reads touches (the right half of the screen jumps, the left half throws a gift), tracks distance
 * in ScoresData and raises difficulty at growing distance thresholds. Triggers pick up toys or end
 * the run on obstacles. HouseScript and Gift call back with hits, misses and wasted gifts, which
 * drive the combo bar and the deer spawn. GameOver reports scores and achievements, then allows
 * Restart after three seconds; Restart may show a rewarded ad before reloading scene 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	
	#region public variables
	public bool godMode = false;
	public Vector2 jumpForce = new Vector2(1f, 13f);
	public bool jump = false; 
	public Transform snow;

	public GameObject Present;
	public GameObject PickFX;
	public Transform presentSpawnPoint;
	public GameObject StepFX;
	public Transform stepPoint;
	public GameObject comboDeer;

	public float movementSpeed = 4f;
	public float jumpDistance = 3.5f;

	//ui components
	public Text distance;
	public Text toysCollected;
	public Image comboProgressBar;
	public GameObject gameOverWindow;

	//sounds
	public AudioClip[] stepSounds;
	public AudioClip[] pickUpSounds;
	public AudioClip[] giftDropSounds;
	public AudioClip[] giftSounds;
	public AudioClip[] giftThrowSounds;

	//Game Over data id
	public Text totalScoresText;
	public Text distanceText;
	public Text housesText;
	public Text housesMissedText;
	public Text giftsWastedText;

	public GameObject helpPanel;
	#endregion

	#region private variables
	GameObject _houseCombo_go; //TEXT
	int _houseComboFontSize;

	Animator _anim;
	AudioSource _audio;
	Rigidbody2D _rigidBody;

	int _toysCollected;
	/// <summary>
	/// _houseCombo counts hits since the last miss; _comboEvent builds weighted points toward
	/// comboEventGoal.
	/// </summary>
	int _houseCombo = 0;
	float _comboEvent = 0f;

	public Vector2 spawnPosition = new Vector2(1.8f, 1.61f);

	public Vector2 presentThrowForce = new Vector2(0, 3f);

	bool _grounded = true;

	/// <summary>
	/// The gap to the next difficulty change grows by the modifier each time, so changes happen at
	/// distances 75, 165, 273, 402 and so on.
	/// </summary>
	float _distanceTresholdInc = 75f;
	float _distanceTresholdMod = 1.2f;


	public float comboEventGoal = 50;

	

	private ScoresData scores;
	/// <summary>
	/// Missing this many houses ends the run.
	/// </summary>
	int _maxMissedHouses = 25;

	/// <summary>
	/// Finished effects are deactivated and pushed here after one second, then popped and reused
	/// before any new ones are instantiated.
	/// </summary>
	Stack<GameObject> _stepFXPool;
	Stack<GameObject> _picksPool;
	WaitForSeconds _waitForOneSecond;

	float _difficulty = 0f;
	int _distanceTreshold;
	bool _isGameOver = false;
	bool _isFallen = false;
	bool _canRestart = false;
	/// <summary>
	/// Stored in PlayerPrefs; counts restarts since the last finished rewarded ad.
	/// </summary>
	int _gamesWithoutAds = 0;
	bool _isFirstLaunch = false;

	bool _isAdShowing = false;
	#endregion
	// Use this for initialization
	void Awake () {
		_anim = GetComponent<Animator>();
		_rigidBody = GetComponent<Rigidbody2D>();
		_audio = GetComponent<AudioSource>();

		_houseCombo_go = GameObject.Find("HouseCombo_txt");
		_houseComboFontSize = _houseCombo_go.GetComponent<Text>().fontSize;
		_houseCombo_go.SetActive(false);

		snow.localPosition = new Vector2(2.5f, 0);
		snow.localRotation = Quaternion.identity;

		_comboEvent = 0f;
		comboProgressBar.fillAmount = 0f;
		_distanceTreshold = (int)_distanceTresholdInc;
		_isGameOver = false;
		gameOverWindow.SetActive(false);
		transform.position = spawnPosition;

		scores = new ScoresData();

		_stepFXPool = new Stack<GameObject>(3);
		_picksPool = new Stack<GameObject>(3);
		_waitForOneSecond = new WaitForSeconds(1.0f);

		_gamesWithoutAds = PlayerPrefs.GetInt("gamesWithoutAds", 0);

        // Reads the flag and then clears it, so the help panel appears only on the first launch.
        _isFirstLaunch = PlayerPrefs.GetInt("isFirstLaunch", 1) == 1;
		PlayerPrefs.SetInt("isFirstLaunch", 0);
        if(_isFirstLaunch){
          helpPanel.SetActive(true);
        }
	}

	/*********************
	****   Jumping   *****
	*********************/
	void OnCollisionEnter2D(Collision2D collision){
		// Any collision while airborne counts as landing; the flag keeps the sound and trigger
		// from repeating on every contact.
		if(!_grounded){	
			_audio.PlayOneShot(stepSounds[Random.Range(0, stepSounds.Length)], 0.5f);
			_grounded = true;
			_anim.SetTrigger("grounded");
		}
	}
	void OnTriggerEnter2D(Collider2D other){
		
		// Triggers are ignored after game over, so a second obstacle cannot start GameOver again.
		if(_isGameOver) return;

		switch(other.tag){
			//catch obstacle
			case "Obstacle":
			if(godMode) return;
				// _isFallen stops FixedUpdate from setting velocity, so the body is no longer
				// driven forward.
				_isFallen = true;
				_anim.SetTrigger("tripping");
				StartCoroutine(GameOver());
			break;

			//pickup Collectibles
			case "Collectible":
				other.gameObject.SetActive(false);
				// Requires a Collectable component on the collider's object.
				_toysCollected += other.GetComponent<Collectable>().amount;
				toysCollected.text = _toysCollected.ToString();
				_audio.PlayOneShot(pickUpSounds[Random.Range(0, pickUpSounds.Length)], 0.3f);
				GameObject fx;
				if(_picksPool.Count > 0){
					fx = _picksPool.Pop();
					fx.transform.position = other.transform.position;
					fx.transform.rotation = Quaternion.identity;
					fx.SetActive(true);
				}else{
					fx = (GameObject)Instantiate(PickFX, other.transform.position, Quaternion.identity);
				}
				
				// The effect goes to the pool after one second even when it was freshly created,
				// so the pool grows to the largest number of effects alive at once.
				StartCoroutine(ReturnToPool(fx, _picksPool));
			break;
		}

		
	}

	IEnumerator GameOver(){
		_isGameOver = true;

		// Scores below 100 are not posted.
		if(scores.GetTotalScores() >= 100){
			Social.ReportScore(scores.GetTotalScores(), "LEADERBOARD_ID", (bool success) => {});
		}

		//at least 1km
		if(scores.distance >= 1000){
			if(scores.giftsWasted == 0 && scores.housesMissed == 0)
				Social.ReportProgress("ACHIEVEMENT_ID_PERFECT_RUN", 100.0f, (bool success) => { });
		}
		else if(scores.distance >= 100){
			Social.ReportProgress("ACHIEVEMENT_ID_DISTANCE", 100.0f, (bool success) => { });
		}

		if(scores.houses > 0){
			// Adds this run's hits to an incremental achievement.
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_HOUSES_TOTAL", scores.houses, (bool success) => { });
		}

		SetUpGameOverWindow();

		// Restart stays blocked for three seconds, and the window appears at the moment restart
		// opens.
		yield return new WaitForSeconds(3);
		_canRestart = true;
		gameOverWindow.SetActive(true);
	}

	//update GameOver text message
	void SetUpGameOverWindow(){
		totalScoresText.text = "Your score: " + scores.GetTotalScores();
		distanceText.text = "Distance: " + scores.distance;
		housesText.text = "Houses: " + scores.houses;
		housesMissedText.text = "Houses missed: " + scores.housesMissed;
		giftsWastedText.text = "Gifts wasted: " + scores.giftsWasted;
	}

	/*********************
	******  Update  ******
	*********************/
	void Update () {
		// Once the run is over, input and distance updates stop, whether or not restart is open
		// yet.
		if(_canRestart){
			return;
		}
		if(_isGameOver) { return; }
		//****  Input  ****
		if(Input.touchCount > 0){
			float width;
			TouchPhase touch;

			foreach(Touch t in Input.touches)
			{
				touch = t.phase;
				if (touch == TouchPhase.Began) 
				{
		            // Normalised touch x: on a 1000-pixel-wide screen, a touch at 800 gives 0.8
		            // and jumps, while a touch at 300 gives 0.3 and throws.
		            width = t.position.x / Screen.width;

		            if(width > 0.5f){
						Jump();
					}else{
						ThrowGift();
					}

		       	}
			}	
		}
		//how far we've moved
		scores.distance = (int)(transform.position.x - spawnPosition.x);

		//distance level with different game appearance
		if(scores.distance > _distanceTreshold){
			// ChangeDifficulty moves the threshold forward by at least 90, so this fires once per
			// threshold.
			ChangeDifficulty();
		}
		//update screen text
		distance.text = scores.distance.ToString();
	}

	public void Restart(){
		if(!_canRestart) return; 
		// An ad is offered only after more than three restarts without one, on runs over 300, and
		// when the placement is ready. After the ad, Restart has to be called again to reload.
		if(_gamesWithoutAds > 3 && scores.distance > 300 && Advertisement.IsReady("rewardedVideo")){
			ShowAdvert();
		}else{
			_gamesWithoutAds++;
			PlayerPrefs.SetInt("gamesWithoutAds", _gamesWithoutAds);
			SceneManager.LoadScene(1);
		}
	}

	public void ThrowGift(){
		// No throw without toys; each throw spends one.
		if(_toysCollected <= 0) return;
		_toysCollected--;
		toysCollected.text = _toysCollected.ToString();

		GameObject obj = (GameObject)Instantiate(Present, new Vector2(presentSpawnPoint.position.x, presentSpawnPoint.position.y), presentSpawnPoint.transform.rotation);

		//if it drops on the ground
		obj.GetComponent<Gift>()._player = this;
		//apply force and play sound
		Rigidbody2D objBody = obj.GetComponent<Rigidbody2D>();
		if(!objBody) return;
		_audio.PlayOneShot( giftThrowSounds[Random.Range(0, giftThrowSounds.Length)], 0.5f);
		// Only the forward push is random, between 1 and 2; the upward part keeps
		// presentThrowForce.y.
		presentThrowForce.x = Random.Range(1f, 2f);
		objBody.AddForce(presentThrowForce, ForceMode2D.Impulse);
		// Gifts are removed five seconds after being thrown, whether or not they landed.
		Destroy(obj, 5f);
	}

	public void Jump(){
		// Only sets a flag; FixedUpdate applies the impulse on the next physics step, and the next
		// collision sets _grounded again.
		if(_grounded){
			_grounded = false;
			jump = true;
			_anim.SetTrigger("jump");
		}
	}
	//when a gift falls on the ground
	public void OnGiftDrop(Gift gift){
		scores.giftsWasted++;
		_audio.PlayOneShot(  giftDropSounds[Random.Range(0, giftDropSounds.Length)], 0.5f);
	}

	public void HouseHit(int points){
		if(_houseCombo == 0){ //start of the combo
			_houseCombo_go.SetActive(true);
		}
		_audio.PlayOneShot(giftSounds[Random.Range(0, giftSounds.Length)], 0.3f);
		scores.houses++;
		_houseCombo ++;
		// comboEventGoal is a float, so the division is not truncated. With a goal of 50, 5 points
		// at combo 10 add 5 × (1 + 0.2 × 0.6) = 5.6.
		_comboEvent += points * (1 + (_houseCombo / comboEventGoal) * 0.6f);
		comboProgressBar.fillAmount = _comboEvent / comboEventGoal;
		// A full bar spawns a deer and empties the bar, but the hit combo keeps counting.
		if(_comboEvent >= comboEventGoal){
			//achievement unlocked
			activateComboEvent();
			_comboEvent = 0;
			Social.ReportProgress("ACHIEVEMENT_ID_COMBO", 100.0f, (bool success) => { });
		}

		//Give us 25 houses
		if(scores.houses == 25){
			Social.ReportProgress("ACHIEVEMENT_ID_25_HOUSES", 100.0f, (bool success) => { });
		}

		_houseCombo_go.GetComponent<Text>().text = "x" + _houseCombo;
		// The counter text grows by one font size and 0.1 scale per hit until its scale reaches
		// 1.5.
		if(_houseCombo_go.transform.localScale.x < 1.5f){
			_houseCombo_go.GetComponent<Text>().fontSize++;
			_houseCombo_go.transform.localScale = new Vector2(_houseCombo_go.transform.localScale.x + 0.1f, _houseCombo_go.transform.localScale.y + 0.1f );
		}
	}
	public void HouseMiss(int points){
		scores.housesMissed++;

		// A miss resets the combo text to its saved font size and unit scale and hides it;
		// _comboEvent progress is kept.
		if(_houseCombo != 0){
			_houseCombo = 0;
			_houseCombo_go.transform.localScale = new Vector2(1f, 1f);
			_houseCombo_go.GetComponent<Text>().fontSize = _houseComboFontSize;
			_houseCombo_go.SetActive(false);
		}

		//Hardcore reached - Fail!
		if(scores.housesMissed >= _maxMissedHouses && !_isGameOver){
			Camera.main.GetComponent<CameraController>().IsFollowing = false;
			StartCoroutine(GameOver());
			Social.ReportProgress("ACHIEVEMENT_ID_MISSED_HOUSES", 100.0f, (bool success) => { });
		}
	}
	private void activateComboEvent(){
		// The deer starts 8 units behind the player at a fixed height and overtakes at its boosted
		// speed.
		Instantiate(comboDeer, new Vector2(transform.position.x - 8, 1.61f), Quaternion.identity);
		comboProgressBar.fillAmount = 0;
	}

	void FixedUpdate () {
		//can't move while falling
		if(_isFallen){
			return;
		}
		// x velocity is overwritten on every physics step, so horizontal speed stays at
		// movementSpeed and only y comes from physics.
		_rigidBody.velocity = new Vector2(movementSpeed, _rigidBody.velocity.y);
		if(jump){
			_rigidBody.AddForce(jumpForce, ForceMode2D.Impulse);
			jump = false;
		} 
	}
	public void Step(){
      // Plays only while grounded and before game over, and reuses effects from the same kind of
      // pool as pickups.
      if(!_grounded || _isGameOver) return;
      	_audio.PlayOneShot(stepSounds[Random.Range(0, stepSounds.Length)], 0.3f);
      
      GameObject fx;
      if(_stepFXPool.Count > 0){
      	fx = _stepFXPool.Pop();
      	fx.transform.position = stepPoint.transform.position;
		fx.transform.rotation = StepFX.transform.rotation;
		fx.SetActive(true);
      }else{
		fx = (GameObject)Instantiate(StepFX, stepPoint.transform.position, StepFX.transform.rotation);
      }
      
		StartCoroutine(ReturnToPool(fx, _stepFXPool));
    }

    /// <summary>
    /// The object is deactivated before it is pushed, so pooled objects stay hidden until they are
    /// popped and moved.
    /// </summary>
    IEnumerator ReturnToPool(GameObject obj, Stack<GameObject> pool){
		yield return _waitForOneSecond;
		obj.SetActive(false);
		pool.Push(obj);
	}

	public void PlaySound(AudioClip clip){
		_audio.PlayOneShot(clip);
	}

	private void ChangeDifficulty(){
		// The compound assignment grows the increment first, then adds its truncated value to the
		// threshold.
		_distanceTreshold += (int)(_distanceTresholdInc *= _distanceTresholdMod);

		// Below 1, each crossing adds 0.1 difficulty; speed, jump distance, animation speed and
		// snow offset grow only while speed is under 8. Once difficulty is no longer below 1, the
		// next crossing steps all of them back by one notch.
		if(_difficulty < 1f){
			_difficulty += 0.1f;
			if(movementSpeed < 8){
				movementSpeed += 0.4f;
				jumpDistance += 0.4f;
				_anim.speed += 0.1f;
				snow.Translate(new Vector2(0.5f, 0));
				snow.Rotate(new Vector3(0,0, -6));
			}
		}else{
			_difficulty -= 0.1f;
			movementSpeed -= 0.4f;
			jumpDistance -= 0.4f;
			_anim.speed -= 0.1f;
			snow.Translate(new Vector2(-0.5f, 0));
			snow.Rotate(new Vector3(0,0, 6));
		}
	}

	public float GetDifficulty(){
		return _difficulty;
	}

	public void ShowAdvert(){
		if(_isAdShowing) return;
		// Restart is blocked while the ad plays, and HandleShowResult opens it again. If no ad is
		// ready, restart just stays open.
		if(Advertisement.IsReady("rewardedVideo")) {
			_canRestart = false;
			_isAdShowing = true;

            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }else{
			_canRestart = true;
		}
	}

	/// <summary>
	/// Every result opens restart again, but only a finished ad resets the counter; a skipped or
	/// failed ad leaves it unchanged.
	/// </summary>
	void HandleShowResult(ShowResult result){
		_canRestart = true;
		_isAdShowing = false;
		switch (result)
		{
			case ShowResult.Finished:
				_gamesWithoutAds = 0;
				PlayerPrefs.SetInt("gamesWithoutAds", _gamesWithoutAds);
				break;
			case ShowResult.Skipped:
				break;
			case ShowResult.Failed:
				break;
		}
	}
	public void ShowLeaderBoardUI(){
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID");
	}
	public void ShowAchievementsUI(){
		Social.ShowAchievementsUI();
	}
}

/******* Supporting classes

*******/
public class ScoresData {
	public int distance;
	public int houses;
	public int housesMissed;
	public int giftsWasted;

	//points for each thing
	int distanceModifier = 1;
	int housesModifier = 10;
	int housesMissedModifier = -5;
	int giftsWastedModifier = -1;

	/// <summary>
	/// Each metre of distance scores 1, each house 10, each miss -5 and each wasted gift -1, with
	/// the total floored at 0. Example: 200 distance, 10 houses, 4 misses and 3 wasted gifts give
	/// 200 + 100 - 20 - 3 = 277.
	/// </summary>
	public int GetTotalScores(){
		int sum = this.distance * this.distanceModifier +
		this.houses * this.housesModifier +
		this.housesMissed * this.housesMissedModifier +
		this.giftsWasted * this.giftsWastedModifier;
		if(sum < 0) sum = 0;
		return sum;
	}
	
}
