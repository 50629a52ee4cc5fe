/*
 * A house that can be hit only once. The first Present that touches its trigger is hidden, the
 * house lights up, a one-second effect spawns and presentsToGive is reported to Player. If the
 * player gets more than 6 units past the house first, a miss is reported instead.
 */
using UnityEngine;

public class HouseScript : MonoBehaviour {
	Player _player;

	public GameObject lights;
	public GameObject hitFX;
	public int presentsToGive;

	bool _isActive = true;

	void Start(){
		
		_player = (Player)GameObject.FindWithTag("Player").GetComponent(typeof(MonoBehaviour));
	}
	void OnTriggerEnter2D(Collider2D other){
		if(_isActive && other.tag == "Present"){
			other.gameObject.SetActive(false);
			lights.SetActive(true);
			_player.HouseHit(presentsToGive);
			_isActive = false;
			GameObject fx = (GameObject)Instantiate(hitFX, other.transform.position, Quaternion.identity);
			Destroy(fx, 1);
		}
	}

	public void Update(){
		if(!_isActive) return;
		float distance = _player.transform.position.x - transform.position.x;
		if(distance > 6){
			_player.HouseMiss(presentsToGive);
			_isActive = false;
		}
	}
}
