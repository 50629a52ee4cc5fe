/*
 * Each frame, background layers shift opposite to this object's horizontal movement, each scaled
 * by its own factor, easing toward that target.
 */
using UnityEngine;

public class BackgroundParallax : MonoBehaviour {
    public Transform[] Backgrounds;
    public float[] ParallaxScales;
    private Vector3 _lastPosition;

    public void Start() {
        this._lastPosition = this.transform.position;
    }

	// Update is called once per frame
    public void Update() {
        float deltaX = this.transform.position.x - this._lastPosition.x;
        // ParallaxScales needs an entry for every Backgrounds index.
        for (int index = 0; index < this.Backgrounds.Length; ++index) {
            // If this object moved 2 right and the scale is 0.5, the target is 1 unit left.
            float targetX = this.Backgrounds[index].position.x - deltaX * this.ParallaxScales[index];
            // Using Time.deltaTime as the blend factor covers only part of the distance per frame.
            this.Backgrounds[index].position = Vector2.Lerp(this.Backgrounds[index].position, new Vector2(targetX, this.Backgrounds[index].position.y), Time.deltaTime);
        }
        this._lastPosition = this.transform.position;
    }

    private void FixedUpdate() {

    }
}
