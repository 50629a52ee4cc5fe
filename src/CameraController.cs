/*
 * Moves the camera only along x, keeping it ahead of the player while IsFollowing is true; Player
 * turns following off when too many houses are missed.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public Transform Player;
	public float playerShift = 1.0f;

	public bool IsFollowing { get; set; }

	public void Awake(){
	}

	public void Start () {
	  IsFollowing = true;
	}

	public void Update () {
		float newPos_x = transform.position.x;
		float newPos_y = transform.position.y;
		if(IsFollowing){
	      float playerDist = Mathf.Abs(newPos_x - Player.position.x);
	      // Example: with playerShift 1, the player at 10 and the camera at 10.5, the gap 0.5 is
	      // below 1, so the camera jumps to 11.
	      if(playerDist < playerShift) {
	      	newPos_x = Player.position.x + playerShift;
	      }
		}
		transform.position = new Vector3(newPos_x, newPos_y, transform.position.z);
	}
}
