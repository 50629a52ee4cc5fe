/*
 * Runs a deer, spawned by a filled house combo, along the ground; each object its trigger touches
 * is hidden and a crack sound plays. It starts in boost at twice the player's speed and drops to
 * 1.4 times once it is 2 units ahead. It pans its audio by that gap and destroys itself more than
 * 15 units ahead.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ComboDeer : MonoBehaviour {

	DeerState _state;
	public AudioClip[] CrackSounds;

	AudioSource _audio;
	Player _player;
	float _velocity = 5;

	void Start () {
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		if( _player == null){
			Debug.LogError("there is no Player on the scene");
		}
		SetState(DeerState.STATE_BOOST);
		_audio = GetComponent<AudioSource>();
	}
	void Update () {
		float distance = transform.position.x - _player.transform.position.x;
		if(_state == DeerState.STATE_BOOST && distance >= 2f){
			SetState(DeerState.STATE_NORMAL);
		}
		if(distance > 15f){
			Destroy(gameObject);
		}
		_audio.panStereo = distance / 15f;
	}
	void FixedUpdate () {
		// Lerping from x to x + velocity by fixedDeltaTime moves velocity × fixedDeltaTime per
		// physics step, so velocity acts as units per second.
		transform.position = Vector2.Lerp(transform.position, new Vector2(transform.position.x + _velocity, transform.position.y), Time.fixedDeltaTime);
	}
	void OnTriggerEnter2D(Collider2D collider){
		_audio.PlayOneShot(CrackSounds[Random.Range(0, CrackSounds.Length)], 0.7f);
		collider.gameObject.SetActive(false);
	}
	void SetState(DeerState state){
		_state = state;
		switch(_state){
			case DeerState.STATE_BOOST:
				_velocity = _player.movementSpeed * 2f;
			break;
			case DeerState.STATE_NORMAL:
				_velocity = _player.movementSpeed * 1.4f;
			break;
		}
	}
}
