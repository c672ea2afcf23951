/*
 * Tracks whether the player is inside this sphere trigger so PointOfInterestManager can pick a
 * camera framing. Disabling the object also clears the flag, so a disabled point is not reported
 * as triggered.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class PointOfInterest : MonoBehaviour
{
	public float	m_CameraHeight;
	public float	m_CameraZoom = 2.0f;

	private bool	m_IsTriggered = false;

	public bool IsTriggered()
	{
		return m_IsTriggered;
	}

	private void OnDisable()
	{
		Debug.LogFormat("[PointOfInterest] Leaving (Disabled) '{0}'", base.name);
		m_IsTriggered = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			Debug.LogFormat("[PointOfInterest] Entering '{0}'", base.name);
			m_IsTriggered = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			Debug.LogFormat("[PointOfInterest] Leaving '{0}'", base.name);
			m_IsTriggered = false;
		}
	}
}
