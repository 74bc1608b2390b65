/*
 * Runs the player's shuttle each frame. Update turns touches into a pressed flag, starts the run
 * out of the wait-for-player pause, then turns the pawn and moves the main camera. FixedUpdate
 * uses that flag to push the rigidbody down, keeps a minimum horizontal speed, pushes down a
 * shuttle climbing above the altitude cap, and awards score for forward distance and for rising
 * past the cloud and space heights. Pausing stores the rigidbody velocity and unpausing puts it
 * back. Crash, sweep, fever and level-change events adjust SpeedMax, the score multiplier and a
 * time-run clock.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using HedgehogTeam.EasyTouch;

public class ShuttlePlayerController : ShuttleController {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object; other
	/// scripts reach the controller through Instance(), and only this instance moves the camera.
	/// </summary>
	private static ShuttlePlayerController s_Instance = null;

	public float m_ScoreOnTouchClouds = 15.0f;
	public float m_ScoreOnTouchSpace = 25.0f;
	public float m_StartingSize = 25.0f;
	/// <summary>
	/// Negative, so a held touch pushes the shuttle downward; FixedUpdate scales it by
	/// fixedDeltaTime * 100.
	/// </summary>
	public float m_ForceOnPress = -50.0f;
	/// <summary>
	/// At or above this height, a shuttle still moving upward gets an extra downward force each
	/// physics step.
	/// </summary>
	public float m_AltitudeMax = 60.0f;
	public float m_SpeedMin = 10.0f;
	/// <summary>
	/// Replaces m_SpeedMin while player input is not being listened to.
	/// </summary>
	public float m_SpeedMinSlow = 6.0f;
	public float m_InitialSpeedMax = 30.0f;
	public float m_DeltaScoreMultiplierOnFever = 1.0f;

	private Rigidbody2D m_Rigidbody;
	private bool m_bAboveClouds;
	private bool m_bAboveSpace;
	/// <summary>
	/// Starts at m_InitialSpeedMax, rises with sweeps (+2.5) and fever (+5), and is pulled halfway
	/// back toward the initial value on a crash.
	/// </summary>
	private float m_SpeedMax;
	private bool m_bOnFlatChangingLevel;

	/// <summary>
	/// Captured only when a pause takes effect; restored on unpause and used for the pawn's angle
	/// while it is immobilized.
	/// </summary>
	private Vector2 m_VelocityBeforePause = Vector2.zero;

	/// <summary>
	/// False after a player-start unpause until every finger is lifted, so a touch held through the
	/// start is not read as a press.
	/// </summary>
	bool m_bReleasedTouchSinceEndOfLastPause;
	bool m_bTouchPressed;

	bool m_bPlayingIntro = true;
	float m_StartTimeIntro = -1;

	int m_NbTouchCloudInFever;
	int m_NbTouchCloud;

	/// <summary>
	/// Seconds added to a time-run clock on each level change from the second level on; drops by 3
	/// each time with a floor of 0, e.g. 40, 37, 34.
	/// </summary>
	float m_TimeOnLevelChange = 40.0f;
	

	public static ShuttlePlayerController Instance() { return s_Instance; }
	public Rigidbody2D Rigidbody{get{return m_Rigidbody;}}
	public float AltitudeMax{get{return m_AltitudeMax;}}
	public float SpeedMax{get{return m_SpeedMax;}set{m_SpeedMax = value;}}
	public bool bOnFlatChangingLevel{get{return m_bOnFlatChangingLevel;}set{m_bOnFlatChangingLevel = value;}}
	public bool bTouchPressed { get{ return m_bTouchPressed; } }

	protected override void Awake() {
		s_Instance = this;
		m_Rigidbody = GetComponent<Rigidbody2D>();
		SpeedMax = m_InitialSpeedMax;
		base.Awake();

		// The shuttle stays still until both reasons are cleared; OnMainSlopeReady clears the
		// slope one.
		Pause(EControllerPauseReason.WaitForPlayerStart);
		Pause(EControllerPauseReason.WaitForSlopeInit);
	}

	public void OnMainSlopeReady(Slope slope) {
		Pawn.Slope = slope;
		Vector3 newPos = slope.FindNextHillUp(transform.position.x);
		// Places the shuttle one unit above the next uphill point found from its current x.
		transform.position = new Vector3(newPos.x, newPos.y + 1.0f, transform.position.z);
		// FixedUpdate scores distance from DeltaPosition.x, so it is reset after this jump in
		// position.
		Pawn.ResetDeltaPosition();
		// Passing true snaps the camera x instead of easing it.
		OnSetCameraPosition(true);
		Unpause(EControllerPauseReason.WaitForSlopeInit);
	}

	public override bool Pause(EControllerPauseReason reason) {
		// Velocity is recorded only when the base call returns true.
		if(base.Pause(reason)) {
			m_VelocityBeforePause = m_Rigidbody.velocity;
			return true;
		}
		return false;
	}
	public override bool Unpause(EControllerPauseReason reason) {
		// Touch state is reset before the base call, so the next press needs a release first even
		// if other pause reasons remain.
		if(reason == EControllerPauseReason.WaitForPlayerStart) {
			m_bReleasedTouchSinceEndOfLastPause = false;
			m_bTouchPressed = false;
		}

		if(base.Unpause(reason)) {
			m_Rigidbody.velocity = m_VelocityBeforePause;
			return true;
		}
		return false;
	}

	public int NbTouchCloudInFever {
		get {
			return m_NbTouchCloudInFever;
		}
		set {
			m_NbTouchCloudInFever = value;
			// The check is for equality, so the unlock runs when the count passes through exactly
			// 5.
			if (m_NbTouchCloudInFever == 5) {
				GameAchievementManager.Instance().Unlock(EGameAchievement.Do5CloudTouchesInFever);
			}
		}
	}


	IEnumerator Howl(float delay) {
		yield return new WaitForSeconds(delay);
		GetComponent<AudioSource> ().PlayDelayed (0);

		yield return new WaitForSeconds (0.50f);
	}


	public int NbTouchCloud {
		get {
			return m_NbTouchCloud;
		}
		set {
			m_NbTouchCloud = value;
			if(m_NbTouchCloud == 1) {
				GameAchievementManager.Instance().Unlock(EGameAchievement.TouchTheClouds);
			}
			if (m_NbTouchCloud == 10) {
				GameAchievementManager.Instance().Unlock(EGameAchievement.Do10CloudTouches);
			}
		}
	}

	protected void FixedUpdate() {
		if(!Pawn.bImmobilized) {
			if(!m_bAboveClouds) {
				// A 2-unit margin above the cloud altitude; the flag clears below the same line,
				// so each crossing counts once and only scores while input is listened to.
				if(GetTransform().position.y > (Game.Instance().CloudAltitude + 2.0f)) {
					m_bAboveClouds = true;
					if(Game.Instance().bListenToPlayerInput) {
						NbTouchCloud++;
						if(Pawn.bFeverActive) {
							NbTouchCloudInFever++;
						}
						if(!Pawn.bFeverActive) {
							GameAchievementManager.Instance().Unlock(EGameAchievement.Do20CloudTouchesNotInFever);
						}
						if(Pawn.NbLevels == 5) {
							GameAchievementManager.Instance().Unlock(EGameAchievement.Do2CloudTouchT5);
						}
						// The returned amount is rounded and shown under the cloud sprite.
						float scoreAdded = ScoreManager.Singleton.AddScoreAndMultiply(m_ScoreOnTouchClouds);
						GUIPrompt.Instance().PrintMessage(
							"<sprite name=\"" + GameUtils.Singleton.SpriteCloud.name + "\">\n<size=60%>" + Mathf.RoundToInt(scoreAdded).ToString(),
							EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.Simple);
					}
				}
			}else {
				if(GetTransform().position.y < (Game.Instance().CloudAltitude + 2.0f)) {
					m_bAboveClouds = false;
				}
			}

			if(!m_bAboveSpace) {
				// Unlike the cloud check there is no margin here, and it scores whether or not
				// input is listened to.
				if(GetTransform().position.y > Game.Instance().SpaceAltitude) {
					m_bAboveSpace = true;
					float scoreAdded = ScoreManager.Singleton.AddScoreAndMultiply(m_ScoreOnTouchSpace);
					GUIPrompt.Instance().PrintMessage(
						"<sprite name=\"" + GameUtils.Singleton.SpriteSpace.name + "\">\n<size=60%>" + Mathf.RoundToInt(scoreAdded).ToString(),
						EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.Simple);
				}
			}else {
				if(GetTransform().position.y < Game.Instance().SpaceAltitude) {
					m_bAboveSpace = false;
				}
			}


			//track distance
			float distanceTravelled = Pawn.DeltaPosition.x;
			// Only forward movement scores, at 0.01 per unit: 50 units in one step passes 0.5 to
			// AddScoreAndMultiply.
			if(distanceTravelled > 0 && Game.Instance().bListenToPlayerInput) {
				ScoreManager.Singleton.AddScoreAndMultiply(distanceTravelled * 0.01f);
			}


			if(GetTransform().position.y >= AltitudeMax) {
				if(m_Rigidbody.velocity.y > 0) {
					// With a 0.02 s step this is a force of (0, -40) per step.
					m_Rigidbody.AddForce(new Vector2(0.0f, -20.0f) * Time.fixedDeltaTime * 100.0f);
				}
			}

			if(Game.Instance().bListenToPlayerInput && !bIgnoreInput && m_bTouchPressed) {
				m_Rigidbody.AddForce(new Vector2(0.0f, m_ForceOnPress) * Time.fixedDeltaTime * 100.0f);
				if (Pawn.WolfAnimator != null) {
					Pawn.WolfAnimator.SetBool ("bJumpDown", true);
				}
			} else if(Pawn.WolfAnimator != null) {
				Pawn.WolfAnimator.SetBool ("bJumpDown", false);
			}

			float speedMin = m_SpeedMin;
			if(!Game.Instance().bListenToPlayerInput) {
				speedMin = m_SpeedMinSlow;
			}
			// Only the x velocity is raised to the minimum; y is left as it is.
			if(m_Rigidbody.velocity.x < speedMin) {
				Vector2 newVel = m_Rigidbody.velocity;
				newVel.x = speedMin;
				m_Rigidbody.velocity = newVel;
			}
		}
	}
	public void GameOver () {
		// Triggers the howl animation and plays the attached AudioSource half a second later.
		Pawn.WolfAnimator.SetTrigger ("Howl");
		StartCoroutine (Howl (0.5f));
	}
	protected override void Update() {
		base.Update();

		// Until all touches have been lifted since the last start, the press stays false.
		if(!m_bReleasedTouchSinceEndOfLastPause) {
			m_bTouchPressed = false;
			if(EasyTouch.GetTouchCount() == 0) {
				m_bReleasedTouchSinceEndOfLastPause = true;
			}
		}else {
			if(EasyTouch.GetTouchCount() > 0) {
				m_bTouchPressed = true;
				for(int i = 0; i < EasyTouch.GetTouchCount(); ++i) {
					// Any finger over a UI element cancels the press for this frame, so tapping
					// buttons does not push the shuttle.
					if(EasyTouch.IsFingerOverUIElement(i)) {
						m_bTouchPressed = false;
						break;
					}
				}
			}else {
				m_bTouchPressed = false;
			}
		}

		// Only when WaitForPlayerStart is the last pause reason does a press start the mode and
		// launch the shuttle with a (10, 10) impulse.
		if(IsPausedOnlyBecause(EControllerPauseReason.WaitForPlayerStart) 
			&& m_bTouchPressed 
			&& !Game.Instance().bGamePaused) {
			GameModeManager.Singleton.CurrentGameMode.ReadyToStart();
			m_Rigidbody.AddForce(new Vector2(10.0f, 10.0f), ForceMode2D.Impulse);
		}
		OnSetOrientation();
		OnSetCameraPosition();
	}

	void OnSetOrientation() {
		float newAngle = 0.0f;
		if(Pawn.bImmobilized) {
			if(GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Over) {
				newAngle = Mathf.Atan2(Pawn.SlopeDirection.y, Pawn.SlopeDirection.x) * Mathf.Rad2Deg;
			}else {
				//this is to avoid infinite feedback between changing the angle and the velocity
				//when the pawn is immobilised, e.g. when the game has started but no touches have been released since
				newAngle = Mathf.Atan2(m_VelocityBeforePause.y, m_VelocityBeforePause.x) * Mathf.Rad2Deg;
			}
		}else if(Pawn.bOnGround && bOnFlatChangingLevel) {
			newAngle = Mathf.Atan2(Pawn.SlopeDirection.y, Pawn.SlopeDirection.x) * Mathf.Rad2Deg;
		}else {
			// Velocity (10, 10) gives 45 degrees.
			newAngle = Mathf.Atan2(m_Rigidbody.velocity.y, m_Rigidbody.velocity.x) * Mathf.Rad2Deg;
		}
		float oldAngle = Pawn.GetTransform().localEulerAngles.z;
		// Moves halfway to the target each frame: from 0 toward 45 gives 22.5.
		Pawn.GetTransform().rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Mathf.LerpAngle(oldAngle, newAngle, 0.5f)));
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// A stale controller destroyed after a new one woke leaves the new one as the instance.
		if(s_Instance == this) {
			s_Instance = null;
		}
	}

	void OnSetCameraPosition(bool bTeleport = false) {
		// Only the registered instance drives Camera.main.
		if(s_Instance != this) {
			return;
		}
		float minY = Pawn.BaseGroundHeight;
		float removedSpaceBelow = 5.0f;
		float removedSpaceAbove = 5.5f;
        float lookahead = 10.0f;
		float lookaheadPercentage = 1.0f; //this is the percentage of backwards distance (screen size) to view in front of the player
		float speedWeight = 1.0f;
		float deltaCameraIntroStartPos = 0.0f;

		if (m_bPlayingIntro && GameModeManager.Singleton.CurrentGameMode is GMMenuRun) {
			//going from menu to loading time
			float deltaCameraIntro = 150.0f;
			// The camera is held 150 units behind until the game has loaded, then SmoothStep
			// brings the offset to 0 over 2.5 s; reaching 0 ends the intro and calls ReadyToStart.
			if (!GameCamera.Singleton.bGameLoaded) {
				deltaCameraIntroStartPos = deltaCameraIntro;
			} else {
				if (m_StartTimeIntro < 0) {
					m_StartTimeIntro = Time.time;
				}
				float transitionTime = 2.5f;
				float lerpStep = (Time.time - m_StartTimeIntro) / transitionTime;
				deltaCameraIntroStartPos = Mathf.SmoothStep (deltaCameraIntro, 0.0f, lerpStep);
				if (deltaCameraIntroStartPos < Mathf.Epsilon) {
					m_bPlayingIntro = false;
					GameModeManager.Singleton.CurrentGameMode.ReadyToStart ();
				}
			}
		}else {
			m_bPlayingIntro = false;
		}

		// Half the span from minY up to the shuttle plus 10.5 units: shuttle at y 20 with minY 0
		// gives (5 + 5.5 + 20) / 2 = 15.25.
		float orthographicSize =  (removedSpaceBelow + removedSpaceAbove
								+ GetTransform().root.position.y - minY) * 0.5f;

		if(!Game.Instance().bListenToPlayerInput) {
			orthographicSize = m_StartingSize;
		}else if(m_StartingSize > 0.0f) {
			//game just started, so rather start at m_StartingSize and move to the current position
			float newOrthographicSize = Mathf.SmoothStep(m_StartingSize, orthographicSize, Time.deltaTime * 5.0f);
			// Once within 0.2 of the target, m_StartingSize becomes -1, which stops this easing
			// for good.
			if(Mathf.Abs(newOrthographicSize - orthographicSize) < 0.2f) {
				m_StartingSize = -1.0f;
			}else {
				m_StartingSize = newOrthographicSize;
			}
			orthographicSize = newOrthographicSize;
		}
		
		// lookahead is the smallest size allowed; with speedWeight 1 the lerp takes the target
		// directly.
		Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, Mathf.Max(orthographicSize, lookahead), speedWeight);

			
		Vector3 currentPosition = Camera.main.transform.root.position;
		// With aspect 1.5 and size 15 the camera sits at the shuttle x - 10 + 22.5, i.e. 12.5
		// units ahead, less any intro offset.
		currentPosition.x = 
			GetTransform().root.position.x 
			- lookaheadPercentage / Camera.main.aspect * Camera.main.orthographicSize
			+ Camera.main.aspect * Camera.main.orthographicSize
			- deltaCameraIntroStartPos;
		// Puts the bottom edge of the view 5.5 units below minY.
		currentPosition.y = 
			Camera.main.orthographicSize - removedSpaceAbove + minY;
		
		// x eases 35% of the way each frame unless teleporting; y is set directly.
		float weightX = bTeleport ? 1.0f : 0.35f;
		currentPosition.x = Mathf.Lerp(Camera.main.transform.parent.position.x, currentPosition.x, weightX);
		
		Camera.main.transform.parent.position = currentPosition;
	}

	protected override void OnTriggerEnter2D(Collider2D other) {
		base.OnTriggerEnter2D(other);
		// Sends "OnPickedUp" with this controller to the touched object and its children; objects
		// with no receiver are ignored.
		other.gameObject.BroadcastMessage("OnPickedUp", this, SendMessageOptions.DontRequireReceiver);
	}

	public override void OnLevelChange(ELevel eLevel) {
		base.OnLevelChange(eLevel);



		//analytics
		string currentTerritory = "Level_" + Pawn.NbLevels;

		//enter first territory
		string eventName = "On_" + GameModeManager.Singleton.CurrentGameMode.GetModeName()
			+ "_NewTerritory";

		var parameters = new System.Collections.Generic.Dictionary<string, object>(){
			{"Level", currentTerritory}, 
			{"Time", GameModeManager.Singleton.CurrentGameMode.TotalGameTime},
		};
		UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);



		if(Pawn.NbLevels >= 2) {
			//add more time for some
			GMTimeRun gmTimeRun = GameModeManager.Singleton.CurrentGameMode as GMTimeRun;
			if(gmTimeRun) {
				gmTimeRun.GameTimeLeft += m_TimeOnLevelChange;
			}

			// Each later level change adds 3 s less, never below 0.
			m_TimeOnLevelChange = Mathf.Max(0.0f, m_TimeOnLevelChange - 3.0f);

			// Procedural levels show a localized "Territory N" in the center; other levels show
			// the enum name.
			if (eLevel == ELevel.ProceduralSimple) {
				GUIPrompt.Instance().PrintMessage(
					LocalizationManager.GetTermTranslation ("Run/Territory") + " " + Pawn.NbLevels,
					EGUIPromptPriotity.High, Color.white, EGUIPromptType.CenterScreen);
			} else {
				GUIPrompt.Instance ().PrintMessage (
					eLevel.ToString (),
					EGUIPromptPriotity.High, Color.white, EGUIPromptType.Simple);
			}
		}
	}
	protected override void OnCrash(ShuttlePawn pawn) {
		base.OnCrash(pawn);
		// SpeedMax 40 with an initial 30 becomes 35.
		m_SpeedMax = (m_SpeedMax + m_InitialSpeedMax) * 0.5f;
	}
	protected override void OnSweep(ShuttlePawn pawn) {
		base.OnSweep(pawn);
		SpeedMax += 2.5f;
	}

	protected override void OnFeverStart(ShuttlePawn pawn) {
		base.OnFeverStart(pawn);
		RequestBoost (7.5f);
		Pawn.WolfAnimator.SetTrigger ("Fever");
		// OnFeverStop subtracts the same delta, so the multiplier returns to its value before the
		// fever.
		ScoreManager.Singleton.AddToScoreMultiplier(m_DeltaScoreMultiplierOnFever);
		SpeedMax += 5.0f;
	}

	protected override void OnFeverStop() {
		base.OnFeverStop();
		ScoreManager.Singleton.AddToScoreMultiplier(-m_DeltaScoreMultiplierOnFever);
	}
}
