/*
 * Flips the player controller's flat-level-change flag when a Player-tagged collider enters, then
 * destroys itself so it fires once.
 */
using UnityEngine;

public class TriggerChangeBounds : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D collider) {
		if(collider.tag == "Player") {
			ShuttlePlayerController.Instance().bOnFlatChangingLevel = !ShuttlePlayerController.Instance().bOnFlatChangingLevel;
			DestroyObject (gameObject);
		}
	}
}
