/*
 * Tracks why a shuttle is held still and passes requests to the ShuttlePawn it finds among its
 * children in Awake, so Pawn can be used only after Awake. Pause reasons act as a set: the pawn is
 * immobilized when the first reason is added and released when the last one is removed. Level
 * changes and boosts go straight to the pawn. The empty virtual hooks carry the names of messages
 * the pawn broadcasts on crash, sweep and fever start and stop.
 */
using UnityEngine;
using System.Collections.Generic;

/*
	ShuttleController is the base class for any kind of shuttle controllers
*/

public class ShuttleController : MonoBehaviour
{
	private Transform m_Transform;
	private bool	m_bIgnoreInput;
	private List<EControllerPauseReason> m_PauseReasons = new List<EControllerPauseReason>();
	private ShuttlePawn	m_Pawn;

	public Transform GetTransform()
	{
		return m_Transform;	
	}

	public bool IsPausedBecause( EControllerPauseReason eReason )
	{
		return m_PauseReasons.Contains( eReason );
	}

	public bool IsPausedOnlyBecause( EControllerPauseReason eReason )
	{
		// True only when eReason is the sole active reason, e.g. true for GameOver with [GameOver]
		// but false with [GameOver, WaitForSlopeInit].
		return m_PauseReasons.Count == 1 && m_PauseReasons.Contains( eReason );
	}
	
	public bool bIgnoreInput
	{
		get { return m_bIgnoreInput;	}
		set { m_bIgnoreInput = value;	}
	}
	
	public ShuttlePawn Pawn
	{
		get { return m_Pawn; }
	}

	protected virtual void Awake () 
	{ 
		m_Transform = GetComponent< Transform >();
		m_Pawn = GetComponentInChildren< ShuttlePawn >();
	}

	protected virtual void Start () 
	{
		// Clears the global game pause flag when a controller starts; this controller's own pause
		// reasons are left untouched.
		Game.Instance().bGamePaused = false;
	}

	protected virtual void Update () {}

	public virtual void OnHowlingDone() {}
	
	/// <summary>
	/// Returns true only on the change from no reasons to one, the one time it immobilizes the
	/// pawn: from empty, Pause(GameOver) returns true, and a later Pause(WaitForSlopeInit) or a
	/// repeated Pause(GameOver) returns false.
	/// </summary>
	public virtual bool Pause( EControllerPauseReason reason )
	{
		if ( !m_PauseReasons.Contains( reason ) )
		{
			m_PauseReasons.Add( reason );
			if ( m_PauseReasons.Count == 1 )
			{
				Pawn.bImmobilized = true;
				return true;
			}
		}
		return false;
	}
	
	public virtual bool Unpause( EControllerPauseReason reason )
	{
		if ( m_PauseReasons.Contains( reason ) )
		{
			// Removes the first matching element.
			m_PauseReasons.Remove( reason );
			// Frees the pawn and returns true only when the last reason goes; removing one of two
			// reasons, or an absent one, returns false.
			if ( m_PauseReasons.Count == 0 )
			{
				Pawn.bImmobilized = false;
				return true;
			}
		}
		return false;
	}
	
	public virtual void StartGameplay() {}
	
	
	protected virtual void OnDestroy() {}
	
	protected virtual void OnTriggerEnter2D(Collider2D other) {}
	
	public virtual void OnLevelChange(ELevel eLevel)
	{
		Pawn.OnLevelChange(eLevel);
	}
	
	public virtual void RequestBoost( float fStrength )
	{
		Pawn.Boost( fStrength );
	}
	
	protected virtual void OnCrash( ShuttlePawn pawn ) {}
	
	protected virtual void OnSweep( ShuttlePawn pawn ) {} // on jump on a downslope
	
	protected virtual void OnFeverStart( ShuttlePawn pawn ) {} // On Fever start -> x jumps

	protected virtual void OnFeverStop() {} // On Fever stop -> crash in between jumps
}

public enum EControllerPauseReason
{
	WaitForPlayerStart,
	WaitForSlopeInit,
	GameOver,
}
