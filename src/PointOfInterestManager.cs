/*
 * Eases the camera between a default framing and the framing of the nearest point of interest the
 * player stands in. Each frame, Update picks the closest triggered child point and starts a
 * transition when the choice changes. It then lowers a progress value from 1 to 0, writing
 * interpolated zoom and height into the player controller and the camera look-at target. Start
 * caches the target's starting local position, and every height offset is added to it.
 */
using UnityEngine;

public class PointOfInterestManager : MonoBehaviour
{
	public static PointOfInterestManager ms_Instance;

	[System.NonSerialized]
	public bool	m_Active = true;

	PointOfInterest[]	m_PointsOfInterest;
	PointOfInterest		m_ActivePointOfInterest = null;

	const float	m_PlayerSpeedThreshold = 0.75f;
	float m_CameraMoveSpeed = 0.5f;
	float m_CameraMoveProgress = 0.0f;
	float	m_CameraZoomOrigin;
	float	m_CameraZoomTarget;
	float	m_CameraHeightOrigin;
	float	m_CameraHeightTarget;

	SimpleController	m_PlayerController;
	Transform			m_CameraTarget;
	Vector3				m_CameraTargetPosition;

	public bool IsCameraMoving()
	{
		return (m_CameraMoveProgress > 0.0f);
	}

	private void Awake()
	{
		ms_Instance = this;

		m_PointsOfInterest = GetComponentsInChildren<PointOfInterest>();
	}

	private void Start()
	{
		m_PlayerController = GameManager.ms_Instance.m_Player.GetComponent<SimpleController>();

		CameraLookAt cameraLookAt = Camera.main.GetComponent<CameraLookAt>();
		m_CameraTarget = cameraLookAt.target;
		m_CameraTargetPosition = m_CameraTarget.localPosition;
	}

	private void Update()
	{
		PointOfInterest poi = null;
		// When m_Active is false no point is chosen, so the camera eases back to the default
		// framing.
		if (m_Active)
		{
			// Find closest POI.
			Vector3 playerPosition = m_PlayerController.transform.position;
			float closestDistance = float.MaxValue;
			foreach (PointOfInterest candidate in m_PointsOfInterest)
			{
				if (candidate.IsTriggered())
				{
					float distance = Vector3.Distance(playerPosition, candidate.transform.position);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						poi = candidate;
					}
				}
			}
		}

		if (null != poi)
		{
			// New POI?
			if (m_ActivePointOfInterest != poi)
			{
				// Also only zoom in if the player is not racing too fast.
				float playerSpeed = m_PlayerController.GetCurrentSpeed() / m_PlayerController.GetMaxSpeed();
				// A new point is ignored while the player moves at 75% or more of max speed. The
				// check repeats every frame, so slowing down inside the point still activates it.
				if (playerSpeed < m_PlayerSpeedThreshold)
				{
					Debug.LogFormat("[PointOfInterest] Activating '{0}'", poi.name);
					m_ActivePointOfInterest = poi;
					m_CameraZoomOrigin = GetCameraZoom();
					// Zoom is stored as the inverse of the point's factor, so a point zoom of 2
					// gives a camera distance factor of 0.5.
					m_CameraZoomTarget = 1.0f / poi.m_CameraZoom;
					m_CameraHeightOrigin = GetCameraHeight();
					m_CameraHeightTarget = poi.m_CameraHeight;
					m_CameraMoveProgress = 1.0f;
				}
			}
		}
		else
		{
			// No active POI.
			if (null != m_ActivePointOfInterest)
			{
				Debug.LogFormat("[PointOfInterest] Deactivating '{0}'", m_ActivePointOfInterest.name);
				m_ActivePointOfInterest = null;
				m_CameraZoomOrigin = GetCameraZoom();
				m_CameraZoomTarget = 1.0f;
				m_CameraHeightOrigin = GetCameraHeight();
				m_CameraHeightTarget = 0.0f;
				m_CameraMoveProgress = 1.0f;
			}
		}

		// Update camera pan and zoom.
		if (m_CameraMoveProgress > 0.0f)
		{
			// At speed 0.5 a transition lasts 2 seconds: progress falls from 1 to 0, and
			// SmoothStep on 1 minus progress eases both ends.
			m_CameraMoveProgress -= Time.deltaTime * m_CameraMoveSpeed;
			if (m_CameraMoveProgress <= 0.0f)
			{
				SetCameraZoom(m_CameraZoomTarget);
				SetCameraHeight(m_CameraHeightTarget);
			}
			else
			{
				SetCameraZoom(Mathf.SmoothStep(m_CameraZoomOrigin, m_CameraZoomTarget, 1.0f - m_CameraMoveProgress));
				SetCameraHeight(Mathf.SmoothStep(m_CameraHeightOrigin, m_CameraHeightTarget, 1.0f - m_CameraMoveProgress));
			}
		}
	}

	private float GetCameraZoom()
	{
		return m_PlayerController.m_CameraDistFactor;
	}

	private void SetCameraZoom(float zoomFactor)
	{
		m_PlayerController.m_CameraDistFactor = zoomFactor;
	}

	private float GetCameraHeight()
	{
		return m_PlayerController.m_CameraHeightOffset;
	}

	private void SetCameraHeight(float heightOffset)
	{
		m_PlayerController.m_CameraHeightOffset = heightOffset;
		m_CameraTarget.localPosition = m_CameraTargetPosition + Vector3.up * heightOffset;
	}
}
