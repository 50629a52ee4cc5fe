/*
 * Destroys its object time seconds after it wakes; zero destroys it at the end of the current
 * frame.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {
	public float time = 0f;

	void Awake () {
		Destroy(this.gameObject, time);
	}
}
