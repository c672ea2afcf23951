/*
 * Moves the player along a closed loop of waypoints, taken from the children of m_Waypoints in
 * order, while the controller is in waypoint mode. FixedUpdate turns the sign of horizontal input
 * into forward or backward travel, walks the current segment and spills onto the next one. It also
 * sets the controller's target direction. Update snaps the player to m_WaypointTarget once and
 * makes that point the current segment start.
 */
using UnityEngine;

public class WaypointManager : MonoBehaviour
{
	public static WaypointManager	ms_Instance;

	public SimpleController		m_PlayerController;

	public Transform		m_Waypoints;
	public Transform		m_WaypointTarget;		// Used to retarget the player when releasing a filled trigger.

	private int				m_PlayerPathIndex;		// Index of the segment containing the player.

	const float				m_SmoothDirDistance = 10.0f;

	private void Awake()
	{
		ms_Instance = this;
	}

	void Start()
	{
		m_PlayerPathIndex = 0;
	}

	void Update()
	{
		if (!m_PlayerController.m_WaypointMotion)
		{
			return;
		}

		if (null != m_WaypointTarget)
		{
			int pointCount = GetPointCount();
			for (int i = 0; i < pointCount; ++i)
			{
				Transform point = GetPoint(i);
				if (point == m_WaypointTarget)
				{
					m_PlayerPathIndex = i;
					m_PlayerController.transform.position = point.position;
					break;
				}
			}

			m_WaypointTarget = null;
		}
	}

	void FixedUpdate()
	{
		if (m_PlayerController.m_FreezeMotion)
		{
			return;
		}

		if (!m_PlayerController.m_WaypointMotion)
		{
			return;
		}

		Vector3 motionDir = m_PlayerController.GetMotionDir();
		// Horizontal input within ±0.1 moves nothing and leaves the target direction unchanged.
		if (Mathf.Abs(motionDir.x) > 0.1f)
		{
			Vector3 playerPos = m_PlayerController.transform.position;

			float speedCoeff = m_PlayerController.GetMotionSpeedCoeff();
			float motionSpeed = m_PlayerController.m_MotionSpeed * speedCoeff;
			float moveDist = motionSpeed * Time.fixedDeltaTime;

			Transform pos0 = GetPoint(m_PlayerPathIndex);
			int numPoints = GetPointCount();
			// Indices wrap, so point 0 follows the last point and closes the loop.
			int nextPathIndex = (m_PlayerPathIndex == (numPoints - 1)) ? 0 : m_PlayerPathIndex + 1;
			Transform pos1 = GetPoint(nextPathIndex);

			if (motionDir.x < 0.0f)
			{
				// Flip positions so that trajectory is parsed in reverse way.
				Transform tmpPos = pos0;
				pos0 = pos1;
				pos1 = tmpPos;
				// Going backward, the player heads to the current segment's start.
				nextPathIndex = m_PlayerPathIndex;
			}

			Vector3 segmentVec = pos1.position - playerPos;
			float segmentDist = segmentVec.magnitude;

			segmentVec.Normalize();

			// Player will move at least onto the next segment.
			if (moveDist >= segmentDist)
			{
				playerPos += segmentVec * segmentDist;
				moveDist -= segmentDist;

				if (motionDir.x < 0.0f)
				{
					nextPathIndex = (nextPathIndex == 0) ? (numPoints - 1) : nextPathIndex - 1;
					m_PlayerPathIndex = nextPathIndex;
				}
				else
				{
					m_PlayerPathIndex = nextPathIndex;
					nextPathIndex = (nextPathIndex == (numPoints - 1)) ? 0 : nextPathIndex + 1;
				}
				pos1 = GetPoint(nextPathIndex);

				// Continue motion onto the next segment.
				segmentVec = pos1.position - playerPos;
				segmentVec.Normalize();

				playerPos += segmentVec * moveDist;
			}
			else
			{
				playerPos += segmentVec * moveDist;

				// Update segment direction to match upcoming one.
				float segmentCoeff = 1.0f - Mathf.Clamp01(segmentDist / m_SmoothDirDistance);
				if (segmentCoeff > 0.0f)
				{
					if (motionDir.x < 0.0f)
					{
						nextPathIndex = (nextPathIndex == 0) ? (numPoints - 1) : nextPathIndex - 1;
					}
					else
					{
						nextPathIndex = (nextPathIndex == (numPoints - 1)) ? 0 : nextPathIndex + 1;
					}
					pos1 = GetPoint(nextPathIndex);
					Vector3 nextSegmentVec = pos1.position - playerPos;
					nextSegmentVec.Normalize();

					segmentVec = Vector3.Slerp(segmentVec, nextSegmentVec, segmentCoeff);
					segmentVec.Normalize();
				}
			}

			m_PlayerController.GetComponent<Rigidbody>().MovePosition(playerPos);

			m_PlayerController.m_TargetDir = segmentVec;
		}
	}

	private int GetPointCount()
	{
		return m_Waypoints.childCount;
	}

	private Transform GetPoint(int index)
	{
		return m_Waypoints.GetChild(index);
	}
}
