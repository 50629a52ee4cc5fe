/*
 * When it hits an object tagged Ground, tells its assigned Player that a gift was wasted.
 */
using UnityEngine;

public class Gift : MonoBehaviour {

	public Player _player;

	void OnCollisionEnter2D(Collision2D collision)
    {
      if (collision.gameObject.tag == "Ground")
      	if(_player)
      		_player.OnGiftDrop(this);
    }
}
