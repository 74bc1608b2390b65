using UnityEngine;

/// <summary>
/// Builds the ground colliders ahead of the player. It uses two polygon colliders in turn, so a new
/// one replaces the older while the other stays in place.
/// </summary>
public class SlopePhysics : MonoBehaviour {
	
	private static int s_NbSegmentsPhysics = 50;


	private Vector2[] m_ColliderPoints;
	/// <summary>
	/// The polygon colliders, alternated one after the other.
	/// </summary>
	public PolygonCollider2D[] m_PolygonColliders;

	/// <summary>
	/// Index of the last keypoint handled by the physic.
	/// Will need to _interpolate_ from this one later.
	/// </summary>
	int m_LastKeypointIndex = 0;

	/// <summary>
	/// Distance to the keypoint we have past.
	/// </summary>
	float m_DistanceOnKeypointUsed = 0;

	/// <summary>
	/// Index of the current edge collider.
	/// </summary>
	int m_IndexEdgeCollider = 0;

	/// <summary>
	/// Distance between each keypoint (supposed to be the same, if not, not good...).
	/// </summary>
	float m_DistanceKeypoints = 50.0f;


	/// <summary>
	/// X pos we taken care up to.
	/// </summary>
	float m_LastPosHandledX = 0;

	/// <summary>
	/// Slope render owner
	/// </summary>
	public Slope m_SlopeOwner = null;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Allocate segments
		int nbPointsHandled = s_NbSegmentsPhysics + 1 + 2;
		m_ColliderPoints = new Vector2[nbPointsHandled];
		for (int i = 0; i < nbPointsHandled; i++)
			m_ColliderPoints[i] = Vector2.zero;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		ShuttlePlayerController shuttlePlayerController = ShuttlePlayerController.Instance();
		if (shuttlePlayerController)
		{
			// Rebuilds a collider once the player is within 30 units of the last x already
			// covered.
			if (shuttlePlayerController.GetTransform().position.x + 30.0f > m_LastPosHandledX)
			{
				// Handle from last + 1 keypoints index _ (handle -2 and -1, since we use then with interpolation...)
				// For example, to compute the slot between keypoint 0 and 1 ot the list,
				// 0 will be handled when index goes up to 1 (_1 keypoint is in the list_)
				// to know a keypoint to handle we have to go _one keypoint after_.



				// First interpolate algo
				float currentDistOnKp = 0;
				int colliderIndex = 0;

				// Never moves back before the keypoint the player is on, so ground far behind is
				// skipped.
				m_LastKeypointIndex = Mathf.Max(m_LastKeypointIndex, shuttlePlayerController.Pawn.KeypointIndexSlopeMin - 1);

				// Assumes 50-unit keypoint spacing. Example: 50 / 50 gives one point per unit, so
				// each collider covers about 50 units.
				float offsetDivision = m_DistanceKeypoints / s_NbSegmentsPhysics;

				SlopeKeypoint keypointA = m_SlopeOwner.Keypoints[m_LastKeypointIndex];
				SlopeKeypoint keypointB = m_SlopeOwner.Keypoints[++m_LastKeypointIndex];

				float distKeypointAB = keypointB.position.x - keypointA.position.x;
				float middleKeypointABY = (keypointA.position.y + keypointB.position.y) * 0.5f;
				float amplitudeKeypointABY = (keypointA.position.y - keypointB.position.y) * 0.5f;

				Vector3 tmpCurPos = keypointA.position;
				tmpCurPos.x += m_DistanceOnKeypointUsed;
				for (int i = 0; i <= s_NbSegmentsPhysics; i++)
				{
					// We need to go to next keypoint
					while(tmpCurPos.x > keypointB.position.x)
					{
						if (m_LastKeypointIndex+1 >= m_SlopeOwner.Keypoints.Count)
						{
							m_SlopeOwner.generateKeypoints();
						}

						keypointA = keypointB;
						keypointB = m_SlopeOwner.Keypoints[++m_LastKeypointIndex];
						distKeypointAB = keypointB.position.x - keypointA.position.x;
						middleKeypointABY = (keypointA.position.y + keypointB.position.y) * 0.5f;
						amplitudeKeypointABY = (keypointA.position.y - keypointB.position.y) * 0.5f;
					}

					// computing y height position
					float percent = (tmpCurPos.x - keypointA.position.x) / distKeypointAB;
					percent = Mathf.Clamp01(percent);
					tmpCurPos.y = middleKeypointABY + amplitudeKeypointABY * Mathf.Cos(Mathf.PI * percent);

					m_ColliderPoints[colliderIndex].x = tmpCurPos.x;
					m_ColliderPoints[colliderIndex++].y = tmpCurPos.y;


					m_DistanceOnKeypointUsed = tmpCurPos.x - keypointA.position.x;




					m_LastPosHandledX = tmpCurPos.x;
					tmpCurPos.x += offsetDivision;
				}
				// Goes to back to make a collider
				// we define 2 more points to get a polygon collider to go slightly down
				m_ColliderPoints[m_ColliderPoints.Length-2].x = m_ColliderPoints[m_ColliderPoints.Length - 3].x;
				// The bottom edge sits m_DistanceKeypoints below the end points, which gives the
				// collider a solid body.
				m_ColliderPoints[m_ColliderPoints.Length-2].y = m_ColliderPoints[m_ColliderPoints.Length - 3].y - m_DistanceKeypoints;

				m_ColliderPoints[m_ColliderPoints.Length-1].x = m_ColliderPoints[0].x;
				m_ColliderPoints[m_ColliderPoints.Length-1].y = m_ColliderPoints[0].y - m_DistanceKeypoints;

				// Steps back one keypoint so the next pass starts from the span that holds the
				// last point.
				m_LastKeypointIndex--;					// Keypoint to handle start at previous one if void is detected.

				m_PolygonColliders[m_IndexEdgeCollider].points = m_ColliderPoints;
				m_PolygonColliders[m_IndexEdgeCollider].enabled = true;
				
				// Switches to the other collider, so the one just filled stays in place while the
				// next is built.
				m_IndexEdgeCollider = (m_IndexEdgeCollider+1) % 2;
			}
		}
	}
};
