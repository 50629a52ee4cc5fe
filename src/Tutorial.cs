/*
 * On wake, a coroutine shows the right-button hint after one second and later the left-button
 * hint, each for five seconds, then destroys its own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public GameObject leftButtonHelp;
	public GameObject rightButtonHelp;

	bool showLeftText = false;
	bool showRightText = false;

	void Awake()
	{
		StartCoroutine (Hide ());
	}

	IEnumerator Hide()
	{
		yield return new WaitForSeconds (1);

		rightButtonHelp.SetActive (true);

		yield return new WaitForSeconds (5);

		rightButtonHelp.SetActive (false);

		// The left hint appears 26 seconds after Awake: 1 + 5 + 15.
		yield return new WaitForSeconds (15);

		leftButtonHelp.SetActive (true);

		yield return new WaitForSeconds (5);

		leftButtonHelp.SetActive (false);

		Destroy (gameObject);
	}
}
