/*
 * Holds how many toys Player adds when it picks up this object.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
	public int amount = 1;
}
