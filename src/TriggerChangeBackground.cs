/*
 * When a Player-tagged collider enters, hands the stored slope parameters to the background, asks
 * it to change, then destroys itself so it fires once.
 */
using UnityEngine;

public class TriggerChangeBackground : MonoBehaviour {
	private SlopeParams m_ChangeSlopeParams;

	public SlopeParams ChangeSlopeParams { get{ return m_ChangeSlopeParams; } set{ m_ChangeSlopeParams = value; } }

	void OnTriggerEnter2D(Collider2D collider) {
		if(collider.tag == "Player") {
			Background.Instance().NextSlopeParam = ChangeSlopeParams;
			Background.Instance().ChangeBackground(false);
			DestroyObject (gameObject);
		}
	}
}
