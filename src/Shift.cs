/*
 * Moves a background piece forward by width once it falls maxDistance behind the camera, and
 * rerolls its decorations on wake and after each move.
 */
using UnityEngine;

public class Shift : MonoBehaviour {
    public float maxDistance;
    public float width;
    public GameObject[] decorations;
    
    void Awake () {
      Recycle();
    }

    void Recycle () {

      //random decorations
      foreach(GameObject obj in decorations)
      	obj.SetActive(false);
      // All decorations start hidden. Decoration 0 appears with a 20% chance, and decoration 1
      // then with a further 10% chance, about 2% overall.
      if (Random.value > 0.8f) {
        decorations[0].SetActive(true); //presents
        if(Random.value > 0.9f){
          decorations[1].SetActive(true); //toy
        }
      }
    }
	// Update is called once per frame
	void Update () {
		if(transform.position.x + maxDistance < Camera.main.transform.position.x){
			transform.position = new Vector2(transform.position.x + width, transform.position.y);
			Recycle();
		}
	}
}
