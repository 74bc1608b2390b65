/*
 * Keeps the shuttle's state relative to the slope it rides. Each frame Update calls ComputeHeight,
 * which asks the Slope for the surface under the parent transform, derives the height above it and
 * turns crossings of a 1.5 threshold into OnGroundStart and OnGroundStop broadcasts. Leaving the
 * ground where the slope direction points up builds a streak whose count drives sweeps, fever,
 * scoring and achievement counters, while touching down there counts as a crash and ends the
 * streak. For the player's shuttle it also moves the Rigidbody2D kinematically on the flat between
 * levels; network-fed copies place themselves from positions received in OnSerializeNetworkView.
 */
using UnityEngine;
using System.Collections;

/*
	ShuttlePawn is the shuttle that the player embody
	Handle the physic and internal state of the pawn.
	
	Physic :
		Handle it's position perpendicular to the slope
			Position.Height is relative to slope surface
			All other value relative to slope position -- parent GameObject
		Handle it's position along the slope (depends on Speed)
				
*/

public class ShuttlePawn : MonoBehaviour
{
	private Transform		m_Transform;
	public	ShuttleController m_Controller;
	private Transform m_TransformParent;
	public float	m_SpeedAnimMultiplier = 1.0f;
	
	private Slope 			m_Slope;
	float 					m_BaseGroundHeight; // current slope height at this pos
	private bool			m_bOnGround;
	private int				m_NbCrashesOnCurrentLevel;
	private int				m_NbGreatJump;
	/// <summary>
	/// Streak length at which fever begins; with the default 4, bFeverActive turns true on the
	/// fourth counted take-off in a row.
	/// </summary>
	public int				m_NbJumpBeforeFever = 4;
	
	int 					m_NbLevels;
	int						m_NbSuccessiveJump;	
	float					m_TimeInFever;
	int						m_NbTimesInFever;
	public int				m_ScoreOnSweep = 3;
	int						m_NbCoinPicked;
	int						m_NbBoostPicked;
		
	Animator				m_WolfAnimator;
	
	[SerializeField]
	float m_AccelerationOnFlat = 20.0f;
	[SerializeField]
	float m_SpeedMinOnFlat = 40.0f;
	/// <summary>
	/// Starts true; ShuttleController sets it on its first pause reason and clears it when the last
	/// one is removed.
	/// </summary>
	public bool 			m_bImmobilized = true;
	
			
	// Slope properties
	private Vector2 		m_SlopeDirection = Vector2.right;
	private float			m_Height;
	private SpriteRenderer	m_SpriteRenderer;
	
	// Deltas
	private Vector3 m_LastPosition = Vector3.zero;
	private Vector3 m_DeltaPosition = Vector3.zero;
	
	// Past Space Buffer
	private Vector4[]	m_PastSpaceBuffer = new Vector4[20];
	// How much time in level
	float				m_TimeInLevel;
	/// <summary>
	/// Next slot of m_PastSpaceBuffer to overwrite; after each write it also points at the oldest
	/// entry.
	/// </summary>
	int					m_PastSpaceBufferIndex    = 0;
	
	int 				m_NbJumpOnCurrentLevel    = 0;
	int 				m_NbUpOnCurrentLevel      = 0;
	
	int					m_KeypointIndexSlopeMin;
	float				m_PercentSlope;
	bool				m_bSlopeWasDown;
	float				m_SpeedOnFlatSurfaceX;
	//-------------------------

	//--------------------------------------------
	//	Accessor
	//--------------------------------------------
	public Transform GetTransform()
	{
		return m_Transform;
	}
		
	public Transform GetTransformParent()
	{
		return m_TransformParent;
	}
	
	public Slope Slope  
	{
		get { return m_Slope; }
		// Registers the pawn with the newly assigned slope; OnDestroy unregisters it from
		// whichever slope is current at that time.
		set { m_Slope = value; m_Slope.AddPawn(this);}// got to new slope
	}
	
	public float BaseGroundHeight
	{
		get { return m_BaseGroundHeight; }
	}
	
	public bool	bOnGround
	{
		get { return m_bOnGround; }
	}
	
	public int NbCrashesOnCurrentLevel
	{
		get { return m_NbCrashesOnCurrentLevel; }
		set { m_NbCrashesOnCurrentLevel = value; }
	}
	
	public int NbGreatJump
	{
		get { return m_NbGreatJump; }
		set 
		{ 
			m_NbGreatJump = value;
			if ( IsPlayerControlled() )
			{
				// Exact comparisons, so each achievement is tried only when the counter passes
				// through that value, and only for the player's shuttle.
				if (m_NbGreatJump == 7) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Sweep7);
				}
				if (m_NbGreatJump == 32) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Do32Up);
				}
			}
		}
	}
	
	/// <summary>
	/// Restyles the whole parent hierarchy for the current m_Slope: scale x and y become the
	/// slope's ScaleAIWolf, z moves to the slope's z, and every child Renderer and ParticleSystem
	/// is tinted with color and given the slope's sorting layer and order. Assign Slope first,
	/// since every value is read from it.
	/// </summary>
	public void UpdatePawnsOnSlopeChange(Color color)
	{
		// also move the others elements of the GameObject' level
		Vector3 oldScale = GetTransformParent().localScale;
    	oldScale.x = m_Slope.ScaleAIWolf;
    	oldScale.y = m_Slope.ScaleAIWolf;
    	GetTransformParent().localScale = oldScale;
    
    	Vector3 oldPos = GetTransformParent().position;
    	oldPos.z = m_Slope.transform.position.z;
    	GetTransformParent().position = oldPos;
    
    	Renderer[] renderers = GetTransformParent().GetComponentsInChildren<Renderer>();
    	foreach(Renderer renderer in renderers)
    	{
			renderer.material.color = color;
			renderer.sortingLayerName = m_Slope.RenderSortingLayerName;
			renderer.sortingOrder = m_Slope.RenderSortingOrder;
    	}
    
    	ParticleSystem[] particles = GetTransformParent().GetComponentsInChildren<ParticleSystem>();
    	foreach(ParticleSystem particle in particles)
    	{
			particle.startColor =  color;
			Renderer rend = particle.GetComponent<Renderer>();
			rend.sortingLayerName = m_Slope.RenderSortingLayerName;
			rend.sortingOrder = m_Slope.RenderSortingOrder;
    	}
	}
	
	public int NbLevels
	{
		get { return m_NbLevels; }
	}
	
	public bool	bFeverActive
	{
		// Derived from the streak, so fever ends as soon as ResetJumpStrike zeroes
		// m_NbSuccessiveJump; with the default threshold, counts 0 to 3 are false and 4 or more
		// are true.
		get { return m_NbSuccessiveJump >= m_NbJumpBeforeFever; }
	}
	
	public float TimeInFever
	{
		get { return m_TimeInFever; }
		set { 
			m_TimeInFever = value; 
			if ( IsPlayerControlled() )
			{
				// Checked on every set, so once a threshold is passed Unlock is called again each
				// frame that fever lasts; the checks are independent, e.g. 18 s passes both 5 s
				// and 17 s.
				if (m_TimeInFever > 5.0f ) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Fever5s);
				}
				if (m_TimeInFever > 17.0f ) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Fever17s);
				}
				if (m_TimeInFever > 34.0f ) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Fever34s);
				}
			}
		}
	}
	
	public int NbTimesInFever
	{
		get { return m_NbTimesInFever; }
		set { 
			m_NbTimesInFever = value; 
			if ( IsPlayerControlled() && m_NbTimesInFever == 5 )
			{
		 		GameAchievementManager.Instance().Unlock(EGameAchievement.FeverMode5X);
			}
		}
	}
	
	public int NbCoinPicked
	{
		get { return m_NbCoinPicked; }
		set { m_NbCoinPicked = value; }
	}
	
	public int NbBoostPicked
	{
		get { return m_NbBoostPicked; }
		set { m_NbBoostPicked = value; }
	}
	
	public Animator WolfAnimator
	{
		get { return m_WolfAnimator; }
	}
	
	public bool bImmobilized
	{
		get { return m_bImmobilized;  }
		set { m_bImmobilized = value; }
	}

	public float Height
	{
		get { return m_Height; }
	}
	
	public SpriteRenderer	spriteRenderer
	{
		get { return m_SpriteRenderer; }
	}
	
	public Vector2 SlopeDirection
	{
		get { return m_SlopeDirection; }
	}
	
	public Vector3 DeltaPosition
	{
		get { return m_DeltaPosition; }
	}
	
	public int NbJumpOnCurrentLevel
	{
		get { return m_NbJumpOnCurrentLevel; }
		set { m_NbJumpOnCurrentLevel=value;  }
	}
	
	public int NbUpOnCurrentLevel
	{
		get { return m_NbUpOnCurrentLevel; }
		set { 
			m_NbUpOnCurrentLevel = value;
			if ( IsPlayerControlled() )
			{
				// Uses NbLevels at the time of the set: five counted up-jumps within the third
				// level unlock the first, ten within the first level unlock the second.
				if ( NbLevels == 3 && value == 5 ) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Up5onT3);
				}
				if ( NbLevels == 1 && value == 10 ) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.Do10UpT1);
				}
			}
		
		}
	}
	//--------------------------------------------
	// Unity Interface
	//--------------------------------------------	
	private void Awake () 
	{ 
		m_Transform = GetComponent< Transform >();
		// The other player's shuttle has no parent: it moves itself.
		m_TransformParent = m_Transform.parent != null ? m_Transform.parent : m_Transform;
		// Seeds the last position so the first DeltaPosition covers one frame of motion, not the
		// distance from the origin.
		m_LastPosition = m_TransformParent.position;
	}
	
	// Use this for initialization
	private void Start () 
	{
		m_SpriteRenderer = GetComponentInChildren< SpriteRenderer >();
		m_WolfAnimator = GetComponentInChildren< Animator >();
	}
	
	private void OnDestroy()
	{
		if ( m_Slope )
		{
			m_Slope.RemovePawn( this );
		}
	}
	
	public bool IsPlayerControlled()
	{			
		// Scoring, achievements and the kinematic handling on the flat apply only when the
		// controller is the player controller singleton.
		return ( m_Controller == ShuttlePlayerController.Instance() );
	}
	
	public void OnLevelChange( ELevel eLevel )
	{
		// Checked before the counters reset: on leaving the fourth level, fever time of at least
		// the level time minus 0.3 s qualifies, e.g. 19.8 s of fever in a 20 s level.
		if ( IsPlayerControlled() && NbLevels == 4 && bFeverActive &&  m_TimeInFever >= m_TimeInLevel - 0.3f ) {
	 		GameAchievementManager.Instance().Unlock(EGameAchievement.FlyThroughT4InFever);
		}
	
		m_NbLevels++;
		NbJumpOnCurrentLevel = 0;
		NbUpOnCurrentLevel = 0;
		m_TimeInLevel = 0.0f;
		NbCrashesOnCurrentLevel = 0;
		
		if ( IsPlayerControlled() )
		{
			// Switches on the new level count, so reaching the second level checks fever and
			// great-jump totals gathered so far.
			switch (m_NbLevels) {
			case 2:
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT2);
				if (NbTimesInFever == 0){
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT2NoFever);
				}
				if (NbGreatJump == 0) {
		 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT2NoUp);
				}
				break;
			case 3:
				UIConditional.SetMask("NoHelpBtn");
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT3);
				if ( bFeverActive ) {
	 				GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT3InFever);
				}
				
				break;
			case 4:
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT4);
				break;
			case 5:
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT5);
				break;
			case 7:
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT7);
				break;
			case 8:
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT8);
				break;
			case 10:
	 			GameAchievementManager.Instance().Unlock(EGameAchievement.ReachT10);
				break;
			}
		}
	}

	public int KeypointIndexSlopeMin 
	{
		get { return m_KeypointIndexSlopeMin; }
	}
	
	public float PercentSlope
	{
		get { return m_PercentSlope; }
	}
	
	public void ComputeHeight()
	{
		// Saved before the slope query overwrites m_SlopeDirection, so the about-to-sweep test
		// below can spot a turn from down or flat to up between frames.
		m_bSlopeWasDown = m_SlopeDirection.y <= 0;
		
		// Passes the parent's x relative to the slope's origin; the slope writes the keypoint
		// index, surface value, direction, base height and percent through the refs.
		m_Slope.GetSlopeHeightDirectionBaseHeight( m_TransformParent.position.x - m_Slope.transform.position.x, ref m_KeypointIndexSlopeMin, ref m_Height, ref m_SlopeDirection, ref m_BaseGroundHeight, ref m_PercentSlope );
		// Turns the surface value into the parent's height above it: parent y 12, surface 8 and
		// slope y 2 give a height of 2.
		m_Height = (m_TransformParent.position.y - m_Height) - m_Slope.transform.position.y;
		
		if ( IsPlayerControlled() ) 
		{
			Rigidbody2D rigidbody = ShuttlePlayerController.Instance().Rigidbody;
			if ( ShuttlePlayerController.Instance().bOnFlatChangingLevel ) 
			{
				// Runs once when the flat is entered while grounded: the current speed is stored
				// so the pawn keeps that pace, then physics is switched off.
				if ( bOnGround && !rigidbody.isKinematic ) // just became kinematic
				{
					// On the flat, conserve speed
					m_SpeedOnFlatSurfaceX = rigidbody.velocity.magnitude;
					rigidbody.isKinematic = true;
					rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
				}
				
				// On the flat, remove height
				if ( rigidbody.isKinematic && !bImmobilized )
				{
					// devHeight shifts the body to 1.01 above the surface, under the 1.5 ground
					// threshold, so the pawn stays grounded; a height of 1.3 gives a shift of
					// -0.29.
					float devHeight = 1.01f - m_Height;
					m_Height = 1.01f;
					
					// On the flat, accelerate!
					if ( m_SpeedOnFlatSurfaceX < m_SpeedMinOnFlat )
					{
						// Speeds up only toward m_SpeedMinOnFlat: with the defaults and a 0.02 s
						// frame, 30 becomes 30.4, and 39.9 is capped at 40. A speed already above
						// the minimum is kept.
						m_SpeedOnFlatSurfaceX += m_AccelerationOnFlat * Time.deltaTime;
						m_SpeedOnFlatSurfaceX = Mathf.Min(m_SpeedOnFlatSurfaceX, m_SpeedMinOnFlat);
					}
					
					rigidbody.MovePosition( rigidbody.position + Vector2.up * devHeight + Vector2.right * m_SpeedOnFlatSurfaceX * Time.deltaTime );
				}
			}
			else if ( rigidbody.isKinematic ) // just stop being kinematic
			{
				// Leaving the flat hands motion back to physics, with the stored speed along the
				// current slope direction.
				rigidbody.interpolation = RigidbodyInterpolation2D.Extrapolate;
				rigidbody.isKinematic = false;
				rigidbody.velocity = m_SlopeDirection * m_SpeedOnFlatSurfaceX;
			}
		}
		
		// Post Processing
		float ThresholdHeightEvent = 1.5f ;
		// Ground state flips at one 1.5 threshold: at or below it the pawn is on the ground, above
		// it in the air.
		if (!m_bOnGround) // transition from ground to air - can never not happen (use bImmobilized)
		{
			if ( m_Height <= ThresholdHeightEvent ) // now on ground
			{
				m_bOnGround = true;
				m_TransformParent.BroadcastMessage("OnGroundStart", SendMessageOptions.DontRequireReceiver);
			}
		}
		else // bOnGround == true -- transition from air to ground if condition
		{
			if ( m_Height > ThresholdHeightEvent ) // on the air if
			{
				m_bOnGround = false;
				m_TransformParent.BroadcastMessage("OnGroundStop", SendMessageOptions.DontRequireReceiver);
				if ( Game.Instance().bListenToPlayerInput )
				{
					NbJumpOnCurrentLevel++;
				}
				
				// jump on downslope to upslope
				if (m_SlopeDirection.y > 0 ) // player land on a upslope!
				{
					// Extends the streak only while player input is heard; from the second
					// take-off on it also counts a great jump and an up-jump on this level,
					// matching OnJump, which acts only when the streak exceeds 1.
					if ( Game.Instance().bListenToPlayerInput )
					{
						m_NbSuccessiveJump++;
						if ( m_NbSuccessiveJump > 1 )
						{
							NbGreatJump++;
							NbUpOnCurrentLevel++;
						}
					}
					OnJump();
				}
				else // player did not land on a upslope -> fever cut off
				{
					// Leaving the ground where the slope is flat or falling breaks the streak and
					// stops fever if it was active.
					ResetJumpStrike();
				}
			}
			else if ( m_bSlopeWasDown && m_SlopeDirection.y > 0 && m_NbSuccessiveJump >= 1) // Hasn't landed yet. Hasn't jumped on a downslope yet, but in a really good position for it. Try the sweeping prompt!
			{
				// Still grounded, the direction just turned from down to up and a streak is
				// running, which is the moment a take-off would count.
				m_TransformParent.BroadcastMessage("OnAboutToSweep", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	// USED BY AI! DONT CHANGE !
	void Update() 
	{
		ComputeHeight();
		
		if ( bImmobilized )
		{
			if ( m_TransformParent.GetComponent< Rigidbody2D >() != null )
			{
				// While immobilized the body is put to sleep every frame, and on the ground the
				// animator speeds ease to zero with 0.1 s damping.
				m_TransformParent.GetComponent< Rigidbody2D >().Sleep();
			}
			if ( m_WolfAnimator != null && m_bOnGround )
			{
				m_WolfAnimator.SetFloat("Speed", 0.0f, 0.1f, Time.deltaTime);
				m_WolfAnimator.SetFloat("SpeedY", 0.0f, 0.1f, Time.deltaTime);
			}

		}
		else // is not immobilized
		{
			// Wolf faster animation
			if ( m_WolfAnimator != null )
			{
				// THIS GOES UP ON THE BIG HILL
				float fSpeed = m_DeltaPosition.magnitude / Time.deltaTime;
				
				// Uses last frame's DeltaPosition, set at the end of Update, as units per second;
				// SpeedY is the raw per-frame vertical delta clamped to the range -1 to 1.
				m_WolfAnimator.SetFloat("Speed", Mathf.Max(0.0f, fSpeed * m_SpeedAnimMultiplier) );
				m_WolfAnimator.SetFloat("SpeedY", Mathf.Clamp( m_DeltaPosition.y, -1.0f, 1.0f));
			}
		
			m_TimeInLevel += Time.deltaTime;
			if ( bFeverActive )
			{
				TimeInFever += Time.deltaTime;
			}
		}
		
		// Compute DeltaPosition
		m_DeltaPosition = m_TransformParent.position - m_LastPosition;
		// The delta is taken against the position stored last frame before that position is
		// replaced, so DeltaPosition spans one Update.
		m_LastPosition = m_TransformParent.position;
	}
	
	private void OnCrash()
	{
		if ( Game.Instance().bListenToPlayerInput && !bImmobilized ) {
		
		}
	}
	
	/// <summary>
	/// Zeroes the delta and rebases the last position, so a move of the parent since the last
	/// Update does not appear as one frame's motion.
	/// </summary>
	public void ResetDeltaPosition()
	{
		m_DeltaPosition = Vector2.zero;
		m_LastPosition = m_TransformParent.position;
	}
	
	private void ResetJumpStrike()
	{
		// OnFeverStop is broadcast only if fever was active; the streak is cleared in every case.
		if ( m_NbSuccessiveJump >= m_NbJumpBeforeFever ) // should always compute a fail on crash
		{
			m_TransformParent.BroadcastMessage("OnFeverStop", SendMessageOptions.DontRequireReceiver);
			TimeInFever = 0.0f;
		}
		m_NbSuccessiveJump = 0;
	}
	
	private void OnGroundStart()
	{
		// The landing effect is turned to the slope angle and placed 1.3 units below the parent
		// along the rotated down axis.
		float angle = Mathf.Atan2(m_SlopeDirection.y, m_SlopeDirection.x) * Mathf.Rad2Deg;
		Quaternion rotation = Quaternion.Euler( new Vector3( 0, 0, angle ) );
		EffectManager.Singleton.StartEffect ( "SoftLanding", m_TransformParent.position + ( rotation * new Vector3( 0.0f, -1.3f, 0.0f ) ), rotation );
		
		if ( m_WolfAnimator != null )
		{
			m_WolfAnimator.SetBool("bJump", false);
		}

		// Touching down while the slope rises counts as a crash only with player input heard and
		// the pawn free to move; it also ends the streak and any fever.
		if (m_SlopeDirection.y > 0 && Game.Instance().bListenToPlayerInput && !bImmobilized )// landing on an upslope
		{
			// Wolf landing - fail
			ResetJumpStrike();
			
			NbCrashesOnCurrentLevel++;
			
			// for controller
			m_TransformParent.BroadcastMessage("OnCrash", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnGroundStop()
	{
		if ( m_WolfAnimator != null )
		{
			m_WolfAnimator.SetBool("bJump", true);
		}
	}
	
	private void OnJump()
	{
		// With the default threshold 4: a streak of 1 does nothing, 2 and 3 broadcast OnSweep, 4
		// starts fever, and 5 or more broadcast OnSweep again.
		if (m_NbSuccessiveJump > 1) // has jumped at least once before
		{
			if (m_NbSuccessiveJump == m_NbJumpBeforeFever)
			{
				// Do the thing!
				NbTimesInFever++;
				m_TransformParent.BroadcastMessage("OnFeverStart", this, SendMessageOptions.DontRequireReceiver);
		  		// Award Coins
				if ( IsPlayerControlled() && Game.Instance().bListenToPlayerInput )
				{
					// Score and prompt appear only for the player while input is heard; the shown
					// number is the rounded value AddScoreAndMultiply returns.
					float fScore = ScoreManager.Singleton.AddScoreAndMultiply( m_ScoreOnSweep );
					GUIPrompt.Instance().PrintMessage( "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\">\n<size=60%>" + Mathf.RoundToInt( fScore ), EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.Simple);
					StartCoroutine( DoFeverPrompt( 0.3f ) );
				}
			}
			else
			{
				m_TransformParent.BroadcastMessage("OnSweep", this, SendMessageOptions.DontRequireReceiver);
				if ( IsPlayerControlled() && Game.Instance().bListenToPlayerInput )
				{
					float fScore = ScoreManager.Singleton.AddScoreAndMultiply( m_ScoreOnSweep );
					GUIPrompt.Instance().PrintMessage( "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\">\n<size=60%>" + Mathf.RoundToInt( fScore ), EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.Simple);
				}
			}
		}
	}
	
	IEnumerator DoFeverPrompt( float delay )
	{
		yield return new WaitForSeconds( delay );
		  	GUIPrompt.Instance().PrintMessage( "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">", EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.Simple);
	}
	
	/// <summary>
	/// The owner writes parent x and y plus its own z rotation; receivers store each packet with
	/// its arrival time and show the position from 0.1 s earlier.
	/// </summary>
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if ( stream.isWriting )
		{
			// position
			Vector3 serializedPosition = new Vector3(m_TransformParent.position.x, m_TransformParent.position.y, m_Transform.rotation.eulerAngles.z);
			stream.Serialize( ref serializedPosition );
		}
		else
		{
			Vector3 remotePosition = Vector3.zero;
			stream.Serialize( ref remotePosition );
			
			// Fill and find our place in circular buffer
			int currentBufferIdx = m_PastSpaceBufferIndex;
			// Each entry holds x, y, z rotation and arrival time in a ring of 20, the newest
			// overwriting the oldest.
			m_PastSpaceBuffer[m_PastSpaceBufferIndex] = new Vector4( remotePosition.x, remotePosition.y, remotePosition.z, Time.timeSinceLevelLoad );
			m_PastSpaceBufferIndex = (m_PastSpaceBufferIndex + 1) % m_PastSpaceBuffer.Length;
			
			
			float InterpolationBackTime = 0.1f;
			
			float interpolationTime = Time.timeSinceLevelLoad - InterpolationBackTime;
			
			int BufferIndexA = 0;
			int BufferIndexB = 1;
			
			// Starting just after the newest entry, pairs are scanned from oldest toward newer
			// until one brackets interpolationTime; if none does, slots 0 and 1 are used.
			int idx = m_PastSpaceBufferIndex;
			int next = (idx + 1) % m_PastSpaceBuffer.Length;
			
			while (next != currentBufferIdx)
			{
				if (interpolationTime >= m_PastSpaceBuffer[idx].w && interpolationTime <= m_PastSpaceBuffer[next].w)
				{
					BufferIndexA = idx;
					BufferIndexB = next;
					break;
				}
				
				idx = next;
				next = (next + 1) % m_PastSpaceBuffer.Length;
			}
			
			
			
			float lerpFactor = 0.0f;
			
			// Equal timestamps leave the factor at 0 and avoid dividing by zero; otherwise A at
			// 1.0 s, B at 1.2 s and a target of 1.05 s give 0.25.
			if ( m_PastSpaceBuffer[BufferIndexA].w != m_PastSpaceBuffer[BufferIndexB].w )
			{
				lerpFactor = (interpolationTime - m_PastSpaceBuffer[BufferIndexA].w ) / 
					(m_PastSpaceBuffer[BufferIndexB].w - m_PastSpaceBuffer[BufferIndexA].w);
			}
			
			Vector4 interpolatedPos = Vector4.Lerp( m_PastSpaceBuffer[BufferIndexA], m_PastSpaceBuffer[BufferIndexB], lerpFactor);
			
			// Heading comes from the x and y difference between the two entries, and each packet
			// turns the rotation halfway from its current angle toward it.
			Vector3 vel = m_PastSpaceBuffer[BufferIndexB] - m_PastSpaceBuffer[BufferIndexA];
			
			m_Transform.position = new Vector3( interpolatedPos.x, interpolatedPos.y, m_Transform.position.z );
			
			Quaternion remoteRotation = Quaternion.identity;
			float angleToRotate = Mathf.Atan2( vel.y, vel.x) * Mathf.Rad2Deg;
			remoteRotation.eulerAngles = new Vector3(0.0f, 0.0f, Mathf.LerpAngle(m_Transform.rotation.eulerAngles.z, angleToRotate, 0.5f ) );
			
			m_Transform.rotation = remoteRotation;
		}
	}
	
	public void Boost( float fStrength )
	{
		// adjust boost when on the flat
		if ( ShuttlePlayerController.Instance().bOnFlatChangingLevel ) 
		{
			// On the flat fStrength is ignored: speed gains 20 up to a cap of 70, so 60 becomes
			// 70, which can exceed m_SpeedMinOnFlat.
			m_SpeedOnFlatSurfaceX = Mathf.Min( 70.0f, m_SpeedOnFlatSurfaceX + 20.0f);
		}
		else if ( m_TransformParent.GetComponent< Rigidbody2D >() != null )// just boost on slope, on slopes apply "on top" of current speed
		{
			// On a slope the impulse points along the slope direction and adds to the current
			// velocity.
			m_TransformParent.GetComponent< Rigidbody2D >().AddForce(m_SlopeDirection * fStrength, ForceMode2D.Impulse );
		}
	}
}
