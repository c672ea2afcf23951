/*
 * Measures the inner and outer world radius once in Awake, from two border markers' distances to a
 * center marker. Each frame it records the player's horizontal distance from that center for the
 * getters to report.
 */
using UnityEngine;

public class WorldBorder : MonoBehaviour
{
	public static WorldBorder ms_Instance;

	public Transform m_CenterTransform;
	public Transform m_InBorderTransform;
	public Transform m_OutBorderTransform;

	private Transform	m_PlayerTransform = null;

	private float m_WorldRadiusMin = 0.0f;
	private float m_WorldRadiusMax = 0.0f;
	private float m_PlayerDistance = 0.0f;

	public Vector3 GetCenter()
	{
		return m_CenterTransform.position;
	}

	public float GetWorldRadiusMin()
	{
		return m_WorldRadiusMin;
	}

	public float GetWorldRadiusMax()
	{
		return m_WorldRadiusMax;
	}

	public float GetPlayerDistance()
	{
		return m_PlayerDistance;
	}

	private void Awake()
	{
		ms_Instance = this;

		m_WorldRadiusMin = (Vector3.Distance(m_CenterTransform.position, m_InBorderTransform.position));
		m_WorldRadiusMax = (Vector3.Distance(m_CenterTransform.position, m_OutBorderTransform.position));
	}

	private void Start()
	{
		m_PlayerTransform = GameManager.ms_Instance.m_Player.transform;

		UpdatePlayerDistance();
	}

	private void Update()
	{
		UpdatePlayerDistance();
	}

	private void UpdatePlayerDistance()
	{
		Vector3 newPos = m_PlayerTransform.position;
		Vector3 posDiff = newPos - m_CenterTransform.position;
		// Height is dropped, so only ground-plane distance counts, while the radii from Awake are
		// full 3D distances.
		posDiff.y = 0.0f;

		m_PlayerDistance = posDiff.magnitude;
	}
}
