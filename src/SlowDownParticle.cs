/*
 * Plays a particle effect and shakes the camera while the player holds a touch and the grounded
 * pawn climbs a steep slope. It reads the pressed state from the player controller's static
 * instance, moves to the pointer's world position each frame, and starts or stops the particles
 * only when the state changes.
 */
using UnityEngine;

public class SlowDownParticle : MonoBehaviour {
	private ShuttlePawn m_Pawn;
	private ParticleSystem m_ParticleSystem;
	private bool m_bWasPressingWhileUpHillLastFrame;

	// Use this for initialization
	void Start () {
		// Finds the pawn among the parent's children.
		m_Pawn = transform.parent.GetComponentInChildren<ShuttlePawn>();
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		m_ParticleSystem.GetComponent<Renderer>().sortingLayerName = "Ship";
		m_ParticleSystem.GetComponent<Renderer>().sortingOrder = -10;
		bool bPressingWhileUpHill = false;
		if(Game.Instance().bListenToPlayerInput
			&& !ShuttlePlayerController.Instance().bIgnoreInput
			&& ShuttlePlayerController.Instance().bTouchPressed) {

			// If a NetworkView is attached, only its owner shows the effect.
			if(!GetComponent<NetworkView>() || GetComponent<NetworkView>().isMine) {
				if(m_Pawn.bOnGround) {
					Vector2 pawnUp = new Vector2(m_Pawn.SlopeDirection.x, m_Pawn.SlopeDirection.y);
					// A flat slope (1, 0) gives 0 degrees; (1, 1) gives 45, which passes the
					// 25-degree threshold.
					float pawnOrientation = (Mathf.Atan2(pawnUp.x, -pawnUp.y) * Mathf.Rad2Deg) - 90.0f;
					if(pawnOrientation > 25.0f) {
						bPressingWhileUpHill = true;
					}
				}
			}
		}

		//move
		float oldZ = transform.position.z;

		// Follows Input.mousePosition at the near clip plane but keeps its own z.
		Vector3 moveTo = Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
		moveTo.z = oldZ;
		transform.position = moveTo;

		bool bIsGameRunning = (!Game.Instance().bGamePaused && Game.Instance().bListenToPlayerInput);
		if(bPressingWhileUpHill && bIsGameRunning) {
			if(!m_bWasPressingWhileUpHillLastFrame) {
				OnSlowDownStart();
			}
			// The shake is sent every frame while the condition holds; Play and Stop run only on
			// its edges.
			GameCamera.Singleton.BroadcastMessage("StartShake", 0.15f);
		}else {
			if(m_bWasPressingWhileUpHillLastFrame) {
				OnSlowDownStop();
			}
		}

		m_bWasPressingWhileUpHillLastFrame = bPressingWhileUpHill && bIsGameRunning;
	}

	void OnSlowDownStart() {
		m_ParticleSystem.Play();
	}
	void OnSlowDownStop() {
		m_ParticleSystem.Stop();
	}
}
