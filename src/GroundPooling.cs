/*
 * When the player enters this trigger, picks one of three layouts for the obstacle, collectable
 * and house objects. It then moves otherPref forward by shift and resets its y to 0.
 */
using UnityEngine;

public class GroundPooling : MonoBehaviour {

	public GameObject otherPref;
	public GameObject obstacle;
	public GameObject collectable;
	public GameObject house;
	public float shift;

	void OnTriggerEnter2D(Collider2D other){
        if(other.tag != "Player")
          return;

        // The integer Random.Range excludes its upper bound, so token is 0, 1 or 2.
        int token = Random.Range(0,3);
        if(token == 0){
           collectable.SetActive(false);
           obstacle.SetActive(true);
           house.SetActive(false);
        }else if(token == 1){
        	collectable.SetActive(true);
           obstacle.SetActive(false);
           house.SetActive(false);
        }else if(token == 2){
          	collectable.SetActive(false);
           obstacle.SetActive(true);
           house.SetActive(true);
        }
        otherPref.transform.position = new Vector2(otherPref.transform.position.x + shift, 0);
    }
}
