using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Ground layer built from keypoints: chunks are pooled, filled left to right, and recycled once
/// they leave the screen on the left.
/// </summary>
public class Slope : IBackgroundLayer
{
	#region Data

	//Generator
	private KeypointGenerator m_KeypointGenerator;
	private Transform m_Transform;
	private bool m_bPickRandomLevel;
	//Prefabs
	public GameObject m_HillChunkPrefab;
	public GameObject m_ChangeLevelTriggerPrefab;
	public GameObject m_ChangeBoundsTriggerPrefab;	
	
	public bool m_bBackground;
	public float m_ScaleAIWolf = 1.0f;
	public bool m_bShadeAboveFlat = true;
	public float m_ShadeAboveHeight = 10.0f;

	// Color feedback
	List<Color> m_PrimaryColorsPerLevel = new List<Color>(15);

	// Settings
	public SlopeSettings m_SlopeSettings;

	/// <summary>
	/// Stays -1 until Start or SetSlopeParamIndex sets it, so slopeParams must not be read before
	/// then.
	/// </summary>
	int m_SlopeParamsListIndex = -1;
	public float m_NbSlicePerMeter = 1.25f;
	float m_LastUVsX;

	List<HillChunk> m_HillChunks = new List<HillChunk>();
	List<HillChunk> m_PoolHillChunks = new List<HillChunk>();
	int m_Level = 0;
	bool m_bReady;

	/// <summary>
	/// MaxValue keeps generateKeypoints from changing level until ChangeLevelOnKeypoint sets a real
	/// distance.
	/// </summary>
	float m_ChangeLevelAtX = float.MaxValue;

	// Keypoints
	List<SlopeKeypoint> m_Keypoints = new List<SlopeKeypoint>();
	/// <summary>
	/// Starts at 1 because readKeypoints copies the keypoint before this index as the chunk's first
	/// point.
	/// </summary>
	int m_IndexKeypoints = 1;
	int m_LastKeypointPastByShuttle = 0;
	float m_OffsetFromLastKeypoint;

	// Pawns on slope
	private List<ShuttlePawn> m_PawnOnSlope = new List<ShuttlePawn>();

	// Spawn managers
	private List<SpawnManager> m_SpawnManagers = new List<SpawnManager>();

	public int m_DistanceChunk = 100;

	/// <summary>
	/// Only a main slope writes this, so it stays null in a scene that has only background slopes.
	/// </summary>
	private static Slope s_InstanceMainSlope = null;
	#endregion

	#region Interface

	public float ScaleAIWolf
	{
		set { m_ScaleAIWolf = value; }
		get { return m_ScaleAIWolf; }
	}

	/// <summary>
	/// Main instance of Slope.
	/// </summary>
	/// <returns></returns>
	public static Slope InstanceMainSlope()
	{
		return s_InstanceMainSlope;
	}

	public bool bShadeAboveFlat
	{
		get { return m_bShadeAboveFlat; }
	}

	public float ShadeAboveHeight
	{
		get
		{
			return m_ShadeAboveHeight;
		}
	}

	public Color GetPrimaryColor(int level)
	{
		// Levels count from 1 and one colour is added per level change, so level 1 reads index 0.
		return m_PrimaryColorsPerLevel[level-1];
	}

	/// <summary>
	/// Is this a main slope? You can only have one main Slope.
	/// </summary>
	/// <returns>true - this is a main slope, false - this is a backgroud slope</returns>
	public bool IsMain()
	{
		return !m_bBackground;
	}

	/// <summary>
	/// Slope params.
	/// </summary>
	public SlopeParams slopeParams
	{
		get
		{
			return m_SlopeSettings.slopeParams[m_SlopeParamsListIndex];
		}
		set
		{
			m_SlopeSettings.slopeParams[m_SlopeParamsListIndex] = value;
			// Copies the base colour onto the top-layer material before the chunks below use it.
			value.m_SharedMaterialTopLayer.color = value.m_SharedMaterial.color;
			// Move current hill chunks
			foreach (var chunk in m_HillChunks)
			{
				chunk.GetComponent<Renderer>().sharedMaterial = value.m_SharedMaterial;
				chunk.RendererTopLayer.sharedMaterial = value.m_SharedMaterialTopLayer;
				chunk.RendererTopLayer.sharedMaterial.color = value.m_SharedMaterial.color;
				chunk.m_RendererShadeAbove.sharedMaterial = value.m_SharedMaterialShadeAbove;
			}
		}
	}

	/// <summary>
	/// Sets new slope settings.
	/// </summary>
	/// <param name="slopeSettings"></param>
	public override void SetSettings(IBackgroundLayerSettings slopeSettings)
	{
		base.SetSettings(slopeSettings);
		if (m_SlopeSettings != slopeSettings)
		{
			m_SlopeSettings = slopeSettings as SlopeSettings;
		}
	}

	void SetSlopeParamIndex(ELevel eLevel)
	{
		int index = 0;
		foreach (SlopeParams slopeParam in m_SlopeSettings.slopeParams)
		{
			if (slopeParam.m_eLevel == eLevel)
			{
				m_SlopeParamsListIndex = index;
				return;
			}
			index++;
		}
		m_SlopeParamsListIndex = 0;
	}


	public float NbSlicePerMeter
	{
		get
		{
			return m_NbSlicePerMeter;
		}
	}

	/// <summary>
	/// Gets hill chunks.
	/// </summary>
	/// <returns></returns>
	public List<HillChunk> getHillChunks()
	{
		return m_HillChunks;
	}

	/// <summary>
	/// Chunk offset.
	/// </summary>
	public float LastUVsX
	{
		get
		{
			return m_LastUVsX;
		}
		set
		{
			m_LastUVsX = value;
		}
	}

	/// <summary>
	/// Is _last hill_chunk ready_ to display?
	/// </summary>
	public bool bReady
	{
		get
		{
			return m_bReady;
		}
	}

	public List<SlopeKeypoint> Keypoints
	{
		get
		{
			return m_Keypoints;
		}
	}

	public int LastKeypointPastByShuttle
	{
		get
		{
			return m_LastKeypointPastByShuttle;
		}
	}

	#endregion

	#region Monobehaviour Overrides
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		m_KeypointGenerator = GetComponent<KeypointGenerator>();
		m_Transform = GetComponent<Transform>();

		// Set main instance
		if (IsMain())
		{
			s_InstanceMainSlope = this;
		}

		// Runs before the keypoint setup below, which reads m_SlopeSettings through slopeParams.
		SetSettings(m_SlopeSettings);

		if (IsMain())
		{
			// Generate first keypoint so slope hill chunk knows where THIS one began is.
			float firstPointX = GameCamera.Singleton.BoundScreenMinX - 1.0f;
			SlopeKeypoint keypoint = new SlopeKeypoint(new Vector2(firstPointX, 0), 0, null);
			keypoint.groundHeight = 0;
			m_KeypointGenerator.AddKeypoint(m_Keypoints, keypoint);
			// The seed keypoint must be in the list first, since ChangeLevelOnKeypoint reads the
			// last keypoint.
			ChangeLevelOnKeypoint();

			ShuttlePlayerController.Instance().OnMainSlopeReady(this);
		}
		else
		{
			// A background slope always uses the first params entry and never looks for a level.
			m_SlopeParamsListIndex = 0;
			SlopeKeypoint keypoint = new SlopeKeypoint(new Vector2(GameCamera.Singleton.BoundScreenMinX, 0), 0, null);
			keypoint.slopeParams = slopeParams;
			m_KeypointGenerator.AddKeypoint(m_Keypoints, keypoint);
		}
	}

	/// <summary>
	/// Starts the gameplay. Activates spawn managers.
	/// </summary>
	public void StartGameplay()
	{
		foreach (SpawnManager spawnManager in m_SpawnManagers)
		{
			if (!spawnManager.bActive)
			{
				spawnManager.bActive = true;
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (!bShowLayer)
			return;

			// A background slope waits until the main background is ready, so it never builds
			// chunks ahead of it.
			if (IsMain() || Background.Instance().bReady)
			{
				float leftcornerXExtr = GameCamera.Singleton.BoundScreenMinX;
				float rightcornerXExtr = GameCamera.Singleton.BoundScreenMaxX;
				// Destroy last hill chunk if it moved from the screen.
				while (m_HillChunks.Count > 0 && m_HillChunks[0].GetBoundMaxX() + m_Transform.localPosition.x < leftcornerXExtr)
				{
					MoveHillChunkBackToPool(m_HillChunks[0]);
				}

				// Add hill chunks to fill up a screen size from right to left
				while (m_HillChunks.Count == 0 || m_HillChunks[m_HillChunks.Count - 1].GetBoundMaxX() + m_Transform.localPosition.x < rightcornerXExtr + 15.0f)
				{
					AddNewChunk();
				}

				// Only set once both loops have run, so bReady means the screen is covered.
				m_bReady = true;
			}
	}

	protected override void SetShowLayer(bool bShow)
	{
		if (bShow)
		{
			// Move all hill chunks back to the pool.
			while (m_HillChunks.Count != 0)
			{
				MoveHillChunkBackToPool(m_HillChunks[0]);
			}
			// Delte keypoints to get from _point 0_ instead of last, and read them from the start
			m_Keypoints.Clear();
			m_IndexKeypoints = 1;
			m_OffsetFromLastKeypoint = 0;
			// Generate first point again
			SlopeKeypoint keypointStart = new SlopeKeypoint(new Vector2(-m_Transform.position.x + GameCamera.Singleton.BoundScreenMinX, 0), 0, null);
			keypointStart.slopeParams = slopeParams;
			m_KeypointGenerator.AddKeypoint(m_Keypoints, keypointStart);

		}
		else
		{
			// Move all hill chunks back to the pool.
			while (m_HillChunks.Count != 0)
			{
				MoveHillChunkBackToPool(m_HillChunks[0]);
			}
		}
	}

	public override void translate(float translateX, float translateY)
	{
		transform.Translate(translateX, translateY, 0);

		// translate pawns
		foreach (ShuttlePawn pawn in m_PawnOnSlope)
		{
			// Pawns move by their parent transforms with the layer, so they stay on the ground
			// while it scrolls.
			pawn.GetTransformParent().Translate(translateX, translateY, 0);
		}
	}
	#endregion

	#region Miscellaneous
	/// <summary>
	/// Adds the pawn.
	/// </summary>
	/// <param name="pawn"></param>
	public void AddPawn(ShuttlePawn pawn)
	{
		m_PawnOnSlope.Add(pawn);
		if (slopeParams.m_SharedMaterial != null)
		{
			pawn.UpdatePawnsOnSlopeChange(slopeParams.m_SharedMaterial.color);
		}
	}

	/// <summary>
	/// Removes the pawn.
	/// </summary>
	/// <param name="pawn"></param>
	public void RemovePawn(ShuttlePawn pawn)
	{
		m_PawnOnSlope.Remove(pawn);
	}

	/// <summary>
	/// Handles color change for all pawns currently on this slope
	/// </summary>
	public void UpdatePawns()
	{
		foreach (ShuttlePawn pawn in m_PawnOnSlope)
		{
			pawn.UpdatePawnsOnSlopeChange(slopeParams.m_SharedMaterial.color);
		}		
	}

	/// <summary>
	/// Reads list of keypoints into hill chunk.
	/// </summary>
	/// <param name="hillChunk">Hill chunk reference.</param>
	/// <param name="distance">Distance of one hill chunk.</param>
	public void readKeypoints(HillChunk hillChunk, float distance)
	{
		// Carries over the part of the last keypoint span that the previous chunk did not use, so
		// the next chunk starts where that one ended.
		hillChunk.OffsetFromFirstKeypoint = m_OffsetFromLastKeypoint;
		hillChunk.DistanceKeypoints = distance;
		distance += m_OffsetFromLastKeypoint;

		List<SlopeKeypoint> hillChunkKeypoints = hillChunk.getKeypoints();
		int iKp = 0;
		while (m_IndexKeypoints >= m_Keypoints.Count)
		{
			generateKeypoints();
		}
		if (iKp >= hillChunkKeypoints.Count)
		{
			hillChunk.AddKeypoints(50);
		}
		// Keypoints in the chunk are made local: the first one is moved to x = 0 and the others
		// are shifted by its old x.
		SlopeKeypoint source0 = m_Keypoints[m_IndexKeypoints - 1];
		SlopeKeypoint dest0 = hillChunkKeypoints[iKp++].Set(source0);
		float offsetKeypoint0 = dest0.position.x;
		dest0.position.x = 0;

		Vector2 offsetKeypoint = new Vector2(offsetKeypoint0, 0.0f);

		// Copies keypoints until one lies past the chunk's end. A chunk always has at least two so
		// a span can be drawn.
		while (hillChunkKeypoints[iKp - 1].position.x <= distance || iKp < 2)	// At least 2 keypoint or the slope chunk will crash because of lack of keypoints
		{

			if (m_IndexKeypoints >= m_Keypoints.Count)
			{
				generateKeypoints();
			}
			if (iKp >= hillChunkKeypoints.Count)
			{
				hillChunk.AddKeypoints(50);
			}
			SlopeKeypoint source = m_Keypoints[m_IndexKeypoints++];
			SlopeKeypoint dest = hillChunkKeypoints[iKp++].Set(source);

			dest.position -= offsetKeypoint;
		}

		// The last span crosses the chunk's end. Example: distance 100 and the second-last
		// keypoint at 80 leave an offset of 20 for the next chunk.
		float distWeHanlde = hillChunkKeypoints[iKp - 2].position.x;
		m_OffsetFromLastKeypoint = distance - distWeHanlde;
		// IndexKeypoints needs to point to nexts keypoints so we can handle them on next frame
		// infortunately since we kinda handle him twice we need to decrement it by one.
		--m_IndexKeypoints;
		hillChunk.NbKeypoints = iKp;
	}
	HillChunk GetHillChunkFromPool()
	{
		HillChunk ret = null;
		if (m_PoolHillChunks.Count > 0)
		{
			// Takes from the end of the pool so the removal does not shift the list.
			ret = m_PoolHillChunks[m_PoolHillChunks.Count - 1];
			m_PoolHillChunks.RemoveAt(m_PoolHillChunks.Count-1);
		}
		else
		{
			GameObject newHillChunk = Instantiate(m_HillChunkPrefab, m_Transform.position, Quaternion.identity);
			Transform newHillChunkTransform = newHillChunk.transform;
			newHillChunkTransform.parent = m_Transform;
			newHillChunkTransform.position = Vector3.zero;
			newHillChunkTransform.localRotation = Quaternion.identity;
			ret = newHillChunk.GetComponent<HillChunk>();
		}

		ret.OnMoveFromPool();
		return ret;
	}

	void MoveHillChunkBackToPool(HillChunk hillChunk)
	{
		hillChunk.OnMoveToPool();
		m_HillChunks.Remove(hillChunk);
		m_PoolHillChunks.Add(hillChunk);
	}
	#endregion

	public int DistanceChunk
	{
		get{return m_DistanceChunk;}
	}

	#region AddNew

	/// <summary>
	/// Adds the new chunk.
	/// </summary>
	void AddNewChunk()
	{
		// Moves chuck over from the pool
		HillChunk hillChunk = GetHillChunkFromPool();

		hillChunk.SlopeOwner = this;

		// Position chunk
		if (m_HillChunks.Count == 0)
		{
			// The first chunk starts at the first keypoint. Each later one starts at the previous
			// chunk's right edge and is linked to it.
			hillChunk.GetTransform().localPosition = new Vector3(m_Keypoints[0].position.x, 0, 0);
		}
		else
		{
			hillChunk.GetTransform().localPosition = new Vector3(m_HillChunks[m_HillChunks.Count - 1].GetBoundMaxX(), 0, 0);

			// Send link chunks
			m_HillChunks[m_HillChunks.Count - 1].NextHillChunk = hillChunk;
		}

		// Handle chunk
		hillChunk.SetDistanceChunk(m_DistanceChunk);
		// Read keypoint	
		readKeypoints(hillChunk, m_DistanceChunk);					// next keypoints
		// Process them
		hillChunk.CreateRender();
		//Send it on its waz
		m_HillChunks.Add(hillChunk);
	}
	#endregion

	#region KeypointsGeneration and Progression

	/// <summary>
	/// Method to predict the next UP.
	/// </summary>
	/// <param name="x"></param>
	/// <returns>X coordinate of the hill up.</returns>
	public Vector3 FindNextHillUp(float x)
	{
		// Scans from the first keypoint each call, so the cost grows with the list.
		int indexKeypoint = 0;
		while (true)
		{
			if (indexKeypoint + 1 >= m_Keypoints.Count)
			{
				generateKeypoints();
			}
			SlopeKeypoint keypoint = m_Keypoints[indexKeypoint++];
			if (keypoint.position.x < x)
				continue;
			// Returns the first keypoint at or after x that is no lower than the next one, so the
			// ground goes flat or down after it.
			if (keypoint.position.y >= m_Keypoints[indexKeypoint].position.y)
			{
				return keypoint.position;
			}
		}
	}

	/// <summary>
	/// Gets the slope height and direction for x.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	public void GetSlopeHeightDirection(float x, ref int keypointIndexMin, ref float height, ref Vector2 direction)
	{
		// keypointIndexMin is an in-out cursor and the search resumes from it. If it is 0 and x
		// lies at or before keypoint 0, then index i-1 is -1. Nothing is written when x lies past
		// the last keypoint.
		for (int i = keypointIndexMin; i < m_Keypoints.Count; i++)
		{
			if (x <= m_Keypoints[i].position.x)
			{
				keypointIndexMin = i;
				// Found (x0,y0) and (x1, y1) to handle this cosine.
				GetSlopeHeightDirection(m_Keypoints[i - 1].position, m_Keypoints[i].position, x, ref height, ref direction);
				break;
			}
		}
	}
	/// <summary>
	/// Gets the slope height and direction for x.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	public void GetSlopeHeightDirectionBaseHeight(float x, ref int keypointIndexMin, ref float height, ref Vector2 direction, ref float baseHeight, ref float percentSlope)
	{
		// Unlike the overload above, this one generates keypoints until one reaches x, so it
		// always writes a result.
		for (int i = keypointIndexMin; ; i++)
		{
			if (i >= m_Keypoints.Count)
			{
				generateKeypoints();
			}
			
			if (x <= m_Keypoints[i].position.x)
			{
				keypointIndexMin = i;
				// Found (x0,y0) and (x1, y1) to handle this cosine.
				GetSlopeHeightDirection(m_Keypoints[i - 1].position, m_Keypoints[i].position, x, ref height, ref direction);
				baseHeight = GetSlopeBaseHeight(m_Keypoints[i - 1], m_Keypoints[i], x, ref percentSlope);
				break;
			}
		}
	}

	/// <summary>
	///  Static fonction to get this slope mathematical slope _height_
	///  
	///  It uses a cosinus 'y' between keypoint0 and keypoint1.
	///  The cosine start and end tangent are near horyzontal at keypoints.
	///  
	/// </summary>
	/// <param name="keypoint0">Position keypoint 0.</param>
	/// <param name="keypoint1">Position keypoint 1.</param>
	/// <param name="x">Absisse value where you need to know the height.</param>
	public static float GetSlopeHeight(Vector2 keypoint0, Vector2 keypoint1, float x)
	{
		float distX = keypoint1.x - keypoint0.x;

		// Clamped percent of the way between the ground level keypoints.
		float percentSlope = Mathf.Clamp01((x - keypoint0.x) / distX);

		float mid = (keypoint0.y + keypoint1.y) * 0.5f;
		float amplitude = (keypoint0.y - keypoint1.y) * 0.5f;
		// Half-cosine from keypoint0.y at percent 0 to keypoint1.y at percent 1. Example: y 0 to 4
		// gives 2 at the midpoint.
		return mid + amplitude * Mathf.Cos(Mathf.PI * percentSlope);
	}

	/// <summary>
	/// Gets the slope height.
	/// </summary>
	/// <returns>The slope height.</returns>
	/// <param name="keypoint0">Keypoint0.</param>
	/// <param name="keypoint1">Keypoint1.</param>
	/// <param name="x">The x coordinate.</param>
	public static float GetSlopeBaseHeight(SlopeKeypoint keypoint0, SlopeKeypoint keypoint1, float x)
	{
		// Base height
		float posDiff = keypoint1.position.x - keypoint0.position.x;
		float percent = Mathf.Clamp01((x - keypoint0.position.x) / posDiff);
		return Mathf.Lerp(keypoint0.groundHeight, keypoint1.groundHeight, percent);
	}
	/// <summary>
	/// Gets the slope height.
	/// </summary>
	/// <returns>The slope height.</returns>
	/// <param name="keypoint0">Keypoint0.</param>
	/// <param name="keypoint1">Keypoint1.</param>
	/// <param name="x">The x coordinate.</param>
	public static float GetSlopeBaseHeight(SlopeKeypoint keypoint0, SlopeKeypoint keypoint1, float x, ref float percent)
	{
		// Base height
		float posDiff = keypoint1.position.x - keypoint0.position.x;
		percent = Mathf.Clamp01((x - keypoint0.position.x) / posDiff);
		return Mathf.Lerp(keypoint0.groundHeight, keypoint1.groundHeight, percent);
	}

	/// <summary>
	///  Static fonction to get this slope mathematical slope _direction_
	///  
	///  It uses a cosinus 'y' between keypoint0 and keypoint1.
	///  The cosine start and end tangent are near horyzontal at keypoints.
	///  
	///  To find the slope direction we calculate the height at 'x'
	///  and slightly after it, then calculate the vector direction between both points.
	///  
	/// </summary>
	/// <returns>The slope direction.</returns>
	/// <param name="keypoint0">Keypoint0.</param>
	/// <param name="keypoint1">Keypoint1.</param>
	/// <param name="x">The x coordinate.</param>
	public static Vector2 GetSlopeDirection(Vector2 keypoint0, Vector2 keypoint1, float x)
	{
		float distX = keypoint1.x - keypoint0.x;
		float percentBetweenKeypoint = (x - keypoint0.x) / distX;
		float mid = (keypoint0.y + keypoint1.y) * 0.5f;
		float amplitude = (keypoint0.y - keypoint1.y) * 0.5f;

		// Measures the direction over a step of 10% of the span. Near the end the window is moved
		// back so it stays inside the span.
		const float eps = 0.100f;

		float percentBetweenKeypointPlus2 = percentBetweenKeypoint + eps;
		// clamp around 1.0f
		if (percentBetweenKeypointPlus2 > 1.0f)
		{
			percentBetweenKeypointPlus2 = 1.0f;
			percentBetweenKeypoint = 1.0f - eps;
		}

		Vector2 vector0 = new Vector2(keypoint0.x + distX * percentBetweenKeypoint, mid + amplitude * Mathf.Cos(Mathf.PI * percentBetweenKeypoint));
		Vector2 vector2 = new Vector2(keypoint0.x + distX * percentBetweenKeypointPlus2, mid + amplitude * Mathf.Cos(Mathf.PI * percentBetweenKeypointPlus2));

		Vector2 dir = vector2 - vector0;
		dir.Normalize();

		return dir;
	}

	/// <summary>
	/// Gets the slope height and direction for x.
	/// </summary>
	/// <param name="keypoint0">Kouypoint 0 with x.</param>
	/// <param name="keypoint1">Kouypoint 1 with x.</param>
	/// <param name="x">The x coordinate.</param>
	public static void GetSlopeHeightDirection(Vector2 keypoint0, Vector2 keypoint1, float x, ref float height, ref Vector2 direction)
	{
		float distX = keypoint1.x - keypoint0.x;
		float percentBetweenKeypoint = (x - keypoint0.x) / distX;
		float mid = (keypoint0.y + keypoint1.y) * 0.5f;
		float amplitude = (keypoint0.y - keypoint1.y) * 0.5f;

		const float eps = 0.100f;

		float percentBetweenKeypointPlus2 = percentBetweenKeypoint + eps;
		// clamp around 1.0f
		if (percentBetweenKeypointPlus2 > 1.0f)
		{
			percentBetweenKeypointPlus2 = 1.0f;
			percentBetweenKeypoint = 1.0f - eps;
		}

		// Height here uses the raw ratio with no clamp, so an x outside the span follows the
		// cosine beyond the keypoints.
		height = mid + amplitude * Mathf.Cos(Mathf.PI * ((x - keypoint0.x) / distX));

		Vector2 vector0 = new Vector2(keypoint0.x + distX * percentBetweenKeypoint, mid + amplitude * Mathf.Cos(Mathf.PI * percentBetweenKeypoint));
		Vector2 vector2 = new Vector2(keypoint0.x + distX * percentBetweenKeypointPlus2, mid + amplitude * Mathf.Cos(Mathf.PI * percentBetweenKeypointPlus2));

		direction = vector2 - vector0;
		direction.Normalize();
	}

	/// <summary>
	/// Changes the level on keypoint.
	/// </summary>
	void ChangeLevelOnKeypoint()
	{
		++m_Level;
		bool bFirstLevel = m_Level == 1 ? true : false;

		// After level 10, or from the start in infinite-run mode, levels are picked at random in
		// 2..9 from then on (the upper bound is exclusive for ints).
		if (m_bPickRandomLevel || GameModeManager.Singleton.CurrentGameMode is GMInfiniteRun || m_Level > 10)
		{
			m_bPickRandomLevel = true;
			m_Level = UnityEngine.Random.Range(2, 10);
		}
			
		// Slightly increase the difficulty
		m_KeypointGenerator.SetLevel(m_Level);

		// Get last keypoint
		SlopeKeypoint lastKeypoint = m_Keypoints[m_Keypoints.Count - 1];
		// Change ground level
		if (bFirstLevel)
		{
			if (!(GameModeManager.Singleton.CurrentGameMode is GMMenuRun) && !(GameModeManager.Singleton.CurrentGameMode is GMTuto))
			{
				// Menu and tutorial runs never set a distance, so they stay on level one.
				m_ChangeLevelAtX = lastKeypoint.position.x + 1000.0f;
			}
			ChangeLevelInternal(lastKeypoint, false);
		}
		else
		{
			GenerateMainSlopeKeypointsChangeLevel();
			m_ChangeLevelAtX = lastKeypoint.position.x + 1400.0f;
		}
	}

	void SpawnTriggerChangeLevel(float x, SlopeParams param)
	{
		// Spawn the trigger level change
		GameObject go = Instantiate(m_ChangeLevelTriggerPrefab, new Vector3(x, 0.0f, 0.0f), Quaternion.identity);
		TriggerChangeBackground trigger = go.GetComponent<TriggerChangeBackground>();
		trigger.ChangeSlopeParams = param;
	}
	
	public void ChangeLevelInternal(SlopeKeypoint keypoint, bool bSpawnTrigger)
	{
		if (IsMain())
		{
			SetSlopeParamIndex(ELevel.ProceduralSimple);

			HSBColor randomColor = new HSBColor(UnityEngine.Random.Range(0.0f, 1.0f), 1, 1);
			// Black is treated as "no forced colour".
			if (Game.Instance().ForcedPrimaryColor != Color.black)
			{
				randomColor = new HSBColor(Game.Instance().ForcedPrimaryColor);
			}
			slopeParams.m_PrimaryColor = randomColor.ToColor();
			// Remember this primary color
			m_PrimaryColorsPerLevel.Add(slopeParams.m_PrimaryColor);
			slopeParams.m_SecondaryColor = GameUtils.getSecondaryColor(slopeParams.m_PrimaryColor);

			if (Game.Instance().ProceduralGenerationType != EProceduralGenerationType.None)
			{
				slopeParams.m_ProceduralGenerationType = Game.Instance().ProceduralGenerationType;
			}
			else if (m_Level == 1)
			{
				slopeParams.m_ProceduralGenerationType = (EProceduralGenerationType)UnityEngine.Random.Range(0, 3);
			}
			else
			{
				EProceduralGenerationType currentProcedural = slopeParams.m_ProceduralGenerationType;
				// Rerolls until the style differs from the previous level's. This needs at least
				// two values in 0..2.
				do
				{
					slopeParams.m_ProceduralGenerationType = (EProceduralGenerationType)UnityEngine.Random.Range(0, 3);
				}
				while (currentProcedural == slopeParams.m_ProceduralGenerationType);
			}

			// Each keypoint gets its own copy, because the shared slopeParams is changed again at
			// the next level.
			keypoint.slopeParams = new SlopeParams(slopeParams);

			// Trigger level change
			if (bSpawnTrigger && keypoint.position.x > 300 && keypoint.slopeParams != null)
			{
				SpawnTriggerChangeLevel(keypoint.position.x, keypoint.slopeParams);
			}
		}
		else
		{
			// Background slopes use the main one.
			keypoint.slopeParams = slopeParams;
		}
		// Handle color change for all pawns currently on this slope
		UpdatePawns();

		// Spawn managers are made only once, from the first level's params, and are then reused.
		if (m_SpawnManagers.Count == 0)
		{
			// INSTANTIATE MANAGEURS
			foreach (var manager in keypoint.slopeParams.m_SpawnManager)
			{
				GameObject go = Instantiate(manager.gameObject);
				SpawnManager newManager = go.GetComponent<SpawnManager>();
				go.transform.parent = this.transform;
				m_SpawnManagers.Add(newManager);
				newManager.Reset(keypoint);
			}
		}
	}



	public void generateKeypoints()
	{
		if (m_KeypointGenerator)
		{
			// On main slopes we randomly change the level type - bUp - how height will change
			if (IsMain())
			{
				// A level change is checked only when a keypoint is added, so it happens at the
				// first keypoint at or past m_ChangeLevelAtX.
				if (m_Keypoints[m_Keypoints.Count - 1].position.x >= m_ChangeLevelAtX)
				{
					ChangeLevelOnKeypoint();
				}
			}
			// Ask to generate a new keypoint
			m_KeypointGenerator.GenerateKeypoint(m_Keypoints);
		}
	}

	/// <summary>
	/// Generation of keypoint on main _ change level occurs on flat part
	/// </summary>
	public void GenerateMainSlopeKeypointsChangeLevel()
	{
		// keypoints on flat part
		// Get last keypoint
		SlopeKeypoint lastKeypoint = m_Keypoints[m_Keypoints.Count - 1];
		// Sets the last keypoint's ground height to 0 before the flat run that is added after it.
		lastKeypoint.groundHeight = 0.0f;

		// Let's add new keypoints - first one is the same delayed horizontally to get a flat part
		lastKeypoint = new SlopeKeypoint(lastKeypoint);
		lastKeypoint.position.x += m_KeypointGenerator.KeypointUnitDistMultiplied.x;
		lastKeypoint.position.y = m_KeypointGenerator.KeypointUnitDistMultiplied.y;
		m_KeypointGenerator.AddKeypoint(m_Keypoints, lastKeypoint);

		Instantiate(m_ChangeBoundsTriggerPrefab, new Vector3(lastKeypoint.position.x, 0.0f, 0.0f), Quaternion.identity);

		// second one has a new level
		lastKeypoint = new SlopeKeypoint(lastKeypoint);
		lastKeypoint.position.x += m_KeypointGenerator.KeypointUnitDistMultiplied.x * 10.0f;
		lastKeypoint.position.y -= m_KeypointGenerator.KeypointUnitDistMultiplied.y;
		//spawnManager level change
		ChangeLevelInternal(lastKeypoint, true);
		m_KeypointGenerator.AddKeypoint(m_Keypoints, lastKeypoint);
		// third delayed to get a flat part
		lastKeypoint = new SlopeKeypoint(lastKeypoint);
		lastKeypoint.position.x += m_KeypointGenerator.KeypointUnitDistMultiplied.x * 15.0f;
		m_KeypointGenerator.AddKeypoint(m_Keypoints, lastKeypoint);

		Instantiate(m_ChangeBoundsTriggerPrefab, new Vector3(lastKeypoint.position.x, 0.0f, 0.0f), Quaternion.identity);

		// reset the pseudorandom variations to get something else after the transition
		m_KeypointGenerator.ResetRandomVariationsUp();
		m_KeypointGenerator.ResetRandomVariationsDown();
	}
	#endregion
};
